/// <summary>
/// Lists the other entity's items, and sends give or take requests under the TransferView message with the
/// same 5 and 6 bytes that the shopping menu uses.
/// </summary>
public class ViewMenu : InventoryMenu {
    protected override void FillMainItems(ShItem item) {
        foreach (var pair in myPlayer.otherEntity.myItems) {
            // A non-null item keeps only the entry whose key matches item.index.
            if (item != null && pair.Key != item.index) {
                continue;
            }

            CreateButton(new ItemInfo(manager, contentPanel, pair.Value, false, pair.Value.item.sortIndex.ToString(), ButtonType.Others));
        }
    }

    public override void GiveAmount(int index, int amount) {
        // GiveAmount sends 5 and TakeAmount sends 6.
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.TransferView, DeltaInv.MeToOther, index, amount);
    }

    public override void TakeAmount(int index, int amount) {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.TransferView, DeltaInv.OtherToMe, index, amount);
    }
}
