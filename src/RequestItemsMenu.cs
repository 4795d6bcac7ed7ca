/// <summary>
/// Fills the list with one button per entry in the manager's requestItems.
/// </summary>
public class RequestItemsMenu : ListMenu {
    public override void FillButtons(object[] args) {
        foreach (var requestItem in manager.requestItems) {
            CreateButton(new RequestItemInfo(manager, contentPanel, requestItem));
        }
    }
}
