// The player's own inventory: the equipmentInventoryMenu prefab's menu, with the bound and worn items.
public class EquipmentMenu : InventoryMenu {
    /// <summary>
    /// Adds a button for each hotkey slot and each worn wearable the player owns; passing an item
    /// narrows this to the entries with its index.
    /// </summary>
    protected override void FillMainItems(ShItem item) {
        foreach (ShEquipable e in myPlayer.clPlayer.equipable)
            Equipped(e, item);
        foreach (ShWearable w in myPlayer.curWearables)
            Equipped(w, item);
    }

    /// <summary>
    /// The count shown is the player's whole stock of the item, and its sortIndex is passed as
    /// text.
    /// </summary>
    void Equipped(ShItem e, ShItem item) {
        if (myPlayer.HasItem(e.index) && (!item || e.index == item.index))
            CreateButton(new ItemInfo(manager, contentPanel, new InventoryItem(e, myPlayer.MyItemCount(e.index)), false, e.sortIndex.ToString(), ButtonType.Equipped));
    }

    /// <summary>
    /// Sends only the message type, with no item index.
    /// </summary>
    public void Drop() {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.Drop);
    }
}
