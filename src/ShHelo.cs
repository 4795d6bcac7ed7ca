/*
 * Helicopter physics: mode-scaled vertical thrust, cyclic torque from input and a torque that
 * grows with drift across the rotor plane. A rotor strike bounces the craft, and on the server it
 * damages whatever was struck, or the helicopter itself.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ShHelo : ShAircraft {

    [SerializeField]
    private BoxCollider rotorCollider;

    private float collectiveStrength;

    [SerializeField]
    private float cyclicStrength;

    public override void Initialize () {

        base.Initialize();
        // Collective strength is one unit below gravity's magnitude (8.81 at 9.81), so unscaled
        // thrust is slightly less than gravity's pull.
        collectiveStrength = -Physics.gravity.y - 1.0f;
    }

    protected override void MoveControlled (ShPlayer driver) {

        base.MoveControlled(driver);

        //heli
        float thrust = collectiveStrength;

        // Slow and Fast modes scale thrust by the driver's slowInput or fastInput.
        if (driver.mode == MoveMode.Slow)
            thrust *= driver.slowInput;
        else if (driver.mode == MoveMode.Fast)
            thrust *= driver.fastInput;

        positionRB.AddRelativeForce(thrust * Vector3.up, ForceMode.Acceleration);
        positionRB.AddRelativeTorque(driver.input * cyclicStrength, ForceMode.Acceleration);

        // Velocity projected onto the rotor plane, crossed with the nose; torque scales with the
        // square of that drift.
        Vector3 planar = Vector3.ProjectOnPlane(positionRB.velocity, GetPositionT().up);
        Vector3 cross = Vector3.Cross(GetPositionT().forward, planar);
        positionRB.AddTorque(cross * cross.magnitude * 0.005f, ForceMode.Acceleration);
    }

    protected void OnCollisionEnter (Collision collision) {

        if (!isActiveAndEnabled)
            return;
        
        // Reacts only while there is a driver and the first contact point belongs to the rotor
        // collider.
        if (!ActiveController() || collision.contacts[0].thisCollider != rotorCollider)
            return;

        // Gives an immediate 0.25 velocity change along the contact normal at the contact point.
        positionRB.AddForceAtPosition(collision.contacts[0].normal * 0.25f,
            collision.contacts[0].point, ForceMode.VelocityChange);

        if (manager.isServer) { 

            ShDestroyable destroyable;

            // A struck ShDestroyable takes 400 collision damage credited to the driver; anything
            // else makes the helicopter take 400 with no attacker.
            if (destroyable = collision.collider.GetComponent<ShDestroyable>())
                destroyable.svDestroyable.Damage(DamageIndex.Collision, 400f, ActiveController(), null);
            else
                svDestroyable.Damage(DamageIndex.Collision, 400f, null, null);
        }
    }
}
