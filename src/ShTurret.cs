/*
 * After normal vehicle movement each physics step, turns the turret to the controller's body
 * rotation and copies the controller's rotation transform onto the barrel.
 */
using UnityEngine;

public class ShTurret : ShVehicle
{
    public Transform turretT;
    public Transform barrelT;

    protected override void Move()
    {
        base.Move();

        ShPlayer driver = ActiveController();
        if (driver)
        {
            turretT.rotation = driver.GetPositionT().rotation;
            barrelT.localRotation = driver.GetRotationT().localRotation;
        }
    }
}
