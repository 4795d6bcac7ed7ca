/*
 * Seeds place like other placeables but only on grass-tagged surfaces. The server spawns the plant
 * after a growTime delay instead of immediately.
 */
using UnityEngine;

/* Shared Seed version */
public class ShSeed : ShPlaceable {
    [SerializeField] float growTime;

    public override bool CanPlace () {
        return base.CanPlace() && hitPoint.transform.CompareTag(ShManager.grassTag);
    }
    protected override void HitComplete(RaycastHit hit) {
        if (ValidPlacement()) {
            manager.svManager.AddNewEntityDelay(placeableEntity, player.GetPlace(), hit.point, Quaternion.LookRotation(-player.GetPositionT().forward), false, growTime);
            RemoveAmmo(true);
        }
    }
}
