using UnityEngine;

public class ShExtinguisher : ShHitscan
{
    [SerializeField] protected float effectiveness;

    // Determines if the item will create a hit.
    public override bool HitCheck(ref RaycastHit hit)
    {
        if (base.HitCheck(ref hit))
        {
            return hit.transform.CompareTag(ShManager.fireTag);
        }
        return false;
    }

    // Activates on a successful hit with an item.
    public override void HitEffect(ShEntity hitTarget, ShPlayer source, Collider collider)
    {
        ShDestroyable destroyable = hitTarget as ShDestroyable;
        if (destroyable)
        {
            destroyable.svDestroyable.Damage(DamageIndex.Null, effectiveness, null, null);
            if (player.job is Firefighter)
            {
                player.svPlayer.Reward(1, 25);
            }
        }
    }
}
