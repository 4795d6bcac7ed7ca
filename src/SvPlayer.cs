/*
 * Runs one player on the server. For players without a client connection it builds an AI state
 * table and a coroutine that ticks the current state and the job; for connected players Initialize
 * sends a full world snapshot and this class answers every client request. The Sv methods check
 * the request against the ShPlayer state, call into ShPlayer to apply it, and broadcast the
 * outcome as packets to self, local or all players. Items, wearables, offenses and furniture share
 * one static writer buffer, and Save and the PlayerData methods turn them into persisted files and
 * back.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class SvPlayer : SvMovable {

    public ShPlayer player;

    /// <summary>
    /// Distances in world units: waypointRange is how far a player may stray from its original
    /// position, and pathfindRange caps how far TargetInRange will engage.
    /// </summary>
    public bool stop;
    public float waypointRange;
    public float pathfindRange;

    [NonSerialized] public ShEntity targetEntity;
    [NonSerialized] public State currentState;
    [NonSerialized] public State[] states;
    [NonSerialized] public ShPlayer spawner;
    [NonSerialized] public bool onWaypoints;
    [NonSerialized] public bool preFrame;
    [NonSerialized] public WaypointNode nextWaypoint;
    [NonSerialized] public WaypointNode nextNextWaypoint;
    [NonSerialized] public NavMeshPath navPath;
    /// <summary>
    /// Reusable space for the nav path's corners; cornerIndex starts at 1 in GetPath.
    /// </summary>
    [NonSerialized] public Vector3[] corners;
    [NonSerialized] public int cornerIndex;
    [NonSerialized] public IDCollection<ShEntity> subscribedEntities = new IDCollection<ShEntity>();
    [NonSerialized] public IDCollection<ShThrown> thrown = new IDCollection<ShThrown>();
    [NonSerialized] public PlayerData playerData;
    [NonSerialized] public int passhash;
    [NonSerialized] public byte[] wearableIndices;
    /// <summary>
    /// Clone offset held while an apartment is owned; RemoveApartment returns it to the apartment's
    /// queue of free offsets.
    /// </summary>
    [NonSerialized] public byte ownedOffset;
    [NonSerialized] public int rank;
    [NonSerialized] public int experience;
    [NonSerialized] public int bankBalance;
    [NonSerialized] public float jailExit;
    /// <summary>
    /// Set when this player finalizes a trade; EndTrade resets it on both sides.
    /// </summary>
    [NonSerialized] public bool finalized;
    [NonSerialized] public Dictionary<ShPlayer, RequestItem> deliveries = new Dictionary<ShPlayer, RequestItem>();

    /// <summary>
    /// One buffer and writer are shared by every SvPlayer; each serializer rewinds the writer with
    /// SeekZero and Written copies out the used bytes before the next call reuses them.
    /// </summary>
    static byte[] buffer = new byte[4096];
    static NetworkWriter writer = new NetworkWriter(buffer);

    public override void Initialize() {
        if (IsServerside()) {
            // The array position is the state index, so it must match StateIndex and the literals
            // 13, 15, 17 and 19 used by the TryFind helpers (ChaseRob, ChaseFree, ChaseRevive,
            // ChaseExtinguish).
            states = new State[] { new WaypointState(), new UnstuckState(), new PullOverState(), new FreezeState(), new RestrainedState(), new FleeState(),
                new StopState(), new DriveState(), new State(), new WaitState(), new AttackState(), new ChaseAttack(), new RobState(), new ChaseRob(),
                new FreeState(), new ChaseFree(), new ReviveState(), new ChaseRevive(), new ExtinguishState(), new ChaseExtinguish() };
            for (int i = 0; i < states.Length; i++)
                states[i].Initialize(player, i);
            navPath = new NavMeshPath();
            corners = new Vector3[8];
            // A server-side player without a name gets a random one from svManager.names.
            if (string.IsNullOrEmpty(player.username))
                player.username = svManager.names[UnityEngine.Random.Range(0, svManager.names.Length)];
            base.Initialize();
            if (!randomSpawn)
                ResetAI();
            return;
        }
        // Packets raised while the snapshot is going out are held in packetQueue and replayed
        // after it, so the client knows every entity they name.
        holdPackets = true;
        base.Initialize();
        // The total entity count goes first, ahead of the per-entity AddEntity packets.
        Buffers.WriteObject(ClPacket.LoadingMenu, new object[] { player.manager.entities.Count });
        svManager.SendToConnection(connection, Channel.Reliable);
        foreach (ShEntity e in player.manager.entities)
            if (e != player && e.svEntity.subscribedPlayers == null) {
                SendEntity(e.svEntity, false);
                if (!e.gameObject.activeSelf)
                    e.svEntity.SendDeactivateToOther(player);
            }
        // The player's own entity goes last, flagged as the player, so the client sees its own
        // avatar after the world.
        SendEntity(this, true);
        holdPackets = false;
        foreach (Packet p in packetQueue)
            p.SendToPlayer(player);
        packetQueue.Clear();
        if (svManager.admins.Contains(player.username)) {
            player.admin = true;
            Send(SendTo.Self, Channel.Reliable, ClPacket.SetAdmin);
        }
        // Sends time scale, world time and a network timestamp for the client's clock sync.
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
        // Slots 0 to 3 are filled by the base class; slots 4 to 7 carry the player flag, name, job
        // index and server-side flag.
        if (initializeArgs == null)
            initializeArgs = new object[8];
        base.InitializeParameters(ref initializeArgs, isPlayer);
        initializeArgs[4] = isPlayer;
        // Null names are sent as empty strings so the argument array has no null entry.
        initializeArgs[5] = player.username ?? string.Empty;
        initializeArgs[6] = player.job.jobIndex;
        initializeArgs[7] = IsServerside();
    }

    protected override void ActivateParameters() {
        if (activateArgs == null)
            activateArgs = new object[9];
        // Slots 7 and 8 carry the worn wearable indices and the held item index; they are filled
        // before the base call runs.
        activateArgs[7] = SerializeWearables();
        activateArgs[8] = player.curEquipable.index;
        base.ActivateParameters();
    }

    protected override void SendToSelf(int channel) {
        SendToPlayer(player, channel);
    }

    protected override void SendToLocal(int channel) {
        // Local sends include the player itself as well as nearby players.
        SendToSelf(channel);
        base.SendToLocal(channel);
    }

    public override void NewSector(Sector newSector) {
        // Before the base updates sectors, a connected client is told to deactivate entities in
        // old sectors that lie outside the new sector's range or in a different place.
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
        if (!IsServerside()) {
            // Entities centred in the newly added sector are activated for this client.
            foreach (ShEntity e in localSectors[player.GetParent(), x, z].centered)
                e.svEntity.SendActivateToOther(player);
            // Outdoors, the world waypoint sets are asked to spawn players and vehicles around the
            // new sector.
            if (player.IsOutside()) {
                svManager.playerWorldWaypoints.SpawnRandom(x, z, player);
                svManager.vehicleWorldWaypoints.SpawnRandom(x, z, player);
            }
        }
    }

    public override void Destroy() {
        // Only connected players are written to disk; the apartment is torn down before the entity
        // goes away.
        if (!IsServerside())
            Save();
        if (player.ownedApartment)
            RemoveApartment();
        base.Destroy();
    }

    byte[] Written() {
        // Copies only the written prefix, so the result stays valid after the shared buffer is
        // reused.
        byte[] bytes = new byte[writer.Position];
        Array.Copy(buffer, bytes, bytes.Length);
        return bytes;
    }

    byte[] SerializeItems() {
        writer.SeekZero();
        foreach (InventoryItem i in player.myItems.Values) {
            // Index and count pairs, read back as two Int32 values by ShPlayer.DeserializeMyItems.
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
            // Save passes false, so saved files hold witness ID 0; the client packets pass true.
            writer.Write(withWitness && o.witness ? o.witness.ID : 0);
            writer.Write(o.disguised);
            writer.Write((byte)o.witnessType);
            // Age in seconds rather than the absolute time, so DeserializeOffenses can rebuild
            // commitTime on another clock.
            writer.Write(Time.time - o.commitTime);
        }
        return Written();
    }

    void SendStats() {
        // Sends health and the first three stats; the fourth stat is not part of the packet.
        Send(SendTo.Self, Channel.Reliable, ClPacket.Stats, player.health, player.stats[0], player.stats[1], player.stats[2]);
    }

    protected override void MoveTo(Vector3 next, Vector3 nextNext) {
        // Turns toward the next corner and pushes forward at full input, which MoveControlled maps
        // to local forward.
        LookAt(next - player.GetPosition());
        player.TrySetInput(1f, 0f);
    }

    protected override void OnEnable() {
        base.OnEnable();
        StartCoroutine(AI());
    }

    IEnumerator AI() {
        float nextJobTime = 0f;
        bool moving = false;
        // A frame loop that runs for as long as the component is enabled; OnEnable starts it again
        // after a re-enable.
        while (true) {
            yield return null;
            // The state only updates while the player is alive, but the job tick below continues
            // after death.
            if (currentState != null && !player.IsDead())
                currentState.UpdateState();
            // The job's server routine runs at most every 0.1 seconds, not every frame.
            if (Time.time >= nextJobTime) {
                nextJobTime = Time.time + 0.1f;
                player.job.ServerCoroutine();
            }
            // Hysteresis for the drive log: moving flips to halted below 0.5 speed and back above
            // 2, so a car at 1 speed does not log on every frame.
            if (IsServerside() && player.IsDriving() && (moving ? player.curTransport.positionRB.velocity.magnitude < 0.5f : player.curTransport.positionRB.velocity.magnitude > 2f)) {
                moving = !moving;
                Debug.Log(player.username + " (" + player.job.info.jobName + ")" + (moving ? " drives on from " : " halts at ") + player.GetPosition());
            }
        }
    }

    public bool SetState(int index) {
        // A refused EnterTest leaves the current state running and returns false, which TryFind
        // uses to drop its target.
        if (!states[index].EnterTest())
            return false;
        // preFrame is set only when the new state is a TimedState.
        preFrame = states[index] is TimedState;
        // The old state exits before currentState is replaced and the new one entered.
        if (currentState != null)
            currentState.ExitState();
        currentState = states[index];
        Debug.Log(player.username + " (" + player.job.info.jobName + "): " + currentState.GetType().Name);
        currentState.EnterState();
        return true;
    }

    public void ResetAI() {
        targetEntity = null;
        player.ZeroInputs();
        player.job.ResetJobAI();
    }

    public bool IsTargetValid() {
        ShDestroyable target = targetEntity as ShDestroyable;
        ShPlayer other = targetEntity as ShPlayer;
        // Valid only if the target exists, is not this player, is active, shares the player's
        // place and is not dead; law enforcement also drops targets that are already restrained.
        return targetEntity && targetEntity != player && targetEntity.isActiveAndEnabled && targetEntity.GetParent() == player.GetParent() && !(target && target.IsDead()) &&
            !(other && other.IsRestrained() && player.job.info.groupIndex == GroupIndex.LawEnforcement);
    }

    public bool TargetInRange() {
        ShHitscan hitscan = player.curEquipable as ShHitscan;
        // Needs a hitscan weapon; the reach is the smaller of the weapon range and pathfindRange,
        // for example min(100, 30) = 30, plus line of sight.
        return hitscan && player.Distance(targetEntity) < Mathf.Min(hitscan.range, pathfindRange) && player.CanSeeEntity(targetEntity);
    }

    void TryFind<T>(Func<T, bool> test, int state) where T : ShEntity {
        T best = null;
        foreach (T e in GetLocalInRange<T>(player.manager.visibleRange))
            if (e != player && e.isActiveAndEnabled && test(e) && (!best || player.Distance(e) < player.Distance(best)) && player.CanSeeEntity(e))
                best = e;
        if (best) {
            targetEntity = best;
            // When the state refuses to start, the chosen target is cleared again.
            if (!SetState(state))
                targetEntity = null;
        }
    }

    public void TryFindCriminal() {
        // Targets players at or above this job's attack level who are alive and not yet
        // restrained.
        TryFind<ShPlayer>(p => p.wantedLevel >= player.job.info.attackLevel && !p.IsDead() && !p.IsRestrained(), StateIndex.ChaseAttack);
    }

    public void TryFindVictim() {
        // Targets mobile, visible (not in a transport), unrestrained players outside law
        // enforcement who are not surrendering, and enters state 13.
        TryFind<ShPlayer>(p => p.job.info.groupIndex != GroupIndex.LawEnforcement && p.CanMove() && p.IsVisible() && !p.IsRestrained() && p.curEquipable.index != player.manager.surrender.index, 13);
    }

    public void TryFindInnocent() {
        // Restrained players with no wanted level, handed to state 15.
        TryFind<ShPlayer>(p => p.IsRestrained() && p.wantedLevel == 0, 15);
    }

    public void TryFindKnockedOut() {
        // Knocked-out players still alive, handed to state 17.
        TryFind<ShPlayer>(p => p.GetStanceIndex() == StanceIndex.KnockedOut && !p.IsDead(), 17);
    }

    public void TryFindFire() {
        // Any fire not yet dead, handed to state 19.
        TryFind<ShFire>(f => !f.IsDead(), 19);
    }

    public int GetBestWeapon() {
        ShManager manager = player.manager;
        ShPlayer target = targetEntity as ShPlayer;
        ShWeapon armed = target ? target.curEquipable as ShWeapon : null;
        // Law enforcement holding handcuffs picks them when the target is down, unarmed or holding
        // a weapon that does no damage.
        if (target && player.HasItem(manager.handcuffs.index) && player.job.info.groupIndex == GroupIndex.LawEnforcement && (!target.stance.functional || !armed || armed.damage <= 0f))
            return manager.handcuffs.index;
        // Otherwise starts from hands and keeps the highest-damage weapon with ammo; on equal
        // damage the earlier one stays.
        ShWeapon best = manager.hands;
        foreach (InventoryItem i in player.myItems.Values) {
            ShWeapon weapon = i.item as ShWeapon;
            if (weapon && weapon.damage > best.damage && player.HaveAmmo(weapon))
                best = weapon;
        }
        return best.index;
    }

    public void LookAt(Vector3 direction) {
        // A zero direction is skipped, since LookRotation has no facing for it.
        if (direction != Vector3.zero)
            player.GetRotationT().rotation = Quaternion.LookRotation(direction);
    }

    public void LookAt(Quaternion rotation) {
        player.GetRotationT().rotation = rotation;
    }

    public bool GetPath(Vector3 destination) {
        // A NavMesh path's corner 0 is its start, so walking begins at corner 1.
        cornerIndex = 1;
        // Paths start from the transport when one is being ridden.
        return NavMesh.CalculatePath(player.ActiveMovable().GetPosition(), destination, NavMesh.AllAreas, navPath);
    }

    public void GetPathToWaypoints() {
        Transform waypointsT = player.IsDriving() ? player.GetPlace().vehicleWaypoints : player.GetPlace().playerWaypoints;
        // A place without waypoints of the needed kind is left through its door, and that place's
        // player waypoints are used instead.
        if (!waypointsT) {
            GoThrough(GetDoor().svDoor.other);
            waypointsT = player.GetPlace().playerWaypoints;
        }
        WaypointNode nearest = null;
        // Linear scan for the node nearest to the player.
        foreach (Transform t in waypointsT)
            if (!nearest || player.Distance(t.position) < player.Distance(nearest.t.position))
                nearest = t.GetComponent<WaypointNode>();
        nextWaypoint = nearest;
        nextNextWaypoint = Neighbor(nearest, null);
        GetPath(nearest.t.position);
    }

    WaypointNode Neighbor(WaypointNode node, WaypointNode previous) {
        WaypointNode next = node.neighbors[UnityEngine.Random.Range(0, node.neighbors.Length)];
        // Retries random picks until one differs from previous, unless the node has only one
        // neighbor; with two neighbors, one the previous, half of the picks succeed.
        return next == previous && node.neighbors.Length > 1 ? Neighbor(node, previous) : next;
    }

    public void GetNextWaypoint() {
        // Shifts the two-node lookahead forward and picks a new second node that avoids going
        // straight back.
        WaypointNode previous = nextWaypoint;
        nextWaypoint = nextNextWaypoint;
        nextNextWaypoint = Neighbor(nextWaypoint, previous);
    }

    public bool IsOffOrigin() {
        // Off origin means a different place or farther than waypointRange from the original
        // position.
        return player.GetParent() != player.originalParent || player.Distance(player.originalPosition) > waypointRange;
    }

    public void SpawnBot(Vector3 position, Quaternion rotation, Place place, WaypointNode waypoint, ShPlayer spawner, ShTransport transport, ShPlayer target) {
        this.spawner = spawner;
        // The inventory is rebuilt from random items plus job rank items.
        player.myItems.Clear();
        SetRandomItems();
        rank = player.spawnJobRank;
        // Sets the job without items because the loop below adds every tier up to the rank; rank 2
        // with four tiers adds tiers 0, 1 and 2.
        SvSetJob(player.jobs[player.spawnJobIndex], false, false);
        for (int i = 0; i <= rank && i < player.job.info.rankItems.Length; i++)
            foreach (InventoryItem item in player.job.info.rankItems[i].items)
                player.TransferItem(DeltaInv.AddToMe, item.item.index, item.count, false);
        player.Spawn(position, rotation, place.transform);
        // Spawning returns to hands if the previous life left something else equipped.
        if (player.curEquipable.index != player.manager.hands.index)
            SvSetEquipable(player.manager.hands.index);
        player.mode = MoveMode.Slow;
        nextWaypoint = waypoint;
        // Only follows waypoints when a node was given.
        onWaypoints = waypoint;
        if (waypoint)
            nextNextWaypoint = Neighbor(waypoint, null);
        // A transport means driving it, a target means chasing to attack, and otherwise the job
        // resets the AI.
        if (transport) {
            SvEnterTransport(transport, Seat.Driver);
            SetState(StateIndex.Drive);
        }
        else if (target) {
            targetEntity = target;
            SetState(StateIndex.ChaseAttack);
        }
        else
            ResetAI();
    }

    public void StartGoalMarker(ShEntity target) {
        // The marker's only subscriber is this player, so no one else receives it.
        IDCollection<ShPlayer> subscriber = new IDCollection<ShPlayer>();
        subscriber.Add(player);
        goalMarker = svManager.AddNewEntity(svManager.markerGoalPrefab, subscriber, target.GetPosition(), Quaternion.identity);
        StartCoroutine(FollowGoal(goalMarker, target));
    }

    IEnumerator FollowGoal(ShEntity marker, ShEntity target) {
        WaitForSeconds delay = new WaitForSeconds(1f);
        // Moves the marker onto the target once per second until either is destroyed.
        while (marker && target) {
            marker.svEntity.SvRelocate(target.GetPosition(), Quaternion.identity);
            yield return delay;
        }
    }

    public void DestroyGoalMarker() {
        if (goalMarker)
            goalMarker.Destroy();
    }

    public void DelayPlaceInJailCaller(ShPlayer officer) {
        StartCoroutine(DelayPlaceInJail(officer));
    }

    IEnumerator DelayPlaceInJail(ShPlayer officer) {
        yield return new WaitForSeconds(3f);
        // After three seconds the jailing goes ahead only if the officer still exists and the
        // player is still restrained with offenses.
        if (officer && player.IsRestrained() && player.offenses.Count > 0)
            officer.svPlayer.PlaceInJail(player);
    }

    public void Restrain(ShRestrained restrained) {
        // A restrained driver is first taken out of the vehicle.
        if (player.IsDriving())
            SvExitTransport();
        SvSetEquipable(restrained.index);
        // Only server-side players switch their AI to the restrained state.
        if (IsServerside())
            SetState(StateIndex.Restrained);
    }

    public override void Damage(DamageIndex type, float amount, ShPlayer attacker, Collider collider) {
        if (player.IsDead())
            return;
        // Armor scales the damage, so 0.3 armor leaves 70 percent and armor of 1 or more leaves
        // none.
        base.Damage(type, amount * Mathf.Clamp01(1f - player.armor), attacker, collider);
        GangWar(attacker);
        // The attacker gets murder if the hit killed, assault for melee or null damage, else armed
        // assault; law enforcement hitting a wanted player gets none.
        if (attacker && attacker != player && !(attacker.svPlayer.LawEnforcement() && player.wantedLevel > 0))
            attacker.svPlayer.SvAddCrime(player.IsDead() ? CrimeIndex.Murder : type == DamageIndex.Melee || type == DamageIndex.Null ? CrimeIndex.Assault : CrimeIndex.ArmedAssault, player);
        if (player.IsDead()) {
            // On death this player stops counting as a witness for anyone, and a kill by someone
            // else is announced to all.
            WitnessKilled();
            if (attacker && attacker != player)
                Send(SendTo.All, Channel.Reliable, ClPacket.Murder, attacker.ID, player.ID);
        }
        else if (player.stance.functional && UnityEngine.Random.value < player.manager.damageTypes[(int)type].fallChance)
            ApplyStance(StanceIndex.KnockedOut);
    }

    void GangWar(ShPlayer attacker) {
        ShTerritory t = svManager.GetTerritory(player.GetPosition());
        // Applies only outdoors inside a territory.
        if (!t || !player.IsOutside())
            return;
        // During a war, deaths of attackers or defenders add to the territory's tally.
        if (player.IsDead() && t.attackerIndex >= 0) {
            if (player.job.jobIndex == t.attackerIndex) t.svTerritory.attackersKilled++;
            else if (player.job.jobIndex == t.ownerIndex) t.svTerritory.defendersKilled++;
            t.svTerritory.SendTerritoryStats();
        }
        else if (attacker && attacker.job is Gangster && attacker.job.jobIndex != t.ownerIndex)
            t.svTerritory.StartGangWar(attacker.job.jobIndex);
    }

    public IEnumerator Recover() {
        ApplyStance(StanceIndex.Recovering);
        yield return new WaitForSeconds(2f);
        // Stands up only if two seconds later the player is alive and still recovering, so a new
        // knockout during the wait is kept.
        if (!player.IsDead() && player.GetStanceIndex() == StanceIndex.Recovering)
            ApplyStance(StanceIndex.Stand);
    }

    public void Reward(int experience, int money) {
        // The reward money is added to the inventory, not the bank.
        player.TransferMoney(DeltaInv.AddToMe, money, true);
        this.experience += experience;
        Send(SendTo.Self, Channel.Reliable, ClPacket.Experience, experience, true);
        // Five experience points raise the rank when a higher tier exists; the excess is dropped,
        // so 3 + 4 gives the next rank with 0.
        if (this.experience >= 5 && rank + 1 < player.job.info.rankItems.Length) {
            this.experience = 0;
            rank++;
            foreach (InventoryItem i in player.job.info.rankItems[rank].items)
                player.TransferItem(DeltaInv.AddToMe, i.item.index, i.count, true);
            Send(SendTo.Self, Channel.Reliable, ClPacket.Rank, rank);
        }
    }
    public void Horn() {
        if (player.IsDriving())
            Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.Horn, player.ID);
    }

    public void ApplyPrePlayerData() {
        player.username = playerData.username;
        passhash = playerData.passhash;
        // The saved place is found by index among the siblings of the current place.
        player.GetPositionT().SetParent(player.GetParent().parent.GetChild(playerData.placeIndex));
        player.SetTransform(playerData.position, playerData.rotation, true);
    }

    public void ApplyPostPlayerData() {
        // A saved health of 0 or less keeps the current health.
        if (playerData.health > 0f)
            player.health = playerData.health;
        player.stats = playerData.stats;
        rank = playerData.rank;
        experience = playerData.experience;
        bankBalance = playerData.bankBalance;
        player.DeserializeMyItems(playerData.myItems);
        player.DeserializeWearables(playerData.wearables);
        player.DeserializeOffenses(playerData.offenses);
        // The job is set without items because the saved inventory already holds them.
        SvSetJob(player.jobs[playerData.jobIndex], false, false);
        if (player.job is Prisoner)
            SendToJail(Mathf.Max(playerData.jailTimeLeft, 1f));
        // The restored inventory, wearables and offenses are sent only after they are applied.
        Send(SendTo.Self, Channel.Fragmented, ClPacket.SerializedItems, SerializeItems());
        Send(SendTo.Self, Channel.Fragmented, ClPacket.SerializedWearables, SerializeWearables());
        Send(SendTo.Self, Channel.Fragmented, ClPacket.SerializedOffenses, SerializeOffenses(true));
        // The saved held item is equipped again only if it is still in the inventory.
        if (player.HasItem(playerData.equipableIndex))
            SvSetEquipable(playerData.equipableIndex);
        SendStats();
        if (playerData.ownedApartment)
            RestoreApartment(playerData.apartmentEntities);
        if (!player.IsOutside())
            Send(SendTo.Self, Channel.Reliable, ClPacket.SetParent, player.GetPlace().GetIndex());
    }

    public void Save() {
        PlayerData data = new PlayerData();
        data.username = player.username;
        data.passhash = passhash;
        data.skinEntityIndex = player.index;
        data.position = player.GetPosition();
        // The stored rotation combines the body's rotation and the look yaw, so the facing
        // survives a reload.
        data.rotation = player.GetRotation() * Quaternion.Euler(0f, player.GetRotationT().localEulerAngles.y, 0f);
        data.placeIndex = player.GetPlace().GetIndex();
        data.jobIndex = player.job.jobIndex;
        data.rank = rank;
        data.experience = experience;
        data.myItems = SerializeItems();
        data.wearables = SerializeWearables();
        data.offenses = SerializeOffenses(false);
        data.jailTimeLeft = jailExit - Time.time;
        data.equipableIndex = player.curEquipable.index;
        data.bankBalance = bankBalance;
        data.health = player.health;
        data.stats = player.stats;
        data.ownedApartment = player.ownedApartment;
        data.apartmentEntities = SerializeFurniture();
        // Outside the fixed places, the position is moved to the spawn point of the door's other
        // side, in that door's place.
        if (!player.manager.fixedPlaces.Contains(player.GetParent())) {
            ShDoor door = GetDoor().svDoor.other;
            data.position = door.spawnPoint.position;
            data.rotation = door.spawnPoint.rotation;
            data.placeIndex = door.GetPlace().GetIndex();
        }
        string path = svManager.GetSavePath(player.username);
        // The save directory is created before the file is written.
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
        // Input longer than 1 is normalized, so (1, 0, 1) becomes about (0.71, 0, 0.71); a shorter
        // one is kept.
        player.input = input.sqrMagnitude > 1f ? input.normalized : input;
        // Unknown mode codes keep the previous mode.
        if (mode < MoveMode.Count)
            player.mode = mode;
    }

    public void SvUpdatePlayer(Vector3 position, Quaternion rotation) {
        // Client positions are ignored while riding or restrained.
        if (!player.curTransport && !player.IsRestrained())
            SvUpdateMovable(position, rotation);
    }

    public void SvUpdateTransport(Vector3 position, Quaternion rotation) {
        // Only the driver may move the transport.
        if (player.IsDriving())
            player.curTransport.svMovable.SvUpdateMovable(position, rotation);
    }

    public void SvUpdateRotation(Quaternion rotation) {
        player.GetRotationT().rotation = rotation;
    }

    public void SvFire() {
        // A driver of an armed transport fires its weapons; otherwise the held item is used if it
        // can be.
        if (player.IsDriving() && player.curTransport.HasWeapons()) {
            if (player.curTransport.Fire())
                Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.Fire, player.ID);
        }
        else if (player.CanMove() && player.curEquipable.CanUse()) {
            // A licensed item used without its license adds a NoLicense crime but still fires.
            if (player.curEquipable.license && !player.HasItem(player.curEquipable.license.index))
                SvAddCrime(CrimeIndex.NoLicense, null);
            Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.Fire, player.ID);
            player.curEquipable.Use();
        }
    }

    public void SvCheckHit(Quaternion rotation, int hitID, byte burst, int timestamp) {
        ShHitscan hitscan = player.curEquipable as ShHitscan;
        ShEntity target = player.manager.FindByID(hitID);
        // Rejected without a hitscan weapon, without a target, when burst is at or beyond the
        // burst size, or when the shooter cannot move.
        if (!hitscan || !target || burst >= hitscan.burstSize || !player.CanMove())
            return;
        byte error;
        // The client's shot time is now minus the measured delay, for example 120 ms earlier.
        float time = Time.time - NetworkTransport.GetRemoteDelayTimeMS(player.manager.host, connection, timestamp, out error) * 0.001f;
        Vector3 position = target.GetPosition(), rewind = position;
        ShPhysical physical = target as ShPhysical;
        if (physical)
            foreach (NetState state in physical.svPhysical.stateBuffer)
                if (state.timestamp <= time)
                    rewind = state.position;
                else {
                    target.SetPosition(rewind);
                    break;
                }
        RaycastHit hit;
        bool hitTarget = Physics.Raycast(player.originT.position, rotation * Vector3.forward, out hit, hitscan.range, MaskIndex.allHitscanMask) && hit.collider.GetComponentInParent<ShEntity>() == target;
        // The real position is restored right after the raycast, whether or not it hit.
        target.SetPosition(position);
        if (hitTarget)
            hitscan.HitEffect(target, player, hit.collider);
    }

    public void SvReload() {
        ShGun gun = player.curEquipable as ShGun;
        if (gun && gun.CanReload()) {
            Send(SendTo.Local, Channel.Reliable, ClPacket.Reload, player.ID);
            gun.ReloadStart();
        }
    }

    public void SvJump() {
        if (player.Jump())
            Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.Jump, player.ID);
    }

    public void SvSetStance(int stanceIndex) {
        // Both the new stance and the current one must be settable, and the index must be in
        // range.
        if (stanceIndex >= 0 && stanceIndex < player.manager.stances.Length && player.manager.stances[stanceIndex].setable && player.stance.setable && !player.IsDead())
            ApplyStance(stanceIndex);
    }

    void ApplyStance(int stanceIndex) {
        player.SetStance(stanceIndex);
        Send(SendTo.Local, Channel.Reliable, ClPacket.Stance, player.ID, stanceIndex);
    }

    public void SvTrySetEquipable(int itemIndex) {
        ShEquipable equipable = player.manager.GetEntity<ShEquipable>(itemIndex);
        // Hands and surrender can always be chosen; other items must be owned, and nothing changes
        // while in a vehicle, restrained, unable to move or re-picking the held item.
        if (equipable && player.CanMove() && !player.IsRestrained() && !player.curTransport && itemIndex != player.curEquipable.index &&
            (player.HasItem(itemIndex) || equipable == player.manager.hands || equipable == player.manager.surrender))
            SvSetEquipable(itemIndex);
    }

    public void SvSetEquipable(int itemIndex) {
        player.SetEquipable(itemIndex);
        Send(SendTo.Local, Channel.Reliable, ClPacket.SetEquipable, player.ID, itemIndex);
    }

    public void SvSetWearable(int itemIndex) {
        ShWearable wearable = player.manager.GetEntity<ShWearable>(itemIndex);
        // The null wearable of a slot can be worn without owning it; wearing the item already in
        // the slot is skipped.
        if (wearable && (player.HasItem(itemIndex) || wearable == player.manager.nullWearable[(int)wearable.type]) && player.curWearables[(int)wearable.type].index != itemIndex) {
            player.SetWearable(itemIndex);
            Send(SendTo.Local, Channel.Reliable, ClPacket.SetWearable, player.ID, itemIndex);
        }
    }
    public void SvExitTransport() {
        ShTransport transport = player.curTransport;
        if (!transport)
            return;
        // The siren is switched off first because SvSetSiren only works while still driving.
        if (player.IsDriving())
            SvSetSiren(false);
        player.ExitTransport();
        Send(SendTo.Local, Channel.Reliable, ClPacket.ExitTransport, player.ID);
        // The player is moved to the vehicle's exit point.
        SvRelocate(transport.exitTransform);
    }

    bool CanEnter(ShTransport transport, bool checkAccess) {
        // checkAccess false skips the state, ownership and restraint checks, which lets SvEmbark
        // load restrained players.
        return transport && !player.curTransport && !transport.IsDead() && (!checkAccess || (transport.state == 0 || transport.owner == player) && !player.IsRestrained());
    }

    void SvEnterTransport(ShTransport transport, byte seat) {
        player.EnterTransport(transport, seat);
        Send(SendTo.Local, Channel.Reliable, ClPacket.EnterTransport, player.ID, transport.ID, seat);
    }

    public void SvDrive(int transportID) {
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        // Only a transport with no active controller can be taken.
        if (CanEnter(transport, true) && !transport.ActiveController()) {
            if (transport.owner && transport.owner != player)
                SvAddCrime(CrimeIndex.AutoTheft, null);
            if (player.effects[EffectIndex.Intoxicated].active)
                SvAddCrime(CrimeIndex.DUI, null);
            if (transport.svTransport.license && !player.HasItem(transport.svTransport.license.index))
                SvAddCrime(CrimeIndex.NoLicense, null);
            SvEnterTransport(transport, Seat.Driver);
        }
    }

    public void SvPassenger(int transportID, bool checkAccess) {
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        byte seat;
        // EmptyPassenger supplies the free seat; nothing happens when none is free.
        if (CanEnter(transport, checkAccess) && transport.EmptyPassenger(out seat))
            SvEnterTransport(transport, seat);
    }

    public void SvEmbark(int targetID, int transportID) {
        ShPlayer target = Near(targetID);
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        // The officer side needs the transport within 8 units and at state 0 or owned by the
        // officer; the restrained target boards without its own access check.
        if (target && target.IsRestrained() && transport && (transport.state == 0 || transport.owner == player) && player.Distance(transport) < 8f)
            target.svPlayer.SvPassenger(transportID, false);
    }

    public void SvDisembark(int targetID) {
        ShPlayer target = player.manager.FindByID<ShPlayer>(targetID);
        // Restrained riders are pulled out by a player within 8 units of the transport.
        if (target && target.IsRestrained() && target.curTransport && player.Distance(target.curTransport) < 8f)
            target.svPlayer.SvExitTransport();
    }

    void SetTransportState(ShTransport transport, byte state) {
        transport.state = state;
        transport.svTransport.Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.TransportState, transport.ID, state);
    }

    public void SvSetTransport(int transportID, byte state) {
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        // Owners can only set states 0 and 1; SvBuyTransport expects state 2.
        if (transport && transport.owner == player && state < 2)
            SetTransportState(transport, state);
    }

    public void SvSetSiren(bool on) {
        ShEmergencyVehicle vehicle = player.curTransport as ShEmergencyVehicle;
        // Changing it only when it differs avoids a repeat broadcast and a second ClearPath
        // coroutine.
        if (vehicle && player.IsDriving() && vehicle.siren != on) {
            vehicle.siren = on;
            vehicle.svEmergencyVehicle.Send(SendTo.Local, Channel.Reliable, ClPacket.SetSiren, vehicle.ID, on);
            if (on)
                vehicle.svEmergencyVehicle.StartCoroutine(vehicle.svEmergencyVehicle.ClearPath());
        }
    }

    public void SvBuyTransport(int transportID) {
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        if (transport && transport.state == 2 && transport.svTransport.BuyEntity(player))
            transport.svTransport.SvSetTransportOwner(player);
    }

    public void SvBuyApartment(int apartmentID) {
        ShApartment apartment = player.manager.FindByID<ShApartment>(apartmentID);
        if (apartment && !player.ownedApartment && apartment.svApartment.BuyEntity(player))
            apartment.svApartment.SvSetApartmentOwner(player);
    }

    public void SvSellApartment() {
        if (player.ownedApartment) {
            player.TransferMoney(DeltaInv.AddToMe, player.ownedApartment.value, true);
            RemoveApartment();
            Send(SendTo.Self, Channel.Reliable, ClPacket.ApartmentOwner, 0, (byte)0);
        }
    }

    void RemoveApartment() {
        // The owner themself is neither destroyed nor moved here.
        SvApartment apartment = player.ownedApartment.svApartment;
        Place place = player.ownedPlace;
        List<ShEntity> inside = new List<ShEntity>();
        // Entities are collected first so that destroying or moving them does not change the child
        // list being walked.
        foreach (Transform t in place.transform)
            if (t.GetComponent<ShEntity>())
                inside.Add(t.GetComponent<ShEntity>());
        foreach (ShEntity e in inside)
            if (!(e is ShPlayer p))
                e.Destroy();
            else if (p != player)
                p.svPlayer.GoThrough(player.ownedApartment);
        // The clone offset goes back to the apartment's free queue for later buyers.
        apartment.clones.Remove(ownedOffset);
        apartment.availableOffsets.Enqueue(ownedOffset);
        Send(SendTo.All, Channel.Reliable, ClPacket.DestroyApartment, place.GetIndex());
        player.manager.places.Remove(place);
        Destroy(place.transform.gameObject);
        player.ownedApartment = null;
        player.ownedPlace = null;
    }

    public void SvBuyFurniture(int itemIndex) {
        ShFurniture furniture = player.manager.GetEntity<ShFurniture>(itemIndex);
        // The purchase is capped by apartmentLimit on current furniture and must succeed through
        // BuyEntity; the bought piece is then held.
        if (furniture && player.ApartmentCount() < player.manager.apartmentLimit && furniture.svEntity.BuyEntity(player)) {
            player.TransferItem(DeltaInv.AddToMe, itemIndex, 1, true);
            SvSetEquipable(itemIndex);
        }
    }

    public void SvRemoveFurniture(int entityID) {
        ShFurniture furniture = player.manager.FindByID<ShFurniture>(entityID);
        // Only furniture inside the owner's own apartment while they are in it; the refund is its
        // value.
        if (furniture && player.InOwnApartment() && furniture.GetPlace() == player.ownedPlace) {
            player.TransferMoney(DeltaInv.AddToMe, furniture.value, true);
            furniture.Destroy();
        }
    }

    byte[] SerializeFurniture() {
        writer.SeekZero();
        if (player.ownedPlace != null)
            foreach (Transform t in player.ownedPlace.transform)
                if (t.GetComponent<ShFurniture>()) {
                    writer.Write(t.GetComponent<ShFurniture>().index);
                    writer.Write(t.localPosition);
                    writer.Write(t.localRotation);
                }
        return Written();
    }

    void RestoreApartment(byte[] furniture) {
        // Takes the first apartment and gives it to the player; the loop below needs
        // player.ownedPlace to be set by that call.
        foreach (ShApartment apartment in svManager.apartments) {
            apartment.svApartment.SvSetApartmentOwner(player);
            break;
        }
        NetworkReader reader = new NetworkReader(furniture);
        for (int i = 0; i < furniture.Length / 32; i++) {
            ShEntity prefab = player.manager.GetEntity(reader.ReadInt32());
            // Local values are turned back into world space through the new place's transform.
            Vector3 position = player.ownedPlace.transform.TransformPoint(reader.ReadVector3());
            svManager.AddNewEntity(prefab.gameObject, player.ownedPlace, position, player.ownedPlace.transform.rotation * reader.ReadQuaternion());
        }
    }

    void GoThrough(ShDoor door) {
        byte placeIndex = door.GetPlace().GetIndex();
        // The client is told the new place before the server moves the player there.
        Send(SendTo.Self, Channel.Reliable, ClPacket.SetParent, placeIndex);
        SvReset(door.spawnPoint.position, door.spawnPoint.rotation, placeIndex);
    }

    public void SvEnterPlace(int doorID, ShPlayer sender) {
        ShEntrance entrance = player.manager.FindByID<ShEntrance>(doorID);
        if (entrance && !player.curTransport && player.IsOutside())
            GoThrough(entrance == sender.ownedApartment ? sender.ownedPlace.mainDoor : entrance.svDoor.other);
    }

    public void SvExitPlace(int doorID) {
        ShExit exit = player.manager.FindByID<ShExit>(doorID);
        if (exit && !player.curTransport && !player.IsOutside())
            GoThrough(exit.svDoor.other);
    }

    public void SvInvite(int targetID) {
        ShPlayer target = player.manager.FindByID<ShPlayer>(targetID);
        if (target && player.ownedApartment)
            target.svPlayer.SvEnterPlace(player.ownedApartment.ID, player);
    }

    public void SvKickOut(int targetID) {
        ShPlayer target = player.manager.FindByID<ShPlayer>(targetID);
        // Only players inside the owner's place are sent out through the apartment entrance.
        if (target && player.ownedPlace != null && target.GetPlace() == player.ownedPlace)
            target.svPlayer.GoThrough(player.ownedApartment);
    }

    public void SvView(int entityID) {
        ShEntity e = player.manager.FindByID(entityID);
        // Only non-shop inventories can be viewed; the viewer is registered so transfers can check
        // access.
        if (e && e.hasInventory && !e.shop) {
            player.otherEntity = e;
            e.viewers.Add(player);
            Send(SendTo.Self, Channel.Reliable, ClPacket.View, entityID, e.SerializeShop());
        }
    }

    public void SvShop(int entityID) {
        ShEntity e = player.manager.FindByID(entityID);
        if (e && e.shop)
            e.svEntity.Shop(player);
    }

    public void SvSearch(int targetID) {
        ShPlayer target = Near(targetID);
        // Goes ahead only if the target is restrained, surrendering or unable to move.
        if (!target || !target.IsRestrained() && target.curEquipable.index != player.manager.surrender.index && target.CanMove())
            return;
        SvStopInventory(false);
        player.otherEntity = target;
        target.viewers.Add(player);
        Send(SendTo.Self, Channel.Reliable, ClPacket.Searching, target.ID, target.SerializeShop());
        target.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.ShowSearchedInventory);
        // A law enforcement search that finds an illegal item adds Contraband to the target.
        if (LawEnforcement() && new List<InventoryItem>(target.myItems.Values).Exists(i => i.item.illegal))
            target.svPlayer.SvAddCrime(CrimeIndex.Contraband, player);
    }
    public void SvStopInventory(bool sendToSelf) {
        // In a trade, leaving cancels it and returns the staged items; otherwise the viewer is
        // simply removed.
        if (TradePartner())
            EndTrade(false);
        else if (player.otherEntity) {
            player.otherEntity.viewers.Remove(player);
            player.otherEntity = null;
        }
        if (sendToSelf)
            Send(SendTo.Self, Channel.Reliable, ClPacket.DestroyMenu);
    }

    void Move(ShEntity from, ShEntity to, int itemIndex, int amount) {
        // Each side's inventory is changed with its own delta and dispatched, so both clients are
        // updated.
        from.TransferItem(DeltaInv.MeToOther, itemIndex, amount, true);
        to.TransferItem(DeltaInv.OtherToMe, itemIndex, amount, true);
    }

    public void SvTransferView(byte deltaType, int itemIndex, int amount) {
        ShEntity e = player.otherEntity;
        if (!e || !e.viewers.Contains(player) || e.shop || amount <= 0)
            return;
        if (deltaType == DeltaInv.MeToOther && player.MyItemCount(itemIndex) >= amount)
            Move(player, e, itemIndex, amount);
        else if (deltaType == DeltaInv.OtherToMe && e.MyItemCount(itemIndex) >= amount) {
            Move(e, player, itemIndex, amount);
            // Containers marked destroyEmpty disappear once their last item is taken.
            if (e.svEntity.destroyEmpty && e.myItems.Count == 0)
                e.Destroy();
        }
    }

    public void SvTransferSearch(byte deltaType, int itemIndex, int amount) {
        ShPlayer target = player.otherEntity as ShPlayer;
        if (deltaType != DeltaInv.StealFromOther || !target || !target.viewers.Contains(player) || amount <= 0 || target.MyItemCount(itemIndex) < amount)
            return;
        // The items are staged to trade and the trade entry dropped, which takes them out of the
        // target before the thief receives them.
        target.TransferItem(DeltaInv.MeToTrade, itemIndex, amount, true);
        target.tradeItems.Remove(itemIndex);
        player.TransferItem(DeltaInv.StealFromOther, itemIndex, amount, true);
        // Theft is added unless law enforcement takes an illegal item.
        if (!LawEnforcement() || !player.manager.GetEntity<ShItem>(itemIndex).illegal)
            SvAddCrime(CrimeIndex.Theft, target);
    }
    public void SvTransferShop(byte deltaType, int itemIndex, int amount) {
        ShEntity e = player.otherEntity;
        int money = player.manager.money.index;
        // Money itself cannot be traded through a shop.
        if (!e || !e.shop || !e.viewers.Contains(player) || amount <= 0 || itemIndex == money)
            return;
        bool buy = deltaType == DeltaInv.OtherToMe;
        ShEntity seller = buy ? e : player, buyer = buy ? player : e;
        // The unit price depends on the shop's stock of the item and the direction; a unit value
        // of 10 for 3 items costs 30.
        int cost = player.manager.GetEntity<ShItem>(itemIndex).GetValue(e.MyItemCount(itemIndex), buy) * amount;
        if (seller.MyItemCount(itemIndex) < amount)
            return;
        // The shop side is checked for funds too, so a sale fails if the shop cannot pay.
        if (buyer.MyItemCount(money) < cost) {
            Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "Not enough funds");
            return;
        }
        Move(seller, buyer, itemIndex, amount);
        Move(buyer, seller, money, cost);
    }

    ShPlayer TradePartner() {
        ShPlayer partner = player.otherEntity as ShPlayer;
        // A partner only when both players point at each other.
        return partner && partner.otherEntity == player ? partner : null;
    }

    void EndTrade(bool success) {
        ShPlayer partner = TradePartner();
        foreach (ShPlayer p in new[] { player, partner }) {
            // The list is copied because TransferItem changes tradeItems; every staged item goes
            // back first and is handed over only on success.
            foreach (InventoryItem i in new List<InventoryItem>(p.tradeItems.Values)) {
                int count = i.count;
                p.TransferItem(DeltaInv.TradeToMe, i.item.index, count, true);
                if (success)
                    Move(p, p == player ? partner : player, i.item.index, count);
            }
        }
        // Both sides' trade state is reset and both clients are told the outcome.
        foreach (ShPlayer p in new[] { player, partner }) {
            p.otherEntity = null;
            p.lockedTrade = false;
            p.svPlayer.finalized = false;
            p.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.FinishTrade, success);
        }
    }

    public void SvTransferTrade(byte deltaType, int itemIndex, int amount) {
        ShPlayer partner = TradePartner();
        // Staging and unstaging stop once the player has locked the trade, and amounts must be
        // available.
        if (partner && !player.lockedTrade && amount > 0 && (deltaType == DeltaInv.MeToTrade && player.MyItemCount(itemIndex) >= amount ||
            deltaType == DeltaInv.TradeToMe && player.ItemCount(player.tradeItems, itemIndex) >= amount)) {
            player.TransferItem(deltaType, itemIndex, amount, true);
            // The partner sees the change under the inverse delta, as an item on the other side.
            partner.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.TransferItem, DeltaInv.InverseDelta[deltaType], itemIndex, amount);
        }
    }

    public void SvTradeRequest(int targetID) {
        ShPlayer target = player.manager.FindByID<ShPlayer>(targetID);
        // Trading excludes server-side players, oneself and players already trading.
        if (!target || target == player || target.svPlayer.IsServerside() || TradePartner())
            return;
        player.otherEntity = target;
        // The second player's request completes the pair and opens both trade screens.
        if (target.otherEntity == player) {
            Send(SendTo.Self, Channel.Reliable, ClPacket.ShowTradeInventory, target.ID);
            target.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.ShowTradeInventory, player.ID);
        }
        else
            target.svPlayer.Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, player.username + " wants to trade");
    }

    public void SvConfirmTrade() {
        ShPlayer partner = TradePartner();
        if (partner && !player.lockedTrade) {
            player.lockedTrade = true;
            partner.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.OtherConfirmed);
        }
    }

    public void SvFinalizeTrade() {
        ShPlayer partner = TradePartner();
        // Both players must have locked; the trade completes when the second player finalizes.
        if (partner && player.lockedTrade && partner.lockedTrade && !finalized) {
            finalized = true;
            Send(SendTo.Self, Channel.Reliable, ClPacket.SelfFinalized);
            partner.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.OtherFinalized);
            if (partner.svPlayer.finalized)
                EndTrade(true);
        }
    }

    public void SvCollect(int entityID) {
        ShEntity e = player.manager.FindByID(entityID);
        // Picking up grants one unit of the collected item and removes the entity.
        if (e && e.GetCollectedItem()) {
            player.TransferItem(DeltaInv.AddToMe, e.GetCollectedItem().index, 1, true);
            e.Destroy();
        }
    }

    public void SvDrop() {
        Dictionary<int, int> drop = new Dictionary<int, int>();
        foreach (InventoryItem i in player.myItems.Values)
            drop[i.item.index] = i.count;
        // One unit of each worn wearable stays, so with two of a worn shirt one is dropped.
        foreach (ShWearable w in player.curWearables)
            if (drop.ContainsKey(w.index) && --drop[w.index] == 0)
                drop.Remove(w.index);
        if (drop.Count == 0)
            return;
        ShEntity briefcase = svManager.AddNewEntity(svManager.GetRandomBriefcase(), player.GetPlace(), player.GetPosition(), player.GetRotation());
        foreach (KeyValuePair<int, int> i in drop)
            Move(player, briefcase, i.Key, i.Value);
        // If the held item is gone after dropping, the player returns to hands.
        if (!player.HasItem(player.curEquipable.index) && player.curEquipable.index != player.manager.hands.index)
            SvSetEquipable(player.manager.hands.index);
    }

    public void SvGetItemValue(int itemIndex) {
        int count = player.otherEntity ? player.otherEntity.MyItemCount(itemIndex) : 0;
        Send(SendTo.Self, Channel.Reliable, ClPacket.UpdateShopValue, itemIndex, player.manager.GetEntity<ShItem>(itemIndex).GetValue(count, false));
    }

    public void SvGetEntityValue(int entityID) {
        ShEntity e = player.manager.FindByID(entityID);
        if (e)
            Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "Value: $" + e.value);
    }

    ShPlayer Near(int targetID) {
        ShPlayer target = player.manager.FindByID<ShPlayer>(targetID);
        // Nearby means another player within 8 units; anything else returns null.
        return target && target != player && player.Distance(target) < 8f ? target : null;
    }

    bool LawEnforcement() {
        return player.job.info.groupIndex == GroupIndex.LawEnforcement;
    }

    public void SvHandsUp(int targetID) {
        ShPlayer target = Near(targetID);
        if (target && target.CanMove() && !target.IsRestrained()) {
            target.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.HandsUp);
            // Server-side targets freeze or flee with equal chance.
            if (target.svPlayer.IsServerside())
                target.svPlayer.SetState(UnityEngine.Random.value < 0.5f ? StateIndex.Freeze : StateIndex.Flee);
            // Intimidation is added unless the player is law enforcement.
            if (!LawEnforcement())
                SvAddCrime(CrimeIndex.Intimidation, target);
        }
    }

    public void SvRob(int entityID) {
        ShSafe safe = player.manager.FindByID<ShSafe>(entityID);
        if (safe && player.Distance(safe) < 8f) {
            // The crime is added before the safe's inventory opens.
            SvAddCrime(CrimeIndex.Robbery, null);
            SvView(entityID);
        }
    }

    public void SvFree(int targetID) {
        // A player may free themself; others must be near.
        ShPlayer target = targetID == player.ID ? player : Near(targetID);
        if (target && target.IsRestrained())
            Uncuff(target);
    }

    void Uncuff(ShPlayer target) {
        target.svPlayer.SvSetEquipable(player.manager.hands.index);
        if (target.svPlayer.IsServerside())
            target.svPlayer.ResetAI();
    }

    ShPlayer AdminTarget(int targetID) {
        // Non-admins always get null, so the admin commands do nothing for them.
        return player.admin ? player.manager.FindByID<ShPlayer>(targetID) : null;
    }

    public void SvRestrain(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        if (target)
            target.svPlayer.Restrain(player.manager.handcuffed);
    }

    public void SvRestrict(int targetID) {
        ShPlayer target = Near(targetID);
        int handcuffs = player.manager.handcuffs.index;
        // The target must be surrendering, and one set of handcuffs is used up.
        if (target && target.curEquipable.index == player.manager.surrender.index && player.HasItem(handcuffs)) {
            player.TransferItem(DeltaInv.RemoveFromMe, handcuffs, 1, true);
            target.svPlayer.Restrain(player.manager.handcuffed);
            // Cuffing an unwanted law enforcement player adds Obstruction to the player doing the
            // cuffing.
            if (target.job.info.groupIndex == GroupIndex.LawEnforcement && target.wantedLevel == 0)
                SvAddCrime(CrimeIndex.Obstruction, target);
        }
    }

    public void SvUnrestrict(int targetID) {
        ShPlayer target = Near(targetID);
        if (target && target.IsRestrained() && LawEnforcement()) {
            Uncuff(target);
            // The handcuffs come back to the officer.
            player.TransferItem(DeltaInv.AddToMe, player.manager.handcuffs.index, 1, true);
        }
    }

    public void SvShowCrimes(int targetID) {
        ShPlayer target = player.manager.FindByID<ShPlayer>(targetID);
        // Players can see their own record, and law enforcement can see anyone's.
        if (target && (target == player || LawEnforcement()))
            Send(SendTo.Self, Channel.Fragmented, ClPacket.ShowCrimes, target.ID, target.svPlayer.SerializeOffenses(true));
    }

    public void SvDrugTest(int targetID) {
        ShPlayer target = Near(targetID);
        if (target && LawEnforcement()) {
            bool positive = target.effects[EffectIndex.Intoxicated].active;
            if (positive)
                target.svPlayer.SvAddCrime(CrimeIndex.Intoxication, player);
            Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "Drug test " + (positive ? "positive" : "negative"));
        }
    }

    public void SvPlaceInJail(int targetID) {
        ShPlayer target = Near(targetID);
        ShJail jail = player.manager.jail;
        // The target must be near, restrained, with offenses and within jailDistance of the jail.
        if (target && jail && LawEnforcement() && target.IsRestrained() && target.offenses.Count > 0 && target.Distance(jail) < player.manager.jailDistance)
            PlaceInJail(target);
    }

    public void PlaceInJail(ShPlayer target) {
        float jailtime = 0f;
        int fines = 0, experience = 0;
        // Totals are summed before the offenses are cleared; 60 and 30 seconds with fines of 100
        // and 50 give 90 seconds and 150.
        foreach (Offense o in target.offenses) {
            Crime crime = o.GetCrime();
            jailtime += crime.jailtime;
            fines += crime.fine;
            experience += crime.experiencePenalty;
        }
        target.ClearCrimes();
        target.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.ClearCrimes);
        target.svPlayer.SvExitTransport();
        target.svPlayer.SvSetEquipable(player.manager.hands.index);
        // Becoming a prisoner removes the target's old rank items.
        target.svPlayer.ChangeJob(target.jobs[JobIndex.Prisoner], false);
        target.svPlayer.SendToJail(jailtime);
        // The officer gets the handcuffs back and a reward of the summed experience and fines.
        player.TransferItem(DeltaInv.AddToMe, player.manager.handcuffs.index, 1, true);
        Reward(experience, fines);
    }

    void SendToJail(float jailtime) {
        Transform t = player.manager.jail.jailSpawn;
        // The release time is absolute, so a restored save uses the remaining time it was given.
        jailExit = Time.time + jailtime;
        SvReset(t.position, t.rotation, player.manager.jail.GetPlace().GetIndex());
        Send(SendTo.Self, Channel.Reliable, ClPacket.ShowTimer, jailtime);
        StartCoroutine(JailTimer());
    }

    IEnumerator JailTimer() {
        while (Time.time < jailExit)
            yield return null;
        // Released only while still a prisoner, keeping items, at a random spawn in place 0.
        if (player.job is Prisoner) {
            SvResetJob(true);
            Transform t = svManager.GetRandomSpawn();
            SvReset(t.position, t.rotation, 0);
        }
    }

    public void SvAddCrime(byte crimeIndex, ShPlayer victim) {
        Crime crime = player.manager.GetCrime(crimeIndex);
        // A repeat of the same crime within its repeatDelay is ignored.
        foreach (Offense o in player.offenses)
            if (o.crimeIndex == crimeIndex && Time.time - o.commitTime < crime.repeatDelay)
                return;
        // A living victim other than the player is the witness; otherwise the first living local
        // player who can see the player is used.
        ShPlayer witness = victim && victim != player && !victim.IsDead() ? victim : null;
        if (!witness)
            foreach (ShPlayer p in GetLocalInRange<ShPlayer>(player.manager.visibleRange))
                if (!p.IsDead() && p.CanSeeEntity(player)) {
                    witness = p;
                    break;
                }
        // Crimes that need a witness are dropped when none is found.
        if (crime.witness && !witness)
            return;
        player.AddCrime(crimeIndex, witness);
        Send(SendTo.Self, Channel.Reliable, ClPacket.AddCrime, crimeIndex, witness ? witness.ID : 0);
        // Indoor crimes summon attackers through the player waypoint set.
        if (!player.IsOutside())
            svManager.playerWorldWaypoints.SpawnAttack(player);
    }

    public void WitnessKilled() {
        foreach (ShPlayer p in svManager.players.Values)
            if (p.offenses.Exists(o => o.witness == player)) {
                p.RemoveWitness(player);
                p.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.RemoveWitness, player.ID);
            }
    }

    public void SvResetJob(bool keepItems) {
        ChangeJob(player.jobs[JobIndex.Citizen], keepItems);
    }

    void ChangeJob(Job job, bool keepItems) {
        // Unless items are kept, every old-job tier up to the rank is taken back, capped at the
        // count owned.
        for (int r = 0; !keepItems && r <= rank && r < player.job.info.rankItems.Length; r++)
            foreach (InventoryItem i in player.job.info.rankItems[r].items)
                if (player.HasItem(i.item.index))
                    player.TransferItem(DeltaInv.RemoveFromMe, i.item.index, Mathf.Min(i.count, player.MyItemCount(i.item.index)), true);
        rank = experience = 0;
        SvSetJob(job, true, false);
    }

    public void SvSetJob(Job job, bool addItems, bool collectCost) {
        // The old job is removed before the new one is set up.
        player.job.RemoveJobServer();
        player.job = job;
        job.SetJobServer();
        // addItems grants only the current rank's tier, which ChangeJob has just reset to 0.
        if (addItems && rank < job.info.rankItems.Length)
            foreach (InventoryItem i in job.info.rankItems[rank].items)
                player.TransferItem(DeltaInv.AddToMe, i.item.index, i.count, true);
        Send(SendTo.All, Channel.Reliable, ClPacket.SetJob, player.ID, job.jobIndex);
    }

    bool IsEmployer(ShPlayer employer) {
        // Employers are server-side, non-shop players with a job other than Citizen.
        return employer && employer.svPlayer.IsServerside() && !employer.shop && employer.job.jobIndex != JobIndex.Citizen;
    }

    public void SvGetJob(int employerID) {
        ShPlayer employer = Near(employerID);
        // Prisoners cannot take jobs, and taking the current job again is skipped.
        if (IsEmployer(employer) && employer.job.jobIndex != player.job.jobIndex && !(player.job is Prisoner))
            ChangeJob(player.jobs[employer.job.jobIndex], false);
    }

    public void SvQuitJob(int employerID) {
        ShPlayer employer = Near(employerID);
        if (IsEmployer(employer) && employer.job.jobIndex == player.job.jobIndex)
            SvResetJob(false);
    }

    public void SvRemoveJob(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        if (target)
            target.svPlayer.SvResetJob(false);
    }

    public void SvAccessATM(int atmID) {
        if (player.manager.FindByID<ShATM>(atmID))
            Send(SendTo.Self, Channel.Reliable, ClPacket.ShowATMMenu, bankBalance);
    }

    public void SvDeposit(int amount) {
        // The balance is sent back even when the deposit is refused.
        if (amount > 0 && player.MyMoneyCount() >= amount) {
            player.TransferMoney(DeltaInv.RemoveFromMe, amount, true);
            bankBalance += amount;
        }
        Send(SendTo.Self, Channel.Reliable, ClPacket.UpdateBalance, bankBalance);
    }

    public void SvWithdraw(int amount) {
        if (amount > 0 && bankBalance >= amount) {
            bankBalance -= amount;
            player.TransferMoney(DeltaInv.AddToMe, amount, true);
        }
        Send(SendTo.Self, Channel.Reliable, ClPacket.UpdateBalance, bankBalance);
    }

    public void SvLocalChatMessage(string text) {
        Send(SendTo.LocalOthers, Channel.Unsequenced, ClPacket.LocalChatMessage, player.ID, text);
    }

    public void SvGlobalChatMessage(string text) {
        Send(SendTo.All, Channel.Unsequenced, ClPacket.GlobalChatMessage, player.ID, text);
    }

    public void SvVoiceChat(byte[] data) {
        Send(SendTo.LocalOthers, Channel.Unreliable, ClPacket.VoiceChat, player.ID, data);
    }
    public void SvProgressAction(byte progressIndex, int entityID) {
        ProgressAction action = null;
        if (progressIndex == ProgressIndex.Process)
            action = new ProgressAction(Process, 3f);
        if (progressIndex == ProgressIndex.Bomb)
            action = new ProgressAction(Bomb, 3f);
        if (progressIndex == ProgressIndex.Repair)
            action = new ProgressAction(Repair, 3f);
        if (progressIndex == ProgressIndex.Lockpick)
            action = new ProgressAction(Lockpick, 3f);
        // Unknown progress indices start nothing.
        if (action != null)
            StartCoroutine(Progress(action, entityID));
    }

    IEnumerator Progress(ProgressAction action, int entityID) {
        Send(SendTo.Self, Channel.Reliable, ClPacket.ShowProgressBar, action.duration);
        // The action runs after the wait, so its checks apply to the state at completion.
        yield return new WaitForSeconds(action.duration);
        Send(SendTo.Self, Channel.Reliable, ClPacket.DestroyProgressBar);
        action.progressMethod(entityID);
    }

    void Bomb(int entityID) {
        ShVault vault = player.manager.FindByID<ShVault>(entityID);
        // Only an open vault can be bombed, and a bomb is used up.
        if (vault && vault.vaultState == ShVault.Open && player.HasItem(player.manager.bomb.index)) {
            player.TransferItem(DeltaInv.RemoveFromMe, player.manager.bomb.index, 1, true);
            vault.svVault.SvSetVault(ShVault.Bombed);
            SvAddCrime(CrimeIndex.Bombing, null);
        }
    }

    void Process(int entityID) {
        ShProcessor processor = player.manager.FindByID<ShProcessor>(entityID);
        if (processor)
            processor.Process(player);
    }

    void Repair(int transportID) {
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        // A toolkit is needed but kept; the transport is healed to full.
        if (transport && !transport.IsDead() && transport.health < transport.maxStat && player.HasItem(player.manager.toolkit.index))
            transport.svTransport.Heal(transport.maxStat);
    }

    void Lockpick(int transportID) {
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        // Works on a transport that is not at state 0, not owned by the player and not controlled,
        // with a lockpick, and sets it to state 0.
        if (transport && transport.state != 0 && transport.owner != player && !transport.ActiveController() && !player.IsRestrained() && player.HasItem(player.manager.lockpick.index)) {
            SetTransportState(transport, 0);
            SvAddCrime(CrimeIndex.AutoTheft, null);
        }
    }

    public void SvConsume(int itemIndex) {
        ShConsumable consumable = player.manager.GetEntity<ShConsumable>(itemIndex);
        if (consumable && player.HasItem(itemIndex)) {
            player.TransferItem(DeltaInv.RemoveFromMe, itemIndex, 1, true);
            player.Consume(itemIndex);
            Send(SendTo.Local, Channel.Reliable, ClPacket.Consume, player.ID, itemIndex);
            SendStats();
            // A positive fourth stat boost starts the intoxicated effect.
            if (consumable.statBoost[3] > 0f)
                player.StartEffect(EffectIndex.Intoxicated);
        }
    }
    public void SvSuicide() {
        if (!player.IsDead() && !player.IsRestrained())
            base.Damage(DamageIndex.Null, player.health, null, null);
    }

    public void SvTimescale(float scale) {
        if (player.admin) {
            player.manager.SetTimescale(scale);
            Send(SendTo.All, Channel.Reliable, ClPacket.Timescale, scale);
        }
    }

    public void SvStartVote(byte voteIndex, int targetID) {
        // Only one vote runs at a time, each player can start one, and the starter counts as
        // voting yes.
        if (svManager.vote == null && !svManager.startedVote.Contains(player) && player.manager.votes[voteIndex].CheckVote(targetID)) {
            svManager.vote = player.manager.votes[voteIndex];
            svManager.startedVote.Add(player);
            svManager.votedPlayers.Add(player);
            Send(SendTo.All, Channel.Reliable, ClPacket.StartVote, voteIndex, targetID);
            svManager.StartCoroutine(svManager.StartVote());
        }
    }

    public void SvVoteYes() {
        // Each player counts once per vote.
        if (svManager.vote != null && !svManager.votedPlayers.Contains(player)) {
            svManager.votedPlayers.Add(player);
            Send(SendTo.All, Channel.Reliable, ClPacket.VoteUpdate, svManager.votedPlayers.Count);
        }
    }

    public void SvKick(int targetID) {
        ShPlayer target = AdminTarget(targetID);
        // Only connected players can be kicked or banned.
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
        // The admin moves to the target, not the other way round.
        if (target)
            SvReset(target.GetPosition(), target.GetRotation(), target.GetPlace().GetIndex());
    }

    public void SvRequestAdd(int requestIndex) {
        // The request goes to every other player, each of whom stores it under the requester.
        foreach (ShPlayer p in svManager.players.Values)
            if (p != player) {
                p.RequestAdd(player, player.manager.requestItems[requestIndex]);
                p.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.RequestAdd, player.ID, requestIndex);
            }
        Message("Requested " + player.manager.requestItems[requestIndex].item.itemName);
    }

    void RequestRemove(ShPlayer responder, ShPlayer requester) {
        // The packet is sent only when a request was actually removed.
        if (responder.requests.Remove(requester))
            responder.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.RequestRemove, requester.ID);
    }

    void Message(string text) {
        Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, text);
    }

    public void SvAcceptRequest(int requesterID) {
        ShPlayer requester = player.manager.FindByID<ShPlayer>(requesterID);
        RequestItem item;
        if (requester && player.requests.TryGetValue(requester, out item)) {
            // Accepting clears the request for every player, so no one else can accept it.
            foreach (ShPlayer p in svManager.players.Values)
                RequestRemove(p, requester);
            deliveries[requester] = item;
            requester.svPlayer.Message(player.username + " accepted your request");
        }
    }

    public void SvDenyRequest(int requesterID) {
        ShPlayer requester = player.manager.FindByID<ShPlayer>(requesterID);
        if (requester && player.requests.ContainsKey(requester)) {
            RequestRemove(player, requester);
            requester.svPlayer.Message(player.username + " denied your request");
        }
    }

    public void SvDeliverItem(int targetID) {
        ShPlayer target = player.manager.FindByID<ShPlayer>(targetID);
        RequestItem request;
        if (!target || !deliveries.TryGetValue(target, out request))
            return;
        ShItem item = request.item;
        if (!player.HasItem(item.index))
            Message("Don't have " + item.itemName);
        else if (target.MyMoneyCount() < item.value)
            Message("Not enough funds");
        else {
            Move(player, target, item.index, 1);
            Move(target, player, player.manager.money.index, item.value);
            deliveries.Remove(target);
            target.svPlayer.Message(player.username + " delivered " + item.itemName);
        }
    }

    public void SvSendCall(byte callIndex) {
        byte jobIndex = player.manager.phoneCalls[callIndex].jobIndex;
        string jobName = player.manager.jobInfo[jobIndex].jobName;
        ShPlayer unit = null;
        foreach (ShEntity e in player.manager.entities) {
            ShPlayer p = e as ShPlayer;
            // Picks the nearest connected player, other than the caller, whose job matches the
            // call.
            if (p && p != player && !p.svPlayer.IsServerside() && p.job.jobIndex == jobIndex && (!unit || p.Distance(player) < unit.Distance(player)))
                unit = p;
        }
        if (!unit) {
            Message("No " + jobName + " available");
            return;
        }
        // The call only sends messages; no unit is moved.
        unit.svPlayer.Message(player.username + " called for a " + jobName);
        Message(jobName + " dispatched");
    }

    public void SvFunctionKey(byte key) {
        // Looks for F followed by the key number and .txt next to the server info file, and closes
        // the menu when it is missing.
        string file = svManager.AbsolutePath(Path.Combine(Path.GetDirectoryName(svManager.serverInfoFile), "F" + key + ".txt"));
        if (File.Exists(file))
            Send(SendTo.Self, Channel.Fragmented, ClPacket.ShowFunctionMenu, File.ReadAllText(file));
        else
            Send(SendTo.Self, Channel.Reliable, ClPacket.CloseFunctionMenu);
    }
}
