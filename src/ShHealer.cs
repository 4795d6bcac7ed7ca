/*
 * Heals, and optionally revives, the player the holder aims at, with the effects applied in
 * HitEffect. A knocked-out target is set recovering. A conscious target hit by a reviving item
 * takes 1 damage instead of being healed.
 */
using UnityEngine;

public class ShHealer : ShHitscan
{
    public bool canRevive;
    public float healAmount;

    // Determines if the item will create a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        if (base.HitCheck(ref hit))
        {
            // Only hits on a collider under a ShPlayer count.
            return hit.collider.GetComponentInParent<ShPlayer>();
        }
        return false;
    }

    // Activates on a successful hit with an item.
    public override void HitEffect(ShEntity hitTarget, ShPlayer source, Collider collider)
    {
        ShPlayer shPlayer = hitTarget as ShPlayer;
        if (shPlayer && !shPlayer.IsDead())
        {
            if (canRevive)
            {
                // A revived target falls through to the heal below in the same use.
                if (shPlayer.GetStanceIndex() == StanceIndex.KnockedOut)
                {
                    shPlayer.StartCoroutine(shPlayer.svPlayer.Recover());
                    if (player.job is Paramedic)
                    {
                        player.svPlayer.Reward(3, 250);
                    }
                }
                else
                {
                    shPlayer.svPlayer.Damage(damageIndex, 1f, player, collider);
                    return;
                }
            }
            // Healing is skipped at full health, so no ammo is spent and no reward is given.
            if (shPlayer.health < shPlayer.maxStat)
            {
                shPlayer.svPlayer.Heal(healAmount);
                if (ammoItem)
                {
                    // One unit of ammoItem is used per heal.
                    player.TransferItem(DeltaInv.RemoveFromMe, ammoItem.index, 1, true);
                }
                if (player.job is Paramedic)
                {
                    player.svPlayer.Reward(2, 100);
                }
            }
        }
    }
}
