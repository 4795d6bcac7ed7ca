/*
 * Runs the game server side: reads config files, opens the network hosts and keeps several
 * coroutines running that drive the server. ServerLoop takes every transport event from the main
 * host. It tracks connections, rejects banned or recently kicked addresses, handles register and
 * login, and then sends each logged-in player's packets through the handler table to that player's
 * svPlayer. FlushQueues, CleanupSectors, MasterLoop and SingleplayerLoop run beside it on timers,
 * and they share the connections and players maps and the receive fields on manager. Packets are
 * read from and written to the shared Buffers reader and writer, so each send has to be fully
 * written before SendToConnection or SendToMaster is called.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// Server-side MonoBehaviour that holds the player and connection maps, the spatial maps of sectors
/// and territories, vote and mission state, and the admin, whitelist and ban lists loaded from text
/// files. sectors is keyed by place transform plus integer cell x and z, and entries are dropped by
/// CleanupSectors once no one controls them.
/// </summary>
public class SvManager : MonoBehaviour
{
    [SerializeField]
    ShManager manager;
    /// <summary>
    /// Host ID for the second transport host, which has one connection slot and serves only the
    /// master link; set in StartServer.
    /// </summary>
    int masterHost;
    /// <summary>
    /// Connection to the master on masterHost; SendToMaster does nothing while it is 0, so nothing
    /// is sent before MasterLoop connects.
    /// </summary>
    int masterConnection;

    public string saveVersion;

    public GameObject markerGoalPrefab;
    public GameObject markerSelfPrefab;
    public WaypointGroup playerWorldWaypoints;
    public VehicleWaypointGroup vehicleWorldWaypoints;

    /// <summary>
    /// Logged-in players keyed by transport connection ID; ServerLoop hands a packet to the handler
    /// table only when its connection is a key here.
    /// </summary>
    [NonSerialized]
    public Dictionary<int, ShPlayer> players = new Dictionary<int, ShPlayer>();
    /// <summary>
    /// Every accepted connection, logged in or not, with its ping state; it is filled on
    /// ConnectEvent and emptied by RemoveConnection, and FlushQueues drops entries whose ping has
    /// timed out.
    /// </summary>
    Dictionary<int, ConnectionInfo> connections = new Dictionary<int, ConnectionInfo>();
    /// <summary>
    /// Last player count sent to the master; MasterLoop sets it to -1 so the next idle pass always
    /// sends the count again.
    /// </summary>
    int playerCount;
    /// <summary>
    /// Entity IDs handed back for reuse; AddNewEntityExisting takes from here before it makes a new
    /// ID.
    /// </summary>
    public Queue<int> availableIDs = new Queue<int>();
    [NonSerialized]
    public IDCollection<ShApartment> apartments = new IDCollection<ShApartment>();

    /// <summary>
    /// Addresses of kicked connections, checked on each ConnectEvent to refuse reconnects and
    /// flushed by FlushQueues.
    /// </summary>
    [NonSerialized]
    public FlushQueue<string> kickedConnections = new FlushQueue<string>(600);
    /// <summary>
    /// Players who started a vote, flushed on the same FlushQueues timer.
    /// </summary>
    [NonSerialized]
    public FlushQueue<ShPlayer> startedVote = new FlushQueue<ShPlayer>(60);

    // Admin
    [SerializeField]
    string adminFile;
    /// <summary>
    /// Filled from adminFile by UpdateAdmins, one entry per non-comment line.
    /// </summary>
    [NonSerialized]
    public HashSet<string> admins = new HashSet<string>();

    // Whitelist
    [SerializeField]
    string whitelistFile;
    /// <summary>
    /// Reloaded from whitelistFile on every register or login while whitelist is on.
    /// </summary>
    [NonSerialized]
    public HashSet<string> whitelisted = new HashSet<string>();

    // Ban
    [SerializeField]
    string banFile;
    /// <summary>
    /// Reloaded from banFile on every incoming ConnectEvent, so edits to the file take effect
    /// without a restart.
    /// </summary>
    [NonSerialized]
    public HashSet<string> bannedIPs = new HashSet<string>();

    // Settings
    [SerializeField]
    string settingsFile;
    public string serverInfoFile;
    public string serverName;
    public byte maxPlayers;
    public bool whitelist;
    /// <summary>
    /// World position is divided by sectorSize and floored to give integer sector cell coordinates.
    /// </summary>
    public int sectorRange;
    public float sectorSize;
    /// <summary>
    /// Cell size for territories; unlike sectors, territory cells are rounded to the nearest
    /// multiple, so cell 0 covers -territorySize/2 up to territorySize/2.
    /// </summary>
    public float territorySize;
    
    // Sectors and Territories
    [NonSerialized]
    public MultiDictionary<Transform, int, int, Sector> sectors = new MultiDictionary<Transform, int, int, Sector>();
    /// <summary>
    /// Territory map keyed by rounded cell x and z, written by SetTerritory and read by
    /// GetTerritory.
    /// </summary>
    [NonSerialized]
    public MultiDictionary<int, int, ShTerritory> territories = new MultiDictionary<int, int, ShTerritory>();
    /// <summary>
    /// Sectors waiting for CleanupSectors; the Sector constructor is given this map, and
    /// CleanupSectors clears it after each pass.
    /// </summary>
    [NonSerialized]
    public MultiDictionary<Transform, int, int, Sector> checkSectors = new MultiDictionary<Transform, int, int, Sector>();
    
    /// <summary>
    /// Dispatch table from packet type byte to handler, filled once in StartServer; a packet type
    /// with no entry is ignored.
    /// </summary>
    Dictionary<byte, Action<NetworkReader, ShPlayer>> handler = new Dictionary<byte, Action<NetworkReader, ShPlayer>>();

    // Missions
    [NonSerialized]
    public int startMoney;
    public Mission curMission;

    /// <summary>
    /// The vote in progress, or null; the StartVote coroutine sets it back to null when the vote
    /// time runs out.
    /// </summary>
    [NonSerialized]
    public Vote vote;
    [NonSerialized]
    public IDCollection<ShPlayer> votedPlayers = new IDCollection<ShPlayer>();
    [NonSerialized]
    public IDCollection<ShPlayer> missionPlayers = new IDCollection<ShPlayer>();
    
    // Gang
    [NonSerialized]
    public bool gangWar;

    // Politics
    [NonSerialized]
    public ShPlayer mayor;

    // Fire
    [NonSerialized]
    public int fireCount;

    public GameObject[] briefcasePrefabs;
    public int[] payScale;

    // Names
    [NonSerialized]
    public string[] names = new string[]
    {
        "McLane",
        "Bond",
        "Rambo",
        "Han",
        "Callahan",
        "Bourne",
        "Riggs",
        "Clint",
        "Rocky",
        "Leon",
        "Dutch",
        "Frank",
        "Ash",
        "Durden",
        "Neo",
        "Kirk",
        "Clark",
        "Snake",
        "Jones",
        "Connor",
        "Riddick",
        "Shaft",
        "Conan",
        "Harry",
        "Vincent",
        "Tony",
        "Chuck",
        "Lee",
        "Hannibal",
        "Chev",
        "Bruce",
        "Luke",
        "Dominic",
        "Hartman",
        "Arnold",
        "DeVito",
        "Verbal",
        "Stanley",
        "Gordon",
        "Max",
        "Kilgore",
        "Lewbowski",
        "Krueger",
        "Forrest",
        "Ripley",
        "Bates",
        "Vito",
        "CJ",
        "Don",
        "Michael",
        "Trevor",
        "Franklin",
        "Lester",
        "Lamar",
        "Dave",
        "Ron",
        "Wade",
        "Solomon",
        "Devin",
        "Steve",
        "Wei",
        "Harold",
        "Jimmy",
        "Floyd",
        "Lazlow",
        "Niko",
        "Roman",
        "Jacob",
        "Patrick",
        "Dwayne",
        "Dimitri",
        "Vladimir",
        "Mikhail",
        "Manny",
        "Ray",
        "Carl",
        "Frank",
        "Melvin",
        "Lance",
        "Sean",
        "Cesar",
        "Edward",
        "Jeffrey",
        "Freddy",
        "Steve",
        "Jackson",
        "Walter",
        "Link",
        "Ryu",
        "Freeman",
        "Mario",
        "Shepard",
        "Raynor",
        "Weyland",
        "Stark",
        "Francis",
        "Jack",
        "Corvo",
        "Duke",
        "Heisenberg",
        "Denton",
        "Garrett",
        "Dante",
        "Kong",
        "Isaac",
        "Abe",
        "Lucas",
        "Kratos",
        "Ezio",
        "Samus",
        "Nathan",
        "Raiden",
        "Hudson",
        "Parker",
        "Paul",
        "George",
        "Lennon",
        "Ringo",
        "Doc",
        "Herc",
        "Sebax",
        "Felix",
        "Gray",
        "Ripper",
        "Broda",
        "Stan",
        "Kyle",
        "Kenny",
        "Cartman",
        "Butters",
        "JD",
        "Cox",
        "Turk",
        "Kelso",
        "Todd"
    };

    /// <summary>
    /// Each entry pairs an item type with a line of text; the first entry has no type.
    /// </summary>
    public BuyerType[] buyerTypes = new BuyerType[]
    {
        new BuyerType(null, "Outta my face!"),
        new BuyerType(typeof(ShWearable), "I'll buy any clothes you got"),
        new BuyerType(typeof(ShConsumable), "I need some food or drugs!"),
        new BuyerType(typeof(ShWeapon), "What weapons you got?")
    };

    /// <summary>
    /// Chooses a mission from manager.missions by index and starts RunMission to drive it; index
    /// has to be inside the array.
    /// </summary>
    public void SetMission(int index)
    {
        curMission = manager.missions[index];
        StartCoroutine(RunMission());
    }

    /// <summary>
    /// Builds a path next to the data folder by adding "/../" and the relative path to
    /// Application.dataPath; in the editor an extra folder is put in between.
    /// </summary>
    public string AbsolutePath(string relativePath)
    {
        string path = Application.dataPath;
        if (Application.isEditor)
        {
            path += "/../BrokeProtocol/" + relativePath;
        }
        else
        {
            path += "/../" + relativePath;
        }
        return path;
    }

    /// <summary>
    /// Drives the current mission once per frame until curMission is set to null elsewhere. The
    /// index is saved first because curMission is null when the loop ends, and ExitMission is then
    /// called on the same mission looked up by that index.
    /// </summary>
    public IEnumerator RunMission()
    {
        int missionIndex = curMission.index;
        curMission.EnterMission();
        while (curMission != null)
        {
            curMission.UpdateMission();
            yield return null;
        }
        manager.missions[missionIndex].ExitMission();
    }

    /// <summary>
    /// Picks a uniform random logged-in player by walking the values to a random position; int
    /// Random.Range excludes its max, so with 3 players index is 0, 1 or 2, and with none the loop
    /// never runs and null is returned.
    /// </summary>
    public ShPlayer GetRandomRealPlayer()
    {
        int index = UnityEngine.Random.Range(0, players.Count);
        int i = 0;
        foreach (ShPlayer player in players.Values)
        {
            if (i == index)
            {
                return player;
            }
            i++;
        }
        return null;
    }

    /// <summary>
    /// Picks a random entry from the first list of random players held by playerWorldWaypoints.
    /// </summary>
    public ShPlayer GetRandomAIPlayer()
    {
        return playerWorldWaypoints.randomPlayers[0][UnityEngine.Random.Range(0, playerWorldWaypoints.randomPlayers[0].Count)];
    }

    /// <summary>
    /// Coroutine that waits manager.voteTime seconds, checking every 0.1 s, then ends the current
    /// vote and clears the vote and its voters so a new vote can begin.
    /// </summary>
    public IEnumerator StartVote()
    {
        WaitForSeconds delay = new WaitForSeconds(0.1f);
        float endVoteTime = Time.time + manager.voteTime;
        while (Time.time < endVoteTime)
        {
            yield return delay;
        }
        vote.EndVote();
        vote = null;
        votedPlayers.Clear();
    }

    /// <summary>
    /// Floors rather than truncates so negative positions map correctly; with sectorSize 64, x = -1
    /// gives cell -1 and x = 63.9 gives cell 0.
    /// </summary>
    public int GetSectorX(float x)
    {
        return Mathf.FloorToInt(x / sectorSize);
    }

    public int GetSectorZ(float z)
    {
        return Mathf.FloorToInt(z / sectorSize);
    }

    /// <summary>
    /// Turns a world position into the sector cell within the given place.
    /// </summary>
    public Sector GetSector(Transform placeT, Vector3 position)
    {
        return GetSector(placeT, GetSectorX(position.x), GetSectorZ(position.z));
    }

    /// <summary>
    /// Returns the stored sector for the cell if there is one; if not, a new Sector is built with
    /// checkSectors passed in, and it isn't added to sectors here.
    /// </summary>
    Sector GetSector(Transform placeT, int x, int z)
    {
        if (sectors.ContainsKey(placeT, x ,z))
        {
            return sectors[placeT, x, z];
        }
        return new Sector(placeT, x, z, checkSectors);
    }

    /// <summary>
    /// Rounds to the nearest territory cell by adding 0.5 before flooring; with territorySize 100,
    /// x = 149 gives 1.99 and cell 1, and x = 150 gives cell 2. Returns null where no territory is
    /// set.
    /// </summary>
    public ShTerritory GetTerritory(Vector3 position)
    {
        int x = Mathf.FloorToInt(position.x / territorySize + 0.5f);
        int z = Mathf.FloorToInt(position.z / territorySize + 0.5f);
        if (territories.ContainsKey(x, z))
        {
            return territories[x, z];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Uses the same rounding as GetTerritory, so a position always maps to the cell GetTerritory
    /// reads back, and an existing entry is overwritten.
    /// </summary>
    public void SetTerritory(Vector3 position, ShTerritory territory)
    {
        int x = Mathf.FloorToInt(position.x / territorySize + 0.5f);
        int z = Mathf.FloorToInt(position.z / territorySize + 0.5f);
        territories[x, z] = territory;
    }

    /// <summary>
    /// Every manager.pingDelay seconds, flushes the kick and vote queues and disconnects
    /// connections whose ping has timed out.
    /// </summary>
    IEnumerator FlushQueues()
    {
        WaitForSeconds delay = new WaitForSeconds(manager.pingDelay);
        List<int> removeConnections = new List<int>();
        while (true)
        {
            yield return delay;
            kickedConnections.Flush();
            startedVote.Flush();
            // Timed-out connections are only collected here, because Disconnect removes them from
            // connections and that dictionary can't change while it is being enumerated.
            foreach (KeyValuePair<int, ConnectionInfo> pair in connections)
            {
                if (!pair.Value.ValidPingTime())
                {
                    removeConnections.Add(pair.Key);
                }
            }
            foreach (int connection in removeConnections)
            {
                Debug.Log("Exception: Ping timeout for connection " + connection);
                Disconnect(connection);
            }
            // The list is reused on every pass, so it is cleared here to keep old IDs from being
            // disconnected again.
            removeConnections.Clear();
        }
    }

    /// <summary>
    /// Each second, goes through the sectors queued in checkSectors, despawns random-spawn entities
    /// in sectors not under player control, and forgets sectors that no longer have anything
    /// controlling them.
    /// </summary>
    IEnumerator CleanupSectors()
    {
        List<ShEntity> despawnEntities = new List<ShEntity>();
        WaitForSeconds delay = new WaitForSeconds(1f);
        while (true)
        {
            yield return delay;
            MultiDictionaryEnum<Transform, int, int, Sector> sectorEnum = checkSectors.GetEnumerator();
            while (sectorEnum.MoveNext())
            {
                Sector sector = sectorEnum.Current;
                if (!sector.PlayerControlled())
                {
                    // Despawn is only called after this scan, so the centered collection isn't
                    // being enumerated while entities are despawned.
                    foreach (ShEntity entity in sector.centered)
                    {
                        if (entity.svEntity.randomSpawn)
                        {
                            despawnEntities.Add(entity);
                        }
                    }
                    foreach (ShEntity entity in despawnEntities)
                    {
                        entity.svEntity.Despawn();
                    }
                    despawnEntities.Clear();
                }
                // An empty controlled set removes the sector from sectors; a later GetSector for
                // that cell makes a new Sector.
                if (sector.controlled.Count == 0)
                {
                    sectors.Remove(sector.placeT, sector.x, sector.z);
                }
            }
            // The queue is cleared after each pass, so a sector is checked again only if it is
            // queued again.
            checkSectors.Clear();
        }
    }

    // Packets and handlers
    void UpdateInput(NetworkReader reader, ShPlayer sender)
    {
        // C# evaluates arguments left to right, so these reads follow the field order on the wire:
        // a Vector3 and then a byte. Every handler below counts on this.
        sender.svPlayer.SvUpdateInput(reader.ReadVector3(), reader.ReadByte());
    }

    void UpdatePlayer(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvUpdatePlayer(reader.ReadVector3(), reader.ReadQuaternion());
    }

    void UpdateTransport(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvUpdateTransport(reader.ReadVector3(), reader.ReadQuaternion());
    }

    void UpdateRotation(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvUpdateRotation(reader.ReadQuaternion());
    }

    void Fire(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvFire();
    }

    void CheckHit(NetworkReader reader, ShPlayer sender)
    {
        // Reads a quaternion, an int, a byte and an int in that order.
        sender.svPlayer.SvCheckHit(reader.ReadQuaternion(), reader.ReadInt32(), reader.ReadByte(), reader.ReadInt32());
    }
    
    void Jump(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvJump();
    }

    void Stance(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvSetStance(reader.ReadInt32());
    }

    void TrySetEquipable(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvTrySetEquipable(reader.ReadInt32());
    }

    void SetWearable(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvSetWearable(reader.ReadInt32());
    }

    void ExitTransport(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvExitTransport();
    }

    void Drive(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvDrive(reader.ReadInt32());
    }

    void Passenger(NetworkReader reader, ShPlayer sender)
    {
        // Always passes true as the second argument.
        sender.svPlayer.SvPassenger(reader.ReadInt32(), true);
    }
    
    void BuyTransport(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvBuyTransport(reader.ReadInt32());
    }

    void BuyApartment(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvBuyApartment(reader.ReadInt32());
    }

    void BuyFurniture(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvBuyFurniture(reader.ReadInt32());
    }

    void RemoveEntity(NetworkReader reader, ShPlayer sender)
    {
        // This handler for the RemoveEntity packet calls SvRemoveFurniture.
        sender.svPlayer.SvRemoveFurniture(reader.ReadInt32());
    }

    void RequestAdd(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvRequestAdd(reader.ReadInt32());
    }

    void AcceptRequest(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvAcceptRequest(reader.ReadInt32());
    }

    void DenyRequest(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvDenyRequest(reader.ReadInt32());
    }

    void EnterPlace(NetworkReader reader, ShPlayer sender)
    {
        // The sender is also passed as the second argument.
        sender.svPlayer.SvEnterPlace(reader.ReadInt32(), sender);
    }

    void ExitPlace(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvExitPlace(reader.ReadInt32());
    }

    void VoiceChat(NetworkReader reader, ShPlayer sender)
    {
        // Reads a length-prefixed byte array for the voice data.
        sender.svPlayer.SvVoiceChat(reader.ReadBytesAndSize());
    }

    void Timescale(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvTimescale(reader.ReadSingle());
    }

    /// <summary>
    /// Packet handler; it has the same name as the StartVote coroutine, and the handler table picks
    /// this overload by its delegate signature.
    /// </summary>
    void StartVote(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvStartVote(reader.ReadByte(), reader.ReadInt32());
    }

    void VoteYes(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvVoteYes();
    }

    void ShowCrimes(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvShowCrimes(reader.ReadInt32());
    }

    void Collect(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvCollect(reader.ReadInt32());
    }

    void ConfirmTrade(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvConfirmTrade();
    }

    void Drop(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvDrop();
    }

    void FinalizeTrade(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvFinalizeTrade();
    }

    void Free(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvFree(reader.ReadInt32());
    }

    void GetJob(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvGetJob(reader.ReadInt32());
    }

    void GetItemValue(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvGetItemValue(reader.ReadInt32());
    }

    void GetEntityValue(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvGetEntityValue(reader.ReadInt32());
    }

    void HandsUp(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvHandsUp(reader.ReadInt32());
    }

    void QuitJob(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvQuitJob(reader.ReadInt32());
    }

    void Reload(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvReload();
    }

    void Restrict(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvRestrict(reader.ReadInt32());
    }

    void Unrestrict(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvUnrestrict(reader.ReadInt32());
    }

    void Search(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvSearch(reader.ReadInt32());
    }

    void Shop(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvShop(reader.ReadInt32());
    }

    void StopInventory(NetworkReader reader, ShPlayer sender)
    {
        // Always passes false; no fields are read from the packet.
        sender.svPlayer.SvStopInventory(false);
    }

    void TradeRequest(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvTradeRequest(reader.ReadInt32());
    }

    void TransferSearch(NetworkReader reader, ShPlayer sender)
    {
        // The Transfer handlers below all read a byte and two ints in that order.
        sender.svPlayer.SvTransferSearch(reader.ReadByte(), reader.ReadInt32(), reader.ReadInt32());
    }

    void TransferShop(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvTransferShop(reader.ReadByte(), reader.ReadInt32(), reader.ReadInt32());
    }

    void TransferTrade(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvTransferTrade(reader.ReadByte(), reader.ReadInt32(), reader.ReadInt32());
    }

    void TransferView(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvTransferView(reader.ReadByte(), reader.ReadInt32(), reader.ReadInt32());
    }

    void View(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvView(reader.ReadInt32());
    }

    void Rob(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvRob(reader.ReadInt32());
    }

    void Embark(NetworkReader reader, ShPlayer sender)
    {
        // Reads two ints in order.
        sender.svPlayer.SvEmbark(reader.ReadInt32(), reader.ReadInt32());
    }

    void Disembark(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvDisembark(reader.ReadInt32());
    }

    void PlaceInJail(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvPlaceInJail(reader.ReadInt32());
    }

    void AccessATM(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvAccessATM(reader.ReadInt32());
    }

    void Deposit(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvDeposit(reader.ReadInt32());
    }

    void Withdraw(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvWithdraw(reader.ReadInt32());
    }

    void LocalMessage(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvLocalChatMessage(reader.ReadString());
    }

    void GlobalMessage(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvGlobalChatMessage(reader.ReadString());
    }

    void ProgressAction(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvProgressAction(reader.ReadByte(), reader.ReadInt32());
    }

    void SetSiren(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvSetSiren(reader.ReadBoolean());
    }

    void Consume(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvConsume(reader.ReadInt32());
    }

    void DrugTest(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvDrugTest(reader.ReadInt32());
    }

    void Suicide(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvSuicide();
    }

    void Kick(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvKick(reader.ReadInt32());
    }

    void Ban(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvBan(reader.ReadInt32());
    }

    void Restrain(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvRestrain(reader.ReadInt32());
    }

    void Teleport(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvTeleport(reader.ReadInt32());
    }

    void RemoveJob(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvRemoveJob(reader.ReadInt32());
    }

    void SellApartment(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvSellApartment();
    }

    void Invite(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvInvite(reader.ReadInt32());
    }

    void KickOut(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvKickOut(reader.ReadInt32());
    }

    void FunctionKey(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvFunctionKey(reader.ReadByte());
    }

    void DeliverItem(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvDeliverItem(reader.ReadInt32());
    }

    void SendCall(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SvSendCall(reader.ReadByte());
    }

    void SetTransport(NetworkReader reader, ShPlayer sender)
    {
        // Reads an int and then a byte.
        sender.svPlayer.SvSetTransport(reader.ReadInt32(), reader.ReadByte());
    }

    void RequestServerInfo(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.SendServerInfo();
    }

    void Horn(NetworkReader reader, ShPlayer sender)
    {
        sender.svPlayer.Horn();
    }

    /// <summary>
    /// Replaces the set's contents with every line of the file except those starting with "#";
    /// lines are kept as they are, so blank lines and trailing spaces become entries.
    /// File.ReadAllLines throws if the file is missing.
    /// </summary>
    void ParseFile(ref HashSet<string> hashSet, string file)
    {
        hashSet.Clear();
        foreach (string line in File.ReadAllLines(file))
        {
            if (line.StartsWith("#"))
            {
                continue;
            }
            hashSet.Add(line);
        }
    }

    public void AddBanned(ShPlayer p)
    {
        // Appends a "#" line holding the username, followed by the player's IP; ParseFile skips
        // the first line, so only the IP goes into bannedIPs the next time the file is read.
        File.AppendAllText(AbsolutePath(banFile), Environment.NewLine + "# " + p.username + Environment.NewLine + GetAddress(p.svPlayer.connection));
    }

    /// <summary>
    /// Single-player mode: waits 3 real seconds, creates an empty file at manager.serverTempFile,
    /// waits up to 20 seconds for a first connection, and then checks once a second, killing the
    /// process once no connections are left.
    /// </summary>
    IEnumerator SingleplayerLoop()
    {
        yield return new WaitForSecondsRealtime(3f);
        File.Create(manager.serverTempFile).Dispose();
        float endTime = Time.time + 20f;
        while (connections.Count == 0 && Time.time < endTime)
        {
            yield return null;
        }
        WaitForSeconds delay = new WaitForSeconds(1f);
        while (connections.Count > 0)
        {
            yield return delay;
        }
        // This point is also reached if no one connects within the 20 seconds, because the second
        // loop does not run on zero connections.
        Process.GetCurrentProcess().Kill();
    }

    public void UpdateAdmins()
    {
        ParseFile(ref admins, AbsolutePath(adminFile));
    }

    public void UpdateWhitelisted()
    {
        ParseFile(ref whitelisted, AbsolutePath(whitelistFile));
    }

    public void UpdateBannedIPs()
    {
        ParseFile(ref bannedIPs, AbsolutePath(banFile));
    }

    /// <summary>
    /// Sets up the server, and the order matters: waypoints and settings come before the hosts
    /// because maxPlayers sizes the main host, and the handler table is filled before ServerLoop
    /// starts reading packets.
    /// </summary>
    public void StartServer()
    {
        playerWorldWaypoints.Initialize(manager);
        vehicleWorldWaypoints.Initialize(manager);

        foreach (string line in File.ReadAllLines(AbsolutePath(settingsFile)))
        {
            if (line.StartsWith("#"))
            {
                continue;
            }
            // A line is split on "=" and only the first two parts are used, so "ServerName=A=B"
            // gives "A"; lines without "=" are skipped, and so are keys not listed below.
            string[] setting = line.Split('=');
            if (setting.Length < 2)
            {
                continue;
            }
            string key = setting[0].Trim();
            string value = setting[1].Trim();
            switch (key)
            {
                case "ServerName":
                    serverName = value;
                    break;
                case "IP":
                    manager.IP = value;
                    break;
                case "Players":
                    // TryParse writes 0 to maxPlayers when the value doesn't parse, and the same
                    // happens to whitelist, which becomes false.
                    Byte.TryParse(value, out maxPlayers);
                    break;
                case "Whitelist":
                    Boolean.TryParse(value, out whitelist);
                    break;
            }
        }

        UpdateAdmins();
        // handlers
        handler.Add(MessageTypes.Fire, Fire);
        handler.Add(MessageTypes.TransferView, TransferView);
        handler.Add(MessageTypes.TransferSearch, TransferSearch);
        handler.Add(MessageTypes.TransferShop, TransferShop);
        handler.Add(MessageTypes.TransferTrade, TransferTrade);
        handler.Add(MessageTypes.ViewItems, View);
        handler.Add(MessageTypes.Rob, Rob);
        handler.Add(MessageTypes.Collect, Collect);
        handler.Add(MessageTypes.StopInventory, StopInventory);
        handler.Add(MessageTypes.Drop, Drop);
        handler.Add(MessageTypes.TradeRequest, TradeRequest);
        handler.Add(MessageTypes.FinalizeTrade, FinalizeTrade);
        handler.Add(MessageTypes.ConfirmTrade, ConfirmTrade);
        handler.Add(MessageTypes.GetItemValue, GetItemValue);
        handler.Add(MessageTypes.CheckHit, CheckHit);
        handler.Add(MessageTypes.Reload, Reload);
        handler.Add(MessageTypes.ExitTransport, ExitTransport);
        handler.Add(MessageTypes.Drive, Drive);
        handler.Add(MessageTypes.Passenger, Passenger);
        handler.Add(MessageTypes.EntityValue, GetEntityValue);
        handler.Add(MessageTypes.BuyTransport, BuyTransport);
        handler.Add(MessageTypes.BuyApartment, BuyApartment);
        handler.Add(MessageTypes.BuyFurniture, BuyFurniture);
        handler.Add(MessageTypes.HandsUp, HandsUp);
        handler.Add(MessageTypes.ShowCrimes, ShowCrimes);
        handler.Add(MessageTypes.Search, Search);
        handler.Add(MessageTypes.OpenShop, Shop);
        handler.Add(MessageTypes.GetJob, GetJob);
        handler.Add(MessageTypes.QuitJob, QuitJob);
        handler.Add(MessageTypes.Restrict, Restrict);
        handler.Add(MessageTypes.Unrestrict, Unrestrict);
        handler.Add(MessageTypes.Free, Free);
        handler.Add(MessageTypes.DeliverItem, DeliverItem);
        handler.Add(MessageTypes.UpdateInput, UpdateInput);
        handler.Add(MessageTypes.UpdatePlayer, UpdatePlayer);
        handler.Add(MessageTypes.UpdateTransport, UpdateTransport);
        handler.Add(MessageTypes.UpdateRotation, UpdateRotation);
        handler.Add(MessageTypes.Jump, Jump);
        handler.Add(MessageTypes.Embark, Embark);
        handler.Add(MessageTypes.Disembark, Disembark);
        handler.Add(MessageTypes.PlaceInJail, PlaceInJail);
        handler.Add(MessageTypes.Balance, AccessATM);
        handler.Add(MessageTypes.Deposit, Deposit);
        handler.Add(MessageTypes.Withdraw, Withdraw);
        handler.Add(MessageTypes.LocalMessage, LocalMessage);
        handler.Add(MessageTypes.GlobalMessage, GlobalMessage);
        handler.Add(MessageTypes.ProgressAction, ProgressAction);
        handler.Add(MessageTypes.SetTransport, SetTransport);
        handler.Add(MessageTypes.SetSiren, SetSiren);
        handler.Add(MessageTypes.TrySetEquipable, TrySetEquipable);
        handler.Add(MessageTypes.StartVote, StartVote);
        handler.Add(MessageTypes.VoteYes, VoteYes);
        handler.Add(MessageTypes.Consume, Consume);
        handler.Add(MessageTypes.DrugTest, DrugTest);
        handler.Add(MessageTypes.Suicide, Suicide);
        handler.Add(MessageTypes.Stance, Stance);
        handler.Add(MessageTypes.EnterPlace, EnterPlace);
        handler.Add(MessageTypes.ExitPlace, ExitPlace);
        handler.Add(MessageTypes.VoiceChat, VoiceChat);
        handler.Add(MessageTypes.Timescale, Timescale);
        handler.Add(MessageTypes.AdminKick, Kick);
        handler.Add(MessageTypes.AdminBan, Ban);
        handler.Add(MessageTypes.Restrain, Restrain);
        handler.Add(MessageTypes.AdminTeleport, Teleport);
        handler.Add(MessageTypes.AdminRemoveJob, RemoveJob);
        handler.Add(MessageTypes.RequestServerInfo, RequestServerInfo);
        handler.Add(MessageTypes.SellApartment, SellApartment);
        handler.Add(MessageTypes.Invite, Invite);
        handler.Add(MessageTypes.KickOut, KickOut);
        handler.Add(MessageTypes.Horn, Horn);
        handler.Add(MessageTypes.RemoveEntity, RemoveEntity);
        handler.Add(MessageTypes.RequestAdd, RequestAdd);
        handler.Add(MessageTypes.AcceptRequest, AcceptRequest);
        handler.Add(MessageTypes.DenyRequest, DenyRequest);
        handler.Add(MessageTypes.SetWearable, SetWearable);
        handler.Add(MessageTypes.FunctionKey, FunctionKey);
        handler.Add(MessageTypes.SendCall, SendCall);

        manager.InitializeNetwork();
        // The main host takes maxPlayers connections on serverPort; the master host takes one
        // connection on port 0.
        manager.host = manager.StartHost(maxPlayers, manager.serverPort);
        masterHost = manager.StartHost(1, 0);
        StartCoroutine(ServerLoop());
        StartCoroutine(FlushQueues());
        StartCoroutine(CleanupSectors());

        // The command line picks the extra loop: single-player mode checks for connections and
        // quits, and batch mode reports to the master; when neither argument is present, neither
        // loop starts.
        if (Environment.CommandLine.Contains(manager.singleplayerArgument))
        {
            StartCoroutine(SingleplayerLoop());
        }
        else if (Environment.CommandLine.Contains(manager.batchmodeArgument))
        {
            StartCoroutine(MasterLoop());
        }
    }

    /// <summary>
    /// Gets the master address as text from a random URL in manager.IPURL, connects masterHost to
    /// it and then polls that host. Each failure logs, waits 30 real seconds and starts a new
    /// MasterLoop in place of this one, so only one runs at a time.
    /// </summary>
    IEnumerator MasterLoop()
    {
        string masterAddress;
        using (WWW www = new WWW(ShManager.RandomURL(manager.IPURL)))
        {
            yield return www;
            using (MemoryStream stream = new MemoryStream(www.bytes))
            {
                masterAddress = Encoding.UTF8.GetString(stream.ToArray()).Trim();
                if (String.IsNullOrEmpty(masterAddress))
                {
                    Debug.Log("Exception: Could not get master address");
                    yield return new WaitForSecondsRealtime(30f);
                    StartCoroutine(MasterLoop());
                    yield break;
                }
            }
        }
        // A returned connection of 0 counts as a failure just as a non-Ok error does.
        masterConnection = NetworkTransport.Connect(masterHost, masterAddress, manager.masterPort, 0, out manager.rError);
        if (manager.rError != (byte)NetworkError.Ok || masterConnection == 0)
        {
            Debug.Log("Exception: Could not connect to master");
            yield return new WaitForSecondsRealtime(30f);
            StartCoroutine(MasterLoop());
            yield break;
        }
        WaitForSeconds delay = new WaitForSeconds(1f);
        // This loop yields only on Nothing or on failure, so all queued master events are drained
        // in one frame.
        while (true)
        {
            manager.rData = NetworkTransport.ReceiveFromHost(masterHost, out manager.rConnection, out manager.rChannel,
                Buffers.readBuffer, Buffers.readBuffer.Length, out manager.rDataSize, out manager.rError);
            if (manager.rError != (byte)NetworkError.Ok)
            {
                Debug.Log("Exception: Master Receiving Error " + manager.rError);
                NetworkTransport.Disconnect(masterHost, masterConnection, out manager.rError);
                yield return new WaitForSecondsRealtime(30f);
                StartCoroutine(MasterLoop());
                yield break;
            }
            switch (manager.rData)
            {
                // The server details go out first, and playerCount is reset so the next idle pass
                // sends the count.
                case NetworkEventType.ConnectEvent:
                    SendToMaster(MasterPacket.Info, manager.version, serverName, maxPlayers, whitelist);
                    playerCount = -1; // a new master connection is sent the count again
                    break;
                case NetworkEventType.DisconnectEvent:
                    Debug.Log("Exception: Disconnected from master");
                    yield return new WaitForSecondsRealtime(30f);
                    StartCoroutine(MasterLoop());
                    yield break;
                // Sends the count only when it has changed, then waits a second. The count is
                // connections.Count, which includes connections that haven't logged in yet.
                case NetworkEventType.Nothing:
                    if (connections.Count != playerCount)
                    {
                        playerCount = connections.Count;
                        SendToMaster(MasterPacket.PlayerCount, (byte)playerCount);
                    }    
                    yield return delay;
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the player from the saved skin under the first place. connection and playerData are
    /// set before ApplyPrePlayerData, and the entity is registered between the pre and post steps.
    /// If the prefab is missing or has no ShPlayer, the connection is dropped.
    /// </summary>
    public void LoadSavedPlayer(PlayerData playerData, int connection)
    {
        ShEntity prefabEntity = manager.GetEntity(playerData.skinEntityIndex);
        if (prefabEntity)
        {
            GameObject go = Instantiate(prefabEntity.gameObject, manager.places[0].transform);
            ShPlayer p = go.GetComponent<ShPlayer>();
            if (p)
            {
                p.svPlayer.connection = connection;
                p.svPlayer.playerData = playerData;
                p.svPlayer.ApplyPrePlayerData();
                AddNewEntityExisting(p);
                p.svPlayer.ApplyPostPlayerData();
                return;
            }
        }
        Disconnect(connection);
    }

    /// <summary>
    /// Creates a new account's player at the spawn transform, registers it, applies wearables,
    /// gives it the first job in p.jobs and startMoney, and then saves it so the next login finds a
    /// save file.
    /// </summary>
    public void AddNewPlayer(GameObject prefab, Transform t, string playerName, int passhash, byte[] wearableIndices, int connection)
    {
        ShPlayer p = Instantiate(prefab, t.position, t.rotation, manager.places[0].transform).GetComponent<ShPlayer>();

        p.username = playerName;
        p.svPlayer.passhash = passhash;
        p.svPlayer.wearableIndices = wearableIndices;
        p.svPlayer.connection = connection;

        AddNewEntityExisting(p);
        p.svPlayer.SetInitialWearables();
        p.svPlayer.SvSetJob(p.jobs[0], false, false);
        p.TransferMoney(DeltaInv.AddToMe, startMoney, true);
        p.svPlayer.Save();
    }

    /// <summary>
    /// Spawns under the first place and marks it randomSpawn, which lets CleanupSectors despawn it
    /// when its sector has no player control.
    /// </summary>
    public ShEntity AddRandomSpawn(GameObject prefab)
    {
        ShEntity tmpEntity = Instantiate(prefab, manager.places[0].transform).GetComponent<ShEntity>();
        tmpEntity.svEntity.randomSpawn = true;
        AddNewEntityExisting(tmpEntity);
        return tmpEntity;
    }

    public void AddNewEntityDelay(GameObject prefab, Place place, Vector3 position, Quaternion rotation, bool respawnable, float delay)
    {
        StartCoroutine(AddNewEntityCoroutine(prefab, place, position, rotation, respawnable, delay));
    }

    /// <summary>
    /// Waits delay seconds and then spawns, unless place is null by then.
    /// </summary>
    IEnumerator AddNewEntityCoroutine(GameObject prefab, Place place, Vector3 position, Quaternion rotation, bool respawnable, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (place != null)
        {
            ShEntity tmpEntity = Instantiate(prefab, position, rotation, place.transform).GetComponent<ShEntity>();
            tmpEntity.svEntity.respawnable = respawnable;
            AddNewEntityExisting(tmpEntity);
        }
    }

    public ShEntity AddNewEntity(GameObject prefab, Place place, Vector3 position, Quaternion rotation)
    {
        ShEntity tmpEntity = Instantiate(prefab, position, rotation, place.transform).GetComponent<ShEntity>();
        tmpEntity.svEntity.respawnable = false;
        AddNewEntityExisting(tmpEntity);
        return tmpEntity;
    }

    /// <summary>
    /// Spawns without a parent and with its own subscriber collection, which is set before
    /// registration; each given player is subscribed afterwards.
    /// </summary>
    public ShEntity AddNewEntity(GameObject prefab, IDCollection<ShPlayer> subscribedPlayers, Vector3 position, Quaternion rotation)
    {
        ShEntity tmpEntity = Instantiate(prefab, position, rotation).GetComponent<ShEntity>();
        tmpEntity.svEntity.subscribedPlayers = new IDCollection<ShEntity>();
        tmpEntity.svEntity.respawnable = false;
        AddNewEntityExisting(tmpEntity);
        foreach (ShPlayer p in subscribedPlayers)
        {
            tmpEntity.svEntity.AddSubscribedPlayer(p);
        }
        return tmpEntity;
    }

    /// <summary>
    /// Gives the entity an ID: a recycled one if availableIDs has any, otherwise entities.Count + 1
    /// (with 5 entities and an empty queue it gets 6). It is then pre-initialized and initialized
    /// in that order.
    /// </summary>
    public void AddNewEntityExisting(ShEntity entity)
    {
        int id;
        if (availableIDs.Count > 0)
        {
            id = availableIDs.Dequeue();
        }
        else
        {
            id = manager.entities.Count + 1;
        }
        entity.PreInitialize(id, manager, this);
        entity.Initialize();
    }

    public bool SaveExists(string username)
    {
        return File.Exists(GetSavePath(username));
    }

    /// <summary>
    /// The file name is the int hash of the username from Animator.StringToHash, under
    /// persistentDataPath/PlayerData, so the username itself never appears in the path.
    /// </summary>
    public string GetSavePath(string username)
    {
        return Application.persistentDataPath + "/PlayerData/" + Animator.StringToHash(username).ToString() + ".json";
    }

    /// <summary>
    /// Length is checked after CleanString, so surrounding spaces don't count; "ab" fails and a
    /// 16-character name passes.
    /// </summary>
    bool ValidUsername(string username)
    {
        return username.Length >= 3 && username.Length <= 16;
    }

    /// <summary>
    /// With whitelisting on, the file is read again on each call, so edits apply to the next
    /// register or login.
    /// </summary>
    bool HandleWhitelist(string username)
    {
        if (!whitelist)
        {
            return true;
        }
        else
        {
            UpdateWhitelisted();
            return whitelisted.Contains(username);
        }
    }

    /// <summary>
    /// Turns double and single quotes into spaces and trims, so "\"Bob\"" becomes "Bob" and "Bo'b"
    /// becomes "Bo b".
    /// </summary>
    void CleanString(ref string s)
    {
        s = s.Replace('\"', ' ');
        s = s.Replace('\'', ' ');
        s = s.Trim();
    }

    /// <summary>
    /// Registers a new player. The skin index is range-checked first because it indexes skinPrefabs
    /// directly. The name must be valid, whitelisted and not already online. If a save already
    /// exists, GoodSave must accept the password or report the save empty or unreadable, in which
    /// case the file is deleted and a fresh player is created. Every other case sends FailPassword.
    /// </summary>
    void SvRegister(byte skinIndex, string username, int passhash, byte[] wearables, int connection)
    {
        if (skinIndex >= manager.skinPrefabs.Length)
        {
            Disconnect(connection);
            return;
        }
        GameObject prefab = manager.skinPrefabs[skinIndex];
        CleanString(ref username);
        if (ValidUsername(username) && HandleWhitelist(username) && !LoggedIn(username))
        {
            PlayerData playerData;
            if (!SaveExists(username) || (SaveExists(username) && GoodSave(username, passhash, out playerData)))
            {
                AddNewPlayer(prefab, GetRandomSpawn(), username, passhash, wearables, connection);
                return;
            }
        }
        FailPassword(connection);
    }

    /// <summary>
    /// Logs in an existing account. GoodSave's result is ignored; playerData is non-null only when
    /// the file parsed and the password matched, so a wrong password and an empty or corrupt save
    /// both end in FailPassword.
    /// </summary>
    void SvLogin(string username, int passhash, int connection)
    {
        CleanString(ref username);
        if (HandleWhitelist(username) && SaveExists(username) && !LoggedIn(username))
        {
            PlayerData playerData;
            GoodSave(username, passhash, out playerData);
            if (playerData != null)
            {
                LoadSavedPlayer(playerData, connection);
                return;
            }
        }
        FailPassword(connection);
    }

    /// <summary>
    /// Walks all logged-in players comparing usernames, so the cost grows with player count; the
    /// match is exact and case-sensitive.
    /// </summary>
    bool LoggedIn(string username)
    {
        foreach (ShPlayer p in players.Values)
        {
            if (p.username == username)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads and parses the save. An empty or unparsable file is deleted and gives true with null
    /// data. Otherwise the result is true with the data when passhash matches, and false with null
    /// when it doesn't.
    /// </summary>
    bool GoodSave(string username, int passhash, out PlayerData playerData)
    {
        string filePath = GetSavePath(username);
        FileStream file = File.OpenRead(filePath);
        if (file.Length == 0)
        {
            file.Close();
            File.Delete(filePath);
            playerData = null;
            return true;
        }
        byte[] data = new byte[file.Length];
        file.Read(data, 0, data.Length);
        try
        {
            playerData = JsonUtility.FromJson<PlayerData>(Encoding.UTF8.GetString(data));
        }
        catch (Exception ex)
        {
            Debug.Log("Exception: Failed to serialize PlayerData: " + ex.Message);
            file.Close();
            File.Delete(filePath);
            playerData = null;
            return true;
        }
        file.Close();
        if (passhash == playerData.passhash)
        {
            return true;
        }
        else
        {
            playerData = null;
            return false;
        }
    }

    /// <summary>
    /// Writes the packet from the start of the shared writer and sends it reliably;
    /// SendToConnection sends the writer's contents up to its position.
    /// </summary>
    void FailPassword(int connection)
    {
        Buffers.writer.SeekZero();
        Buffers.writer.Write(ClPacket.FailPassword);
        SendToConnection(connection, Channel.Reliable);
    }

    /// <summary>
    /// The version string comes right after the packet byte in register and login packets, so it
    /// must be read before any other field; a read failure or a mismatch both give false.
    /// </summary>
    bool CheckVersion()
    {
        string rVersion = string.Empty;
        try
        {
            rVersion = Buffers.reader.ReadString();
        }
        catch (Exception ex)
        {
            Debug.Log("Exception: Failed to read version: " + ex.Message);
            return false;
        }
        return rVersion == manager.version;
    }

    /// <summary>
    /// Main receive loop. It pulls events from the main host and yields only when Nothing is left,
    /// so every queued event is handled within one frame. The transport fills the shared receive
    /// fields on manager and Buffers.readBuffer.
    /// </summary>
    IEnumerator ServerLoop()
    {
        while (true)
        {
            manager.rData = NetworkTransport.ReceiveFromHost(manager.host, out manager.rConnection, out manager.rChannel,
                Buffers.readBuffer, Buffers.readBuffer.Length, out manager.rDataSize, out manager.rError);
            if (manager.rError != (byte)NetworkError.Ok)
            {
                // A WrongHost error means the host itself is unusable, so the process is killed.
                if(manager.rError == (byte)NetworkError.WrongHost)
                {
                    Debug.Log("Exception: Fatal Host Error");
                    Process.GetCurrentProcess().Kill();
                    yield break;
                }
                else
                {
                    // For other errors the connection is dropped; if it belongs to the player
                    // being voted on in a kick vote, it is kicked instead, which adds its address
                    // to kickedConnections.
                    if (vote != null)
                    {
                        VoteKick kickVote = vote as VoteKick;
                        if (kickVote != null && kickVote.player.svPlayer.connection == manager.rConnection)
                        {
                            Kick(manager.rConnection);
                            continue;
                        }
                    }
                    Disconnect(manager.rConnection);
                }
                continue;
            }
            switch (manager.rData)
            {
                case NetworkEventType.DataEvent:
                    try
                    {
                        Buffers.reader.SeekZero();
                        byte packet = Buffers.reader.ReadByte();
                        // A ping is accepted from any tracked connection and refreshes the timeout
                        // checked by FlushQueues; the other packets from a logged-in player go to
                        // the handler table.
                        if (packet == MessageTypes.Ping)
                        {
                            ConnectionInfo info;
                            if (connections.TryGetValue(manager.rConnection, out info))
                            {
                                info.UpdatePing();
                            }
                        }
                        else if (players.ContainsKey(manager.rConnection))
                        {
                            Action<NetworkReader, ShPlayer> serverAction;
                            if (handler.TryGetValue(packet, out serverAction))
                            {
                                serverAction(Buffers.reader, players[manager.rConnection]);
                            }
                        }
                        else if (packet == MessageTypes.Register)
                        {
                            if (CheckVersion())
                            {
                                SvRegister(Buffers.reader.ReadByte(), Buffers.reader.ReadString(), Buffers.reader.ReadInt32(), Buffers.reader.ReadBytesAndSize(),
                                    manager.rConnection);
                            }
                            else
                            {
                                FailPassword(manager.rConnection);
                            }
                        }
                        else if (packet == MessageTypes.Login)
                        {
                            if (CheckVersion())
                            {
                                SvLogin(Buffers.reader.ReadString(), Buffers.reader.ReadInt32(), manager.rConnection);
                            }
                            else
                            {
                                FailPassword(manager.rConnection);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.Log("Exception: Failed to handle a packet from connection " + manager.rConnection + ": " + ex.Message);
                    }
                    break;
                case NetworkEventType.ConnectEvent:
                    // The ban file is read again before the new address is checked.
                    UpdateBannedIPs();
                    // A connection ID that is already tracked is disconnected, which also removes
                    // it and destroys any player on it.
                    if (connections.ContainsKey(manager.rConnection))
                    {
                        Disconnect(manager.rConnection);
                        continue;
                    }
                    string s = GetAddress(manager.rConnection);
                    if (bannedIPs.Contains(s) || kickedConnections.Contains(s))
                    {
                        Disconnect(manager.rConnection);
                    }
                    else
                    {
                        connections.Add(manager.rConnection, new ConnectionInfo(manager.pingDelay));
                    }
                    break;
                // Disconnects started by the client end up here; RemoveConnection handles them the
                // same way as server-side ones.
                case NetworkEventType.DisconnectEvent:
                    RemoveConnection(manager.rConnection);
                    break;
                case NetworkEventType.Nothing:
                    yield return null;
                    break;
            }
        }
    }

    /// <summary>
    /// Serializes the packet and its arguments into the shared writer and sends them reliably to
    /// the master; a send failure is logged.
    /// </summary>
    public void SendToMaster(byte packet, params object[] args)
    {
        if(masterConnection == 0)
        {
            return;
        }
        Buffers.WriteObject(packet, args);
        if (!NetworkTransport.Send(masterHost, masterConnection, Channel.Reliable, Buffers.writeBuffer, (int)Buffers.writer.Position, out manager.rError)
            || manager.rError != (byte)NetworkError.Ok)
        {
            Debug.Log("Exception: Master Sending Error: " + manager.rError);
        }
    }

    /// <summary>
    /// Sends whatever the shared writer holds so far to the connection; connection 0 is ignored.
    /// </summary>
    public void SendToConnection(int connection, int channel)
    {
        if (connection == 0)
        {
            return;
        }
        NetworkTransport.Send(manager.host, connection, channel, Buffers.writeBuffer, (int)Buffers.writer.Position, out manager.rError);
    }

    /// <summary>
    /// The address is recorded before disconnecting, since GetAddress looks up the live connection.
    /// </summary>
    public void Kick(int connection)
    {
        kickedConnections.Add(GetAddress(connection));
        Disconnect(connection);
    }

    public void Disconnect(int connection)
    {
        NetworkTransport.Disconnect(manager.host, connection, out manager.rError);
        RemoveConnection(connection);
    }

    /// <summary>
    /// The player is destroyed only if the connection was tracked and has a player, so removing the
    /// same connection twice does nothing the second time.
    /// </summary>
    void RemoveConnection(int connection)
    {
        ShPlayer p;
        if (connections.Remove(connection) && players.TryGetValue(connection, out p))
        {
            p.Destroy();
        }
    }

    /// <summary>
    /// Returns only the IP; port and network IDs are discarded, and any error is written to the
    /// shared manager.rError.
    /// </summary>
    public string GetAddress(int connection)
    {
        string ip;
        int port;
        NetworkID network;
        NodeID node;
        NetworkTransport.GetConnectionInfo(manager.host, connection, out ip, out port, out network, out node, out manager.rError);
        return ip;
    }

    /// <summary>
    /// Picks a random child of manager.spawnT as the spawn transform.
    /// </summary>
    public Transform GetRandomSpawn()
    {
        return manager.spawnT.GetChild(UnityEngine.Random.Range(0, manager.spawnT.childCount));
    }

    public GameObject GetRandomBriefcase()
    {
        return briefcasePrefabs[UnityEngine.Random.Range(0, briefcasePrefabs.Length)];
    }
}
