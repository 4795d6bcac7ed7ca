/*
 * A list button naming one requestable item, with a single always-offered Request action.
 */
using UnityEngine;
using UnityEngine.UI;

// Lists an item that can be requested (RequestItemInfo), with a Request action.
public class ClRequestItemButton : ClButton {
    [SerializeField]
    Text itemLabel;
    RequestItemInfo requestItemInfo;

    public override void RefreshActions() {
        actions.Add(new Action("Request", TrueTest, RequestAction));
    }

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        requestItemInfo = (RequestItemInfo)buttonInfo;
        itemLabel.text = requestItemInfo.requestItem.item.itemName;
    }

    void RequestAction() {
        // The request goes through the item's own RequestAdd; this button sends nothing itself.
        requestItemInfo.requestItem.RequestAdd();
    }
}
