/// <summary>
/// Fills the list with one button per mission held by the manager.
/// </summary>
public class MissionsMenu : ListMenu {
    public override void FillButtons(object[] args) {
        foreach (var mission in manager.missions) {
            CreateButton(new MissionInfo(manager, contentPanel, mission));
        }
    }
}
