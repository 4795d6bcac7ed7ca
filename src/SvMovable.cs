/*
 * Server logic for movable entities. Health changes are broadcast, and a respawn follows death
 * after a delay. Collision damage is computed for the entity and its driver, activation data is
 * filled in and client-reported movement is checked. AI path following drives the abstract MoveTo
 * that subclasses implement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SvMovable : SvPhysical {

    public ShMovable movable;

    public override void Damage(DamageIndex type, float amount, ShPlayer attacker, Collider collider) {
        base.Damage(type, amount, attacker, collider);
        // After the base changes health, the new value goes to clients.
        Send(SendTo.Local, Channel.Reliable, ClPacket.UpdateHealth, movable.ID, movable.health);
    }

    public override void Heal(float amount) {
        base.Heal(amount);
        Send(SendTo.Local, Channel.Reliable, ClPacket.UpdateHealth, movable.ID, movable.health);
    }

    public override void Destroy() {
        // PreRespawn runs before destruction too, so its effects (such as the transport explosion)
        // happen either way.
        PreRespawn();
        base.Destroy();
    }

    /// <summary>
    /// Checks once per second and stops if the entity comes back alive; with a delay of 10, the
    /// respawn happens at the first check at or after 10 seconds.
    /// </summary>
    public IEnumerator RespawnDelay() {

        float respawnTime = Time.time + GetRespawnDelay();
        WaitForSeconds delay = new WaitForSeconds(1.0f);

        while (movable.IsDead()) {

            if (Time.time >= respawnTime) {
                PreRespawn();
                Respawn();
                break;
            }

            yield return delay;
        }
    }

    public override float GetRespawnDelay() {
        return 10f;
    }

    public virtual void PreRespawn() { }

    public virtual void Respawn() {
        
        // A random-spawn entity is despawned; a dead one is told to clients and respawned at its
        // original pose; a live one is reset to its original pose.
        if (randomSpawn) {
            Despawn();
        }
        else if (movable.IsDead()) {
            Send(SendTo.Local, Channel.Reliable, ClPacket.Spawn, movable.ID, movable.originalPosition, movable.originalRotation, GetOriginalParentIndex());
            movable.Spawn(movable.originalPosition, movable.originalRotation, movable.originalParent);
        }
        else
            ResetOriginal();
    }

    protected void OnCollisionEnter (Collision collision) { 

        if (!isActiveAndEnabled)
            return;

        // Impact strength is relative velocity along the contact normal, minus the minimum. With
        // minimum 5 and dot 12 the result is 7. Against a body twice as heavy (ratio capped at 4)
        // it deals 14 × collisionDamageScalar, credited to that body's thrower.
        float damage = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);

        if (damage > movable.manager.collisionDamageMinimum) {

            damage -= movable.manager.collisionDamageMinimum;

            ShPhysical physical;
            ShPlayer player;
            float mass;

            if (physical = collision.collider.GetComponent<ShPhysical>()) {

                player = physical.svPhysical.thrower;
                mass = Mathf.Min(physical.positionRB.mass / movable.positionRB.mass, 4.0f);
            }
            else {

                player = null;
                mass = 1.0f;
            }

            float dealt = mass * movable.manager.collisionDamageScalar * damage;
            Damage(DamageIndex.Collision, dealt, player, null);

            ShPlayer driver = movable.ActiveController();

            // Skipped when the movable is itself the controlling player.
            if (driver && driver != movable) {

                dealt *= 0.3f;

                // The driver takes 30% of the damage, but only above a tenth of its maxStat: dealt
                // 50 gives 15, which exceeds 10 for maxStat 100.
                if (dealt > driver.maxStat * 0.1f) {

                    if (driver.svPlayer.IsServerside())
                        driver.svPlayer.Horn();

                    driver.svPlayer.Damage(DamageIndex.Collision, dealt, null, null);
                }
            }
        }
    }

    protected override void ActivateParameters() {

        // Sized 7 here for slot 6; SvTransport pre-sizes 9 before calling base so that its slots
        // survive.
        if(activateArgs == null)
            activateArgs = new object[7];

        activateArgs[6] = movable.health;

        base.ActivateParameters();
    }

    public void SvUpdateMovable (Vector3 position, Quaternion rotation) {

        // Accepts the client pose if the squared distance is under squared speed + 1, so at speed
        // 3 the pose can be up to about 3.16 units away. Otherwise the client is pushed back to
        // the server pose.
        if (movable.SquareDistance(position) < movable.positionRB.velocity.sqrMagnitude + 1.0f)
            movable.SmoothTransform(position, rotation);
        else
            SvRelocate(movable.GetPosition(), movable.GetRotation());
    }
    
    /// <summary>
    /// Requires a driver. It advances through the driver's nav corners and returns false once they
    /// are exhausted.
    /// </summary>
    public bool MoveNavPath() {

        SvPlayer player = movable.ActiveController().svPlayer;
        int corners = player.navPath.GetCornersNonAlloc(player.corners);

        if (player.cornerIndex >= corners)
            return false;

        Vector3 corner = player.corners[player.cornerIndex];

        if (movable.Distance(corner) > player.waypointRange) {

            // Clamped so that the last corner is also used as the look-ahead point.
            int nextIndex = Mathf.Min(player.cornerIndex + 1, corners - 1);
            MoveTo(corner, player.corners[nextIndex]);
        }
        else
            player.cornerIndex++;

        return true;
    }

    public void MoveWaypointPath() {

        SvPlayer player = movable.ActiveController().svPlayer;

        // Heads for the next waypoint until within waypointRange, then asks the player for the
        // following one.
        if (movable.Distance(player.nextWaypoint.t.position) > player.waypointRange)
            MoveTo(player.nextWaypoint.t.position, player.nextNextWaypoint.t.position);
        else
            player.GetNextWaypoint();
    }

    protected abstract void MoveTo(Vector3 next, Vector3 nextNext);
}
