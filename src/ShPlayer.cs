using UnityEngine;
using System;
using System.Collections.Generic;

public class ShPlayer : ShMovable {

    public ClPlayer clPlayer;
    public SvPlayer svPlayer;

    public Transform originT;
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

    public override ShPlayer ActiveController() {
        return this;
    }

    public override void ResetInputs() {
        ZeroInputs();
        mode = MoveMode.Normal;
    }

    protected override void MoveControlled(ShPlayer driver) { throw new NotImplementedException(); }
    public override float GetSpeedLimit() { throw new NotImplementedException(); }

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

    public bool IsVisible() { throw new NotImplementedException(); }
    public bool CanSeeEntity(ShEntity e) { throw new NotImplementedException(); }
    public Transform GetRotationT() { throw new NotImplementedException(); }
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

    public bool HaveAmmo(ShEquipable e) { throw new NotImplementedException(); }
    public int AmmoCount(ShEquipable e) { throw new NotImplementedException(); }

    public bool InOwnApartment() {
        return ownedPlace != null && GetPlace() == ownedPlace;
    }

    public int ApartmentCount() { throw new NotImplementedException(); }
    public void SetEquipable(int itemIndex) { throw new NotImplementedException(); }
    public void SetWearable(int itemIndex) { throw new NotImplementedException(); }
    public void RecalculateArmor() { throw new NotImplementedException(); }
    public void StartEffect(byte effectIndex) { throw new NotImplementedException(); }
    public void Consume(int itemIndex) { throw new NotImplementedException(); }
    public void Fire() { throw new NotImplementedException(); }
    public void AddCrime(byte crimeIndex, ShPlayer witness) { throw new NotImplementedException(); }
    public void ClearCrimes() { throw new NotImplementedException(); }
    public void DeserializeOffenses(byte[] data) { throw new NotImplementedException(); }
    public void DeserializeMyItems(byte[] data) { throw new NotImplementedException(); }
    public void DeserializeWearables(byte[] data) { throw new NotImplementedException(); }
    public void RequestAdd(ShPlayer requester, RequestItem item) { throw new NotImplementedException(); }
    public void RequestRemove(ShPlayer requester) { throw new NotImplementedException(); }
    public void RemoveWitness(ShPlayer witness) { throw new NotImplementedException(); }
}
