/// <summary>
/// Lists the other entity's items as buyable buttons, and sends trade requests to the server when
/// giving or taking an amount.
/// </summary>
public class ShoppingMenu : InventoryMenu {
    protected override void FillMainItems(ShItem item) {
        foreach (var pair in myPlayer.otherEntity.myItems) {
            if (item != null && pair.Key != item.index) {
                continue;
            }

            // The fourth argument is true for every entry except the money entry, whose row is
            // built with it false.
            CreateButton(new ItemInfo(manager, contentPanel, pair.Value, pair.Key != manager.money.index, pair.Value.item.sortIndex.ToString(), ButtonType.Buyable));
        }
    }

    public override void GiveAmount(int index, int amount) {
        // Give and take share the TransferShop message and differ only in the byte, 5 or 6.
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.TransferShop, DeltaInv.MeToOther, index, amount);
    }

    public override void TakeAmount(int index, int amount) {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.TransferShop, DeltaInv.OtherToMe, index, amount);
    }
}
