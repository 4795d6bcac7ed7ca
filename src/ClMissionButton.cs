/*
 * Lists a mission by name and offers a Start Vote action that calls the mission's StartVote
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClMissionButton : ClButton
{
    [SerializeField]
    private Text missionLabel;

    [System.NonSerialized]
    public MissionInfo missionInfo;

    public override void RefreshActions()
    {
        actions.Add(new Action("Start Vote", TrueTest, StartVoteAction));
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {
        base.Initialize(buttonInfo);

        // The info passed in must be a MissionInfo, or this cast throws.
        missionInfo = (MissionInfo)buttonInfo;
        missionLabel.text = missionInfo.mission.name;
    }

    protected void StartVoteAction()
    {
        missionInfo.mission.StartVote();
    }
}
