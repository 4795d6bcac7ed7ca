/// <summary>
/// Lists the entries in the player's tradeItems as disabled buttons, and empties that collection
/// whenever the menu is destroyed.
/// </summary>
public class SearchedMenu : InventoryMenu {
    protected override void FillMainItems(ShItem item) {
        foreach (var pair in myPlayer.tradeItems) {
            // A non-null item narrows the list to the single entry whose key equals item.index;
            // null lists everything.
            if (item != null && pair.Key != item.index) {
                continue;
            }

            CreateButton(new ItemInfo(manager, contentPanel, pair.Value, false, pair.Value.item.sortIndex.ToString(), ButtonType.Disabled));
        }
    }

    public override void DestroyMenu() {
        base.DestroyMenu();

        myPlayer.tradeItems.Clear();
    }
}
