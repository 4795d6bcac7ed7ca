/*
 * Adds Put On and Take Off actions, chosen by whether the button shows an unequipped or an
 * equipped item. Both send a wearable index through the local player.
 */
using UnityEngine;

public class ClWearable : ClItem {
	[SerializeField] protected ShWearable wearable;

	public override void RefreshActions() {
		actions.Add(new Action("Put On", PutOnTest, PutOnAction));
		actions.Add(new Action("Take Off", TakeOffTest, TakeOffAction));
		base.RefreshActions();
	}

	protected bool PutOnTest () {
		return ButtonTest() && buttonInfo.type == ButtonType.Unequipped;
	}

	protected bool TakeOffTest () {
		return ButtonTest() && buttonInfo.type == ButtonType.Equipped;
	}

	protected void PutOnAction () {
		buttonInfo.myPlayer.clPlayer.SendWearable(entity.index);
	}

	protected void TakeOffAction () {
		// Taking off sends the manager's nullWearable entry for this wearable's type, indexed by
		// the type's integer value.
		buttonInfo.myPlayer.clPlayer.SendWearable(buttonInfo.manager.nullWearable[(int)wearable.type].index);
	}
}
