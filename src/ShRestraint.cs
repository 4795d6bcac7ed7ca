/*
 * Restrains the player the holder aims at and consumes one ammoItem per use. Restraining a
 * law-enforcement target with no wanted level adds an Obstruction crime to the holder. Otherwise,
 * a serverside Police holder has the target queued for jail.
 */
using UnityEngine;

public class ShRestraint : ShHitscan
{
    [SerializeField] private ShRestrained restrained;

    // Determines if the item will create a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        if (base.HitCheck(ref hit))
        {
            ShPlayer shPlayer = hit.collider.GetComponentInParent<ShPlayer>();
            // Players who are already restrained cannot be targeted again.
            return shPlayer && !shPlayer.IsRestrained();
        }
        return false;
    }

    // Activates on a successful hit with an item.
    public override void HitEffect(ShEntity hitTarget, ShPlayer source, Collider collider)
    {
        ShPlayer target = hitTarget as ShPlayer;
        // Non-players and dead players are ignored, so no ammo is spent on them.
        if (!target || target.IsDead())
        {
            return;
        }
        player.TransferItem(DeltaInv.RemoveFromMe, ammoItem.index, 1, true);
        target.svPlayer.Restrain(restrained);
        if (target.job.info.groupIndex == GroupIndex.LawEnforcement &&
            target.wantedLevel == 0)
        {
            player.svPlayer.SvAddCrime(CrimeIndex.Obstruction, target);
        }
        else if (player.svPlayer.IsServerside() && player.job is Police)
        {
            target.svPlayer.DelayPlaceInJailCaller(player);
        }
    }
}
