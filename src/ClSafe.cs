/// <summary>
/// Offers a Rob action that messages the server, listed before the base actions, and turns off
/// viewing for safes.
/// </summary>
public class ClSafe : ClEntity {
	public override void RefreshActions() {
		actions.Add(new Action("Rob", TrueTest, RobAction));
		base.RefreshActions();
	}

	protected override bool ViewTest () {
		return false;
	}

	protected void RobAction() {
		clManager.SendToServer(Channel.Reliable, MessageTypes.Rob, entity.ID);
	}
}
