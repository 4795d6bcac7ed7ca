/*
 * Tracks health for damageable entities. Every spawn refills health to maxStat. At zero or below
 * the entity counts as dead and cannot be attacked, and ShDie destroys it by default.
 */
using UnityEngine;

public class ShDestroyable : ShEntity
{
    public SvDestroyable svDestroyable;

    [System.NonSerialized]
    public float health;
    public float maxStat = 20f;

    public virtual void RestoreStats()
    {
        health = maxStat;
    }

    public override void Initialize()
    {
        if (manager.isServer)
            RestoreStats();
        base.Initialize();
    }

    public override bool IsAttackable(ShPlayer attacker)
    {
        return base.IsAttackable(attacker) && !IsDead();
    }

    //Lethal
    public bool IsDead()
    {
        return health <= 0;
    }

    public virtual void ShDie()
    {
        Destroy();
    }

    public override void Spawn(Vector3 position, Quaternion rotation, Transform placeT)
    {
        RestoreStats();

        base.Spawn(position, rotation, placeT);
        if (!isActiveAndEnabled) { return; } //Skipped
    }
}
