/*
 * Server logic specific to transports. It applies hazard damage when overturned or submerged,
 * respawns vehicles left abandoned away from home and explodes before a respawn. It also
 * serializes state and riders for activation and applies ownership after a purchase. initialState
 * is captured in Initialize so that clearing the owner can restore it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SvTransport : SvMovable {

    public ShTransport transport;
    public ShItem license;
    public MeshFilter meshFilter;

    [System.NonSerialized]
    public byte initialState;

    private float collisionTime;
    protected float hazardDamage;

    public override void Initialize () {

        initialState = transport.state;
        // Hazard ticks deal 10% of maxStat.
        hazardDamage = movable.maxStat * 0.1f;

        base.Initialize();
    }

    /// <summary>
    /// After a 2-second grace period, checks every 2 seconds while alive. It damages the transport
    /// if it touched something within 0.1 s while tilted so that up.y &lt; 0.3, or if a non-boat is
    /// underwater.
    /// </summary>
    public IEnumerator CheckHazardDamage() {

        WaitForSeconds delay = new WaitForSeconds(2.0f);

        yield return delay;

        while (!movable.IsDead()) {

            if (Time.time - collisionTime < 0.1f && movable.GetPositionT().up.y < 0.3f)
                Damage(DamageIndex.Null, hazardDamage, null, null);
            else if (movable.isUnderwater && !(transport is ShBoat))
                Damage(DamageIndex.Null, hazardDamage, null, null);
            
            yield return delay;
        }
    }
    
    protected void OnCollisionStay (Collision collision) {

        // Timestamps contact for the overturn check.
        if (isActiveAndEnabled)
            collisionTime = Time.time;
    }

    protected override void OnEnable() {

        base.OnEnable();
        StartCoroutine(AbandonedVehicle());
    }

    public override void PreRespawn () {

        // Tells other clients to show the explosion, deals area damage and places a fire entity on
        // the ground found within 10 units below.
        Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.Explode, transport.ID);
        ExplosionDamage(20.0f, 1500.0f, null);

        if (Physics.Raycast(transport.GetPosition() + Vector3.up, Vector3.down, out RaycastHit hit, 10.0f, MaskIndex.defaultMask)) { 

            svManager.AddNewEntity(transport.manager.firePrefab,
                transport.GetPlace(), hit.point, Quaternion.identity);
        }
    }

    bool IsAbandoned() {
        // Any state other than 1 with nobody in the driver seat counts as abandoned.
        return transport.state != 1 && !transport.ActiveController();
    }

    public override void Despawn () {

        ShPlayer player = transport.ActiveController();

        // A server-simulated driver respawns together with the despawned vehicle.
        if (player && player.svPlayer.IsServerside())
            player.svPlayer.Respawn();
        
        base.Despawn();
    }

    /// <summary>
    /// Checks every 3 seconds. Once abandoned, a 240-second timer starts, and reoccupation cancels
    /// it. Respawn happens only when the vehicle is more than 20 units from its original position.
    /// </summary>
    private IEnumerator AbandonedVehicle () {

        bool timeStarted = false;
        float respawnTime = 0.0f;

        WaitForSeconds delay = new WaitForSeconds(3.0f);

        while (true) {

            yield return delay;

            if (!timeStarted) {

                if (IsAbandoned()) {

                    timeStarted = true;
                    respawnTime = Time.time + 240.0f;
                }
            }
            else {

                if (!IsAbandoned())
                    timeStarted = false;
                else if (Time.time > respawnTime && transport.Distance(transport.originalPosition) > 20.0f)
                    Respawn();
            }
        }
    }

    protected override void ActivateParameters() {

        if(activateArgs == null)
            activateArgs = new object[9];

        // Slots 7 and 8 are read in this order by ClTransport.ClActivateEntity.
        activateArgs[7] = transport.state;
        activateArgs[8] = SerializeRiders();

        base.ActivateParameters();
    }

    protected byte[] SerializeRiders() {

        // 4 bytes per seat, with 0 for an empty seat; 4 seats give 16 bytes.
        byte[] array = new byte[transport.riders.Length * 4];
        int index = 0;

        for (int i = 0; i < transport.riders.Length; i++) {

            ShPlayer player = transport.riders[i];
            int id = player ? player.ID : 0;

            ShManager.NetworkOrder(System.BitConverter.GetBytes(id)).CopyTo(array, index);
            index += 4;
        }

        return array;
    }

    public void SvSetTransportOwner(ShPlayer buyer) {

        // A buyer becomes owner, is notified and state becomes 1; a null buyer restores
        // initialState. Both cases broadcast the state to other clients.
        if (buyer) {

            buyer.ownedTransports.Add(transport);
            transport.owner = buyer;
            buyer.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.TransportOwner, transport.ID); 
            transport.state = 1;
        }
        else
            transport.state = initialState;

        Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.TransportState, transport.ID, transport.state);
    }
}
