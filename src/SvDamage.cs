/*
 * Server side of a damaging entity: once per second it deals 15 damage to every player within the
 * serialized radius, then removes the entity if it is underwater.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SvDamage : SvDestroyable
{
    /// <summary>
    /// Damage radius, set per prefab in the inspector.
    /// </summary>
    [SerializeField]
    private float radius;

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(DamageInside());
    }

    private IEnumerator DamageInside()
    {
        WaitForSeconds delay = new WaitForSeconds(1f); // 1 Second intervals.

        while (true)
        {
            yield return delay;

            // Go through players within the radius of the fire and damage them!
            foreach(ShPlayer player in this.GetLocalInRange<ShPlayer>(radius))
            {
                player.svMovable.Damage(DamageIndex.Null, 15f, null, null);
            }

            // The underwater check runs after the damage pass, so players in range are still hit
            // on the tick the entity is removed.
            if (entity.IsUnderwater()) // Removes a fire if it is underwater.
            {
                entity.Destroy();
            }
        }
    }
}
