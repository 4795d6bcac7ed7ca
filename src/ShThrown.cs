/*
 * On the server, launches a thrown object along its forward axis at the configured velocity when
 * it spawns. It also reports collectedItem as the item gathered from it.
 */
using UnityEngine;

public class ShThrown : ShPhysical
{
    public SvThrown svThrown;

    [SerializeField] float velocity;
    [SerializeField] ShItem collectedItem;

    public override void Spawn(Vector3 position, Quaternion rotation, Transform placeT)
    {
        base.Spawn(position, rotation, placeT);
        if (!isActiveAndEnabled) { return; } //Skipped

        if (manager.isServer)
        {
            SetVelocity(GetPositionT().forward * velocity);
        }
    }

    public override ShItem GetCollectedItem()
    {
        return collectedItem;
    }
}
