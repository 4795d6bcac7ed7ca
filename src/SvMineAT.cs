/*
 * Arms 2 seconds after Initialize, then detonates when a collider belonging to a transport enters
 * its trigger.
 */
using UnityEngine;

public class SvMineAT : SvExplosion
{
    float activateTime;

    public override void Initialize()
    {
        activateTime = Time.time + 2f;

        base.Initialize();
    }

    protected void OnTriggerEnter(Collider collider)
    {
        if (isActiveAndEnabled && Time.time >= activateTime && collider.GetComponentInParent<ShTransport>())
        {
            physical.Destroy();
        }
    }
}
