/*
 * Runs the client side of a networked game and also chooses between starting a server or the main
 * menu at launch. ConnectToServer fills a byte-keyed handler table, opens a host with Unity's
 * low-level NetworkTransport and waits in ClientConnectLoop for the connect event. ClientLoop then
 * polls events and passes each data packet, by its first byte, to a handler that reads its fields
 * in a fixed order from the shared Buffers.reader and applies them to entities looked up by ID
 * through manager. The same class keeps at most one current menu, action menu, function menu,
 * timer, progress bar, counter and vote panel, destroying the old one before making a new one.
 * Each physics step it drives sky colour, fog, rain, day/night lighting and the cloud and ocean
 * tiles, using Unity jobs that it completes at once. Key bindings are resolved in Awake from saved
 * preferences or defaultMap.
 */
using Unity.Collections;
using Unity.Jobs;
using Unity.Jobs.LowLevel.Unsafe;
using System.Threading;
using UnityEngine;
using UnityEngine.Jobs;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

public class ClManager : MonoBehaviour {

    /// <summary>
    /// Format for two zero-padded integers, for example 5 and 7 give "05:07".
    /// </summary>
    public static string timeFormat = "{0:D2}:{1:D2}";
    [SerializeField] ShManager manager;
    public Shader outlineShader;
    public AudioClip[] footstepClips;
    public AudioClip[] consumableClips;
    public GameObject mapMarkerPrefab;
    public Material goodMaterial;
    public Material badMaterial;
    public GameObject smokePrefab;
    public GameObject firePrefab;
    public GameObject explosionPrefab;
    /// <summary>
    /// Entities the client treats as active: ActivateEntity adds to this set, and both
    /// DeactivateEntity and DestroyEntity remove from it.
    /// </summary>
    [NonSerialized] public HashSet<ShEntity> localEntities = new HashSet<ShEntity>();
    [NonSerialized] public ShPlayer myPlayer;
    [NonSerialized] public int myID;
    [NonSerialized] public bool loaded;
    /// <summary>
    /// Set in Awake to the fog end distance. FixedUpdate subtracts it from the camera's x and z to
    /// get the corner of the square area that the cloud and ocean tiles cover.
    /// </summary>
    float range;
    /// <summary>
    /// Twice range, so the tiled square is centred on the camera. For example, a fog end of 500
    /// gives a 1000-wide square from camera-500 to camera+500.
    /// </summary>
    float span;
    /// <summary>
    /// Packet id to handler, filled by UpdateHandlers. ClientLoop looks up the first byte of every
    /// data packet here.
    /// </summary>
    Dictionary<byte,Action<NetworkReader>> handler = new Dictionary<byte, Action<NetworkReader>>();
    public EventSystem eventSystem;
    public RectTransform UIRect;
    [SerializeField] GameObject mainMenu;
    [SerializeField] GameObject entityActionMenu;
    [SerializeField] GameObject buttonActionMenu;
    [SerializeField] GameObject timescaleMenu;
    [SerializeField] GameObject equipmentInventoryMenu;
    [SerializeField] GameObject furnitureInventoryMenu;
    [SerializeField] GameObject viewInventoryMenu;
    [SerializeField] GameObject shoppingInventoryMenu;
    [SerializeField] GameObject searchingInventoryMenu;
    [SerializeField] GameObject searchedInventoryMenu;
    [SerializeField] GameObject tradeInventoryMenu;
    [SerializeField] GameObject ATMMenu;
    [SerializeField] GameObject playersMenu;
    [SerializeField] GameObject loginMenu;
    [SerializeField] GameObject registerMenu;
    [SerializeField] GameObject loadingMenu;
    [SerializeField] GameObject chatMenu;
    [SerializeField] GameObject pauseMenu;
    [SerializeField] GameObject requestItemsMenu;
    [SerializeField] GameObject requestsMenu;
    [SerializeField] GameObject missionsMenu;
    [SerializeField] GameObject adminMenu;
    [SerializeField] GameObject serverInfoMenu;
    [SerializeField] GameObject gameMessagePrefab;
    [SerializeField] GameObject inventoryMessagePrefab;
    [SerializeField] GameObject iconPrefab;
    [SerializeField] GameObject crimeMenu;
    [SerializeField] GameObject HUDPrefab;
    [SerializeField] GameObject timerPrefab;
    [SerializeField] GameObject progressBarPrefab;
    [SerializeField] GameObject counterPrefab;
    [SerializeField] GameObject functionMenu;
    public GameObject voteMissionPrefab;
    public GameObject voteKickPrefab;
    public Transform legendT;
    public Transform gameMessageBox;
    public Transform inventoryMessageBox;
    [NonSerialized] public Menu currentMenu;
    [NonSerialized] public FunctionMenu currentFunctionMenu;
    [NonSerialized] public ActionMenu currentActionMenu;
    [NonSerialized] public HUD HUD;
    [NonSerialized] public Timer timer;
    [NonSerialized] public ProgressBar progressBar;
    [NonSerialized] public Counter counter;
    [NonSerialized] VotePanel votePanel;
    [SerializeField] int messageLimit;
    [SerializeField] Transform skyT;
    [SerializeField] Material skyMat;
    [SerializeField] float[] offsetsRYG;
    [SerializeField] Color[] colorsRYG;
    [SerializeField] GameObject debrisPrefab;
    [NonSerialized] public ParticleBuffer debrisBuffer;
    [SerializeField] GameObject sparksPrefab;
    [NonSerialized] public ParticleBuffer sparksBuffer;
    [SerializeField] GameObject bloodPrefab;
    [NonSerialized] public SplatBuffer bloodBuffer;
    [SerializeField] GameObject trailPrefab;
    [NonSerialized] public TrailBuffer trailBuffer;
    [SerializeField] Mesh waterTile;
    /// <summary>
    /// Working copy of the water tile's vertices. ExecuteOceanJob changes it each fixed step and
    /// writes it back to the mesh.
    /// </summary>
    Vector3[] vertices;
    [SerializeField] Material cloudsMaterial;
    [SerializeField] ParticleSystem starParticles;
    [SerializeField] Transform mainLightT;
    [SerializeField] Light mainLight;
    /// <summary>
    /// Tracks the last applied day/night state, so lights and stars change only when the day
    /// fraction crosses a boundary.
    /// </summary>
    bool dayTime = true;
    /// <summary>
    /// Last colour applied to the flares in intersections[0], compared each step to skip redundant
    /// updates.
    /// </summary>
    Color lonColor = new Color();
    Color latColor = new Color();
    /// <summary>
    /// Index 0 holds the flares recoloured from GetIntersectionColor(false), index 1 those from
    /// GetIntersectionColor(true).
    /// </summary>
    [NonSerialized] public HashSet<LensFlare>[] intersections = new HashSet<LensFlare>[2];
    [SerializeField] AudioSource rainAudio;
    [SerializeField] ParticleSystem rainParticles;
    [SerializeField] Vector3 cloudOffset;

