/*
 * Sends a moving physical entity's position and rotation to nearby players sendRate times a second
 * and keeps a short history of its states. SendUpdatesToPlayers, started in OnEnable, skips
 * sleeping bodies, the entity's own controller and IsServerside receivers. CheckLocalSectors
 * rechecks the entity's sector every second so the receivers follow it. SvForce applies an impulse
 * and forwards it to a remote controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SvPhysical : SvDestroyable
{
    public ShPhysical physical;

    [System.NonSerialized]
    public ShEntity goalMarker;
    [System.NonSerialized]
    public ShPlayer thrower;

    //Position buffer
    [System.NonSerialized]
    public Queue<NetState> stateBuffer = new Queue<NetState>();

    //Position
    public void PushStateUpdate(bool hard)
    {
        // A hard update drops all stored states. The queue keeps at most 16, dropping the oldest.
        if (hard)
        {
            stateBuffer.Clear();
        }

        stateBuffer.Enqueue(new NetState(Time.time, physical));

        if (stateBuffer.Count > 16)
        {
            stateBuffer.Dequeue();
        }
    }

    public void SvForce(Vector3 force)
    {
        physical.positionRB.AddForce(force, ForceMode.Impulse);

        ShPlayer master = physical.ActiveController();
        if (master && !master.svPlayer.IsServerside())
        {
            // The impulse is also sent to a controller that is not IsServerside, since IsSimulated
            // lets that player's machine run the body.
            master.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.Force, force);
        }
    }

    //Information sender
    protected virtual IEnumerator SendUpdatesToPlayers()
    {
        // At the default sendRate of 5 the delay is 0.2 s. It is read once, so later changes to
        // sendRate take no effect here.
        WaitForSeconds delay = new WaitForSeconds(1f / physical.sendRate);
        while (true)
        {
            // Waiting first means nothing is sent during the first interval after enabling.
            yield return delay;

            if (!physical.positionRB.IsSleeping())
            {
                foreach (Sector sector in localSectors)
                {
                    foreach (ShEntity ent in sector.centered)
                    {
                        if (!ent.svEntity.IsServerside() && ent != entity.ActiveController())
                        {
                            ent.svEntity.Send(SendTo.Self, Channel.Unreliable, ClPacket.UpdateSmooth, physical.ID, physical.GetPosition(), physical.GetRotation());
                        }
                    }
                }

                PushStateUpdate(false);
            }
        }
    }

    public override IEnumerator CheckLocalSectors()
    {
        // The base sector check runs as a separate coroutine alongside this loop.
        StartCoroutine(base.CheckLocalSectors());

        WaitForSeconds delay = new WaitForSeconds(1f);
        while (true)
        {
            // Nothing is checked until a sector has been assigned.
            if (sector != null)
            {
                Sector newSector = GetEntitySector();

                if (sector == newSector)
                {
                    SameSector(newSector);
                }
                else
                {
                    NewSector(newSector);
                }
            }

            yield return delay;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        StartCoroutine(SendUpdatesToPlayers());
    }

    protected override void ActivateParameters()
    {
        if (activateArgs == null)
        {
            // Six slots cover indices up to 5. Subclasses needing more allocate a larger array
            // before calling this.
            activateArgs = new object[6];
        }

        activateArgs[2] = physical.GetPosition();
        activateArgs[3] = physical.GetRotation();
        activateArgs[4] = physical.positionRB.velocity;
        activateArgs[5] = physical.positionRB.angularVelocity;

        base.ActivateParameters();
    }
}
