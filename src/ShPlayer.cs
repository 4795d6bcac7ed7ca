/*
 * Holds the state of one player character and the operations that both server and client run on
 * it: movement from the input vector, stance, equipment, wearables, inventory weight, offenses and
 * wanted level, transport seating, timed effects and item requests. Initialize builds the job
 * table, then sets stance, default wearables, hands and stats, and only then runs the base
 * initialization. SvPlayer validates network requests and then calls these methods; on the main
 * client the same calls also refresh the inventory and request menus. Items, wearables and
 * offenses also arrive as byte arrays, and the Deserialize methods read records whose sizes match
 * SvPlayer's serializers.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShPlayer : ShMovable {

    public ClPlayer clPlayer;
    public SvPlayer svPlayer;

    public Transform originT;
    public Transform rotationT;
    /// <summary>
    /// Per wearable slot, the list of choices that SvPlayer.SetInitialWearables indexes with the
    /// client's chosen bytes.
    /// </summary>
    public WearableOptions[] wearableOptions;
    /// <summary>
    /// Speed multipliers applied by GetSpeedLimit when mode is MoveMode.Slow or MoveMode.Fast; any
    /// other mode uses 1.
    /// </summary>
    public float slowInput;
    public float fastInput;
    public float weightLimit;
    /// <summary>
    /// Seconds that switching stays true after each SetEquipable call.
    /// </summary>
    public float switchTime;
    public PlayerEffect[] effects;

    [NonSerialized] public string username;
    [NonSerialized] public bool admin;
    [NonSerialized] public Job job;
    [NonSerialized] public Job[] jobs;
    /// <summary>
    /// Selects which entry of jobs becomes the current job in Initialize; SvPlayer.SpawnBot reads
    /// it together with spawnJobRank.
    /// </summary>
    [NonSerialized] public byte spawnJobIndex;
    [NonSerialized] public int spawnJobRank;
    [NonSerialized] public int wantedLevel;
    /// <summary>
    /// wantedLevel divided by 5, so it runs from 0 to 1.
    /// </summary>
    [NonSerialized] public float wantedNormalized;
    [NonSerialized] public List<Offense> offenses = new List<Offense>();
    /// <summary>
    /// One pending request per requester; a second request from the same player overwrites the
    /// first.
    /// </summary>
    [NonSerialized] public Dictionary<ShPlayer, RequestItem> requests = new Dictionary<ShPlayer, RequestItem>();
    /// <summary>
    /// x drives forward/back, z sideways and y turning; MoveControlled swaps x and z into local
    /// space.
    /// </summary>
    [NonSerialized] public Vector3 input;
    [NonSerialized] public byte mode;
    [NonSerialized] public StanceType stance;
    [NonSerialized] public ShEquipable curEquipable;
    /// <summary>
    /// Indexed by the integer value of WearableType, sized from manager.nullWearable so that every
    /// slot has a default.
    /// </summary>
    [NonSerialized] public ShWearable[] curWearables;
    [NonSerialized] public ShTransport curTransport;
    [NonSerialized] public HashSet<ShTransport> ownedTransports = new HashSet<ShTransport>();
    [NonSerialized] public ShApartment ownedApartment;
    [NonSerialized] public Place ownedPlace;
    /// <summary>
    /// Entity whose inventory is being viewed, searched, shopped or traded; TransferItem mirrors
    /// other-facing deltas onto it.
    /// </summary>
    [NonSerialized] public ShEntity otherEntity;
    [NonSerialized] public bool lockedTrade;
    [NonSerialized] public float weight;
    [NonSerialized] public bool switching;
    [NonSerialized] public int currentEffect;
    [NonSerialized] public BoxCollider shieldCollider;
    /// <summary>
    /// Four values; RestoreStats resets them to 1, 1, 1, 0 and Consume clamps each to 0..1.
    /// </summary>
    [NonSerialized] public float[] stats;
    [NonSerialized] public float armor;

    public override void Initialize() {
        // Thirteen jobs whose array position is also the jobInfo index and the jobIndex passed to
        // each job, so the order must match manager.jobInfo; positions 6 to 8 are all Gangster and
        // 10 and 11 are plain Job.
        jobs = new Job[] { new Citizen(), new Criminal(), new Prisoner(), new Police(), new Paramedic(), new Firefighter(),
            new Gangster(), new Gangster(), new Gangster(), new Mayor(), new Job(), new Job(), new SpecOps() };
        for (byte i = 0; i < jobs.Length; i++)
            jobs[i].Initialize(this, manager.jobInfo[i], i);
        // Jobs must exist before this lookup, and spawnJobIndex must be below 13.
        job = jobs[spawnJobIndex];
        SetStance(StanceIndex.Stand);
        // Slots are allocated before SetWearable runs, because SetWearable writes into
        // curWearables by type.
        curWearables = new ShWearable[manager.nullWearable.Length];
        // Fills every slot with its null wearable, so later code can read curWearables[type].index
        // without a null check.
        foreach (ShWearable w in manager.nullWearable)
            SetWearable(w.index);
        SetEquipable(manager.hands.index);
        RestoreStats();
        base.Initialize();
    }

    public override void RestoreStats() {
        // Replaces the array rather than resetting it in place, so an array shared through
        // PlayerData is not written to.
        stats = new float[] { 1f, 1f, 1f, 0f };
        base.RestoreStats();
    }

    public override void TransferItem(byte deltaType, int itemIndex, int amount, bool dispatch) {
        // The count before the transfer is kept so the change can be reported to the equipped
        // weapon and the inventory message.
        int count = MyItemCount(itemIndex);
        base.TransferItem(deltaType, itemIndex, amount, dispatch);
        // Deltas aimed at the other entity are repeated on otherEntity with the code two lower and
        // no dispatch, so both inventories stay in step; otherEntity must be set for these deltas.
        if (deltaType == DeltaInv.AddToOther || deltaType == DeltaInv.RemoveFromOther || deltaType == DeltaInv.OtherToTrade || deltaType == DeltaInv.TradeToOther)
            otherEntity.TransferItem((byte)(deltaType - 2), itemIndex, amount, false);
        UpdateWeight();
        // When the transferred item is the ammo of the held weapon, the weapon gets the signed
        // change, for example +10 after picking up ten rounds.
        if (curEquipable && curEquipable.ammoItem && curEquipable.ammoItem.index == itemIndex)
            curEquipable.UpdateInfo(MyItemCount(itemIndex) - count);
        // On the server, losing the last unit of the held item switches back to hands and
        // broadcasts the switch.
        if (manager.isServer && curEquipable && curEquipable.index == itemIndex && !HasItem(itemIndex))
            svPlayer.SvSetEquipable(manager.hands.index);
        if (IsClientMain()) {
            if (count != MyItemCount(itemIndex))
                manager.clManager.ShowInventoryMessage(manager.GetEntity<ShItem>(itemIndex), MyItemCount(itemIndex) - count);
            manager.clManager.RefreshListMenu<InventoryMenu>();
        }
    }

    /// <summary>
    /// Total carried weight is recomputed from scratch as the sum of count times unit weight, for
    /// example 3 items of weight 2 give 6.
    /// </summary>
    void UpdateWeight() {
        weight = 0f;
        foreach (InventoryItem i in myItems.Values)
            weight += i.count * i.item.weight;
    }

    public override ShPlayer ActiveController() {
        return this;
    }

    public override ShMovable ActiveMovable() {
        // While seated, movement and position queries go to the transport instead of the body.
        return curTransport ? curTransport : (ShMovable)this;
    }

    public override void ResetInputs() {
        ZeroInputs();
        mode = MoveMode.Normal;
    }

    /// <summary>
    /// Does nothing while in a transport, because Ride pins the body to the seat.
    /// </summary>
    protected override void MoveControlled(ShPlayer driver) {
        if (curTransport)
            return;
        // Turning runs at input.y × 90 degrees per second around the rotation transform, not the
        // body.
        if (CanMove() && input.y != 0f)
            GetRotationT().localEulerAngles += new Vector3(0f, input.y * 90f * Time.deltaTime, 0f);
        // Input is rotated by the look yaw and then into world space; input.z becomes local x and
        // input.x local z, so TrySetInput(1, 0) walks forward. Dead, non-functional or restrained
        // players get zero horizontal speed.
        Vector3 velocity = CanMove() && !IsRestrained() ? GetPositionT().TransformDirection(Quaternion.Euler(0f, GetRotationT().localEulerAngles.y, 0f) * new Vector3(input.z, 0f, input.x)) * GetSpeedLimit() : Vector3.zero;
        // Keeps the current vertical velocity so gravity and Jump still act on the body.
        velocity.y = positionRB.velocity.y;
        positionRB.velocity = velocity;
    }

    public override float GetSpeedLimit() {
        // Product of base speed, stance, held item and mode, for example 5 × 1 × 0.8 × 0.5 for a
        // slow walk gives 2.
        return maxSpeed * stance.input * curEquipable.moveSpeed * (mode == MoveMode.Slow ? slowInput : mode == MoveMode.Fast ? fastInput : 1f);
    }

    public bool IsDriving() {
        // A passenger is any rider that is not the transport's active controller.
        return curTransport && curTransport.ActiveController() == this;
    }

    public bool IsPassenger() {
        return curTransport && !IsDriving();
    }

    public bool CanMove() {
        return !IsDead() && stance.functional;
    }

    public bool IsRestrained() {
        return curEquipable is ShRestrained;
    }

    public bool IsClientMain() {
        return manager.isClient && clPlayer.isMain;
    }

    public bool IsVisible() {
        return !curTransport;
    }

    public override Vector3 GetOrigin() {
        return originT.position;
    }

    public bool CanSeeEntity(ShEntity e) {
        // The ray stops 0.1 short of the target's origin; the target is visible when nothing is
        // hit or the first hit belongs to the target itself, and always hidden beyond
        // visibleRange.
        Vector3 origin = GetOrigin(), d = e.GetOrigin() - origin;
        RaycastHit hit;
        return d.magnitude < manager.visibleRange && (!Physics.Raycast(origin, d, out hit, d.magnitude - 0.1f, MaskIndex.hardMask) || hit.collider.GetComponentInParent<ShEntity>() == e);
    }

    public Transform GetRotationT() {
        return rotationT;
    }

    /// <summary>
    /// Ignored while the player cannot move, so a dead or non-functional player keeps zero input
    /// after ZeroInputs.
    /// </summary>
    public void TrySetInput(float x, float z) {
        if (CanMove()) {
            input.x = Mathf.Clamp(x, -1f, 1f);
            input.z = Mathf.Clamp(z, -1f, 1f);
        }
    }

    public void SetStance(int stanceIndex) {
        stance = manager.stances[stanceIndex];
        // The collider height follows the stance and the centre sits at half that height, so the
        // bottom stays at the pivot; a height of 1.8 gives a centre of 0.9.
        BoxCollider box = mainCollider as BoxCollider;
        if (box) {
            box.size = new Vector3(box.size.x, stance.capsuleHeight, box.size.z);
            box.center = new Vector3(0f, stance.capsuleHeight * 0.5f, 0f);
        }
        // Moves the rotation transform, and with it the view, to the stance's offset.
        GetRotationT().localPosition = stance.offset;
    }

    public override int GetStanceIndex() {
        return stance.index;
    }

    public bool Jump() {
        // The ground test casts down 0.2 from 0.1 above the feet, so a jump only starts with
        // ground within 0.1 below the position.
        if (!CanMove() || curTransport || !Physics.Raycast(GetPosition() + Vector3.up * 0.1f, Vector3.down, 0.2f, MaskIndex.hardMask))
            return false;
        positionRB.velocity += Vector3.up * 5f;
        return true;
    }

    public override void Spawn(Vector3 position, Quaternion rotation, Transform placeT) {
        SetStance(StanceIndex.Stand);
        base.Spawn(position, rotation, placeT);
    }

    public override void ShDie() {
        // Leaving the transport first clears the seat so Ride stops pinning the body.
        if (curTransport)
            ExitTransport();
        SetStance(StanceIndex.KnockedOut);
        SetEquipable(manager.hands.index);
        base.ShDie();
    }

    public void ZeroInputs() {
        input = Vector3.zero;
    }

    public bool HasItem(int itemIndex) {
        return MyItemCount(itemIndex) > 0;
    }

    public int MyMoneyCount() {
        return MyItemCount(manager.money.index);
    }

    public void TransferMoney(byte deltaType, int amount, bool dispatch = false) {
        TransferItem(deltaType, manager.money.index, amount, dispatch);
    }

    public bool HaveAmmo(ShEquipable e) {
        return !e.ammoItem || HasItem(e.ammoItem.index);
    }

    public int AmmoCount(ShEquipable e) {
        return e.ammoItem ? MyItemCount(e.ammoItem.index) : 0;
    }

    public bool InOwnApartment() {
        // Only true inside this player's own apartment place, never just because some apartment is
        // owned.
        return ownedPlace != null && GetPlace() == ownedPlace;
    }

    public int ApartmentCount() {
        int count = 0;
        // Counts only direct children of the owned place that carry ShFurniture; returns 0 without
        // an apartment.
        if (ownedPlace != null)
            foreach (Transform t in ownedPlace.transform)
                if (t.GetComponent<ShFurniture>())
                    count++;
        return count;
    }

    /// <summary>
    /// Hides the base SetParent; the new place is activated before reparenting, and on the main
    /// client the place being left is deactivated only if it differs.
    /// </summary>
    public new void SetParent(Transform placeT) {
        Transform old = GetParent();
        placeT.gameObject.SetActive(true);
        base.SetParent(placeT);
        if (IsClientMain() && old != placeT)
            old.gameObject.SetActive(false);
    }

    public void EnterTransport(ShTransport transport, byte seat) {
        // The seat slot is claimed before Ride starts, because Ride stops as soon as the slot no
        // longer names this player.
        transport.riders[seat] = this;
        curTransport = transport;
        ZeroInputs();
        StartCoroutine(Ride(transport, seat));
    }

    IEnumerator Ride(ShTransport transport, byte seat) {
        // Each frame the body is snapped to the seat; leaving the transport or losing the seat
        // ends the loop on its next check.
        while (curTransport == transport && transport.riders[seat] == this) {
            SetTransform(transport.seats[seat].position, transport.seats[seat].rotation, true);
            yield return null;
        }
    }

    public void ExitTransport() {
        // Expects curTransport to be set and this player in its riders, since the slot is found by
        // IndexOf.
        curTransport.riders[Array.IndexOf(curTransport.riders, this)] = null;
        // Clears the transport's inputs so a vehicle left by its driver stops acting on stale
        // input.
        curTransport.ResetInputs();
        curTransport = null;
    }

    public void SetEquipable(int itemIndex) {
        // The previous item's object is destroyed before the new prefab copy is parented to
        // originT.
        if (curEquipable)
            Destroy(curEquipable.gameObject);
        curEquipable = Instantiate(manager.GetEntity<ShEquipable>(itemIndex), originT, false);
        curEquipable.InitializeOnPlayer(this);
        // Every switch, including a forced return to hands, restarts the switching window.
        StartCoroutine(Switching());
    }

    IEnumerator Switching() {
        switching = true;
        yield return new WaitForSeconds(switchTime);
        switching = false;
    }

    public void SetWearable(int itemIndex) {
        ShWearable wearable = manager.GetEntity<ShWearable>(itemIndex);
        int type = (int)wearable.type;
        // A wearable replaces whatever occupies its type slot; other slots are untouched.
        if (curWearables[type])
            Destroy(curWearables[type].gameObject);
        curWearables[type] = wearable = Instantiate(wearable, GetPositionT(), false);
        wearable.InitializeOnPlayer(this);
    }

    public void RecalculateArmor() {
        armor = 0f;
        // Sums protection over all occupied slots; SvPlayer.Damage scales damage by 1 − armor, so
        // 0.25 here removes a quarter.
        foreach (ShWearable w in curWearables)
            if (w)
                armor += w.protection;
    }

    public void StartEffect(byte effectIndex) {
        PlayerEffect effect = effects[effectIndex];
        effect.active = true;
        // The expiry is absolute game time, so starting the same effect again pushes it back and
        // the earlier EndEffect loop keeps waiting.
        effect.expire = Time.time + effect.maxTime;
        currentEffect = effectIndex;
        // The server tells the owning client, while the main client starts the camera effect
        // itself.
        if (manager.isServer)
            svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.Effect, effectIndex);
        else if (clPlayer.isMain)
            manager.mainCamera.StartCameraEffects(effectIndex);
        StartCoroutine(EndEffect(effect));
    }

    IEnumerator EndEffect(PlayerEffect effect) {
        while (Time.time < effect.expire)
            yield return null;
        effect.active = false;
    }

    public void Consume(int itemIndex) {
        ShConsumable consumable = manager.GetEntity<ShConsumable>(itemIndex);
        // Health is capped at maxStat, and each stat is clamped to 0..1, so 0.9 with a 0.3 boost
        // gives 1.
        health = Mathf.Min(health + consumable.healthBoost, maxStat);
        for (int i = 0; i < stats.Length; i++)
            stats[i] = Mathf.Clamp01(stats[i] + consumable.statBoost[i]);
    }
    public void Fire() {
        if (curTransport)
            curTransport.Fire();
        else
            curEquipable.Use();
    }

    public void AddCrime(byte crimeIndex, ShPlayer witness) {
        // An offense counts as disguised when the face slot holds anything other than the null
        // face wearable.
        offenses.Add(new Offense(manager, crimeIndex, witness, curWearables[(int)WearableType.Face].index != manager.nullWearable[(int)WearableType.Face].index));
        UpdateWanted();
    }

    public void ClearCrimes() {
        offenses.Clear();
        UpdateWanted();
    }

    void UpdateWanted() {
        // Expired offenses are pruned whenever the wanted state is recomputed, so the level can
        // drop on any call that reaches this method.
        offenses.RemoveAll(o => Time.time - o.commitTime > o.AdjustedExpiration());
        // Capped at 5: seven live offenses give level 5 and normalized 1, three give 3 and 0.6.
        wantedLevel = Mathf.Min(offenses.Count, 5);
        wantedNormalized = wantedLevel / 5f;
    }

    public void DeserializeOffenses(byte[] data) {
        offenses.Clear();
        NetworkReader reader = new NetworkReader(data);
        // Each 11-byte record is a crime byte, an Int32 witness ID, a disguised flag, a witness
        // type byte and a float of elapsed seconds.
        for (int i = 0; i < data.Length / 11; i++) {
            Offense offense = new Offense(manager, reader.ReadByte(), manager.FindByID<ShPlayer>(reader.ReadInt32()), reader.ReadBoolean());
            offense.witnessType = (Offense.WitnessType)reader.ReadByte();
            // The stored value is Time.time − commitTime from SerializeOffenses, so subtracting it
            // recreates the original age on this clock.
            offense.commitTime -= reader.ReadSingle();
            offenses.Add(offense);
        }
        UpdateWanted();
    }

    public void DeserializeMyItems(byte[] data) {
        myItems.Clear();
        NetworkReader reader = new NetworkReader(data);
        // Each record is an item index and a count, both Int32, eight bytes in total.
        for (int i = 0; i < data.Length / 8; i++)
            AddItem(myItems, reader.ReadInt32(), reader.ReadInt32());
        UpdateWeight();
        if (IsClientMain())
            manager.clManager.RefreshListMenu<InventoryMenu>();
    }

    public void DeserializeWearables(byte[] data) {
        NetworkReader reader = new NetworkReader(data);
        // One Int32 item index per wearable, so each read replaces the slot of that wearable's
        // type.
        for (int i = 0; i < data.Length / 4; i++)
            SetWearable(reader.ReadInt32());
    }

    public void RequestAdd(ShPlayer requester, RequestItem item) {
        requests[requester] = item;
        if (IsClientMain()) {
            manager.clManager.ShowGameMessage(requester.username + " requests " + item.item.itemName);
            manager.clManager.RefreshListMenu<RequestsMenu>();
        }
    }

    public void RequestRemove(ShPlayer requester) {
        requests.Remove(requester);
        if (IsClientMain())
            manager.clManager.RefreshListMenu<RequestsMenu>();
    }
    public void RemoveWitness(ShPlayer witness) {
        // The offense stays but loses its witness and is marked Killed; UpdateWanted then
        // recomputes the level.
        foreach (Offense o in offenses)
            if (o.witness == witness) {
                o.witness = null;
                o.witnessType = Offense.WitnessType.Killed;
            }
        UpdateWanted();
    }
}
