/*
 * Shared state and behaviour of transports used by both client and server. It holds the seats and
 * riders (seat 0 is the driver), owner, state byte, weapons and steering. MoveControlled fills
 * forward velocity, input and limit fields that subclass overrides read after calling base.
 * Initialize must allocate riders before any seat logic runs.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public abstract class ShTransport : ShMovable {

    public ClTransport clTransport;
    public SvTransport svTransport;

    public Transform exitTransform;
    public WheelCollider[] wheels;
    [SerializeField]
    protected int steeringCount = 2;

    /// <summary>
    /// Values used: Buy needs 2, Lock/Unlock switch between 0 and 1, and purchase sets 1.
    /// </summary>
    public byte state;
    
    [System.NonSerialized]
    public ShPlayer owner;
    [System.NonSerialized]
    public ShPlayer[] riders;

    public Transform[] seats;

    public float maxSteeringAngle = 45.0f;
    public float minSteeringAngle = 20.0f;

    [System.NonSerialized]
    public Vector3 frontOffset;

    [SerializeField]
    protected Weapon[] weapons;
    [SerializeField]
    protected float fireDelay;
    private float nextFire;

    [SerializeField]
    private AudioSource fireSound;

    protected float normalizedVelocity;
    protected float forwardVelocity;
    protected float limit;
    protected float absoluteInput;

    public override void Initialize () {
        
        // Allocated before base.Initialize so that seat data exists from the start.
        riders = new ShPlayer[seats.Length];
        base.Initialize();

        // Requires mainCollider to be a BoxCollider.
        BoxCollider boxCollider = mainCollider as BoxCollider;

        frontOffset.x = 0.0f;
        frontOffset.y = 2.0f;
        // Sits 0.5 inside the front face; for center z 0 and size z 4 the offset is 1.5, with 2
        // units of height.
        frontOffset.z = boxCollider.center.z + boxCollider.size.z * 0.5f - 0.5f;
    }

    public override void Spawn (Vector3 position, Quaternion rotation, Transform placeT) {

        base.Spawn(position, rotation, placeT);

        if (!isActiveAndEnabled)
            return;

        // Hazard checks run only on the server and only for an active transport.
        if (manager.isServer)
            StartCoroutine(svTransport.CheckHazardDamage());
    }
    
    public override void Destroy () {

        // Unregisters from the owner's list before base destruction.
        if (owner)
            owner.ownedTransports.Remove(this);

        base.Destroy();
    }

    public bool HasWeapons() {
        return weapons.Length > 0;
    }

    public bool Fire() {

        // Rate-limited: with fireDelay 0.5 the next shot is allowed half a second later. Returns
        // true whenever firing is allowed, on server and client alike.
        if (Time.time > nextFire) {

            nextFire = Time.time + fireDelay;

            if (manager.isServer) { 

                for (int i = 0; i < weapons.Length; i++) {

                    Weapon weapon = weapons[i];

                    // The server spawns one projectile per weapon at the weapon's pose and credits
                    // it to the driver, so a driver must be present.
                    ShThrown thrown = manager.svManager.AddNewEntity(
                        weapon.weaponPrefab, GetPlace(), weapon.transform.position, weapon.transform.rotation) as ShThrown;
                    
                    ShPlayer player = ActiveController();
                    thrown.svThrown.thrower = player;
                    player.svPlayer.thrown.Add(thrown);
                }
            }
            else {

                // Clients only play sound and muzzle particles.
                fireSound.Play();

                for (int i = 0; i < weapons.Length; i++)
                    weapons[i].particles.Play();
            }

            return true;
        }

        return false;
    }

    protected virtual void SetSteeringAngle (float angle) {

        // Only the first steeringCount wheels steer (2 by default).
        for (int i = 0; i < steeringCount; i++)
            wheels[i].steerAngle = angle;
    }

    public override void ResetInputs() {
        SetSteeringAngle(0.0f);
    }

    /// <summary> Returns max speed accounting for active driver. </summary>
    public override float GetSpeedLimit() {

        float speedLimit = maxSpeed;

        ShPlayer driver = ActiveController();

        if (driver) {

            // With maxSpeed 20 and slowInput 0.5 the limit is 10.
            if (driver.mode == MoveMode.Slow)
                speedLimit *= driver.slowInput;
            else if (driver.mode == MoveMode.Fast)
                speedLimit *= driver.fastInput;
        }

        return speedLimit;
    }

    public bool EmptyPassenger(out byte seatID) {
        
        // Starts at 1 to skip the driver seat and returns the lowest free passenger seat.
        for (byte i = 1; i < seats.Length; i++) {

            if (!riders[i]) {
                seatID = i;
                return true;
            }
        }

        seatID = 0;
        return false;
    }

    public override void CleanUp () {
        
        base.CleanUp();

        if (manager.isServer) { 

            // The server ejects every rider and resets AI for riders it simulates.
            for (int i = 0; i < riders.Length; i++) {

                ShPlayer player = riders[i];

                if (player) {

                    player.svPlayer.SvExitTransport();

                    if (player.svPlayer.IsServerside())
                        player.svPlayer.ResetAI();
                }
            }
        }
    }

    public override void Reset(Vector3 position, Quaternion rotation, Transform placeT) {

        base.Reset(position, rotation, placeT);

        if (manager.isServer)
            svTransport.thrower = null;
    }

    public override ShPlayer ActiveController () { 
        return riders[0];
    }

    ///// controlled loop is performed by active play in active scene

    protected override void MoveControlled(ShPlayer driver) {

        // Forward speed in local space, and the same speed as a fraction of maxSpeed.
        forwardVelocity = GetPositionT().InverseTransformDirection(positionRB.velocity).z;
        normalizedVelocity = forwardVelocity / maxSpeed;

        // Reversing caps the limit at minus half of maxSpeed, which keeps the steering ratio below
        // positive.
        if (driver.input.x < 0.0f) {
            absoluteInput = -driver.input.x;
            limit = -0.5f * maxSpeed;
        }
        else {
            absoluteInput = driver.input.x;
            limit = maxSpeed;
        }

        // Steering shrinks from maxSteeringAngle to minSteeringAngle as speed nears the limit:
        // with 45/20, speed 10 and limit 20 the ratio is 0.5, giving 32.5 degrees times -input.z.
        // Lerp clamps the ratio to 0–1.
        if (driver.mode == MoveMode.Slow)
            limit *= driver.slowInput;
        else if (driver.mode == MoveMode.Fast)
            limit *= driver.fastInput;

        ///wheel turn
        SetSteeringAngle(Mathf.Lerp(maxSteeringAngle, minSteeringAngle, forwardVelocity / limit) * -driver.input.z);
    }

    public override void DestroyExtras() {

        // Removes the client lights and engine objects and clears their references.
        Destroy(clTransport.lightsObject);
        clTransport.lightsObject = null;

        Destroy(clTransport.engineTransform.gameObject);
        clTransport.engineTransform = null;

        base.DestroyExtras();
    }
}
