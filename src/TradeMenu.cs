using System;

// A trade with another player: the tradeInventoryMenu prefab's menu.
public class TradeMenu : InventoryMenu {
    protected override void FillMainItems(ShItem item) {
        throw new NotImplementedException();
    }
}
