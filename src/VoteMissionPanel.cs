/// <summary>
/// A vote panel whose label shows the mission at the given index.
/// </summary>
public class VoteMissionPanel : VotePanel {
    public override void Initialize(ShManager manager, int index) {
        base.Initialize(manager, index);

        voteText.text = manager.missions[index].name;
    }
}
