/*
 * Boat physics that replaces wheel steering with rotating the motor transform. While isUnderwater
 * it adds a righting torque and applies thrust at the motor's position.
 */
using UnityEngine;

public class ShBoat : ShTransport {

    [SerializeField]
    private Transform motorT;

    [SerializeField]
    private float engineFactor;
    [SerializeField]
    private float stabilityFactor;

    protected override void SetSteeringAngle (float angle) {

        // Turns the motor about the hull's up axis; the sign is flipped relative to the requested
        // angle.
        motorT.localRotation = Quaternion.AngleAxis(-angle, GetPositionT().up);
    }

    protected override void Move () {

        base.Move();

        if (isUnderwater) { 

            // The cross product is zero when the hull is upright and grows with tilt, producing a
            // torque that rolls the hull back level.
            Vector3 cross = Vector3.Cross(GetPositionT().up, Vector3.up);
            positionRB.AddTorque(cross * cross.magnitude * stabilityFactor, ForceMode.Acceleration);
        }
    }

    protected override void MoveControlled(ShPlayer driver) {

        base.MoveControlled(driver);

        // absoluteInput comes from the base MoveControlled; thrust needs input above 0.05 and
        // water contact.
        if (isUnderwater && absoluteInput > 0.05f)
            positionRB.AddForceAtPosition(motorT.forward * engineFactor * driver.input.x, motorT.position, ForceMode.Acceleration);
    }
}
