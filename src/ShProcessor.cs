/*
 * Turns a recipe of inputs into outputs on the server. It first checks that the player holds every
 * input in the required count, and stops after messaging the first shortfall. Then it removes all
 * inputs and adds all outputs.
 */
using UnityEngine;

public class ShProcessor : ShFurniture {
    [SerializeField] private InventoryItem[] input, output;

    public void Process (ShPlayer player) {
        foreach (InventoryItem item in input) {
            if (player.MyItemCount(item.item.index) < item.count) {
                player.svPlayer.Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "Don't have enough " + item.item.itemName);
                return;
            }
        }

        foreach (InventoryItem item in input) {
            player.TransferItem(DeltaInv.RemoveFromMe, item.item.index, item.count, true);
        }

        foreach (InventoryItem item in output) {
            player.TransferItem(DeltaInv.AddToMe, item.item.index, item.count, true);
        }
    }
}