    /// <summary>
    /// With sampleSize 320, a frame at this rate spans 320 / 8000 = 0.04 s.
    /// </summary>
    [NonSerialized] public int transmitFrequency = 8000;
    [NonSerialized] public int sampleSize = 320;
    public OpusEncoder encoder;
    public OpusDecoder decoder;
    /// <summary>
    /// Each entry's position must equal the integer value of its Key, because GetKeyCode,
    /// GetKeyString and GetKeyDown index this array with (int)key instead of searching it.
    /// </summary>
    [NonSerialized] public KeyInput[] keyInput = new KeyInput[] {
        new KeyInput(Key.Fire, "Fire", true, false),
        new KeyInput(Key.Zoom, "Zoom", true, true),
        new KeyInput(Key.Use, "Use/Submit", false, true),
        new KeyInput(Key.DefaultAction, "Default Action", false, true),
        new KeyInput(Key.Forward, "Forward", true, true),
        new KeyInput(Key.Backward, "Backward", true, true),
        new KeyInput(Key.YawLeft, "Yaw Left", true, true),
        new KeyInput(Key.YawRight, "Yaw Right", true, true),
        new KeyInput(Key.Left, "Left", true, true),
        new KeyInput(Key.Right, "Right", true, true),
        new KeyInput(Key.Jump, "Jump", false, true),
        new KeyInput(Key.Slow, "Slow / Low Throttle", true, true),
        new KeyInput(Key.Fast, "Fast / High Throttle", true, true),
        new KeyInput(Key.Crouch, "Crouch", true, true),
        new KeyInput(Key.Item1, "Item 1", false, true),
        new KeyInput(Key.Item2, "Item 2", false, true),
        new KeyInput(Key.Item3, "Item 3", false, true),
        new KeyInput(Key.Item4, "Item 4", false, true),
        new KeyInput(Key.Hands, "Hands", false, true),
        new KeyInput(Key.Surrender, "Surrender", false, true),
        new KeyInput(Key.Horn, "Horn", false, true),
        new KeyInput(Key.Reload, "Reload", false, true),
        new KeyInput(Key.VoiceChat, "Voice Chat", true, true),
        new KeyInput(Key.GlobalChat, "Chat (All)", false, true),
        new KeyInput(Key.LocalChat, "Chat (Over Head)", false, true),
        new KeyInput(Key.MissonMenu, "Mission/Votekick Menu", false, true),
        new KeyInput(Key.CycleCamera, "Cycle Camera", false, true),
        new KeyInput(Key.Map, "Map", false, true),
        new KeyInput(Key.CameraUp, "Camera Up", true, true),
        new KeyInput(Key.CameraDown, "Camera Down", true, true),
        new KeyInput(Key.CameraLeft, "Camera Left", true, true),
        new KeyInput(Key.CameraRight, "Camera Right", true, true),
        new KeyInput(Key.CameraIn, "Camera In", true, true),
        new KeyInput(Key.CameraOut, "Camera Out", true, true),
        new KeyInput(Key.CameraZoomIn, "Camera Zoom In", true, true),
        new KeyInput(Key.CameraZoomOut, "Camera Zoom Out", true, true),
        new KeyInput(Key.Screenshot, "Screenshot (in _Data folder)", false, true)
    };
    /// <summary>
    /// Fallback bindings that Awake applies through SetDefault to any KeyInput with no saved
    /// preference.
    /// </summary>
    [NonSerialized] public Dictionary<Key, KeyCode> defaultMap = new Dictionary<Key, KeyCode> {
        { Key.Fire, KeyCode.Mouse0 },
        { Key.Zoom, KeyCode.Mouse1 },
        { Key.Use, KeyCode.Mouse2 },
        { Key.DefaultAction, KeyCode.F },
        { Key.Forward, KeyCode.W },
        { Key.Backward, KeyCode.S },
        { Key.YawLeft, KeyCode.Q },
        { Key.YawRight, KeyCode.E },
        { Key.Left, KeyCode.A },
        { Key.Right, KeyCode.D },
        { Key.Jump, KeyCode.Space },
        { Key.Slow, KeyCode.LeftAlt },
        { Key.Fast, KeyCode.LeftShift },
        { Key.Crouch, KeyCode.LeftControl },
        { Key.Item1, KeyCode.Alpha1 },
        { Key.Item2, KeyCode.Alpha2 },
        { Key.Item3, KeyCode.Alpha3 },
        { Key.Item4, KeyCode.Alpha4 },
        { Key.Hands, KeyCode.Alpha5 },
        { Key.Surrender, KeyCode.Alpha6 },
        { Key.Horn, KeyCode.H },
        { Key.Reload, KeyCode.R },
        { Key.VoiceChat, KeyCode.V },
        { Key.GlobalChat, KeyCode.T },
        { Key.LocalChat, KeyCode.Y },
        { Key.MissonMenu, KeyCode.Tab },
        { Key.CycleCamera, KeyCode.C },
        { Key.Map, KeyCode.M },
        { Key.CameraUp, KeyCode.UpArrow },
        { Key.CameraDown, KeyCode.DownArrow },
        { Key.CameraLeft, KeyCode.LeftArrow },
        { Key.CameraRight, KeyCode.RightArrow },
        { Key.CameraIn, KeyCode.PageUp },
        { Key.CameraOut, KeyCode.PageDown },
        { Key.CameraZoomIn, KeyCode.Insert },
        { Key.CameraZoomOut, KeyCode.Delete },
        { Key.Screenshot, KeyCode.Home }
    };

    /// <summary>
    /// Attaches four pooled effect buffers with capacities 256, 16, 128 and 16, shows the login
    /// menu and starts the receive and key-polling coroutines. ClientLoop exits as soon as
    /// manager.host is negative, so it only keeps running once a host is open.
    /// </summary>
    public void StartClient() {
        debrisBuffer = gameObject.AddComponent<ParticleBuffer>();
        debrisBuffer.Initialize(debrisPrefab, 256);
        sparksBuffer = gameObject.AddComponent<ParticleBuffer>();
        sparksBuffer.Initialize(sparksPrefab, 16);
        bloodBuffer = gameObject.AddComponent<SplatBuffer>();
        bloodBuffer.Initialize(bloodPrefab, 128);
        trailBuffer = gameObject.AddComponent<TrailBuffer>();
        trailBuffer.Initialize(trailPrefab, 16);
        ShowLoginMenu();
        StartCoroutine(ClientLoop());
        StartCoroutine(CheckEventKeys());
    }

    /// <summary>
    /// Passes through to the Opus encoder and returns its result. output is passed by ref so the
    /// encoder may replace the array.
    /// </summary>
    public int Compress(float[] input, ref byte[] output) {
        return encoder.EncodeFloat(input, ref output);
    }

    /// <summary>
    /// Passes through to the Opus decoder and returns its result, with output passed by ref in the
    /// same way.
    /// </summary>
    public int Decompress(byte[] data, ref float[] output) {
        return decoder.DecodeFloat(data, ref output);
    }

