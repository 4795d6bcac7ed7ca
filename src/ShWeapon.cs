/*
 * Damages living destroyable targets hit by the holder's ray by the damage amount.
 */
using UnityEngine;

public class ShWeapon : ShHitscan
{
    public float damage;

    // Determines if the item will create a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        if (base.HitCheck(ref hit))
        {
            // Only hits on a movable count, and clients show the hit effect right away.
            ShMovable shMovable = hit.collider.GetComponentInParent<ShMovable>();
            if (shMovable)
            {
                if (manager.isClient)
                {
                    shMovable.clMovable.PlayHitEffect(hit, true);
                }
                return true;
            }
        }
        return false;
    }

    // Activates on a successful hit with an item.
    public override void HitEffect(ShEntity hitTarget, ShPlayer source, Collider collider)
    {
        if (hitTarget is ShDestroyable && !((ShDestroyable)hitTarget).IsDead())
        {
            ((ShDestroyable)hitTarget).svDestroyable.Damage(damageIndex, damage, player, collider);
        }
    }
}
