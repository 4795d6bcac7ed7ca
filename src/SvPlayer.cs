using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using System;
using System.IO;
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
    [NonSerialized] public int rank;
    [NonSerialized] public int experience;
    [NonSerialized] public int bankBalance;

    static byte[] buffer = new byte[4096];
    static NetworkWriter writer = new NetworkWriter(buffer);

    public override void Initialize() {
        if (IsServerside()) {
            base.Initialize();
            return;
        }
        holdPackets = true;
        base.Initialize();
        Buffers.WriteObject(ClPacket.LoadingMenu, new object[] { player.manager.entities.Count });
        svManager.SendToConnection(connection, Channel.Reliable);
        foreach (ShEntity e in player.manager.entities)
            if (e != player)
                SendEntity(e.svEntity, false);
        SendEntity(this, true);
        holdPackets = false;
        foreach (Packet p in packetQueue)
            p.SendToPlayer(player);
        packetQueue.Clear();
        if (svManager.admins.Contains(player.username)) {
            player.admin = true;
            Send(SendTo.Self, Channel.Reliable, ClPacket.SetAdmin);
        }
        Send(SendTo.Self, Channel.Reliable, ClPacket.UpdateTime, Time.timeScale, player.manager.time, NetworkTransport.GetNetworkTimestamp());
        SendStats();
    }

    void SendEntity(SvEntity e, bool isPlayer) {
        object[] args = null;
        e.InitializeParameters(ref args, isPlayer);
        Buffers.WriteObject(ClPacket.AddEntity, args);
        svManager.SendToConnection(connection, Channel.Reliable);
    }

    public override void InitializeParameters(ref object[] initializeArgs, bool isPlayer) {
        if (initializeArgs == null)
            initializeArgs = new object[8];
        base.InitializeParameters(ref initializeArgs, isPlayer);
        initializeArgs[4] = isPlayer;
        initializeArgs[5] = player.username ?? string.Empty;
        initializeArgs[6] = player.job.jobIndex;
        initializeArgs[7] = IsServerside();
    }

    protected override void SendToSelf(int channel) {
        SendToPlayer(player, channel);
    }

    protected override void SendToLocal(int channel) {
        SendToSelf(channel);
        base.SendToLocal(channel);
    }

    public override void NewSector(Sector newSector) {
        if (!IsServerside()) {
            int xMin, xMax, zMin, zMax;
            newSector.GetSectorLimits(svManager.sectorRange, out xMin, out xMax, out zMin, out zMax);
            foreach (Sector s in localSectors)
                if (s.placeT != player.GetParent() || s.x < xMin || s.x >= xMax || s.z < zMin || s.z >= zMax)
                    foreach (ShEntity e in s.centered)
                        e.svEntity.SendDeactivateToOther(player);
        }
        base.NewSector(newSector);
    }

    protected override void OnAddedSector(int x, int z) {
        base.OnAddedSector(x, z);
        if (!IsServerside())
            foreach (ShEntity e in localSectors[player.GetParent(), x, z].centered)
                e.svEntity.SendActivateToOther(player);
    }

    public override void Destroy() {
        if (!IsServerside())
            Save();
        base.Destroy();
    }

    byte[] Written() {
        byte[] bytes = new byte[writer.Position];
        Array.Copy(buffer, bytes, bytes.Length);
        return bytes;
    }

    byte[] SerializeItems() {
        writer.SeekZero();
        foreach (InventoryItem i in player.myItems.Values) {
            writer.Write(i.item.index);
            writer.Write(i.count);
        }
        return Written();
    }

    byte[] SerializeWearables() {
        writer.SeekZero();
        foreach (ShWearable w in player.curWearables)
            writer.Write(w.index);
        return Written();
    }

    byte[] SerializeOffenses(bool withWitness) {
        writer.SeekZero();
        foreach (Offense o in player.offenses) {
            writer.Write(o.crimeIndex);
            writer.Write(withWitness && o.witness ? o.witness.ID : 0);
            writer.Write(o.disguised);
            writer.Write(Time.time - o.commitTime);
        }
        return Written();
    }

    void SendStats() {
        Send(SendTo.Self, Channel.Reliable, ClPacket.Stats, player.health, player.stats[0], player.stats[1], player.stats[2]);
    }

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

    public void Restrain(ShRestrained restrained) {
        SvSetEquipable(restrained.index);
    }

    public IEnumerator Recover() { throw new NotImplementedException(); }
    public void Reward(int experience, int money) { throw new NotImplementedException(); }
    public void Horn() { throw new NotImplementedException(); }

    public void ApplyPrePlayerData() {
        player.username = playerData.username;
        passhash = playerData.passhash;
        player.SetParent(player.GetParent().parent.GetChild(playerData.placeIndex));
        player.SetTransform(playerData.position, playerData.rotation, true);
    }

    public void ApplyPostPlayerData() {
        if (playerData.health > 0f)
            player.health = playerData.health;
        player.stats = playerData.stats;
        rank = playerData.rank;
        experience = playerData.experience;
        bankBalance = playerData.bankBalance;
        player.DeserializeMyItems(playerData.myItems);
        player.DeserializeWearables(playerData.wearables);
        player.DeserializeOffenses(playerData.offenses);
        SvSetJob(player.jobs[playerData.jobIndex], false, false);
        Send(SendTo.Self, Channel.Fragmented, ClPacket.SerializedItems, SerializeItems());
        Send(SendTo.Self, Channel.Fragmented, ClPacket.SerializedWearables, SerializeWearables());
        Send(SendTo.Self, Channel.Fragmented, ClPacket.SerializedOffenses, SerializeOffenses(true));
        if (player.HasItem(playerData.equipableIndex))
            SvSetEquipable(playerData.equipableIndex);
        SendStats();
    }

    public void Save() {
        PlayerData data = new PlayerData();
        data.username = player.username;
        data.passhash = passhash;
        data.skinEntityIndex = player.index;
        data.position = player.GetPosition();
        data.rotation = player.GetRotation();
        data.placeIndex = player.GetPlace().GetIndex();
        data.jobIndex = player.job.jobIndex;
        data.rank = rank;
        data.experience = experience;
        data.myItems = SerializeItems();
        data.wearables = SerializeWearables();
        data.offenses = SerializeOffenses(false);
        data.equipableIndex = player.curEquipable.index;
        data.bankBalance = bankBalance;
        data.health = player.health;
        data.stats = player.stats;
        string path = svManager.GetSavePath(player.username);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonUtility.ToJson(data));
    }

    public void SetInitialWearables() {
        for (int i = 0; i < wearableIndices.Length && i < player.wearableOptions.Length; i++)
            if (wearableIndices[i] < player.wearableOptions[i].options.Length) {
                int index = player.wearableOptions[i].options[wearableIndices[i]].index;
                player.TransferItem(DeltaInv.AddToMe, index, 1, true);
                player.SetWearable(index);
                Send(SendTo.Local, Channel.Reliable, ClPacket.SetWearable, player.ID, index);
            }
    }

    public void SendServerInfo() {
        Send(SendTo.Self, Channel.Fragmented, ClPacket.ServerInfo, File.ReadAllText(svManager.AbsolutePath(svManager.serverInfoFile)));
    }

    public void SvUpdateInput(Vector3 input, byte mode) {
        player.input = input.sqrMagnitude > 1f ? input.normalized : input;
        if (mode < MoveMode.Count)
            player.mode = mode;
    }

    public void SvUpdatePlayer(Vector3 position, Quaternion rotation) {
        if (!player.curTransport)
            SvUpdateMovable(position, rotation);
    }

    public void SvUpdateTransport(Vector3 position, Quaternion rotation) {
        if (player.IsDriving())
            player.curTransport.svMovable.SvUpdateMovable(position, rotation);
    }

    public void SvUpdateRotation(Quaternion rotation) {
        player.GetRotationT().rotation = rotation;
    }

    public void SvFire() { throw new NotImplementedException(); }
    public void SvCheckHit(Quaternion rotation, int hitID, byte burst, int timestamp) { throw new NotImplementedException(); }
    public void SvReload() { throw new NotImplementedException(); }
    public void SvJump() { throw new NotImplementedException(); }
    public void SvSetStance(int stanceIndex) { throw new NotImplementedException(); }
    public void SvTrySetEquipable(int itemIndex) { throw new NotImplementedException(); }

    public void SvSetEquipable(int itemIndex) {
        player.SetEquipable(itemIndex);
        Send(SendTo.Local, Channel.Reliable, ClPacket.SetEquipable, player.ID, itemIndex);
    }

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

    ShPlayer AdminTarget(int targetID) {
        return player.admin ? player.manager.FindByID<ShPlayer>(targetID) : null;
    }

    public void SvRestrain(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        if (target)
            target.svPlayer.Restrain(player.manager.handcuffed);
    }

    public void SvRestrict(int targetID) { throw new NotImplementedException(); }
    public void SvUnrestrict(int targetID) { throw new NotImplementedException(); }
    public void SvShowCrimes(int targetID) { throw new NotImplementedException(); }
    public void SvDrugTest(int targetID) { throw new NotImplementedException(); }
    public void SvPlaceInJail(int targetID) { throw new NotImplementedException(); }
    public void SvAddCrime(byte crimeIndex, ShPlayer victim) { throw new NotImplementedException(); }

    public void SvResetJob(bool keepItems) {
        SvSetJob(player.jobs[JobIndex.Citizen], false, false);
    }

    public void SvSetJob(Job job, bool addItems, bool collectCost) {
        player.job.RemoveJobServer();
        player.job = job;
        job.SetJobServer();
        if (addItems && rank < job.info.rankItems.Length)
            foreach (InventoryItem i in job.info.rankItems[rank].items)
                player.TransferItem(DeltaInv.AddToMe, i.item.index, i.count, true);
        Send(SendTo.All, Channel.Reliable, ClPacket.SetJob, player.ID, job.jobIndex);
    }

    public void SvGetJob(int employerID) { throw new NotImplementedException(); }
    public void SvQuitJob(int employerID) { throw new NotImplementedException(); }

    public void SvRemoveJob(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        if (target)
            target.svPlayer.SvResetJob(false);
    }

    public void SvAccessATM(int atmID) { throw new NotImplementedException(); }
    public void SvDeposit(int amount) { throw new NotImplementedException(); }
    public void SvWithdraw(int amount) { throw new NotImplementedException(); }

    public void SvLocalChatMessage(string text) {
        Send(SendTo.LocalOthers, Channel.Unsequenced, ClPacket.LocalChatMessage, player.ID, text);
    }

    public void SvGlobalChatMessage(string text) {
        Send(SendTo.All, Channel.Unsequenced, ClPacket.GlobalChatMessage, player.ID, text);
    }

    public void SvVoiceChat(byte[] data) { throw new NotImplementedException(); }
    public void SvProgressAction(byte progressIndex, int entityID) { throw new NotImplementedException(); }
    public void SvConsume(int itemIndex) { throw new NotImplementedException(); }
    public void SvSuicide() { throw new NotImplementedException(); }

    public void SvTimescale(float scale) {
        if (player.admin) {
            player.manager.SetTimescale(scale);
            Send(SendTo.All, Channel.Reliable, ClPacket.Timescale, scale);
        }
    }

    public void SvStartVote(byte voteIndex, int targetID) { throw new NotImplementedException(); }
    public void SvVoteYes() { throw new NotImplementedException(); }

    public void SvKick(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        if (target && !target.svPlayer.IsServerside())
            svManager.Kick(target.svPlayer.connection);
    }

    public void SvBan(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        if (target && !target.svPlayer.IsServerside()) {
            svManager.AddBanned(target);
            svManager.Disconnect(target.svPlayer.connection);
        }
    }

    public void SvTeleport(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        if (target)
            SvReset(target.GetPosition(), target.GetRotation(), target.GetPlace().GetIndex());
    }

    public void SvRequestAdd(int requestIndex) { throw new NotImplementedException(); }
    public void SvAcceptRequest(int requesterID) { throw new NotImplementedException(); }
    public void SvDenyRequest(int requesterID) { throw new NotImplementedException(); }
    public void SvDeliverItem(int targetID) { throw new NotImplementedException(); }
    public void SvSendCall(byte callIndex) { throw new NotImplementedException(); }

    public void SvFunctionKey(byte key) {
        Send(SendTo.Self, Channel.Reliable, ClPacket.ShowFunctionMenu, "F" + key);
    }
}