    /// <summary>
    /// Registers one handler per packet id. Dictionary.Add throws on a duplicate key, so this may
    /// run only once per instance, and ConnectToServer calls it on every connection attempt.
    /// </summary>
    void UpdateHandlers()
    {
        handler.Add(ClPacket.VoiceChat, VoiceChat);
        handler.Add(ClPacket.UpdateTime, UpdateTime);
        handler.Add(ClPacket.AddEntity, AddEntity);
        handler.Add(ClPacket.DestroyEntity, DestroyEntity);
        handler.Add(ClPacket.DeactivateEntity, DeactivateEntity);
        handler.Add(ClPacket.ActivateEntity, ActivateEntity);
        handler.Add(ClPacket.Relocate, Relocate);
        handler.Add(ClPacket.UpdateSmooth, UpdateSmooth);
        handler.Add(ClPacket.SetJob, SetJob);
        handler.Add(ClPacket.Murder, Murder);
        handler.Add(ClPacket.GameMessage, GameMessage);
        handler.Add(ClPacket.TransferItem, TransferItem);
        handler.Add(ClPacket.View, View);
        handler.Add(ClPacket.Searching, Searching);
        handler.Add(ClPacket.Shopping, Shopping);
        handler.Add(ClPacket.ShowTradeInventory, ShowTradeInventory);
        handler.Add(ClPacket.ShowSearchedInventory, ShowSearchedInventory);
        handler.Add(ClPacket.SetEquipable, SetEquipable);
        handler.Add(ClPacket.SetWearable, SetWearable);
        handler.Add(ClPacket.OtherConfirmed, OtherConfirmed);
        handler.Add(ClPacket.SelfFinalized, SelfFinalized);
        handler.Add(ClPacket.OtherFinalized, OtherFinalized);
        handler.Add(ClPacket.FinishTrade, FinishTrade);
        handler.Add(ClPacket.UpdateShopValue, UpdateShopValue);
        handler.Add(ClPacket.Fire, Fire);
        handler.Add(ClPacket.EnterTransport, EnterTransport);
        handler.Add(ClPacket.ExitTransport, ExitTransport);
        handler.Add(ClPacket.TransportState, TransportState);
        handler.Add(ClPacket.TransportOwner, TransportOwner);
        handler.Add(ClPacket.UpdateHealth, UpdateHealth);
        handler.Add(ClPacket.HandsUp, HandsUp);
        handler.Add(ClPacket.ShowCrimes, ShowCrimes);
        handler.Add(ClPacket.DestroyMenu, DestroyMenu);
        handler.Add(ClPacket.ClearCrimes, ClearCrimes);
        handler.Add(ClPacket.AddCrime, AddCrime);
        handler.Add(ClPacket.SetAdmin, SetAdmin);
        handler.Add(ClPacket.Spawn, Spawn);
        handler.Add(ClPacket.Effect, Effect);
        handler.Add(ClPacket.Experience, Experience);
        handler.Add(ClPacket.Rank, Rank);
        handler.Add(ClPacket.ShowATMMenu, ShowATMMenu);
        handler.Add(ClPacket.UpdateBalance, UpdateBalance);
        handler.Add(ClPacket.GlobalChatMessage, GlobalChatMessage);
        handler.Add(ClPacket.LocalChatMessage, LocalChatMessage);
        handler.Add(ClPacket.Reload, Reload);
        handler.Add(ClPacket.ShowTimer, ShowTimer);
        handler.Add(ClPacket.DestroyTimer, DestroyTimer);
        handler.Add(ClPacket.Stats, Stats);
        handler.Add(ClPacket.SetSiren, SetSiren);
        handler.Add(ClPacket.FailPassword, FailPassword);
        handler.Add(ClPacket.ServerInfo, ServerInfo);
        handler.Add(ClPacket.Jump, Jump);
        handler.Add(ClPacket.Stance, Stance);
        handler.Add(ClPacket.SetParent, SetParent);
        handler.Add(ClPacket.Explode, Explode);
        handler.Add(ClPacket.SerializedItems, SerializedItems);
        handler.Add(ClPacket.SerializedWearables, SerializedWearables);
        handler.Add(ClPacket.SerializedOffenses, SerializedOffenses);
        handler.Add(ClPacket.Timescale, Timescale);
        handler.Add(ClPacket.StartVote, StartVote);
        handler.Add(ClPacket.VoteUpdate, VoteUpdate);
        handler.Add(ClPacket.CounterUpdate, CounterUpdate);
        handler.Add(ClPacket.Reset, Reset);
        handler.Add(ClPacket.SetVault, SetVault);
        handler.Add(ClPacket.SetTerritory, SetTerritory);
        handler.Add(ClPacket.TerritoryStats, TerritoryStats);
        handler.Add(ClPacket.CloneInterior, CloneInterior);
        handler.Add(ClPacket.ApartmentOwner, ApartmentOwner);
        handler.Add(ClPacket.DestroyApartment, DestroyApartment);
        handler.Add(ClPacket.LoadingMenu, LoadingMenu);
        handler.Add(ClPacket.ShowFunctionMenu, ShowFunctionMenu);
        handler.Add(ClPacket.CloseFunctionMenu, CloseFunctionMenu);
        handler.Add(ClPacket.Force, Force);
        handler.Add(ClPacket.RequestAdd, RequestAdd);
        handler.Add(ClPacket.RequestRemove, RequestRemove);
        handler.Add(ClPacket.RemoveWitness, RemoveWitness);
        handler.Add(ClPacket.Horn, Horn);
        handler.Add(ClPacket.Consume, Consume);
        handler.Add(ClPacket.ShowProgressBar, ShowProgressBar);
        handler.Add(ClPacket.DestroyProgressBar, DestroyProgressBar);
    }

    /// <summary>
    /// Packet layout: entity ID, position, rotation. If the ID is unknown the rest is left unread,
    /// which is harmless because ClientLoop seeks the reader back to zero for every packet.
    /// </summary>
    void Relocate(NetworkReader reader)
    {
        ShEntity entity = manager.FindByID<ShEntity>(reader.ReadInt32());
        if (entity) entity.clEntity.ResetTransformAndStates(reader.ReadVector3(), reader.ReadQuaternion());
    }

    /// <summary>
    /// Same layout as Relocate, but it feeds the latest state to the physical object's client side
    /// rather than resetting the transform.
    /// </summary>
    void UpdateSmooth(NetworkReader reader)
    {
        ShPhysical physical = manager.FindByID<ShPhysical>(reader.ReadInt32());
        if (physical) physical.clPhysical.UpdateLatestState(reader.ReadVector3(), reader.ReadQuaternion());
    }

    /// <summary>
    /// Packet layout: prefab index, entity ID, then entity-specific data read by ClEntityData.
    /// Until loaded is set, each added entity advances the loading menu if that menu is the one
    /// showing.
    /// </summary>
    void AddEntity(NetworkReader reader)
    {
        if (!loaded)
        {
            LoadingMenu loadingMenu = currentMenu as LoadingMenu;
            if (loadingMenu) loadingMenu.Increment();
        }
        // New entities are parented under places[0]. Later packets such as Spawn, Reset or
        // SetParent can move them to another place.
        ShEntity entity = Instantiate(manager.GetEntity(reader.ReadInt32()).gameObject, manager.places[0].transform).GetComponent<ShEntity>();
        if (entity)
        {
            // The order matters. PreInitialize gives the entity its ID, manager and client before
            // ClEntityData reads the remaining packet bytes, and Initialize runs last on the
            // filled-in entity.
            entity.PreInitialize(reader.ReadInt32(), manager, this);
            entity.clEntity.ClEntityData(reader);
            entity.Initialize();
        }
    }

    void UpdateTime(NetworkReader reader) {
        // Two floats and an int, passed to the manager in the order they were read.
        manager.ClUpdateTime(reader.ReadSingle(), reader.ReadSingle(), reader.ReadInt32());
    }

    void DestroyEntity(NetworkReader reader) {
        ShEntity entity = manager.FindByID(reader.ReadInt32());
        if (entity) {
            // The entity is removed from the active set before it is destroyed.
            localEntities.Remove(entity);
            entity.Destroy();
        }
    }

    void ActivateEntity(NetworkReader reader)
    {
        ShEntity entity = manager.FindByID(reader.ReadInt32());
        if (entity)
        {
            // The entity reads its own activation data from the rest of the packet before it is
            // added to the active set.
            entity.clEntity.ClActivateEntity(reader);
            localEntities.Add(entity);
        }
    }

    void DeactivateEntity(NetworkReader reader)
    {
        ShEntity entity = manager.FindByID(reader.ReadInt32());
        if (entity)
        {
            entity.clEntity.ClDeactivateEntity();
            localEntities.Remove(entity);
        }    
    }

