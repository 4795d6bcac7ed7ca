/*
 * Resolves its item from requestableItems on construction, so index must be in range. RequestAdd
 * sends that index to the server on the reliable channel.
 */
using UnityEngine;

public sealed class RequestItem {
    private ShManager manager;
    public int index;
    public ShItem item;

    public RequestItem(ShManager manager, int index) {
        this.manager = manager;
        this.index = index;
        item = manager.requestableItems[index];
    }

    public void RequestAdd() {
        manager.clManager.SendToServer(Channel.Reliable, MessageTypes.RequestAdd, index);
    }
}
