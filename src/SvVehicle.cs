/*
 * Drives an AI vehicle toward its next waypoint by setting its driver's throttle and steering.
 * MoveTo finds a signed steering angle and then picks a target speed. It reverses when the point
 * is far off the nose, slows when IsBlocked sees a stop light, busy junction or obstacle, eases
 * off before sharp turns, and feeds a proportional throttle to TrySetInput.
 */
using UnityEngine;

public class SvVehicle : SvTransport
{
    public ShVehicle vehicle;

    /// <summary>
    /// Both the obstacle look-ahead range and the distance over which the car slows before a
    /// waypoint.
    /// </summary>
    float brakeDistance = 25f;

    bool IsBlocked(out RaycastHit raycastHit)
    {
        Transform carT = vehicle.GetPositionT();
        // Casts from the front offset along the driver's facing, on layers 1, 9 and 10, within
        // brakeDistance.
        if (Physics.Raycast(carT.TransformPoint(vehicle.frontOffset), vehicle.ActiveController().GetRotationT().forward, out raycastHit, brakeDistance, MaskIndex.entityJunctionMask))
        {
            if (raycastHit.transform.CompareTag("Intersection"))
            {
                // True when the car points more than 60 degrees away from world z, in either
                // direction.
                bool isLongitudinalRoad = Mathf.Abs(Vector3.Dot(carT.forward, Vector3.forward)) < 0.5f;

                return vehicle.manager.GetIntersectionColor(isLongitudinalRoad) != LightColor.Green;
            }
            else if (raycastHit.transform.CompareTag("Junction"))
            {
                // Blocks only when the car faces 120 degrees or more against the junction's
                // forward and the manager reports traffic there.
                return Vector3.Dot(carT.forward, raycastHit.transform.forward) <= -0.5f && vehicle.manager.HasTraffic(raycastHit.transform);
            }
            else
            {
                ShTransport car = raycastHit.collider.GetComponent<ShTransport>();
                if (car)
                {                       
                    if (car.ActiveController())
                    {
                        return true;
                    }
                    else
                    {
                        // An uncontrolled car in the path is respawned instead of blocking, and
                        // the method then returns false.
                        car.svTransport.Respawn();
                    }
                } 
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected override void MoveTo(Vector3 next, Vector3 nextNext)
    {
        ShPlayer driver = vehicle.ActiveController();
        driver.svPlayer.LookAt(next - vehicle.GetPosition());
        
        Vector3 forwardVector = vehicle.GetPositionT().forward;
        Vector3 nextVector = (next - vehicle.GetPosition());
        float angle = Vector3.Angle(forwardVector, nextVector);
        Vector3 cross = Vector3.Cross(forwardVector, nextVector);

        float targetSpeed;

        // A waypoint more than 80 degrees off the nose is approached by reversing at full steering
        // lock.
        if (angle > 80f)
        {
            targetSpeed = -vehicle.GetSpeedLimit();

            if (cross.y > 0)
            {
                angle = vehicle.maxSteeringAngle;
            }
            else
            {
                angle = -vehicle.maxSteeringAngle;
            }
        }
        else
        {
            if (cross.y > 0)
            {
                // A point on the +x side, where cross.y is positive, gets a negative angle here;
                // the reverse branch uses the opposite sign.
                angle = -angle;
            }

            angle = Mathf.Clamp(angle, -vehicle.maxSteeringAngle, vehicle.maxSteeringAngle);

            float distanceToNext = Vector3.Distance(next, vehicle.GetPositionT().TransformPoint(vehicle.frontOffset));
            
            RaycastHit raycastHit;
            if (!vehicle.ActiveController().svPlayer.targetEntity && IsBlocked(out raycastHit))
            {
                // Speed scales with the gap beyond 5 m: a hit at 15 m gives 10/25 = 0.4 of the
                // limit, and under 5 m the target turns negative.
                targetSpeed = (raycastHit.distance - 5) / brakeDistance * vehicle.GetSpeedLimit();
            }
            else if (distanceToNext < brakeDistance)
            {
                float steerFactor = Vector3.Angle(nextNext - next, vehicle.GetPositionT().forward) / vehicle.maxSteeringAngle;
                steerFactor = Mathf.Clamp(steerFactor, 0f, .95f);
                // At 10 m from the point with steerFactor 0.5, speed is 1 − 0.6 × 0.5 = 0.7 of the
                // limit. The 0.95 cap keeps at least 5% at the point.
                targetSpeed = (1 - (brakeDistance - distanceToNext) / brakeDistance * steerFactor) * vehicle.GetSpeedLimit();
            }
            else
            {
                targetSpeed = vehicle.GetSpeedLimit();
            }
        }

        // Forward speed in the car's own frame, negative when rolling backwards.
        float currentSpeed = vehicle.GetPositionT().InverseTransformDirection(vehicle.positionRB.velocity).z;

        // Throttle is half the speed error clamped to ±1, so 4 m/s short gives full throttle.
        // Steering divides an angle already within ±maxSteeringAngle.
        driver.TrySetInput(Mathf.Clamp(0.5f * (targetSpeed - currentSpeed), -1f, 1f), angle / vehicle.maxSteeringAngle);
    }
}
