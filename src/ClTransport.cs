/*
 * Client side of a transport. It builds interaction actions whose tests read the shared
 * ShTransport and the local player, and whose handlers only send requests to the server. It
 * mirrors state the server pushes (activation data, state byte, health) into local fields and
 * visuals. A per-frame coroutine switches between MoveOn and MoveOff, which drive engine sound and
 * lights and which subclasses extend. Initialize must run before ClUpdateHealth, because it
 * creates the smoke and fire objects that ClUpdateHealth toggles.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class ClTransport : ClMovable {

    [SerializeField]
    protected ShTransport transport;

    public GameObject hideInterior;
    public Transform engineTransform;

    public GameObject lightsObject;
    public AudioSource engineSound;

    [NonSerialized]
    public GameObject smokeObject;
    [NonSerialized]
    public GameObject fireObject;

    /// <summary>
    /// Number of speed bands the relative speed is divided into when MoveOn picks a gear.
    /// </summary>
    [SerializeField]
    private int gears = 1;
    [SerializeField]
    private float gearRatio = 2.0f;
    /// <summary>
    /// Smoothed engine value used as audio pitch and by aircraft for spinning parts; reset to 0
    /// whenever the engine sound starts.
    /// </summary>
    protected float currentRPM;

    /// <summary>
    /// Adds this type's actions before the base class adds its own; each Action pairs a label with
    /// a test delegate and a handler.
    /// </summary>
    public override void RefreshActions() {

        actions.Add(new Action("Buy", BuyEntityTest, BuyTransportAction));
        actions.Add(new Action("Drive", DriveTest, DriveAction));
        actions.Add(new Action("Passenger", PassengerTest, PassengerAction));
        actions.Add(new Action("Get Out", GetOutTest, GetOutAction));
        actions.Add(new Action("Lock", LockTest, LockAction));
        actions.Add(new Action("Unlock", UnlockTest, UnlockAction));
        actions.Add(new Action("Lockpick", LockpickTest, LockpickAction));
        actions.Add(new Action("Repair", RepairTest, RepairAction));
        // Offered only while the local player is outside any transport and some rider is
        // restrained; sends that rider's ID in the Disembark request.
        actions.Add(new Action("Take Out", () => !clManager.myPlayer.curTransport && Captive(), () => clManager.SendToServer(Channel.Reliable, MessageTypes.Disembark, Captive().ID)));

        base.RefreshActions();
    }

    protected override bool BuyEntityTest() {
        // Buy is offered only while the state byte is 2.
        return transport.state == 2;
    }

    protected void BuyTransportAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.BuyTransport, entity.ID);
    }

    protected bool DriveTest() {

        // Requires the state to be 0 or local ownership, an unrestrained local player outside any
        // transport, a live transport and an empty driver seat (riders[0]).
        return (transport.state == 0 || transport.owner == clManager.myPlayer) && !clManager.myPlayer.IsRestrained() && 
            !transport.IsDead() && !clManager.myPlayer.curTransport && !transport.ActiveController();
    }
    
    protected void DriveAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.Drive, transport.ID);
    }

    protected bool PassengerTest() {

        // Same conditions as Drive, except that a free passenger seat (index 1 or higher) replaces
        // the empty driver seat.
        if ((transport.state == 0 || transport.owner == clManager.myPlayer) && !clManager.myPlayer.IsRestrained() && 
            !transport.IsDead() && !clManager.myPlayer.curTransport && transport.EmptyPassenger(out _))
            return true;

        return false;
    }

    protected void PassengerAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.Passenger, entity.ID);
    }

    protected bool GetOutTest() {
        // Offered only while the local player sits in this very transport and is not restrained.
        return clManager.myPlayer.curTransport && !clManager.myPlayer.IsRestrained() && clManager.myPlayer.curTransport == transport;
    }

    protected void GetOutAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.ExitTransport);	
    }

    protected bool LockTest() {
        // Lock is shown to the owner at state 0 and requests state 1; Unlock does the reverse, so
        // the two toggle.
        return transport.state == 0 && transport.owner == clManager.myPlayer;
    }

    protected void LockAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.SetTransport, entity.ID, (byte)1);
    }

    protected bool UnlockTest() {
        return transport.state == 1 && transport.owner == clManager.myPlayer;
    }

    protected void UnlockAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.SetTransport, entity.ID, (byte)0);
    }

    protected bool LockpickTest() {

        // Any nonzero state qualifies, when someone else owns the transport, nobody drives it and
        // the player carries the lockpick item.
        return transport.state != 0 && transport.owner != clManager.myPlayer && !transport.ActiveController() && 
            !clManager.myPlayer.IsRestrained() && clManager.myPlayer.HasItem(transport.manager.lockpick.index);
    }

    protected void LockpickAction() {

        clManager.SendToServer(Channel.Reliable, MessageTypes.ProgressAction, ProgressIndex.Lockpick, entity.ID);
    }

    protected bool RepairTest() {

        // Repair needs a live transport below full health and the toolkit item in the player's
        // inventory.
        return !transport.IsDead() && transport.health < transport.maxStat && 
            clManager.myPlayer.HasItem(transport.manager.toolkit.index);
    }

    protected void RepairAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.ProgressAction, ProgressIndex.Repair, entity.ID);	
    }

    /// <summary>
    /// Returns the first restrained rider in seat order, with the driver seat included, or null if
    /// there is none.
    /// </summary>
    ShPlayer Captive() {
        foreach (ShPlayer rider in transport.riders)
            if (rider && rider.IsRestrained())
                return rider;
        return null;
    }

    public void Explode() {

        // The explosion effect takes the entity's pose and parent and is destroyed after 5
        // seconds.
        GameObject explosion = Instantiate(clManager.explosionPrefab, entity.GetPosition(), entity.GetRotation(), entity.GetParent());
        Destroy(explosion, 5.0f);
    }

    public override void Initialize() {

        // Smoke and fire are parented to engineTransform with local placement (false) and stay
        // hidden or shown only through ClUpdateHealth.
        smokeObject = Instantiate(clManager.smokePrefab, engineTransform, false);
        fireObject = Instantiate(clManager.firePrefab, engineTransform, false);
        base.Initialize();
    }

    public void ClTransportState (byte state) {
        transport.state = state;
    }

    public bool PlayerControlled() {
        return transport.ActiveController() == clManager.myPlayer;
    }

    public override void ClActivateEntity(NetworkReader reader) {

        base.ClActivateEntity(reader);

        // Reads must follow the server's write order: base data first, then the state byte, then
        // the rider byte array (SvTransport slots 7 and 8).
        transport.state = reader.ReadByte();
        DeserializeRiders(reader.ReadBytesAndSize());
    }

    /// <summary>
    /// Reverses SvTransport.SerializeRiders: seat i takes bytes i*4 to i*4+3, so seat 2 reads bytes
    /// 8–11. Each 4-byte group passes through ShManager.NetworkOrder before conversion to an ID,
    /// and empty seats were written as ID 0.
    /// </summary>
    protected void DeserializeRiders(byte[] array) {

        // A null array leaves the riders array unchanged.
        if (array == null)
            return;

        // A single scratch buffer is reused for every seat.
        byte[] idData = new byte[4];

        for (int i = 0; i < transport.riders.Length; i++) {

            Array.ConstrainedCopy(array, i * 4, idData, 0, 4);
            transport.riders[i] = entity.manager.FindByID<ShPlayer>(BitConverter.ToInt32(ShManager.NetworkOrder(idData), 0));
        }
    }

    public override void ClUpdateHealth (float newHealth, bool activate) {

        base.ClUpdateHealth(newHealth, activate);

        // With maxStat 100, health 40 turns smoke on and health 60 turns it off. Fire stays off
        // while alive, and on death smoke goes off and fire goes on. The activeSelf checks skip
        // redundant SetActive calls.
        if (!movable.IsDead()) { 

            if (newHealth < movable.maxStat * 0.5f && !smokeObject.activeSelf)
                smokeObject.SetActive(true);
            else if (newHealth >= movable.maxStat * 0.5f && smokeObject.activeSelf)
                smokeObject.SetActive(false);

            fireObject.SetActive(false);
        }
        else {
            smokeObject.SetActive(false);
            fireObject.SetActive(true);
        }
    }

    public override void PlayHitEffect (RaycastHit hit, bool unarmored) {
        // Every hit shows sparks, whatever the unarmored flag says.
        clManager.sparksBuffer.Execute(hit, transport.GetParent());
    }

    /// <summary>
    /// Never ends. After each frame's yield, it runs engine effects only while the transport is
    /// alive and someone sits in the driver seat.
    /// </summary>
    public override IEnumerator MoveEffects() {

        while (true) {

            yield return null;

            if (!transport.IsDead() && transport.ActiveController())
                MoveOn();
            else
                MoveOff();
        }
    }

    public virtual void MoveOn() {

        // Starting the sound resets RPM to 0, so the engine ramps up from zero each time it
        // starts.
        if (!engineSound.isPlaying) {
            engineSound.Play();
            currentRPM = 0.0f;
        }

        ///global velocity
        float relVelocity = Mathf.Abs(transport.GetPositionT().InverseTransformDirection(transport.positionRB.velocity).z / transport.maxSpeed);
        // Forward speed as a fraction of maxSpeed, in either direction, chooses the gear, and RPM
        // rises within each gear. With gears 4, gearRatio 2 and speed 0.6: gear ceil(2.4)=3 and
        // target RPM 1+2×(0.6/0.75)=2.6. At rest the gear is 1 and the target is 1. currentRPM
        // then closes deltaTime of the remaining gap each frame.
        float nextGear = Mathf.Max(1.0f, Mathf.Ceil(relVelocity * gears));
        float nextRPM = 1.0f + gearRatio * (relVelocity / (nextGear / gears));
        currentRPM += (nextRPM - currentRPM) * Time.deltaTime;

        // Volume reaches 1 when RPM equals gearRatio.
        engineSound.volume = currentRPM / gearRatio;
        engineSound.pitch = currentRPM;

        // Lights turn on while the engine runs; MoveOff turns them off.
        if (!lightsObject.activeSelf)
            lightsObject.SetActive(true);
    }

    public virtual void MoveOff() {

        if (engineSound.isPlaying)
            engineSound.Stop();

        if (lightsObject.activeSelf)
            lightsObject.SetActive(false);
    }
}