    /// <summary>
    /// Packet layout: crime byte, then player ID. An unknown ID is passed on as whatever FindByID
    /// returns, with no check.
    /// </summary>
    void AddCrime(NetworkReader reader) {
        myPlayer.AddCrime(reader.ReadByte(), manager.FindByID<ShPlayer>(reader.ReadInt32()));
    }

    void SetAdmin(NetworkReader reader) {
        myPlayer.admin = true;
    }

    void Jump(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.clPlayer.ClJump();
    }

    void Stance(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.clPlayer.ClSetStance(reader.ReadInt32());
    }

    void SetParent(NetworkReader reader) {
        // The byte indexes manager.places, so it must be below places.Count.
        myPlayer.SetParent(manager.places[reader.ReadByte()].transform);
    }

    void SerializedItems(NetworkReader reader) {
        // The three Serialized* handlers apply a length-prefixed byte block to the local player,
        // and each depends on myPlayer already being assigned.
        myPlayer.DeserializeMyItems(reader.ReadBytesAndSize());
    }

    void SerializedWearables(NetworkReader reader) {
        myPlayer.DeserializeWearables(reader.ReadBytesAndSize());
    }

    void SerializedOffenses(NetworkReader reader) {
        myPlayer.DeserializeOffenses(reader.ReadBytesAndSize());
    }

    void Timescale(NetworkReader reader) {
        manager.SetTimescale(reader.ReadSingle());
    }

    void StartVote(NetworkReader reader) {
        // Packet layout: vote type byte, which selects a prefab in manager.votes, then an int ID
        // that is passed to the panel.
        ShowVoteMenu(reader.ReadByte(), reader.ReadInt32());
    }

    void VoteUpdate(NetworkReader reader) {
        // Ignored when no vote panel is open.
        if (votePanel) votePanel.UpdateResult(reader.ReadInt32());
    }

    void CounterUpdate(NetworkReader reader) {
        // A count of zero or less removes the counter, as UpdateCounter shows.
        UpdateCounter(reader.ReadInt32());
    }

    void Reset(NetworkReader reader) {
        ShEntity entity = manager.FindByID(reader.ReadInt32());
        // Packet layout: ID, position, rotation, place index. Spawn at 531 uses the same layout
        // but calls Spawn instead of Reset.
        if (entity) entity.Reset(reader.ReadVector3(), reader.ReadQuaternion(), manager.places[reader.ReadByte()].transform);
    }

    /// <summary>
    /// The four floats must arrive in this order: HP, HGR, VIT, SPL.
    /// </summary>
    void Stats(NetworkReader reader) {
        HUD.UpdateStat((int)Stat.HP, reader.ReadSingle());
        HUD.UpdateStat((int)Stat.HGR, reader.ReadSingle());
        HUD.UpdateStat((int)Stat.VIT, reader.ReadSingle());
        HUD.UpdateStat((int)Stat.SPL, reader.ReadSingle());
    }

    void Explode(NetworkReader reader) {
        ShTransport transport = manager.FindByID<ShTransport>(reader.ReadInt32());
        if (transport) transport.clTransport.Explode();
    }

    void VoiceChat(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.clPlayer.ClVoiceChat(reader.ReadBytesAndSize());
    }

    void Effect(NetworkReader reader) {
        // Effect index as one byte, applied only to the local player.
        myPlayer.StartEffect(reader.ReadByte());
    }

