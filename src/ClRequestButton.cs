/*
 * A list button for another player's item request: Initialize labels it with the requester and the
 * item, and its two always-offered actions send the requester's ID to the server as an accept or a
 * deny.
 */
using UnityEngine;
using UnityEngine.UI;

// Lists a player's request for an item (RequestInfo), with Accept and Deny actions.
public class ClRequestButton : ClButton {
    [SerializeField]
    Text requestLabel;
    RequestInfo requestInfo;

    public override void RefreshActions() {
        actions.Add(new Action("Accept", TrueTest, AcceptAction));
        actions.Add(new Action("Deny", TrueTest, DenyAction));
    }

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        // The cast throws for any other kind of ButtonInfo.
        requestInfo = (RequestInfo)buttonInfo;
        requestLabel.text = requestInfo.player.username + ": " + requestInfo.requestItem.item.itemName;
    }

    void AcceptAction() {
        requestInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.AcceptRequest, requestInfo.player.ID);
    }

    void DenyAction() {
        requestInfo.manager.clManager.SendToServer(Channel.Reliable, MessageTypes.DenyRequest, requestInfo.player.ID);
    }
}
