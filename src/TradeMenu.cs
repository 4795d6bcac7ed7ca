/*
 * Lists both sides of a trade and sends the local player's trade actions to the server over the
 * reliable channel. The local offer shows as usable buttons and the partner's as disabled ones.
 * ConfirmTrade, UnlockButtons and LockButtons each change a flag and then call Refill.
 */
using UnityEngine;
using UnityEngine.UI;

// A trade with another player: the tradeInventoryMenu prefab's menu. Own offer first, then the partner's.
public class TradeMenu : InventoryMenu {
    [SerializeField]
    Button confirmButton;
    [SerializeField]
    Button finalizeButton;
    bool otherConfirmed, finalized;

    /// <summary>
    /// When item is missing, every entry is listed; otherwise only entries whose key equals
    /// item.index.
    /// </summary>
    protected override void FillMainItems(ShItem item) {
        foreach (var pair in myPlayer.tradeItems)
            if (!item || pair.Key == item.index)
                CreateButton(new ItemInfo(manager, contentPanel, pair.Value, false, pair.Value.item.sortIndex.ToString(), ButtonType.Others));
        foreach (var pair in myPlayer.otherEntity.tradeItems)
            if (!item || pair.Key == item.index)
                CreateButton(new ItemInfo(manager, contentPanel, pair.Value, false, pair.Value.item.sortIndex.ToString(), ButtonType.Disabled));
        confirmButton.interactable = !myPlayer.lockedTrade;
        // Finalize is enabled only when this side has locked, the partner has confirmed, and
        // LockButtons has not yet run.
        finalizeButton.interactable = myPlayer.lockedTrade && otherConfirmed && !finalized;
    }

    public override void GiveAmount(int index, int amount) {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.TransferTrade, DeltaInv.MeToTrade, index, amount);
    }

    public override void TakeAmount(int index, int amount) {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.TransferTrade, DeltaInv.TradeToMe, index, amount);
    }

    public void ConfirmTrade() {
        myPlayer.lockedTrade = true;
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.ConfirmTrade);
        Refill();
    }

    public void FinalizeTrade() {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.FinalizeTrade);
    }

    public void UnlockButtons(bool confirmed) {
        // The |= keeps otherConfirmed true once set, so a later call with false does not clear it.
        otherConfirmed |= confirmed;
        Refill();
    }

    public void LockButtons() {
        finalized = true;
        Refill();
    }
}
