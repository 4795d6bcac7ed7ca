/*
 * Holds the shared game state for one run and sets it up for either the client or the server role.
 * Awake runs first. It checks the inspector arrays for duplicates, builds lookup tables for
 * entities and prefabs, seeds fixed data tables and reads saved player settings. Afterwards
 * exactly one of InitializeClient or InitializeServer is expected to strip the objects the other
 * role needs. Networking goes through InitializeNetwork and then StartHost, whose config later
 * feeds Saturation. The running time field drives weather and traffic-light phases, and
 * ClUpdateTime overwrites it with the server clock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class ShManager : MonoBehaviour
{
    // helper functions
    public static string RandomURL(string url)
    {
        // Random.Range with int arguments excludes the upper bound, so the suffix is a seven-digit
        // number from 1000000 to 7999999. The parameter starts with "?", so the url should not
        // already carry a query string.
        return url + "?p=" + Random.Range(1000000, 8000000).ToString();
    }
    public static float Mod(float a, float b)
    {
        // Unlike the % operator, the result takes the sign of b. For example, Mod(-3, 20) gives -3
        // - 20 * Floor(-0.15) = -3 + 20 = 17. With b equal to zero the result is NaN.
        return a - b * Mathf.Floor(a / b);
    }
    public static byte[] NetworkOrder(byte[] bytes)
    {
        // Reverses the array in place on little-endian machines and returns that same array, so
        // the caller's buffer is changed too. On big-endian machines the bytes are returned
        // untouched.
        if (System.BitConverter.IsLittleEndian)
            System.Array.Reverse(bytes);
        return bytes;
    }

    // references
    public ClManager clManager;
    public SvManager svManager;
    public MainCamera mainCamera;

    // general weather
    [System.NonSerialized] public float weatherFraction;

    [System.NonSerialized] public float cloudFraction;

    // networking
    [System.NonSerialized] public int host = -1;

    [System.NonSerialized] public float pingDelay = 2f;

    GlobalConfig gConfig;
    ConnectionConfig config;

    // NetworkReceive
    [System.NonSerialized] public NetworkEventType rData;

    [System.NonSerialized] public int rConnection;
    [System.NonSerialized] public int rChannel;
    [System.NonSerialized] public int rDataSize;
    [System.NonSerialized] public byte rError;

    [SerializeField]
    bool testVersion;
    public string versionURL;
    public string serverlistURL;
    public string newsURL;
    public string IPURL;
    public string version;

    // game
    public ShEntity[] entityArray;

    public string[] prefabArray;
    /// <summary>
    /// Live entities looked up by ID through FindByID, unlike entityCollection, which holds the
    /// inspector entityArray looked up by index through GetEntity.
    /// </summary>
    [System.NonSerialized] public IDCollection<ShEntity> entities = new IDCollection<ShEntity>();
    [System.NonSerialized] public string serverTempFile = "server.tmp";
    /// <summary>
    /// Maps the Animator.StringToHash of a prefab's bare file name to its path without the
    /// ".prefab" extension. Awake fills it, and CloneInterior uses it to turn a scene child's name
    /// into something Resources.Load can take.
    /// </summary>
    Dictionary<int, string> prefabCollection = new Dictionary<int, string>();
    IndexCollection<ShEntity> entityCollection = new IndexCollection<ShEntity>();
    /// <summary>
    /// Scene entities found in Awake. The client destroys them, while the server hands them to
    /// svManager and then clears the list.
    /// </summary>
    List<ShEntity> initialEntities = new List<ShEntity>();
    [SerializeField]
    Texture2D nullTexture;
    public Transform placesT;
    public List<Place> places;
    public JobInfo[] jobInfo;
    public RandomInfo[] randomInfo;
    public float placeDistance = 20f;
    public float jailDistance = 120f;
    public string applicationName;
    public string batchmodeArgument;
    public string nographicsArgument;
    public string singleplayerArgument;
    public string usernameKey;
    public string passwordKey;
    public string hSensitivityKey;
    public string vSensitivityKey;
    public string volumeKey;
    [System.NonSerialized] public float hSensitivity;
    [System.NonSerialized] public float vSensitivity;
    public Bounds bounds;
    public float collisionDamageMinimum;
    public float collisionDamageScalar;
    public float voteTime = 10f;
    [SerializeField]
    Transform mapT;
    public Transform spawnT;
    [SerializeField]
    GameObject serverObjects;
    public Transform mapIconsT;
    [System.NonSerialized] public ShJail jail;
    [System.NonSerialized] public int serverPort;
    [System.NonSerialized] public int masterPort;
    public ShConsumable[] consumables;
    public GameObject[] skinPrefabs;
    public ShItem[] requestableItems;
    public GameObject deathZonePrefab;
    public GameObject firePrefab;

    public ShWearable[] nullWearable;
    public ShRestraint handcuffs;
    public ShRestrained handcuffed;
    public ShEquipable surrender;
    public ShWeapon hands;
    public ShItem bomb;
    public ShItem money;
    public ShItem toolkit;
    public ShItem lockpick;
    public ShItem defibrillator;
    public ShItem extinguisher;

    [System.NonSerialized] public bool isServer;
    [System.NonSerialized] public bool isClient;

    [System.NonSerialized] public string localHost = "127.0.0.1";
    [System.NonSerialized] public string IP;

    public Mission[] missions;
    public RequestItem[] requestItems;
    public PhoneCall[] phoneCalls;
    public Vote[] votes;
    public int apartmentLimit;
    public float interiorOffset = 10f;
    public DamageType[] damageTypes;
    [SerializeField]
    float capsuleHeight;
    [SerializeField]
    Vector3 headLocalPosition;
    /// <summary>
    /// Built in Awake, where each entry's first argument equals its array index.
    /// </summary>
    [System.NonSerialized] public StanceType[] stances;

    public Transform worldT;
    public Transform cloudsT;
    public Transform oceanT;

    public HashSet<Transform> fixedPlaces = new HashSet<Transform>();

    /// <summary>
    /// Each entry's first argument matches its position in the array, which GetCrime relies on when
    /// it indexes directly by byte.
    /// </summary>
    Crime[] crimeTypes = new Crime[]
    {
        new Crime(0, "Null", false, 0f, 0f),
        new Crime(1, "Obstruction", false, 0f, 20f),
        new Crime(2, "Intoxication", false, 60f, 30f),
        new Crime(3, "Intimidation", true, 10f, 35f),
        new Crime(4, "DUI", false, 60f, 40f),
        new Crime(5, "Contraband", false, 120f, 60f),
        new Crime(6, "Auto Theft", true, 0f, 100f),
        new Crime(7, "Theft", true, 5f, 120f),
        new Crime(8, "Assault", true, 10f, 140f),
        new Crime(9, "Prison Break", false, 0f, 160f),
        new Crime(10, "Armed Assault", true, 10f, 180f),
        new Crime(11, "Bombing", false, 240f, 200f),
        new Crime(12, "Robbery", false, 240f, 220f),
        new Crime(13, "Murder", true, 0f, 240f),
        new Crime(14, "No license", true, 30f, 15f),
        new Crime(15, "Trespassing", false, 240f, 380f)
    };
    [System.NonSerialized] public float time;
    /// <summary>
    /// Filled once in Awake from a fixed seed, so every run produces the same 256 vectors.
    /// </summary>
    [System.NonSerialized] public Vector2[] randomVector = new Vector2[256];
    [System.NonSerialized] public float visibleRange;
    [System.NonSerialized] public List<ShFurniture> furnitureItems = new List<ShFurniture>();

    public ShEntity FindByID(int ID)
    {
        // Returns null for unknown IDs instead of throwing. The generic overload below also
        // returns null when the entity exists but is of another type.
        return entities.Contains(ID) ? entities[ID] : null;
    }
    public T FindByID<T>(int ID) where T : ShEntity
    {
        return FindByID(ID) as T;
    }

    public void InitializeNetwork()
    {
        // Must run before StartHost, because NetworkTransport has to be initialized before any
        // host can be added.
        gConfig = new GlobalConfig
        {
            MaxHosts = 4,
            MaxPacketSize = 1452,
            MaxTimerTimeout = 4000,
            MinTimerTimeout = 1,
            ReactorMaximumReceivedMessages = 4096,
            ReactorMaximumSentMessages = 4096,
            ReactorModel = ReactorModel.SelectReactor,
            ThreadAwakeTimeout = 1,
            ThreadPoolSize = 4
        };
        NetworkTransport.Init(gConfig);
    }
    public int StartHost(int connectionCount, int port)
    {
        // The config is kept in a field because Saturation later divides by its
        // MaxSentMessageQueueSize, so StartHost must have run before Saturation is called.
        config = new ConnectionConfig
        {
            AckDelay = 33,
            AcksType = ConnectionAcksType.Acks128,
            AllCostTimeout = 20,
            BandwidthPeakFactor = 2,
            ConnectTimeout = 2000,
            DisconnectTimeout = 2000,
            FragmentSize = 1024,
            InitialBandwidth = 0,
            MaxCombinedReliableMessageCount = 10,
            MaxCombinedReliableMessageSize = 100,
            MaxConnectionAttempt = 3,
            MaxSentMessageQueueSize = 2048,
            MinUpdateTimeout = 10,
            NetworkDropThreshold = 30,
            OverflowDropThreshold = 30,
            PacketSize = 1452,
            PingTimeout = 500,
            ReducedPingTimeout = 100,
            ResendTimeout = 500,
            SendDelay = 10,
            UdpSocketReceiveBufferMaxSize = 0,
            UsePlatformSpecificProtocols = false,
            WebSocketReceiveBufferMaxSize = 0
        };
        // The order of AddChannel calls fixes the channel ids, and the static Channel fields
        // record them for senders. Adding or reordering channels changes every id after the
        // change.
        Channel.Reliable = config.AddChannel(QosType.ReliableSequenced);
        Channel.Unsequenced = config.AddChannel(QosType.Reliable);
        Channel.Unreliable = config.AddChannel(QosType.UnreliableSequenced);
        Channel.Fragmented = config.AddChannel(QosType.ReliableFragmentedSequenced);
        ConnectionConfig.Validate(config);
        var topology = new HostTopology(config, connectionCount);
        topology.MessagePoolSizeGrowthFactor = 0.75f;
        topology.ReceivedMessagePoolSize = 4096;
        topology.SentMessagePoolSize = 4096;

        int hostId;
        // A port of zero or less is always passed to AddHost as 0, and a positive port is used as
        // given. The bind address comes from the IP field.
        if (port > 0)
        {
            hostId = NetworkTransport.AddHost(topology, port, IP);
        }
        else
        {
            hostId = NetworkTransport.AddHost(topology, 0, IP);
        }

        // A negative host id means the socket could not be opened. The process is then killed
        // outright rather than continuing without a network.
        if (hostId < 0)
        {
            Debug.Log("Exception: Invalid Host ID: " + hostId);
            Process.GetCurrentProcess().Kill();
        }
        return hostId;
    }
    public float Saturation()
    {
        // Returns the outgoing queue length as a fraction of the configured queue size of 2048.
        // For example, 512 queued messages give 0.25.
        return (float)NetworkTransport.GetOutgoingMessageQueueSize(host, out rError) / config.MaxSentMessageQueueSize;
    }

    private void OnApplicationQuit()
    {
        // Shuts down the transport first. Outside the editor the process is then killed, so
        // quitting ends immediately even with other work still running.
        NetworkTransport.Shutdown();

        if (!Application.isEditor)
        {
            Process.GetCurrentProcess().Kill();
        }
    }
    public ShEntity GetEntity(int index)
    {
        // Looks up by entity index, the position in entityArray, not by the network ID that
        // FindByID uses.
        return entityCollection.Contains(index) ? entityCollection[index] : null;
    }
    public T GetEntity<T>(int index) where T : ShEntity
    {
        return GetEntity(index) as T;
    }
    public void ClUpdateTime(float timescale, float t, int timestamp)
    {
        SetTimescale(timescale);
        byte error;
        // Converts the estimated one-way delay from milliseconds to seconds and adds it to the
        // server's time. For example, t = 500 and an 80 ms delay set time to 500.08.
        float delay = NetworkTransport.GetRemoteDelayTimeMS(host, 1, timestamp, out error) * 0.001f;
        time = t + delay;
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so time advances in game
        // seconds, scaled by the timescale. The Perlin sample moves slowly along one axis, and
        // InverseLerp clamps to 0..1. For example, a weatherFraction of 0.435 gives (0.435 - 0.15)
        // / 0.57 = 0.5.
        time += Time.deltaTime;
        weatherFraction = Mathf.PerlinNoise(time * 0.0015f, 0f);
        cloudFraction = Mathf.InverseLerp(0.15f, 0.72f, weatherFraction);
    }

    public int GetIntersectionColor(bool direction)
    {
        // Uses a 20 second cycle whose two directions mirror each other. For true, the light is
        // green up to 9 s, yellow from 9 to 10 s and red after that. For false, it is red until 10
        // s, green until 19 s and yellow for the final second. For example, at modTime 9.5 the
        // true direction shows yellow and the false direction shows red.
        float cycle = 20f;
        float cycleHalf = cycle * 0.5f;

        float modTime = Mod(time, cycle);

        if (direction)
        {
            if (modTime > cycleHalf) return LightColor.Red;
            else if (modTime > cycleHalf - 1f) return LightColor.Yellow;
            else return LightColor.Green;
        }
        else if (modTime < cycleHalf) return LightColor.Red;
        else if (modTime < cycle - 1f) return LightColor.Green;
        else return LightColor.Yellow;
    }

    public bool HasTraffic(Transform junctionT)
    {
        float raycastDistance = 20f;
        // Casts two 20 unit rays in opposite directions along the junction's right axis. They
        // start from points offset to either side in local space, and any hit on the physical mask
        // counts as traffic.
        return Physics.Raycast(junctionT.TransformPoint(-7f, 0.75f, 7f), junctionT.right, raycastDistance, MaskIndex.physicalMask)
            || Physics.Raycast(junctionT.TransformPoint(-7f, 0.75f, -7f), -junctionT.right, raycastDistance, MaskIndex.physicalMask);
    }

    public Crime GetCrime(byte index)
    {
        // Any index above 15 throws, because the table has 16 entries.
        return crimeTypes[index];
    }
    public void SetTimescale(float timescale)
    {
        Time.timeScale = timescale;
        // Scaling the fixed step with the timescale keeps physics at 25 steps per real second. For
        // example, timescale 2 gives a fixed step of 0.08 s.
        Time.fixedDeltaTime = timescale / 25f;
    }

    private void Awake()
    {
        // The test build appends the suffix to the version and to every remote URL, and uses more
        // starting money and its own port pair. Both branches set svManager.startMoney, so
        // svManager must be assigned before Awake runs.
        string testAppendix = "test";

        // in-game util
        if (testVersion)
        {
            version += testAppendix;
            versionURL += testAppendix;
            serverlistURL += testAppendix;
            newsURL += testAppendix;
            svManager.startMoney = 100000;
            serverPort = 5555;
            masterPort = 5556;
        }
        else
        {
            svManager.startMoney = 1000;
            serverPort = 5557;
            masterPort = 5558;
        }

        // Entity collection
        foreach (var entity in entityArray)
        {
            // A duplicate in entityArray kills the process, because entityCollection needs every
            // entity to occur only once.
            if (entityCollection.Contains(entity))
            {
                Debug.Log("Exception: Duplicate Entity in collection: " + entity.name);
                Process.GetCurrentProcess().Kill();
                break;
            }

            entityCollection.Add(entity);
            if (entity is ShFurniture furniture)
            {
                furnitureItems.Add(furniture);
            }
        }

        // Prefab collection
        int extensionLength = ".prefab".Length;
        foreach (var prefab in prefabArray)
        {
            // For example, "Props/Chair.prefab" splits to "Chair.prefab", loses its 7-character
            // extension to give the key "Chair", and is stored as "Props/Chair". Each entry must
            // end in that extension, and two prefabs with the same file name in different folders
            // count as duplicates and kill the process.
            var split = prefab.Split('\\', '/'); // All possible backward and forward slash
            var lastItem = split[split.Length - 1];
            lastItem = lastItem.Substring(0, lastItem.Length - extensionLength);
            var lastItemHash = Animator.StringToHash(lastItem);

            if (prefabCollection.ContainsKey(lastItemHash))
            {
                Debug.Log("Exception: Duplicate Prefab in collection: " + prefab);
                Process.GetCurrentProcess().Kill();
                break;
            }

            prefabCollection[lastItemHash] = prefab.Substring(0, prefab.Length - extensionLength);
        }

        // Sets a 60 fps target for now. InitializeServer lowers it to 30.
        Application.targetFrameRate = 60;
        SetTimescale(1f);

        // initial vars
        stances = new StanceType[]
        {
            new StanceType(0, capsuleHeight, headLocalPosition, 1f, true, true, false),
            new StanceType(1, 3f, headLocalPosition + new Vector3(0f, -1.305f, 0f), 0.6f, true, true, false),
            new StanceType(2, 2.2f, headLocalPosition + new Vector3(0f,-2.05f, 0f), 1f, false, true, false),
            new StanceType(3, 2f, Vector3.zero, 0f, false, false, true),
            new StanceType(4, 2f, Vector3.zero, 0f, false, false, false),
            new StanceType(5, 2f, Vector3.zero, 0f, false, false, true)
        };

        // static random vectors
        // static to have the images unchanged, since this ShManager gets recreated
        Random.InitState(123);
        for (int i = 0; i < randomVector.Length; i++)
        {
            randomVector[i] = new Vector2(Random.value, Random.value);
        }
        // Reseeds from the clock so that randomness after this point differs between runs,
        // including the starting time below.
        Random.InitState((int)System.DateTime.Now.Ticks);

        missions = new Mission[]
        {
            new BattleRoyale(this, 0, "Battle Royale")
        };

        // Gives each requestable item a RequestItem whose id is its index in requestableItems.
        requestItems = new RequestItem[requestableItems.Length];
        for (int i = 0; i < requestableItems.Length; i++)
        {
            requestItems[i] = new RequestItem(this, i);
        }
        phoneCalls = new PhoneCall[]
        {
            new PhoneCall(this, 0, 3), // law
            new PhoneCall(this, 1, 4), // dui
            new PhoneCall(this, 2, 5), // dealer
            new PhoneCall(this, 3, 11), // bomb
            new PhoneCall(this, 4, 10), // assault
            new PhoneCall(this, 5, 12) // murder
        };
        votes = new Vote[]
        {
            new VoteMission(this, 0, clManager.voteMissionPrefab),
            new VoteKick(this, 1, clManager.voteKickPrefab)
        };

        // Captured here, before either Initialize method runs, because both later act on this
        // exact set of scene entities.
        foreach (var entity in FindObjectsOfType<ShEntity>())
        {
            initialEntities.Add(entity);
        }

        clManager.intersections[0] = new HashSet<LensFlare>();
        clManager.intersections[1] = new HashSet<LensFlare>();

        foreach (var destructible in FindObjectsOfType<Destructible>())
        {
            destructible.Initialize(this);
        }

        // Saved settings win over the defaults of 3 and -3 for sensitivity and 0.5 for volume.
        if (PlayerPrefs.HasKey(hSensitivityKey))
            hSensitivity = PlayerPrefs.GetFloat(hSensitivityKey);
        else
            hSensitivity = 3f;
        if (PlayerPrefs.HasKey(vSensitivityKey))
            vSensitivity = PlayerPrefs.GetFloat(vSensitivityKey);
        else
            vSensitivity = -3f;

        if (PlayerPrefs.HasKey(volumeKey))
            AudioListener.volume = PlayerPrefs.GetFloat(volumeKey);
        else
            AudioListener.volume = 0.5f;

        mainCamera.ResetGraphics();
        foreach (var place in places)
        {
            fixedPlaces.Add(place.transform);
        }
        // For example, a sectorSize of 100 and a sectorRange of 2 give 100 * 2 * 1.45 = 290.
        visibleRange = svManager.sectorSize * (svManager.sectorRange * 1.45f);
        time = Random.Range(-259200f, 0f);
    }
    public void InitializeClient()
    {
        isClient = true;
        mainCamera.StartClient();
        // Both codecs use the same transmit frequency and one channel, so the encoded and decoded
        // streams match.
        clManager.encoder = new OpusEncoder(clManager.transmitFrequency, 1, 2048);
        clManager.decoder = new OpusDecoder(clManager.transmitFrequency, 1);

        foreach (Transform icon in mapIconsT)
        {
            clManager.AddIcon(icon.GetComponent<SpriteRenderer>().sprite, icon.name);
        }

        // Destroys server-only parts. After this, svManager is null on the client, so the server
        // branches elsewhere must not run here, which CloneInterior ensures by checking isServer.
        Destroy(svManager);
        svManager = null;
        foreach (var place in places)
        {
            place.transform.gameObject.SetActive(false);
        }
        // Deactivates every place and then re-enables only the first. Waypoint objects are then
        // destroyed on all places, active or not.
        places[0].transform.gameObject.SetActive(true);
        foreach (var entity in initialEntities)
        {
            Destroy(entity.gameObject);
        }
        initialEntities = null;
        Destroy(spawnT.gameObject);
        spawnT = null;
        Destroy(serverObjects);
        serverObjects = null;
        foreach (var place in places)
        {
            if (place.playerWaypoints)
            {
                Destroy(place.playerWaypoints.gameObject);
                place.playerWaypoints = null;
            }
            if (place.vehicleWaypoints)
            {
                Destroy(place.vehicleWaypoints.gameObject);
                place.vehicleWaypoints = null;
            }
        }

        clManager.StartClient();
    }
    public void InitializeServer()
    {
        isServer = true;
        Application.targetFrameRate = 30;
        clManager.DestroyCurrentMenu();
        // Removes every component on this GameObject except this manager, SvManager and
        // RectTransform, because the server keeps only the simulation.
        foreach (var component in GetComponents<Component>())
        {
            if (!((component is ShManager) || component is SvManager || component is RectTransform))
            {
                Destroy(component);
            }
        }
        Destroy(clManager.gameMessageBox.gameObject);
        Destroy(clManager.inventoryMessageBox.gameObject);
        Destroy(clManager.legendT.gameObject);
        Destroy(clManager);
        clManager = null;
        Destroy(mapT.gameObject);
        mapT = null;
        Destroy(mapIconsT.gameObject);
        mapIconsT = null;
        Destroy(worldT.gameObject);
        worldT = null;
        Destroy(cloudsT.gameObject);
        cloudsT = null;
        Destroy(oceanT.gameObject);
        oceanT = null;
        mainCamera.DestroyCameraLocations();
        Destroy(mainCamera.gameObject);
        mainCamera = null;

        // Hands the entities captured in Awake to the server as existing entities, then empties
        // the list while keeping the list object.
        foreach (var entity in initialEntities)
        {
            svManager.AddNewEntityExisting(entity);
        }
        initialEntities.Clear();

        // Removes lights, lens flares and mesh renderers throughout the scene, since the server
        // renders nothing.
        foreach (var light in FindObjectsOfType<Light>())
        {
            Destroy(light);
        }
        foreach (var flare in FindObjectsOfType<LensFlare>())
        {
            Destroy(flare);
        }
        foreach (var meshRenderer in FindObjectsOfType<MeshRenderer>())
        {
            Destroy(meshRenderer);
        }

        // Server objects are activated only after the visual parts are removed and the scene
        // entities are registered. Only then does the server start.
        serverObjects.SetActive(true);
        svManager.StartServer();
    }

    public Place CloneInterior(byte copyIndex, byte originalIndex, byte offset)
    {
        // Adds empty places and matching child objects under placesT until copyIndex exists. This
        // relies on placesT having one child per entry in places, in the same order.
        while (places.Count <= copyIndex)
        {
            var newGO = new GameObject("ApartmentClone");
            newGO.transform.SetParent(placesT);
            newGO.isStatic = true;
            places.Add(new Place());
        }
        var copyT = placesT.GetChild(copyIndex);
        var copyPlace = places[copyIndex];
        copyPlace.transform = copyT;

        if (isClient)
        {
            copyT.gameObject.SetActive(false);
        }

        // Each clone is stacked below the original. For example, interiorOffset 10 and offset 3
        // move the copy down 30 units on the y axis.
        var worldOffset = new Vector3(0f, -interiorOffset * offset, 0f);
        var originalT = places[originalIndex].transform;
        copyT.SetPositionAndRotation(originalT.position + worldOffset, originalT.rotation);
        foreach (Transform child in originalT)
        {
            // On the server, an exit door becomes a new networked entity at the shifted position
            // and reuses the original door's link. It is never cloned as a prefab as well.
            if (isServer)
            {
                var exit = child.GetComponent<ShExit>();
                if (exit)
                {
                    copyPlace.mainDoor = svManager.AddNewEntity(GetEntity(exit.index).gameObject, copyPlace, exit.GetPosition() + worldOffset, exit.GetRotation()) as ShExit;
                    copyPlace.mainDoor.svDoor.other = exit.svDoor.other;
                    continue; // ShExit overrides ShEntity
                }
            }

            // Any other entity child is skipped, so only non-entity props are copied.
            if (child.GetComponent<ShEntity>())
            {
                continue;
            }

            int objectHash = GetObjectHash(child.name);

            if (prefabCollection.TryGetValue(objectHash, out var prefabName))
            {
                // The clone stays inactive until the server has removed its first Light and first
                // MeshRenderer, so those never run while active. Children whose names match no
                // prefab are silently left out.
                var cloneGO = Instantiate(Resources.Load(prefabName) as GameObject, child.position + worldOffset, child.rotation, copyT);
                cloneGO.SetActive(false);
                if (isServer)
                {
                    var light = cloneGO.GetComponentInChildren<Light>();
                    if (light)
                    {
                        Destroy(light);
                    }

                    var meshRenderer = cloneGO.GetComponentInChildren<MeshRenderer>();
                    if (meshRenderer)
                    {
                        Destroy(meshRenderer);
                    }
                }
                // The local scale is copied from the original child because Instantiate takes only
                // position, rotation and parent.
                cloneGO.transform.localScale = child.localScale;
                cloneGO.SetActive(true);
            }
        }

        return copyPlace;
    }

    int GetObjectHash(string name)
    {
        // Drops everything from the first space on, so a scene copy named "Chair (3)" hashes the
        // same as the prefab key "Chair".
        var index = name.IndexOf(' ');
        if (index >= 0)
        {
            name = name.Substring(0, index);
        }
        return Animator.StringToHash(name);
    }

    public static string nonStaticTag = "NonStatic";
    public static string grassTag = "Grass";
    public static string fireTag = "Fire";
}
