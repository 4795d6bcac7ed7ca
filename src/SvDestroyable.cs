/*
 * Changes a destroyable's health. Damage is ignored once dead and calls ShDie exactly once, on the
 * hit that reaches zero. Heal caps at maxStat and never revives.
 */
using UnityEngine;

public class SvDestroyable : SvEntity
{
    public ShDestroyable destroyable;

    //Lethal
    public virtual void Damage(DamageIndex type, float amount, ShPlayer attacker, Collider collider)
    {
        if (destroyable.IsDead()) { return; }

        destroyable.health -= amount;

        if (destroyable.health <= 0)
        {
            destroyable.ShDie();
        }
    }

    public virtual void Heal(float amount)
    {
        if (!destroyable.IsDead())
        {
            destroyable.health = Mathf.Min(destroyable.health + amount, destroyable.maxStat);
        }
    }
}
