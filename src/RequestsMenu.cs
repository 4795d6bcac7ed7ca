/*
 * Lists the requests held by the local player, with one button per requesting player and the item
 * it asked for.
 */
using System.Collections.Generic;

public class RequestsMenu : ListMenu {
    public override void FillButtons(object[] args) {
        foreach (KeyValuePair<ShPlayer, RequestItem> request in manager.clManager.myPlayer.requests) {
            CreateButton(new RequestInfo(manager, contentPanel, request.Key, request.Value));
        }
    }
}
