/*
 * Adds the siren flag to the vehicle's activation arguments. ClearPath runs while the siren is on
 * and probes ahead four times a second, stopping qualifying drivers in the way.
 */
using UnityEngine;
using System.Collections;

public class SvEmergencyVehicle : SvVehicle
{
    public ShEmergencyVehicle emergencyVehicle;

    protected override void ActivateParameters()
    {
        if (activateArgs == null)
        {
            // Ten slots are allocated before the base call, so SvPhysical's null check, which
            // would allocate only six, is skipped.
            activateArgs = new object[10];
        }

        activateArgs[9] = emergencyVehicle.siren;

        base.ActivateParameters();
    }

    public IEnumerator ClearPath()
    {
        WaitForSeconds delay = new WaitForSeconds(1f / 4f);
        while (emergencyVehicle.siren)
        {
            RaycastHit raycastHit;
            // Probes 50 m ahead from the front offset, limited to layer 10.
            if (Physics.Raycast(emergencyVehicle.GetPositionT().TransformPoint(vehicle.frontOffset), emergencyVehicle.GetPositionT().forward, out raycastHit, 50f, MaskIndex.physicalMask))
            {
                ShTransport otherCar = raycastHit.collider.GetComponent<ShTransport>();
                if (otherCar)
                {
                    ShPlayer driver = otherCar.ActiveController();
                    // Only drivers whose svPlayer is IsServerside, has no targetEntity and is not
                    // already in PullOver are switched to PullOver.
                    if (driver && driver.svPlayer.IsServerside() && !driver.svPlayer.targetEntity && driver.svPlayer.currentState.index != StateIndex.PullOver)
                    {
                        driver.svPlayer.SetState(StateIndex.PullOver);
                    }
                }
            }
            yield return delay;
        }
    }
}
