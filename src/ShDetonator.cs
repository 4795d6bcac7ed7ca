/*
 * Lets the holder destroy every ShCharge in the player's thrown list when the item is used, on the
 * server only, with no raycast target needed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShDetonator : ShUsable
{
    // Determines if the item will create a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        // No target is needed, so every use counts as a hit.
        return true;
    }

    // Activates when the item is used.
    protected override void HitComplete(RaycastHit hit)
    {
        if (manager.isServer)
        {
            // Charges are gathered first so that the loop over thrown ends before any Destroy call
            // runs.
            List<ShThrown> thrown = new List<ShThrown>();
            foreach (ShThrown each in player.svPlayer.thrown)
            {
                if (each is ShCharge)
                {
                    thrown.Add(each);
                }
            }
            foreach (ShThrown each in thrown)
            {
                each.Destroy();
            }
            thrown.Clear();
            thrown = null;
        }
    }
}
