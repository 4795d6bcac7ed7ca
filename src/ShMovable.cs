/*
 * Shared base for movable entities. It routes death, reset and respawn, and on each move step
 * calls MoveControlled for the current driver. ShDie picks between a respawn coroutine and delayed
 * destruction on the server.
 */
using UnityEngine;

public abstract class ShMovable : ShPhysical {

    public ClMovable clMovable;
    public SvMovable svMovable;

    public float maxSpeed;
    public float viewAngleLimit = 89.0f;

    public override void RestoreStats() {
        base.RestoreStats();
        // Clients refresh their health visuals after stats are restored.
        if (manager.isClient)
            clMovable.ClUpdateHealth(health, true);
    }

    public override void Reset(Vector3 position, Quaternion rotation, Transform placeT) {

        // A dead entity is respawned instead of reset, and inputs are not reset on that path.
        if(IsDead()) {

            Spawn(position, rotation, placeT);
            return;
        }

        base.Reset(position, rotation, placeT);
        ResetInputs();
    }

    public abstract void ResetInputs();

    public override void ShDie() {

        // Death order: clean up, clear inputs, set health to 0. The server then either waits to
        // respawn or destroys the entity after GetRespawnDelay.
        CleanUp();
        ResetInputs();
        health = 0.0f;

        if (manager.isServer) {

            if (svEntity.respawnable)
                StartCoroutine(svMovable.RespawnDelay());
            else
                StartCoroutine(DestroyDelay(svMovable.GetRespawnDelay()));
        }
    }
    
    public override ShMovable ActiveMovable() {
        return this;
    }

    ///// controlled loop is performed by active play in active scene
    protected override void Move() {

        base.Move();
        
        // Driver control runs only where this entity is simulated, while it is alive and while
        // ActiveController returns someone.
        if (IsSimulated() && (!IsDead())) { 

            ShPlayer driver = ActiveController();

            if (driver)
                MoveControlled(driver);
        }
    }

    protected abstract void MoveControlled(ShPlayer driver);
    public abstract float GetSpeedLimit();
}