    void ShowCrimes(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) {
            // The searched player's offenses are loaded before the crime menu opens, so the menu
            // reads the new data.
            player.DeserializeOffenses(reader.ReadBytesAndSize());
            ShowCrimeMenu(player);
        }
    }

    void ClearCrimes(NetworkReader reader) {
        myPlayer.ClearCrimes();
    }

    void EnterTransport(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        // Packet layout: player ID, transport ID, then a seat or position byte given to
        // ClEnterTransport.
        if (player) player.clPlayer.ClEnterTransport(reader.ReadInt32(), reader.ReadByte());
    }

    void ExitTransport(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.clPlayer.ClExitTransport();
    }

    void FinishTrade(NetworkReader reader) {
        // The boolean is the only payload and is passed straight to the local player's trade
        // logic.
        myPlayer.clPlayer.ClFinishTrade(reader.ReadBoolean());
    }

    void Fire(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.Fire();
    }

    void GameMessage(NetworkReader reader) {
        ShowGameMessage(reader.ReadString());
    }

    void SetJob(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.clPlayer.ClSetJob(reader.ReadByte());
    }

    /// <summary>
    /// Packet layout: killer ID, then victim ID. The victim is read only if the killer is found,
    /// and nothing is shown unless both resolve, for example "Alice murdered Bob".
    /// </summary>
    void Murder(NetworkReader reader) {
        ShPlayer killer = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (killer) {
            ShPlayer murdered = manager.FindByID<ShPlayer>(reader.ReadInt32());
            if (murdered) {
                ShowGameMessage(killer.username + " murdered " + murdered.username);
            }
        }
    }

    void HandsUp(NetworkReader reader) {
        ShowGameMessage("Hands up!");
    }

    /// <summary>
    /// OtherConfirmed and OtherFinalized both unlock the trade buttons and differ only in the flag
    /// passed. SelfFinalized locks them.
    /// </summary>
    void OtherConfirmed(NetworkReader reader) {
        myPlayer.clPlayer.ClUnlockButtons(true);
    }

    void OtherFinalized(NetworkReader reader) {
        myPlayer.clPlayer.ClUnlockButtons(false);
    }

    void SelfFinalized(NetworkReader reader) {
        myPlayer.clPlayer.ClLockButtons();
    }

    void Searching(NetworkReader reader) {
        myPlayer.clPlayer.ClSearching(reader.ReadInt32(), reader.ReadBytesAndSize());
    }

    void SetEquipable(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.clPlayer.ClSetEquipable(reader.ReadInt32());
    }

    void SetWearable(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.SetWearable(reader.ReadInt32());
    }

    void Shopping(NetworkReader reader) {
        myPlayer.clPlayer.ClShopping(reader.ReadInt32(), reader.ReadBytesAndSize());
    }

    void ShowSearchedInventory(NetworkReader reader) {
        myPlayer.clPlayer.ClShowSearchedInventory();
    }

    void ShowTradeInventory(NetworkReader reader) {
        myPlayer.clPlayer.ClShowTradeInventory(reader.ReadInt32());
    }

    void Spawn(NetworkReader reader) {
        ShEntity entity = manager.FindByID(reader.ReadInt32());
        if (entity) entity.Spawn(reader.ReadVector3(), reader.ReadQuaternion(), manager.places[reader.ReadByte()].transform);
    }

    void DestroyMenu(NetworkReader reader) {
        DestroyCurrentMenu();
    }

    void TransferItem(NetworkReader reader) {
        // Packet layout: byte, int, int, passed in that order. The final true is a fixed flag
        // added on this client path.
        myPlayer.TransferItem(reader.ReadByte(), reader.ReadInt32(), reader.ReadInt32(), true);
    }

    void UpdateHealth(NetworkReader reader) {
        ShMovable hit = manager.FindByID<ShMovable>(reader.ReadInt32());
        // false is a fixed second argument on this network path. The health value is the packet's
        // float.
        if (hit) hit.clMovable.ClUpdateHealth(reader.ReadSingle(), false);
    }

    void UpdateShopValue(NetworkReader reader) {
        myPlayer.clPlayer.ClUpdateShopValue(reader.ReadInt32(), reader.ReadInt32());
    }

    void TransportState(NetworkReader reader) {
        ShTransport transport = manager.FindByID<ShTransport>(reader.ReadInt32());
        if (transport) transport.clTransport.ClTransportState(reader.ReadByte());
    }

    void TransportOwner(NetworkReader reader) {
        ShTransport transport = manager.FindByID<ShTransport>(reader.ReadInt32());
        if (transport) {
            // The server tells only the owner, so the owner is always set to the local player and
            // the transport is added to its owned list.
            transport.owner = myPlayer;
            myPlayer.ownedTransports.Add(transport);
        }
    }

    void View(NetworkReader reader) {
        myPlayer.clPlayer.ClView(reader.ReadInt32(), reader.ReadBytesAndSize());
    }

    void ShowATMMenu(NetworkReader reader) {
        myPlayer.clPlayer.ClShowATMMenu(reader.ReadInt32());
    }

    void UpdateBalance(NetworkReader reader) {
        // The balance is dropped unless the ATM menu is the current menu.
        ATMMenu atmMenu = currentMenu as ATMMenu;
        if (atmMenu) atmMenu.UpdateBalance(reader.ReadInt32());
    }

    void GlobalChatMessage(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        // Global chat goes to the shared message box, while local chat at 584 is handed to the
        // speaking player's own client component.
        if (player) ShowChatMessage(player, reader.ReadString());
    }

    void LocalChatMessage(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.clPlayer.ClLocalChatMessage(reader.ReadString());
    }

    void Reload(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) {
            // The reload starts only if the player's current equipable is a gun. Any other item
            // ignores the packet.
            ShGun gun = player.curEquipable as ShGun;
            if (gun) gun.ReloadStart();
            
        }
    }

    void ShowTimer(NetworkReader reader) {
        // Any existing timer is destroyed first, so at most one timer exists. ShowProgressBar at
        // 607 follows the same pattern.
        DestroyTimer();
        GameObject obj = Instantiate(timerPrefab, UIRect, false);
        timer = obj.GetComponent<Timer>();
        timer.Initialize(reader.ReadSingle());
    }

    void DestroyTimer(NetworkReader reader) {
        DestroyTimer();
    }

    void ShowProgressBar(NetworkReader reader) {
        DestroyProgressBar();
        GameObject obj = Instantiate(progressBarPrefab, UIRect, false);
        progressBar = obj.GetComponent<ProgressBar>();
        progressBar.Initialize(reader.ReadSingle());
    }

    void DestroyProgressBar(NetworkReader reader) {
        DestroyProgressBar();
    }

    void SetSiren(NetworkReader reader) {
        ShEmergencyVehicle v = manager.FindByID<ShEmergencyVehicle>(reader.ReadInt32());
        if (v) v.clEmergencyVehicle.SetSiren(reader.ReadBoolean());
    }

    void FailPassword(NetworkReader reader) {
        FailPassword();
    }

    void ServerInfo(NetworkReader reader) {
        ShowServerInfoMenu(reader.ReadString());
    }

    void SetVault(NetworkReader reader) {
        ShVault vault = manager.FindByID<ShVault>(reader.ReadInt32());
        if (vault) vault.clVault.ClSetVault(reader.ReadByte(), true);
    }

    void SetTerritory(NetworkReader reader) {
        ShTerritory territory = manager.FindByID<ShTerritory>(reader.ReadInt32());
        if (territory) territory.clTerritory.ClSetTerritory(reader.ReadInt32(), reader.ReadInt32(),true);
    }

    /// <summary>
    /// Packet layout: three ints in a fixed order, for example 3, 2, 120 gives "Defender lives: 3
    /// Attacker lives: 2 Timeleft: 120".
    /// </summary>
    void TerritoryStats(NetworkReader reader)
    {
        ShowGameMessage("Defender lives: " + reader.ReadInt32() + " Attacker lives: " + reader.ReadInt32() + " Timeleft: " + reader.ReadInt32());
    }

    void CloneInterior(NetworkReader reader) {
        // Three bytes passed to the manager in the order read.
        manager.CloneInterior(reader.ReadByte(),reader.ReadByte(),reader.ReadByte());
    }

    void ApartmentOwner(NetworkReader reader) {
        myPlayer.clPlayer.ClApartmentOwner(reader.ReadInt32(), reader.ReadByte());
    }

    /// <summary>
    /// Removes a place by its index while keeping every child that is tagged non-static or is a
    /// player, which is moved to places[0].
    /// </summary>
    void DestroyApartment(NetworkReader reader) {
        byte index = reader.ReadByte();
        // Children are collected first because re-parenting while enumerating a Transform would
        // change the list being iterated.
        List<Transform> remainingTransforms = new List<Transform>();
        foreach (Transform t in manager.places[index].transform)
        {
            if (t.CompareTag(ShManager.nonStaticTag) || t.GetComponent<ShPlayer>())
            {
                remainingTransforms.Add(t);
            }
        }
        foreach (Transform t in remainingTransforms)
        {
            t.SetParent(manager.places[0].transform);
        }
        Destroy(manager.places[index].transform.gameObject);
        // RemoveAt shifts later places down by one. For example, after removing index 2, the old
        // place 3 is reached with index 2, which later place-index packets must respect.
        manager.places.RemoveAt(index);
    }

    void LoadingMenu(NetworkReader reader) {
        ShowLoadingMenu(reader.ReadInt32());
    }

    void ShowFunctionMenu(NetworkReader reader) {
        ShowFunctionMenu(reader.ReadString());
    }

    void CloseFunctionMenu(NetworkReader reader) {
        CloseFunctionMenu();
    }

    void Force(NetworkReader reader) {
        // The force goes to whatever the local player is currently controlling, as an instant
        // impulse.
        myPlayer.ActiveMovable().positionRB.AddForce(reader.ReadVector3(),ForceMode.Impulse);
    }

    void Experience(NetworkReader reader) {
        myPlayer.clPlayer.ClExperience(reader.ReadInt32(), reader.ReadBoolean());
    }

    void Rank(NetworkReader reader) {
        myPlayer.clPlayer.ClRank(reader.ReadInt32());
    }

    void RequestAdd(NetworkReader reader) {
        ShPlayer witness = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (witness) {
            // Packet layout: witness ID, then an index into manager.requestItems, which is read
            // only when the witness is found.
            RequestItem item = manager.requestItems[reader.ReadInt32()];
            myPlayer.RequestAdd(witness, item);
        }
    }

    void RequestRemove(NetworkReader reader) {
        ShPlayer witness = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (witness) myPlayer.RequestRemove(witness);
    }

    void RemoveWitness(NetworkReader reader) {
        ShPlayer witness = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (witness) {
            ShowGameMessage("Witness " + witness.username + " eliminated");
            myPlayer.RemoveWitness(witness);
        }
    }

    void Horn(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) {
            ShMovable controlled = player.ActiveMovable();
            // The horn plays on the movable the player is controlling, which may be the player
            // itself or a vehicle.
            if (controlled) controlled.clMovable.PlayHorn();
        }
    }

    void Consume(NetworkReader reader) {
        ShPlayer player = manager.FindByID<ShPlayer>(reader.ReadInt32());
        if (player) player.Consume(reader.ReadInt32());
    }

    public void ReloadGame() {
        // Setting host to -1 ends both receive loops, which test host >= 0, and makes SendToServer
        // return early. Scene 0 is then reloaded.
        manager.host = -1;
        NetworkTransport.Shutdown();
        SceneManager.LoadScene(0);
    }

    public void DisconnectSelf() {
        // Disconnect fills manager.rError, but the result is not checked before everything is torn
        // down.
        NetworkTransport.Disconnect(manager.host, manager.rConnection, out manager.rError);
        ReloadGame();
    }

    /// <summary>
    /// Any immediate failure reloads the game, otherwise ClientConnectLoop waits for the connect
    /// event. Connect's return value is treated as a failure when it is 0, even if no error is
    /// reported.
    /// </summary>
    public void ConnectToServer(string address) {
        UpdateHandlers();
        manager.InitializeNetwork();
        manager.host = manager.StartHost(1, 0);
        int connection = NetworkTransport.Connect(manager.host, address, manager.serverPort, 0, out manager.rError);
        if (manager.rError != (byte)NetworkError.Ok || connection == 0) {
            ReloadGame();
        } else {
            StartCoroutine(ClientConnectLoop());
        }
    }

    /// <summary>
    /// Polls until the connect event arrives, then hands over to manager.InitializeClient. It
    /// yields a frame only on Nothing, so several queued events are drained in one frame. An error,
    /// a disconnect, or the host becoming negative ends with a reload.
    /// </summary>
    IEnumerator ClientConnectLoop()
    {
        while (manager.host >= 0)
        {
            manager.rData = NetworkTransport.ReceiveFromHost(manager.host, out manager.rConnection, out manager.rChannel, Buffers.readBuffer, Buffers.readBuffer.Length, out manager.rDataSize, out manager.rError);
            if (manager.rError != (byte)NetworkError.Ok || manager.rData == NetworkEventType.DisconnectEvent)
            {
                Debug.Log("Exception: Connection Error: " + manager.rError);
                break;
            }
            if (manager.rData == NetworkEventType.ConnectEvent)
            {
                manager.InitializeClient();
                yield break;
            }
            if (manager.rData == NetworkEventType.Nothing) yield return null;
        }
        ReloadGame();
    }

    /// <summary>
    /// Drains every queued event each frame and yields only when the queue is empty. The loop ends
    /// on a receive error or disconnect (both reload) or when host goes negative.
    /// </summary>
    IEnumerator ClientLoop() {

        float nextPingTime = 0;

        while (manager.host >= 0) {

            manager.rData = NetworkTransport.ReceiveFromHost(manager.host, out manager.rConnection, out manager.rChannel, Buffers.readBuffer, Buffers.readBuffer.Length, out manager.rDataSize, out manager.rError);

            if (manager.rError != (byte)NetworkError.Ok) {
                Debug.Log("Exception: Receiving Error: "+manager.rError);
                ReloadGame();
                yield break;
            }

            switch (manager.rData) {

                case NetworkEventType.DataEvent:
                    // Each packet is read from the start of the shared buffer. The first byte
                    // selects the handler, and that handler reads the rest.
                    Buffers.reader.SeekZero();
                    byte packet = Buffers.reader.ReadByte();
                    // An id not registered in UpdateHandlers makes the indexer throw
                    // KeyNotFoundException.
                    handler[packet](Buffers.reader);
                    break;

                case NetworkEventType.DisconnectEvent:
                    ReloadGame();
                    yield break;

                case NetworkEventType.Nothing:
                    // Pings are sent only on idle frames, at most once every pingDelay seconds,
                    // for example every 2 s if pingDelay is 2.
                    if (Time.time > nextPingTime)
                    {
                        SendToServer(Channel.Unsequenced, MessageTypes.Ping);
                        nextPingTime = Time.time + manager.pingDelay;
                    }
                    yield return null;
                    break;
            }

        }

    }

    /// <summary>
    /// Serializes the packet id and args into the shared write buffer and sends writer.Position
    /// bytes, meaning only what was written, on connection 1. Any send failure reloads the game.
    /// </summary>
    public void SendToServer(int channel, byte packet, params object[] args) {
        if (manager.host < 0) return;
        Buffers.WriteObject(packet, args);
        if (!NetworkTransport.Send(manager.host, 1, channel, Buffers.writeBuffer, (int)Buffers.writer.Position, out manager.rError) || manager.rError != (byte)NetworkError.Ok)
        {
            Debug.Log("Exception: Sending Error: " + manager.rError);
            ReloadGame();
        }
    }

    /// <summary>
    /// Waits for a local server to signal readiness by creating serverTempFile, then connects to
    /// localHost.
    /// </summary>
    public IEnumerator ConnectLocalHostDelay() {
        // A leftover file is deleted first, so only a file written after this point ends the wait.
        if (File.Exists(manager.serverTempFile)) File.Delete(manager.serverTempFile);
        WaitForSeconds delay = new WaitForSeconds(0.5f);
        // The file is checked every 0.5 s for 20 s, which is about 40 checks, before giving up and
        // reloading.
        float timeout = Time.time + 20f;
        do {
            yield return delay;
            if (Time.time >= timeout) {
                ReloadGame();
                yield break;
            }
        } while (!File.Exists(manager.serverTempFile));
        ConnectToServer(manager.localHost);
    }

    public void StartMainMenu() {
        ShowMenu(mainMenu);
    }

    void Start() {
        SetCursorLocked(false);
        // A substring match on the full command line decides whether this process starts as a
        // server instead of showing the main menu.
        if (Environment.CommandLine.Contains(manager.batchmodeArgument)) {
            manager.InitializeServer();
        } else {
            StartMainMenu();
        }
    }

    public void SetCursorLocked(bool locked) {
        Cursor.visible = !locked;
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
    }

    /// <summary>
    /// Does nothing while any action menu is open. ButtonActionMenu instead replaces the existing
    /// one.
    /// </summary>
    public void EntityActionMenu() {
        if (currentActionMenu) return;
        GameObject obj = Instantiate(entityActionMenu, UIRect);
        EntityActionMenu menu = obj.GetComponent<EntityActionMenu>();
        menu.InitializeEntityActionMenu(manager, myPlayer.clPlayer.highlightEntity);
        currentActionMenu = menu;
    }

    public void ButtonActionMenu(ClActionable target) {
        DestroyActionMenu();
        GameObject obj = Instantiate(buttonActionMenu, UIRect);
        ButtonActionMenu menu = obj.GetComponent<ButtonActionMenu>();
        // Converts the mouse position from screen pixels to UI units by dividing by the canvas
        // scale. For example, x 960 at scale 0.5 gives 1920.
        Vector2 location = new Vector2(Input.mousePosition.x / UIRect.localScale.x, Input.mousePosition.y / UIRect.localScale.y);
        menu.InitializeButtonActionMenu(manager, target, location);
        currentActionMenu = menu;
    }

    public void StartHUD(ShPlayer player) {
        GameObject obj = Instantiate(HUDPrefab, UIRect, false);
        HUD = obj.GetComponent<HUD>();
        HUD.Initialize(player);
    }

    public void DestroyTimer() {
        if (timer) {
            Destroy(timer.gameObject);
            timer = null;
        }
    }

    public void DestroyProgressBar() {
        if (progressBar) {
            Destroy(progressBar.gameObject);
            progressBar = null;
        }
    }

    /// <summary>
    /// A positive count creates the counter if needed and updates it. Zero or a negative count
    /// destroys it.
    /// </summary>
    public void UpdateCounter(int count) {
        if (count > 0) {
            if (counter==null) {
                GameObject obj = Instantiate(counterPrefab, UIRect, false);
                counter = obj.GetComponent<Counter>();
            }
            counter.UpdateCounter(count);
        } else {
            if (counter) {
                Destroy(counter.gameObject);
                counter = null;
            }
        }
    }

    /// <summary>
    /// Replaces any open vote panel with the prefab that voteIndex selects from manager.votes.
    /// </summary>
    public void ShowVoteMenu(byte voteIndex, int ID) {
        if (votePanel) {
            Destroy(votePanel.gameObject);
            votePanel = null;
        }
        GameObject obj = Instantiate(manager.votes[voteIndex].votePanelPrefab, UIRect, false);
        votePanel = obj.GetComponent<VotePanel>();
        votePanel.Initialize(manager, ID);
    }

    public void ShowTimescaleMenu() {
        ShowMenu(timescaleMenu);
    }

    public void ShowEquipmentInventory() {
        ShowMenu(equipmentInventoryMenu);
    }

    public void ShowFurnitureInventory() {
        ShowMenu(furnitureInventoryMenu);
    }

    public void ShowViewInventory() {
        ShowMenu(viewInventoryMenu);
    }

    public void ShowShoppingInventory() {
        ShowMenu(shoppingInventoryMenu);
    }

    public void ShowSearchingInventory() {
        ShowMenu(searchingInventoryMenu);
    }

    public void ShowSearchedInventory() {
        ShowMenu(searchedInventoryMenu);
    }

    public void ShowTradeInventory() {
        ShowMenu(tradeInventoryMenu);
    }

    /// <summary>
    /// The balance is applied only if the new current menu really is an ATMMenu.
    /// </summary>
    public void ShowATMMenu(int bankBalance) {
        ShowMenu(ATMMenu);
        ATMMenu atmMenu = currentMenu as ATMMenu;
        if (atmMenu) atmMenu.UpdateBalance(bankBalance);
    }

    public void ShowPlayersMenu() {
        ShowMenu(playersMenu);
    }

    public void ShowLoginMenu() {
        ShowMenu(loginMenu);
    }

    public void ShowRegisterMenu() {
        ShowMenu(registerMenu);
    }

    /// <summary>
    /// The limit is set on the loading menu that was just created. AddEntity then increments it
    /// while loaded is false.
    /// </summary>
    public void ShowLoadingMenu(int limit) {
        ShowMenu(loadingMenu);
        LoadingMenu loading = currentMenu as LoadingMenu;
        if (loading) loading.SetLimit(limit);
    }

    public void FailPassword() {
        CredentialMenu login = currentMenu as CredentialMenu;
        if (login) login.Fail();
    }

    public void ShowChatMenu(TypingState state) {
        // The typing state is stored on the player before the chat menu opens, so the menu can
        // read it.
        myPlayer.clPlayer.typingState = state;
        ShowMenu(chatMenu);
    }

    /// <summary>
    /// Destroys the first excess children, which are the oldest because Instantiate appends new
    /// ones last. For example, limit 5 with 7 children destroys children 1 and then 0.
    /// </summary>
    void LimitChildren(Transform t, int limit) {
        int excess = t.childCount - limit;
        while (excess > 0) {
            // Destroy is deferred to the end of the frame, so childCount and the indices stay the
            // same while the loop runs.
            Destroy(t.GetChild(--excess).gameObject);
        }
    }

    public void ShowGameMessage(string message) {
        GameObject obj = Instantiate(gameMessagePrefab, gameMessageBox, false);
        Message m = obj.GetComponent<Message>();
        m.messageText.text = message;
        LimitChildren(gameMessageBox, messageLimit);
    }

    public void ShowChatMessage(ShPlayer player, string message) {
        GameObject obj = Instantiate(gameMessagePrefab, gameMessageBox, false);
        Message m = obj.GetComponent<Message>();
        // Wraps the username in a rich-text colour tag taken from the player's job colour, for
        // example red gives "<color=#FF0000>name</color>: text".
        m.messageText.text = "<color=#" + ColorUtility.ToHtmlStringRGB(player.job.info.jobColor) + ">" + player.username + "</color>: " + message;
        LimitChildren(gameMessageBox, messageLimit);
    }

    public void ShowInventoryMessage(ShItem item, int amount) {
        GameObject obj = Instantiate(inventoryMessagePrefab, inventoryMessageBox, false);
        Message m = obj.GetComponent<Message>();
        // Both branches write the same text, and the sign comes from the number itself, for
        // example "-3 Ammo". Positive amounts are green, while zero and negative amounts are red.
        if (amount > 0) {
            m.messageText.text = amount + " " + item.itemName;
            m.messageText.color = Color.green;
        } else {
            m.messageText.text = amount + " " + item.itemName;
            m.messageText.color = Color.red;
        }
        LimitChildren(inventoryMessageBox, messageLimit);
    }

    public void AddIcon(Sprite sprite, string location) {
        GameObject obj = Instantiate(iconPrefab, legendT, false);
        Icon i = obj.GetComponent<Icon>();
        i.iconImage.sprite = sprite;
        i.locationText.text = location;
    }

    public void ShowCrimeMenu(ShPlayer player) {
        ShowMenu(crimeMenu, player);
    }

    public void ShowPauseMenu() {
        ShowMenu(pauseMenu);
    }

    public void ShowRequestItemsMenu() {
        ShowMenu(requestItemsMenu);
    }

    public void ShowRequestsMenu() {
        ShowMenu(requestsMenu);
    }

    public void ShowMissionsMenu() {
        ShowMenu(missionsMenu);
    }

    public void ShowAdminMenu() {
        ShowMenu(adminMenu);
    }

    public void ShowServerInfoMenu(string serverInfo) {
        ShowMenu(serverInfoMenu, serverInfo);
    }

    /// <summary>
    /// Refills the current menu only when it is of type T. Otherwise the call does nothing.
    /// </summary>
    public void RefreshListMenu<T>(params object[] args) where T : ListMenu
    {
        if (currentMenu) {
            T list = currentMenu as T;
            if (list) list.Refill(args);
        }
    }

    /// <summary>
    /// Only one main menu exists at a time: the previous one is closed first. The cursor is freed
    /// only on a client.
    /// </summary>
    public void ShowMenu(GameObject menu, params object[] args) {
        CloseCurrentMenu();
        if (manager.isClient) SetCursorLocked(false);
        GameObject obj = Instantiate(menu, UIRect, false);
        currentMenu = obj.GetComponent<Menu>();
        currentMenu.Initialize(manager, args);
    }

    public void ShowFunctionMenu(string text) {
        CloseFunctionMenu();
        GameObject obj = Instantiate(functionMenu, UIRect, false);
        currentFunctionMenu = obj.GetComponent<FunctionMenu>();
        currentFunctionMenu.SetText(text);
    }

    public void CloseFunctionMenu() {
        if (currentFunctionMenu) {
            Destroy(currentFunctionMenu.gameObject);
            currentFunctionMenu = null;
        }
    }

    public void DestroyActionMenu() {
        if (currentActionMenu) {
            Destroy(currentActionMenu.gameObject);
            currentActionMenu = null;
        }
    }

    /// <summary>
    /// CloseCurrentMenu and DestroyCurrentMenu differ only in which Menu method they call. Both
    /// clear currentMenu.
    /// </summary>
    public void CloseCurrentMenu() {
        if (currentMenu) {
            currentMenu.CloseMenu();
            currentMenu = null;
        }
    }

    public void DestroyCurrentMenu() {
        if (currentMenu) {
            currentMenu.DestroyMenu();
            currentMenu = null;
        }
    }

    void OnApplicationFocus(bool focusStatus) {
        // The cursor is locked only when the window has focus and no menu is open.
        SetCursorLocked(focusStatus && !currentMenu);
    }

    public IEnumerator CheckEventKeys() {
        while (true) {
            // Cancel closes the open menu or, when none is open, opens the pause menu.
            if (Input.GetButtonDown("Cancel")) {
                if (currentMenu) {
                    CloseCurrentMenu();
                } else {
                    ShowPauseMenu();
                }
            }
            // Function keys F1 to F12 have consecutive KeyCode values, so F1 is sent as 1 and F5
            // as 5.
            for (KeyCode keyCode = KeyCode.F1; keyCode <= KeyCode.F12; keyCode++) {
                if (Input.GetKeyDown(keyCode)) {
                    SendToServer(Channel.Reliable, MessageTypes.FunctionKey, (byte)(keyCode-KeyCode.F1+1));
                }
            }
            if (GetKeyDown(Key.Screenshot))
            {
                StartCoroutine(manager.mainCamera.Screenshot());
            }
            yield return null;
        }
    }

    void Awake() {
        foreach (KeyInput ki in keyInput) {
            KeyCode code;
            // A saved preference takes priority. Otherwise the entry falls back to defaultMap.
            if (ki.GetPrefKey(out code)) ki.SetKey(code);
            else ki.SetDefault(defaultMap);
        }
        range = RenderSettings.fogEndDistance;
        span = range * 2;
        // Mesh.vertices returns a copy, so edits to this array reach the mesh only when it is
        // assigned back in ExecuteOceanJob.
        vertices = waterTile.vertices;
    }

    void FixedUpdate() {
        // A day lasts 1440 units of manager.time. For example, time 1800 gives (1800 mod 1440) /
        // 1440 = 0.25.
        float dayLength = 60 * 24;
        float dayFraction = ShManager.Mod(manager.time, dayLength)/dayLength;
        // Fog starts at 90% of its end distance under clear sky and moves to 0 as cloudFraction
        // reaches 1.
        RenderSettings.fogStartDistance = 0.9f*(1-manager.cloudFraction) * RenderSettings.fogEndDistance;
        // Rain starts only above 0.8 cloud cover. For example, 0.9 gives 0.5, which means volume
        // 0.125 and 50 particles per second.
        float rainVol = Mathf.InverseLerp(0.8f, 1, manager.cloudFraction);
        rainAudio.volume = Mathf.Lerp(0, 0.25f, rainVol);
        var em = rainParticles.emission;
        em.rateOverTime = Mathf.Lerp(0, 100, rainVol);
        manager.worldT.position = manager.mainCamera.worldCameraT.position;
        Vector3 origin = new Vector3(manager.mainCamera.worldCameraT.position.x - range, 0, manager.mainCamera.worldCameraT.position.z - range);
        // Cloud tiles scale from 0.5 under clear sky to 3.5 when cloudFraction is 1.
        float scale = 0.5f+manager.cloudFraction*3;
        ExecuteTileJob(manager.cloudsT, cloudOffset * Time.deltaTime, new Vector3(scale,1,scale), origin, span);
        ExecuteTileJob(manager.oceanT, Vector3.zero, Vector3.one, origin, span);
        skyT.localRotation = Quaternion.Euler(0, dayFraction*360, 0);
        // Daytime is day fractions from 0.25 up to but not including 0.75. Lights and stars change
        // only when this state flips.
        if ((dayFraction >= 0.25f && dayFraction < 0.75f) != dayTime) {
            dayTime = !dayTime;
            if (dayTime) {
                mainLightT.localRotation = Quaternion.Euler(0, 180, 0);
                if (starParticles.isPlaying) starParticles.Stop();
            } else {
                mainLightT.localRotation = Quaternion.Euler(0, 0, 0);
                if (!starParticles.isPlaying) starParticles.Play();
            }
        }
        // The sky texture's lower half holds light, fog and background colours, and the upper half
        // holds cloud colours. The column comes from the day fraction and the row from cloud
        // cover.
        int height = skyMat.mainTexture.height/2;
        int w = (int)(dayFraction * skyMat.mainTexture.width);
        // The 0.9999 factor keeps the row below height when cloudFraction is 1. For example, with
        // height 32 it gives row 31 instead of the first row of the cloud half.
        int h = (int)(manager.cloudFraction*height*0.9999f);
        Texture2D tex = (Texture2D)skyMat.mainTexture;
        Color color = tex.GetPixel(w, h);
        mainLight.color = color;
        manager.mainCamera.worldCamera.backgroundColor = color;
        RenderSettings.fogColor=color;
        Color cloudColor = tex.GetPixel(w,h+height);
        cloudsMaterial.SetColor("_Color", cloudColor);
        ExecuteOceanJob();
        // The value indexes both colorsRYG and offsetsRYG, so both arrays need an entry for every
        // value it can return.
        int lonValue = manager.GetIntersectionColor(false);
        Color lonNewColor = colorsRYG[lonValue];
        if (lonColor != lonNewColor) {
            lonColor = lonNewColor;
            foreach (LensFlare f in intersections[0]) ChangeColor(f, lonNewColor, offsetsRYG[lonValue]);
        }
        int latValue = manager.GetIntersectionColor(true);
        Color latNewColor = colorsRYG[latValue];
        if (latColor != latNewColor) {
            foreach (LensFlare f in intersections[1]) {
                latColor = latNewColor;
                ChangeColor(f, latNewColor, offsetsRYG[latValue]);
            }
        }
    }

    /// <summary>
    /// Copies the vertices into a TempJob native array and runs OceanJob in parallel batches of 16.
    /// It waits for completion, copies the result back to the mesh and disposes the array, all
    /// within one call.
    /// </summary>
    void ExecuteOceanJob() {
        var nativeVertices = new NativeArray<Vector3>(vertices, Allocator.TempJob);
        var job = new OceanJob {
            vertices = nativeVertices,
            time = Time.time,
            weatherFraction = manager.weatherFraction
        };
        JobHandle handle = job.Schedule(vertices.Length, 16);
        handle.Complete();
        nativeVertices.CopyTo(vertices);
        waterTile.vertices = vertices;
        nativeVertices.Dispose();
    }

    /// <summary>
    /// Gathers the direct children of transform and runs TileJob on them with the given offset,
    /// scale and covered square. It completes at once so the array can be disposed before
    /// returning.
    /// </summary>
    void ExecuteTileJob(Transform transform, Vector3 offset, Vector3 scale, Vector3 origin, float span) {
        var job = new TileJob {
            offset = offset,
            scale = scale,
            origin = origin,
            span = span
        };
        Transform[] allTransforms = new Transform[transform.childCount];
        int i = 0;
        foreach (Transform t in transform) {
            allTransforms[i++] = t;
        }
        var transformArray = new UnityEngine.Jobs.TransformAccessArray(allTransforms);
        JobHandle handle = job.Schedule(transformArray);
        handle.Complete();
        transformArray.Dispose();
    }

    /// <summary>
    /// Recolours the flare and moves it to x 0 and y offset, keeping its z.
    /// </summary>
    void ChangeColor(LensFlare flare, Color newColor, float offset) {
        flare.color = newColor;
        Transform t = flare.transform;
        t.localPosition = new Vector3(0, offset, t.localPosition.z);
    }

    public KeyCode GetKeyCode(Key index) {
        return keyInput[(int)index].key;
    }

    public string GetKeyString(Key index) {
        return keyInput[(int)index].functionName;
    }

    /// <summary>
    /// With repeat set, this is true on every frame the key is held. Without it, it is true only on
    /// the frame of the press.
    /// </summary>
    public bool GetKeyDown(Key index, bool repeat) {
        KeyInput ki = keyInput[(int)index];
        if (repeat) return Input.GetKey(ki.key);
        else return Input.GetKeyDown(ki.key);
    }

    /// <summary>
    /// Uses the repeat flag stored on the key's own KeyInput entry.
    /// </summary>
    public bool GetKeyDown(Key index) {
        return GetKeyDown(index, keyInput[(int)index].repeat);
    }
}
