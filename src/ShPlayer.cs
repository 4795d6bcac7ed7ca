using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;

public class ShPlayer : ShMovable {

    public ClPlayer clPlayer;
    public SvPlayer svPlayer;

    public Transform originT;
    public Transform rotationT;
    public WearableOptions[] wearableOptions;
    public float slowInput;
    public float fastInput;
    public float weightLimit;
    public float switchTime;
    public PlayerEffect[] effects;

    [NonSerialized] public string username;
    [NonSerialized] public bool admin;
    [NonSerialized] public Job job;
    [NonSerialized] public Job[] jobs;
    [NonSerialized] public byte spawnJobIndex;
    [NonSerialized] public int spawnJobRank;
    [NonSerialized] public int wantedLevel;
    [NonSerialized] public float wantedNormalized;
    [NonSerialized] public List<Offense> offenses = new List<Offense>();
    [NonSerialized] public Dictionary<ShPlayer, RequestItem> requests = new Dictionary<ShPlayer, RequestItem>();
    [NonSerialized] public Vector3 input;
    [NonSerialized] public byte mode;
    [NonSerialized] public StanceType stance;
    [NonSerialized] public ShEquipable curEquipable;
    [NonSerialized] public ShWearable[] curWearables;
    [NonSerialized] public ShTransport curTransport;
    [NonSerialized] public HashSet<ShTransport> ownedTransports = new HashSet<ShTransport>();
    [NonSerialized] public ShApartment ownedApartment;
    [NonSerialized] public Place ownedPlace;
    [NonSerialized] public ShEntity otherEntity;
    [NonSerialized] public bool lockedTrade;
    [NonSerialized] public float weight;
    [NonSerialized] public bool switching;
    [NonSerialized] public int currentEffect;
    [NonSerialized] public BoxCollider shieldCollider;
    [NonSerialized] public float[] stats;
    [NonSerialized] public float armor;

    public override void Initialize() {
        jobs = new Job[] { new Citizen(), new Criminal(), new Prisoner(), new Police(), new Paramedic(), new Firefighter(),
            new Gangster(), new Gangster(), new Gangster(), new Mayor(), new Job(), new Job(), new SpecOps() };
        for (byte i = 0; i < jobs.Length; i++)
            jobs[i].Initialize(this, manager.jobInfo[i], i);
        job = jobs[0];
        stance = manager.stances[StanceIndex.Stand];
        curWearables = new ShWearable[manager.nullWearable.Length];
        foreach (ShWearable w in manager.nullWearable)
            SetWearable(w.index);
        SetEquipable(manager.hands.index);
        RestoreStats();
        base.Initialize();
    }

    public override void RestoreStats() {
        stats = new float[] { 1f, 1f, 1f, 0f };
        base.RestoreStats();
    }

    public override void TransferItem(byte deltaType, int itemIndex, int amount, bool dispatch) {
        int count = MyItemCount(itemIndex);
        base.TransferItem(deltaType, itemIndex, amount, dispatch);
        if (IsClientMain() && count != MyItemCount(itemIndex)) {
            manager.clManager.ShowInventoryMessage(manager.GetEntity<ShItem>(itemIndex), MyItemCount(itemIndex) - count);
            manager.clManager.RefreshListMenu<InventoryMenu>();
        }
    }

    public override ShPlayer ActiveController() {
        return this;
    }

    public override void ResetInputs() {
        ZeroInputs();
        mode = MoveMode.Normal;
    }

    protected override void MoveControlled(ShPlayer driver) {
        if (curTransport)
            return;
        Vector3 velocity = CanMove() ? GetPositionT().TransformDirection(new Vector3(input.z, 0f, input.x)) * GetSpeedLimit() : Vector3.zero;
        velocity.y = positionRB.velocity.y;
        positionRB.velocity = velocity;
    }

    public override float GetSpeedLimit() {
        return maxSpeed * stance.input * curEquipable.moveSpeed * (mode == MoveMode.Slow ? slowInput : mode == MoveMode.Fast ? fastInput : 1f);
    }

    public bool IsDriving() {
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

    public bool CanSeeEntity(ShEntity e) { throw new NotImplementedException(); }

    public Transform GetRotationT() {
        return rotationT;
    }

    public void TrySetInput(float x, float z) { throw new NotImplementedException(); }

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
        return ownedPlace != null && GetPlace() == ownedPlace;
    }

    public int ApartmentCount() { throw new NotImplementedException(); }

    public void SetEquipable(int itemIndex) {
        if (curEquipable)
            Destroy(curEquipable.gameObject);
        curEquipable = Instantiate(manager.GetEntity<ShEquipable>(itemIndex), originT, false);
        curEquipable.InitializeOnPlayer(this);
    }

    public void SetWearable(int itemIndex) {
        ShWearable wearable = manager.GetEntity<ShWearable>(itemIndex);
        int type = (int)wearable.type;
        if (curWearables[type])
            Destroy(curWearables[type].gameObject);
        curWearables[type] = wearable = Instantiate(wearable, GetPositionT(), false);
        wearable.InitializeOnPlayer(this);
    }

    public void RecalculateArmor() {
        armor = 0f;
        foreach (ShWearable w in curWearables)
            if (w)
                armor += w.protection;
    }

    public void StartEffect(byte effectIndex) { throw new NotImplementedException(); }
    public void Consume(int itemIndex) { throw new NotImplementedException(); }
    public void Fire() { throw new NotImplementedException(); }

    public void AddCrime(byte crimeIndex, ShPlayer witness) {
        offenses.Add(new Offense(manager, crimeIndex, witness, false));
        UpdateWanted();
    }

    public void ClearCrimes() {
        offenses.Clear();
        UpdateWanted();
    }

    void UpdateWanted() {
        wantedLevel = Mathf.Min(offenses.Count, 5);
        wantedNormalized = wantedLevel / 5f;
    }

    public void DeserializeOffenses(byte[] data) {
        offenses.Clear();
        NetworkReader reader = new NetworkReader(data);
        for (int i = 0; i < data.Length / 10; i++) {
            Offense offense = new Offense(manager, reader.ReadByte(), manager.FindByID<ShPlayer>(reader.ReadInt32()), reader.ReadBoolean());
            offense.commitTime -= reader.ReadSingle();
            offenses.Add(offense);
        }
        UpdateWanted();
    }

    public void DeserializeMyItems(byte[] data) {
        myItems.Clear();
        NetworkReader reader = new NetworkReader(data);
        for (int i = 0; i < data.Length / 8; i++)
            AddItem(myItems, reader.ReadInt32(), reader.ReadInt32());
        if (IsClientMain())
            manager.clManager.RefreshListMenu<InventoryMenu>();
    }

    public void DeserializeWearables(byte[] data) {
        NetworkReader reader = new NetworkReader(data);
        for (int i = 0; i < data.Length / 4; i++)
            SetWearable(reader.ReadInt32());
    }

    public void RequestAdd(ShPlayer requester, RequestItem item) { throw new NotImplementedException(); }
    public void RequestRemove(ShPlayer requester) { throw new NotImplementedException(); }
    public void RemoveWitness(ShPlayer witness) { throw new NotImplementedException(); }
}
