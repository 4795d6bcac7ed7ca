using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;

public class SvPlayer : SvMovable {

    public ShPlayer player;

    public bool stop;
    public float waypointRange;
    public float pathfindRange;

    [NonSerialized] public ShEntity targetEntity;
    [NonSerialized] public State currentState;
    [NonSerialized] public ShPlayer spawner;
    [NonSerialized] public bool onWaypoints;
    [NonSerialized] public bool preFrame;
    [NonSerialized] public WaypointNode nextWaypoint;
    [NonSerialized] public WaypointNode nextNextWaypoint;
    [NonSerialized] public NavMeshPath navPath;
    [NonSerialized] public Vector3[] corners;
    [NonSerialized] public int cornerIndex;
    [NonSerialized] public IDCollection<ShEntity> subscribedEntities = new IDCollection<ShEntity>();
    [NonSerialized] public IDCollection<ShThrown> thrown = new IDCollection<ShThrown>();
    [NonSerialized] public PlayerData playerData;
    [NonSerialized] public int passhash;
    [NonSerialized] public byte[] wearableIndices;
    [NonSerialized] public byte ownedOffset;

    protected override void MoveTo(Vector3 next, Vector3 nextNext) { throw new NotImplementedException(); }
    public bool SetState(int index) { throw new NotImplementedException(); }
    public void ResetAI() { throw new NotImplementedException(); }
    public bool IsTargetValid() { throw new NotImplementedException(); }
    public bool TargetInRange() { throw new NotImplementedException(); }
    public void TryFindCriminal() { throw new NotImplementedException(); }
    public void TryFindVictim() { throw new NotImplementedException(); }
    public void TryFindInnocent() { throw new NotImplementedException(); }
    public void TryFindKnockedOut() { throw new NotImplementedException(); }
    public void TryFindFire() { throw new NotImplementedException(); }
    public int GetBestWeapon() { throw new NotImplementedException(); }
    public void LookAt(Vector3 direction) { throw new NotImplementedException(); }
    public void LookAt(Quaternion rotation) { throw new NotImplementedException(); }
    public bool GetPath(Vector3 destination) { throw new NotImplementedException(); }
    public void GetPathToWaypoints() { throw new NotImplementedException(); }
    public void GetNextWaypoint() { throw new NotImplementedException(); }
    public bool IsOffOrigin() { throw new NotImplementedException(); }
    public void SpawnBot(Vector3 position, Quaternion rotation, Place place, WaypointNode waypoint, ShPlayer spawner, ShTransport transport, ShPlayer target) { throw new NotImplementedException(); }
    public void StartGoalMarker(ShEntity target) { throw new NotImplementedException(); }
    public void DestroyGoalMarker() { throw new NotImplementedException(); }
    public void DelayPlaceInJailCaller(ShPlayer officer) { throw new NotImplementedException(); }
    public void Restrain(ShRestrained restrained) { throw new NotImplementedException(); }
    public IEnumerator Recover() { throw new NotImplementedException(); }
    public void Reward(int experience, int money) { throw new NotImplementedException(); }
    public void Horn() { throw new NotImplementedException(); }
    public void ApplyPrePlayerData() { throw new NotImplementedException(); }
    public void ApplyPostPlayerData() { throw new NotImplementedException(); }
    public void Save() { throw new NotImplementedException(); }
    public void SetInitialWearables() { throw new NotImplementedException(); }
    public void SendServerInfo() { throw new NotImplementedException(); }
    public void SvUpdateInput(Vector3 input, byte mode) { throw new NotImplementedException(); }
    public void SvUpdatePlayer(Vector3 position, Quaternion rotation) { throw new NotImplementedException(); }
    public void SvUpdateTransport(Vector3 position, Quaternion rotation) { throw new NotImplementedException(); }
    public void SvUpdateRotation(Quaternion rotation) { throw new NotImplementedException(); }
    public void SvFire() { throw new NotImplementedException(); }
    public void SvCheckHit(Quaternion rotation, int hitID, byte burst, int timestamp) { throw new NotImplementedException(); }
    public void SvReload() { throw new NotImplementedException(); }
    public void SvJump() { throw new NotImplementedException(); }
    public void SvSetStance(int stanceIndex) { throw new NotImplementedException(); }
    public void SvTrySetEquipable(int itemIndex) { throw new NotImplementedException(); }
    public void SvSetEquipable(int itemIndex) { throw new NotImplementedException(); }
    public void SvSetWearable(int itemIndex) { throw new NotImplementedException(); }
    public void SvExitTransport() { throw new NotImplementedException(); }
    public void SvDrive(int transportID) { throw new NotImplementedException(); }
    public void SvPassenger(int transportID, bool checkAccess) { throw new NotImplementedException(); }
    public void SvEmbark(int targetID, int transportID) { throw new NotImplementedException(); }
    public void SvDisembark(int targetID) { throw new NotImplementedException(); }
    public void SvSetTransport(int transportID, byte state) { throw new NotImplementedException(); }
    public void SvSetSiren(bool on) { throw new NotImplementedException(); }
    public void SvBuyTransport(int transportID) { throw new NotImplementedException(); }
    public void SvBuyApartment(int apartmentID) { throw new NotImplementedException(); }
    public void SvSellApartment() { throw new NotImplementedException(); }
    public void SvBuyFurniture(int itemIndex) { throw new NotImplementedException(); }
    public void SvRemoveFurniture(int entityID) { throw new NotImplementedException(); }
    public void SvEnterPlace(int doorID, ShPlayer sender) { throw new NotImplementedException(); }
    public void SvExitPlace(int doorID) { throw new NotImplementedException(); }
    public void SvInvite(int targetID) { throw new NotImplementedException(); }
    public void SvKickOut(int targetID) { throw new NotImplementedException(); }
    public void SvView(int entityID) { throw new NotImplementedException(); }
    public void SvShop(int entityID) { throw new NotImplementedException(); }
    public void SvSearch(int targetID) { throw new NotImplementedException(); }
    public void SvStopInventory(bool sendToSelf) { throw new NotImplementedException(); }
    public void SvTransferView(byte deltaType, int itemIndex, int amount) { throw new NotImplementedException(); }
    public void SvTransferSearch(byte deltaType, int itemIndex, int amount) { throw new NotImplementedException(); }
    public void SvTransferShop(byte deltaType, int itemIndex, int amount) { throw new NotImplementedException(); }
    public void SvTransferTrade(byte deltaType, int itemIndex, int amount) { throw new NotImplementedException(); }
    public void SvTradeRequest(int targetID) { throw new NotImplementedException(); }
    public void SvConfirmTrade() { throw new NotImplementedException(); }
    public void SvFinalizeTrade() { throw new NotImplementedException(); }
    public void SvCollect(int entityID) { throw new NotImplementedException(); }
    public void SvDrop() { throw new NotImplementedException(); }
    public void SvGetItemValue(int itemIndex) { throw new NotImplementedException(); }
    public void SvGetEntityValue(int entityID) { throw new NotImplementedException(); }
    public void SvHandsUp(int targetID) { throw new NotImplementedException(); }
    public void SvRob(int entityID) { throw new NotImplementedException(); }
    public void SvFree(int targetID) { throw new NotImplementedException(); }
    public void SvRestrain(int targetID) { throw new NotImplementedException(); }
    public void SvRestrict(int targetID) { throw new NotImplementedException(); }
    public void SvUnrestrict(int targetID) { throw new NotImplementedException(); }
    public void SvShowCrimes(int targetID) { throw new NotImplementedException(); }
    public void SvDrugTest(int targetID) { throw new NotImplementedException(); }
    public void SvPlaceInJail(int targetID) { throw new NotImplementedException(); }
    public void SvAddCrime(byte crimeIndex, ShPlayer victim) { throw new NotImplementedException(); }
    public void SvResetJob(bool keepItems) { throw new NotImplementedException(); }
    public void SvSetJob(Job job, bool addItems, bool collectCost) { throw new NotImplementedException(); }
    public void SvGetJob(int employerID) { throw new NotImplementedException(); }
    public void SvQuitJob(int employerID) { throw new NotImplementedException(); }
    public void SvRemoveJob(int targetID) { throw new NotImplementedException(); }
    public void SvAccessATM(int atmID) { throw new NotImplementedException(); }
    public void SvDeposit(int amount) { throw new NotImplementedException(); }
    public void SvWithdraw(int amount) { throw new NotImplementedException(); }
    public void SvLocalChatMessage(string text) { throw new NotImplementedException(); }
    public void SvGlobalChatMessage(string text) { throw new NotImplementedException(); }
    public void SvVoiceChat(byte[] data) { throw new NotImplementedException(); }
    public void SvProgressAction(byte progressIndex, int entityID) { throw new NotImplementedException(); }
    public void SvConsume(int itemIndex) { throw new NotImplementedException(); }
    public void SvSuicide() { throw new NotImplementedException(); }
    public void SvTimescale(float scale) { throw new NotImplementedException(); }
    public void SvStartVote(byte voteIndex, int targetID) { throw new NotImplementedException(); }
    public void SvVoteYes() { throw new NotImplementedException(); }
    public void SvKick(int targetID) { throw new NotImplementedException(); }
    public void SvBan(int targetID) { throw new NotImplementedException(); }
    public void SvTeleport(int targetID) { throw new NotImplementedException(); }
    public void SvRequestAdd(int requestIndex) { throw new NotImplementedException(); }
    public void SvAcceptRequest(int requesterID) { throw new NotImplementedException(); }
    public void SvDenyRequest(int requesterID) { throw new NotImplementedException(); }
    public void SvDeliverItem(int targetID) { throw new NotImplementedException(); }
    public void SvSendCall(byte callIndex) { throw new NotImplementedException(); }
    public void SvFunctionKey(byte key) { throw new NotImplementedException(); }
}
