using System;

// The player's own inventory: the equipmentInventoryMenu prefab's menu.
public class EquipmentMenu : InventoryMenu {
    protected override void FillMainItems(ShItem item) {
        throw new NotImplementedException();
    }
}
