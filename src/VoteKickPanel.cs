/// <summary>
/// A vote panel whose label names the player found by the given ID.
/// </summary>
public class VoteKickPanel : VotePanel {
    public override void Initialize(ShManager manager, int index) {
        base.Initialize(manager, index);

        voteText.text = "Kick " + manager.FindByID<ShPlayer>(index).username;
    }
}
