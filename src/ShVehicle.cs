/*
 * Turns a driver's throttle input into wheel motor and brake torque. Initialize scales both
 * strengths by the mass each wheel carries. MoveControlled then brakes when input opposes motion,
 * drives with torque that fades toward the limit, or applies a speed-dependent brake near zero
 * input. ResetInputs holds a parking brake when no one controls the vehicle.
 */
using UnityEngine;

public class ShVehicle : ShTransport
{
    public ClVehicle clVehicle;

    float engineStrength;
    float brakeStrength;

    [SerializeField]
    float engineFactor = 1f;
    [SerializeField]
    float brakeFactor = 1f;

    public override void Initialize()
    {
        if (wheels.Length > 0)
        {
            // Example: a 1200 kg body on 4 wheels gives 300 per wheel, so engineFactor 1 yields
            // 300 torque. With no wheels both strengths stay 0.
            float wheelMass = positionRB.mass / wheels.Length;

            engineStrength = engineFactor * wheelMass;
            brakeStrength = brakeFactor * wheelMass;
        }

        base.Initialize();
    }

    void SetMotorBrake(float motor, float brake)
    {
        foreach (WheelCollider wheel in wheels)
        {
            wheel.motorTorque = motor;
            wheel.brakeTorque = brake;
        }
    }

    public override void ResetInputs()
    {
        base.ResetInputs();

        if (ActiveController())
        {
            SetMotorBrake(0, 0);
        }
        else
        {
            SetMotorBrake(0, 0.5f * brakeStrength);
        }
    }

    protected override void MoveControlled(ShPlayer driver)
    {
        base.MoveControlled(driver);

        if (absoluteInput > 0.05f)
        {
            float speed = Mathf.Abs(forwardVelocity);

            // Moving faster than 0.1 with input of the opposite sign counts as braking, not
            // reversing.
            if (speed > 0.1f && Mathf.Sign(forwardVelocity) != Mathf.Sign(driver.input.x))
            {
                SetMotorBrake(0, absoluteInput * brakeStrength);
            }
            else
            {
                foreach (WheelCollider wheel in wheels)
                {
                    // The wheel's surface speed, 2πr·rpm/60, is divided by limit. At half the
                    // limit, full input gives half strength; above the limit the torque turns
                    // negative.
                    wheel.motorTorque = driver.input.x * engineStrength * (1 - 2 * Mathf.PI * wheel.radius * wheel.rpm / 60 / limit);
                    wheel.brakeTorque = 0;
                }
            }
        }
        else
        {
            // Coasting brake grows with the square of speed: at half the limit it is 0.5 × 0.25 =
            // 0.125 of brakeStrength.
            SetMotorBrake(0, 0.5f * brakeStrength * Mathf.Pow(forwardVelocity / limit, 2));
        }
    }

    public override void DestroyExtras()
    {
        base.DestroyExtras();

        foreach (Transform wheel in clVehicle.wheelsModels)
        {
            Destroy(wheel.gameObject);
        }

        clVehicle.wheelsModels = null;
    }
}
