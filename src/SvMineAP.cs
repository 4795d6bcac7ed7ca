/*
 * Arms 2 seconds after Initialize, then detonates when a collider belonging to a player enters its
 * trigger.
 */
using UnityEngine;

public class SvMineAP : SvExplosion
{
    float activateTime;

    public override void Initialize()
    {
        activateTime = Time.time + 2f;

        base.Initialize();
    }

    protected void OnTriggerEnter(Collider collider)
    {
        if (isActiveAndEnabled && Time.time >= activateTime && collider.GetComponentInParent<ShPlayer>())
        {
            physical.Destroy();
        }
    }
}
