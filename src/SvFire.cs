/*
 * Keeps a server-wide fire count and makes each fire spread. On a fixed delay, it casts a ray in a
 * random direction from above the fire and spawns a new fire where the ray hits. The count rises
 * on enable and falls on Destroy, but never below zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Server side script for a fire.
public class SvFire : SvDamage
{
    protected override void OnEnable()
    {
        base.OnEnable();
        svManager.fireCount++;
        StartCoroutine(SpawnFires());
    }

    public override void Destroy()
    {
        // The guard keeps the count from going negative if more fires are destroyed than were
        // counted.
        if (svManager.fireCount > 0)
        {
            svManager.fireCount--;
        }

        base.Destroy();
    }

    private IEnumerator SpawnFires()
    {
        // The delay is fixed once per fire, from the count after this fire was added plus 5
        // seconds. If this fire brings the count to 4, it spreads every 9 seconds.
        WaitForSeconds delay = new WaitForSeconds(svManager.fireCount + 5);

        while (true)
        {
            yield return delay;

            // The ray starts 6 units above the fire, reaches up to 12 units and tests layer mask
            // 1, meaning layer 0 only. A miss spawns nothing that tick.
            if (Physics.Raycast(
                entity.GetPosition() + Vector3.up * 6f,
                Random.onUnitSphere, out RaycastHit hit, 12f, MaskIndex.defaultMask))
            {
                svManager.AddNewEntity(
                    entity.manager.firePrefab, entity.GetPlace(),
                    hit.point, Quaternion.identity);
            }
        }
    }
}
