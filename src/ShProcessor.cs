using UnityEngine;
using UMA.CharacterSystem;

public class ShProcessor : ShFurniture {
    [SerializeField] private InventoryItem[] input, output;

    public void Process (ShPlayer player) {
        foreach (InventoryItem item in input) {
            if (player.MyItemCount(item.item.index) < item.count) {
                player.svPlayer.Send(0, Barebones.Networking.Channel.Unsequenced, Barebones.MasterServer.MsgType.chat, "Don't have enough " + item.item.itemName);
                return;
            }
        }

        foreach (InventoryItem item in input) {
            player.TransferItem(2, item.item.index, item.count, true);
        }

        foreach (InventoryItem item in output) {
            player.TransferItem(1, item.item.index, item.count, true);
        }
    }
}
