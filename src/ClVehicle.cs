/*
 * Layers wheel visuals and skid audio over the transport engine effects. Each frame it copies
 * every WheelCollider pose onto its model and sets skid volume from the total slip.
 */
using UnityEngine;

public class ClVehicle : ClTransport {

    [SerializeField]
    protected ShVehicle vehicle;

    public Transform[] wheelsModels;
    public AudioSource skidSound;

    private float slipThreshold;


    public override void Initialize() {

        // The threshold scales with rigidbody mass; a mass of 1000 gives 10000.
        slipThreshold = 10.0f * vehicle.positionRB.mass;
        base.Initialize();
    }

    public override void MoveOn() {

        if (!skidSound.isPlaying)
            skidSound.Play();

        Vector3 position;
        Quaternion rotation;

        float friction = 0.0f;

        // wheelsModels is indexed in step with vehicle.wheels, so it needs at least as many
        // entries.
        for (int i = 0; i < vehicle.wheels.Length; i++) {

            WheelCollider wheel = vehicle.wheels[i];
            
            // Only grounded wheels add to the total: |forward slip| + |sideways slip|, times the
            // wheel's contact force.
            if(wheel.GetGroundHit(out WheelHit groundHit))
                friction += (Mathf.Abs(groundHit.forwardSlip) + Mathf.Abs(groundHit.sidewaysSlip)) * groundHit.force;

            wheel.GetWorldPose(out position, out rotation);

            wheelsModels[i].position = position;
            wheelsModels[i].rotation = rotation;
        }

        if (friction > slipThreshold) {
            skidSound.mute = false;
            // Volume grows by 0.0001 per unit above the threshold, so 5000 over gives 0.5; below
            // the threshold the sound stays playing but muted.
            skidSound.volume = 0.0001f * (friction - slipThreshold);
        }
        else
            skidSound.mute = true;

        base.MoveOn();
    }

    public override void MoveOff() {

        if (skidSound.isPlaying)
            skidSound.Stop();

        base.MoveOff();
    }
}
