/*
 * Adds fixed-wing flight forces on top of the base transport control. It applies thrust by move
 * mode, steering torque scaled by forward speed, a torque that aligns the nose with the velocity,
 * and lift that depends on angle of attack.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class ShAirplane : ShAircraft {

    private float liftStrength;

    [SerializeField]
    private float thrustStrength;
    [SerializeField]
    private float turnStrength;
    [SerializeField]
    private float criticalAngle;

    public override void Initialize() {

        base.Initialize();
        // Lift strength is 7 times gravity's magnitude; at 9.81 that is about 68.7.
        liftStrength = -Physics.gravity.y * 7.0f;
    }

    protected override void MoveControlled(ShPlayer driver) {

        // The base call sets normalizedVelocity, which the steering and lift below read, so it
        // must run first.
        base.MoveControlled(driver);

        float thrust;

        if (driver.mode == MoveMode.Fast)
            thrust = thrustStrength;
        else if (driver.mode == MoveMode.Slow)
            thrust = -0.5f * thrustStrength;
        else
            thrust = 0.0f;

        positionRB.AddRelativeForce(thrust * Vector3.forward, ForceMode.Acceleration);

        // Backward motion clamps to 0, so there is no steering authority and no lift while moving
        // backward.
        float normForwardVelocity = Mathf.Max(0.0f, normalizedVelocity);
        positionRB.AddRelativeTorque(driver.input * turnStrength * normForwardVelocity, ForceMode.Acceleration);

        Vector3 crossVelocity = Vector3.Cross(positionRB.velocity, GetPositionT().forward);
        // The cross product is zero when the nose points along the velocity and grows with
        // sideslip; scaling by its magnitude makes the correcting torque grow with its square.
        positionRB.AddTorque(-crossVelocity * crossVelocity.magnitude * 0.015f, ForceMode.Acceleration);

        float angleOfAttack = Vector3.SignedAngle(GetPositionT().forward, positionRB.velocity, GetPositionT().right);
        float liftCoefficient;

        // With criticalAngle 15, angle 0 gives coefficient 1, angle 5 gives 0.67 and angle 15
        // gives 0; negative angles mirror this around -criticalAngle.
        if (angleOfAttack > 0.0f)
            liftCoefficient = Mathf.Max(Mathf.Abs(criticalAngle - angleOfAttack) / criticalAngle, 0.0f);
        else
            liftCoefficient = Mathf.Max(Mathf.Abs(-criticalAngle - angleOfAttack) / criticalAngle, 0.0f);

        ///lift
        positionRB.AddRelativeForce(liftCoefficient * liftStrength * normForwardVelocity * Vector3.up, ForceMode.Acceleration);
    }
}
