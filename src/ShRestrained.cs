/*
 * Each use by a restrained player rolls a server-side chance, and success asks the server to free
 * that player.
 */
using UnityEngine;

/* Shared Restrained version */
public class ShRestrained : ShUsable {
    public ShRestrained otherRestrained;
    public ShRestraint restraint;

    public override bool HitCheck (ref RaycastHit hit) {
        return manager.isServer && Random.value < 0.015f; //1.5% chance to break free
    }

    protected override void HitComplete(RaycastHit hit) {
        if (manager.isServer) 
            player.svPlayer.SvFree(player.ID);
    }
}
