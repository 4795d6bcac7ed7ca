using UnityEngine;

public class ClGun : ClWeapon
{
    [SerializeField] protected ShGun gun;

    // Determines if a clEntity can zoom.
    protected override bool CanZoom()
    {
        return !gun.reloading && base.CanZoom();
    }
}
