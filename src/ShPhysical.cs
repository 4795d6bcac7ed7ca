/*
 * Gives entities a rigidbody with buoyancy and a range limit. FixedUpdate calls Move every physics
 * step. On the server, anything farther than 4000 units from the origin is sent back through
 * svPhysical.ResetOriginal. Crossing the waterline flips isUnderwater and swaps drag, but only
 * where IsSimulated is true: on the server or for the main player's controlled object. Initialize
 * records the drag values that SetUnderwater restores on surfacing.
 */
using UnityEngine;

public class ShPhysical : ShDestroyable
{
    public ClPhysical clPhysical;
    public SvPhysical svPhysical;

    public Rigidbody positionRB;

    [System.NonSerialized]
    public float originalDrag;
    [System.NonSerialized]
    public float originalAngularDrag;
    [System.NonSerialized]
    public bool isUnderwater;
    [SerializeField]
    float waterDrag = 2f;

    [System.NonSerialized]
    public float sendRate = 5f;
    /// <summary>
    /// Kept squared so Move compares it with sqrMagnitude without a square root.
    /// </summary>
    float squareDistance = 4000f * 4000f;

    protected void FixedUpdate()
    {
        Move();
    }

    public void SetVelocity(Vector3 velocity)
    {
        positionRB.velocity = velocity;
    }

    public void SetAngularVelocity(Vector3 velocity)
    {
        positionRB.angularVelocity = velocity;
    }

    public bool IsSimulated()
    {
        if (manager.isServer) { return true; }

        ShPlayer controller = ActiveController();
        return controller && controller.clPlayer.isMain;
    }

    protected virtual void SetUnderwater()
    {
        if (IsSimulated())
        {
            if (isUnderwater)
            {
                positionRB.drag = waterDrag;
                positionRB.angularDrag = waterDrag;
            }
            else
            {
                positionRB.drag = originalDrag;
                positionRB.angularDrag = originalAngularDrag;
            }
        }
    }

    protected virtual void Move()
    {
        if (manager.isServer)
        {
            if (GetPosition().sqrMagnitude > squareDistance)
            {
                svPhysical.ResetOriginal();
            }
        }

        if (isUnderwater != IsUnderwater())
        {
            isUnderwater = !isUnderwater;

            SetUnderwater();
        }

        if (isUnderwater)
        {
            Vector3 waterline = GetWaterline();
            // A waterline 2 m below the surface gives gravity × −2, an upward push of about 19.6
            // m/s²; above the surface the push turns downward.
            positionRB.AddForce(Physics.gravity * (waterline.y - OceanJob.WaterLevel(Time.time, manager.weatherFraction, waterline.x, waterline.z)), ForceMode.Acceleration);
        }
    }

    public override void Initialize()
    {
        positionRB.isKinematic = false;

        originalDrag = positionRB.drag;
        originalAngularDrag = positionRB.angularDrag;

        base.Initialize();
    }

    public virtual int GetStanceIndex()
    {
        return 0;
    }

    public override void Reset(Vector3 position, Quaternion rotation, Transform placeT)
    {
        base.Reset(position, rotation, placeT);

        if (manager.isServer)
        {
            // A hard update empties the state buffer, so it holds only the reset position.
            svPhysical.PushStateUpdate(true);
        }
    }

    public override void SetTransform(Vector3 position, Quaternion rotation, bool zeroVelocity)
    {
        if (zeroVelocity)
        {
            SetVelocity(Vector3.zero);
            SetAngularVelocity(Vector3.zero);
        }

        base.SetTransform(position, rotation, zeroVelocity);
    }

    public virtual void SmoothTransform(Vector3 position, Quaternion rotation)
    {
        positionRB.MovePosition(position);
        positionRB.MoveRotation(rotation);
    }
}
