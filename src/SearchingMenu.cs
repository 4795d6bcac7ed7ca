/// <summary>
/// Lists the other entity's items as buttons, and asks the server to take a chosen amount of one of
/// them.
/// </summary>
public class SearchingMenu : InventoryMenu {
    protected override void FillMainItems(ShItem item) {
        foreach (var pair in myPlayer.otherEntity.myItems) {
            if (item != null && pair.Key != item.index) {
                continue;
            }

            CreateButton(new ItemInfo(manager, contentPanel, pair.Value, false, pair.Value.item.sortIndex.ToString(), ButtonType.Others));
        }
    }

    public override void TakeAmount(int index, int amount) {
        // Only a request is sent with the byte 11, the index and the amount; no item counts change
        // here.
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.TransferSearch, DeltaInv.StealFromOther, index, amount);
    }
}
