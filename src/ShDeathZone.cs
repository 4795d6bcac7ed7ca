/*
 * Shared death zone whose radius resets to 1500 on enable and shrinks by 5 units per second, with
 * the zone scaled to match on x and z. Once the radius goes below zero it is clamped to zero and
 * its renderers are hidden.
 */
using UnityEngine;

public class ShDeathZone : ShEntity
{
    [System.NonSerialized]
    public float radius;

    protected void OnEnable()
    {
        radius = 1500;
    }

    protected void FixedUpdate()
    {
        if (radius > 0)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. After 60 seconds the radius is
            // 1200, and the zone is scaled to 1200 on x and z.
            radius -= Time.deltaTime * 5f;
            GetPositionT().localScale = new Vector3(radius, GetPositionT().localScale.y, radius);
        }
        else if (radius < 0)
        {
            radius = 0;

            if (renderers != null)
            {
                foreach (Renderer renderer in renderers)
                {
                    renderer.enabled = false;
                }
            }
        }
    }
}
