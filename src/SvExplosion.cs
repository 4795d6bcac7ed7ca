/*
 * On destruction, deals damage within range credited to the thrower, then runs base cleanup.
 */
using UnityEngine;

public class SvExplosion : SvThrown
{
    [SerializeField]
    protected float damage;
    [SerializeField]
    protected float range;

    public override void Destroy()
    {
        ExplosionDamage(range, damage, thrower);

        base.Destroy();
    }
}
