// The start: builds what the missing scene 0 held and hands it to the engine stand-in's loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game scene in code when the program starts: the managers, camera, UI prefabs, entity
/// prefabs, placed copies and settings.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        PlayerLoop.Run(Build);
    }

    /// <summary>
    /// The order of these calls matters, because later sections read what earlier ones made.
    /// Property looks up Combat's Shell by name, AI copies Property's cars and Events' fire, and
    /// Economy and Property edit UI prefabs built by Interface. Each entity section extends
    /// manager.entityArray and writes it back.
    /// </summary>
    static void Build()
    {
        // The master address comes from MASTER_HOST and defaults to the local machine; the
        // version, news, server-list and IP endpoints are paths under port 5560.
        string host = Environment.GetEnvironmentVariable("MASTER_HOST") ?? "127.0.0.1", web = "http://" + host + ":5560/";
        Transform prefabs = new GameObject("Prefabs").transform;
        // Every template lives under this inactive root, so none of them is active in the
        // hierarchy; copies instantiated under an active parent become active.
        prefabs.gameObject.SetActive(false);
        GameObject obj = new GameObject("Manager");
        obj.AddComponent<RectTransform>();
        // All three managers share one object, and each side gets the shared manager, partly
        // through private fields set by reflection.
        ShManager manager = obj.AddComponent<ShManager>();
        SvManager svManager = obj.AddComponent<SvManager>();
        ClManager clManager = obj.AddComponent<ClManager>();
        manager.clManager = clManager;
        manager.svManager = svManager;
        manager.version = "1.0";
        manager.versionURL = web + "version";
        manager.newsURL = web + "news";
        manager.serverlistURL = web + "servers";
        manager.IPURL = web + "ip";
        manager.applicationName = "Game";
        manager.batchmodeArgument = "-batchmode";
        manager.singleplayerArgument = "-singleplayer";
        manager.nographicsArgument = "-nographics";
        manager.usernameKey = "Username";
        manager.passwordKey = "Password";
        manager.hSensitivityKey = "HSensitivity";
        manager.vSensitivityKey = "VSensitivity";
        manager.volumeKey = "Volume";
        // Empty starting arrays: the entity sections append to entityArray, Property appends to
        // prefabArray, Economy replaces requestableItems, and World and Property add places.
        manager.entityArray = new ShEntity[0];
        manager.prefabArray = new string[0];
        manager.requestableItems = new ShItem[0];
        manager.places = new List<Place>();
        Set(svManager, "manager", manager);
        Set(clManager, "manager", manager);
        manager.mainCamera = Camera();
        manager.worldT = new GameObject("World").transform;
        manager.cloudsT = new GameObject("Clouds").transform;
        manager.oceanT = new GameObject("Ocean").transform;
        // mapT and nullTexture are not public, so Set writes them by reflection.
        Set(manager, "mapT", new GameObject("Map").transform, "nullTexture", new Texture2D());
        manager.mapIconsT = new GameObject("MapIcons").transform;
        Sky(clManager);
        Interface(clManager, prefabs);
        Hud(manager, clManager, prefabs);
        World(manager, prefabs);
        Effects(clManager, prefabs);
        Players(manager, prefabs);
        Combat(manager, prefabs);
        Economy(manager, prefabs);
        Property(manager, prefabs);
        Events(manager, prefabs);
        Crime(manager, prefabs);
        AI(manager, prefabs);
    }

    /// <summary>
    /// One Light object carries the star particles, the light and the rain audio; the sky also gets
    /// its materials, the three-colour table and a message limit of 5.
    /// </summary>
    static void Sky(ClManager clManager)
    {
        GameObject light = new GameObject("Light");
        Set(clManager, "skyT", new GameObject("Sky").transform, "skyMat", new Material { mainTexture = new Texture2D { width = 1, height = 2 } }, "cloudsMaterial", new Material(),
            "offsetsRYG", new float[3], "colorsRYG", new[] { Color.red, Color.yellow, Color.green }, "waterTile", new Mesh(),
            "starParticles", light.AddComponent<ParticleSystem>(), "mainLightT", light.transform, "mainLight", light.AddComponent<Light>(),
            "rainAudio", light.AddComponent<AudioSource>(), "rainParticles", new GameObject("Rain").AddComponent<ParticleSystem>(), "messageLimit", 5);
    }

    /// <summary>
    /// Builds every menu prefab through UI and hands the main menu and the in-game menus to
    /// clManager; shared sub-menus are built once and referenced from each menu that opens them.
    /// </summary>
    static void Interface(ClManager clManager, Transform prefabs)
    {
        GameObject ui = new GameObject("UI");
        clManager.UIRect = ui.AddComponent<RectTransform>();
        clManager.eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        clManager.gameMessageBox = Child(ui.transform, "GameMessages");
        clManager.inventoryMessageBox = Child(ui.transform, "InventoryMessages");
        clManager.legendT = Child(ui.transform, "Legend");
        clManager.legendT.gameObject.SetActive(false);
        // One action button prefab serves both action menus.
        GameObject actionButton = Part(prefabs, typeof(Button), "ActionButton", "").gameObject;
        GameObject remapPanel = UI(prefabs, typeof(RemapPanel), "Cancel");
        ((Text)Part(remapPanel.transform, typeof(Text), "Prompt", "")).text = "Press a key";
        // The controls and settings menus are shared by the main menu and the pause menu.
        GameObject controlsMenu = UI(prefabs, typeof(ControlsMenu), "Confirm Defaults", "button", UI(prefabs, typeof(ClControlButton), ""), "remapPanel", remapPanel);
        GameObject settingsMenu = UI(prefabs, typeof(SettingsMenu), "Confirm", "button", UI(prefabs, typeof(ClResolutionButton), ""));
        GameObject creditsMenu = UI(prefabs, typeof(Menu), "Back:CloseMenu");
        ((Text)Part(creditsMenu.transform, typeof(Text), "Credits", "")).text = "Credits";
        GameObject itemButton = UI(prefabs, typeof(ClItemButton), "", "tooltip", UI(prefabs, typeof(Tooltip), ""));
        // Because this array is passed as the params array itself, the same three field pairs
        // reach every inventory menu unchanged.
        object[] inventory = { "button", itemButton, "myInventoryPrefab", UI(prefabs, typeof(MyInventory), ""), "amountPanel", UI(prefabs, typeof(AmountPanel), "") };
        // Button specs are separated by spaces. A bare word is both label and method, and
        // label:method splits them, so Refresh:RefreshHosts makes a Refresh button that calls
        // RefreshHosts.
        Set(clManager, "mainMenu", UI(prefabs, typeof(MainMenu), "Multiplayer Singleplayer Controls Settings Credits Quit", "controlsMenu", controlsMenu, "settingsMenu", settingsMenu, "creditsMenu", creditsMenu,
                "serversMenu", UI(prefabs, typeof(ServersMenu), "Refresh:RefreshHosts Localhost Back:CloseMenu", "button", UI(prefabs, typeof(ClServerButton), ""))),
            "entityActionMenu", UI(prefabs, typeof(EntityActionMenu), "", "actionButton", actionButton),
            "buttonActionMenu", UI(prefabs, typeof(ButtonActionMenu), "", "actionButton", actionButton),
            "timescaleMenu", UI(prefabs, typeof(TimescaleMenu), "Set:SendTimescale"),
            "equipmentInventoryMenu", UI(prefabs, typeof(EquipmentMenu), "Drop", inventory),
            "furnitureInventoryMenu", UI(prefabs, typeof(FurnitureMenu), "", inventory),
            "viewInventoryMenu", UI(prefabs, typeof(ViewMenu), "", inventory),
            "shoppingInventoryMenu", UI(prefabs, typeof(ShoppingMenu), "", inventory),
            "searchingInventoryMenu", UI(prefabs, typeof(SearchingMenu), "", inventory),
            "searchedInventoryMenu", UI(prefabs, typeof(SearchedMenu), "", inventory),
            "tradeInventoryMenu", UI(prefabs, typeof(TradeMenu), "Confirm:ConfirmTrade Finalize:FinalizeTrade", inventory),
            "ATMMenu", UI(prefabs, typeof(ATMMenu), "Deposit Withdraw"),
            "playersMenu", UI(prefabs, typeof(PlayersMenu), "Missions:MissionsMenu Info:ServerInfo Admin:AdminMenu", "button", UI(prefabs, typeof(ClPlayerButton), "")),
            "loginMenu", UI(prefabs, typeof(LoginMenu), "Confirm Register Exit", "failMessage", "Wrong username or password"),
            "registerMenu", UI(prefabs, typeof(RegisterMenu), "Confirm Exit Skin:NextSkin Slot:NextSlot Wearable:NextWearable", "failMessage", "Name taken or invalid, not whitelisted or wrong version"),
            "loadingMenu", UI(prefabs, typeof(LoadingMenu), ""),
            "chatMenu", UI(prefabs, typeof(ChatMenu), ""),
            "pauseMenu", UI(prefabs, typeof(PauseMenu), "Disconnect Suicide Controls Settings", "controlsMenu", controlsMenu, "settingsMenu", settingsMenu),
            "requestItemsMenu", UI(prefabs, typeof(RequestItemsMenu), "", "button", UI(prefabs, typeof(ClRequestItemButton), "")),
            "requestsMenu", UI(prefabs, typeof(RequestsMenu), "", "button", UI(prefabs, typeof(ClRequestButton), "")),
            "missionsMenu", UI(prefabs, typeof(MissionsMenu), "", "button", UI(prefabs, typeof(ClMissionButton), "")),
            "adminMenu", UI(prefabs, typeof(AdminMenu), "Timescale:TimescaleMenu"),
            "serverInfoMenu", UI(prefabs, typeof(ServerInfoMenu), ""),
            "gameMessagePrefab", UI(prefabs, typeof(Message), ""),
            "inventoryMessagePrefab", UI(prefabs, typeof(Message), ""),
            "iconPrefab", UI(prefabs, typeof(Icon), ""),
            "crimeMenu", UI(prefabs, typeof(CrimeMenu), "", "button", UI(prefabs, typeof(ClCrimeButton), "")),
            "HUDPrefab", UI(prefabs, typeof(HUD), ""),
            "timerPrefab", UI(prefabs, typeof(Timer), ""),
            "progressBarPrefab", UI(prefabs, typeof(ProgressBar), ""),
            "counterPrefab", UI(prefabs, typeof(Counter), ""),
            "functionMenu", UI(prefabs, typeof(FunctionMenu), ""));
        clManager.voteMissionPrefab = UI(prefabs, typeof(VoteMissionPanel), "");
        clManager.voteKickPrefab = UI(prefabs, typeof(VoteKickPanel), "");
    }

    // A UI prefab: the component, a child for each UI field it serializes, and a button for each "label:method".
    static GameObject UI(Transform parent, Type type, string buttons, params object[] fieldValues)
    {
        // The given fields are set first, and the automatic fill below skips them because it only
        // fills fields that are still null.
        GameObject obj = new GameObject(type.Name);
        obj.AddComponent<RectTransform>().SetParent(parent, false);
        Component c = Add(obj, type);
        Set(c, fieldValues);
        // A list button gets its own Button, whose click opens its action menu; its button fields
        // are then set, so no extra child is made for them.
        if (c is ClButton clButton)
        {
            Button button = obj.AddComponent<Button>();
            button.onClick.AddListener(clButton.ShowActionMenu);
            Set(c, "button", button, "buttonTransform", obj.transform);
        }
        // Walks from the component's type up through its base types while they come from this
        // program's assembly. Each public or [SerializeField] field whose Component type comes
        // from Component's own assembly and is still null gets a child named after the field.
        // Buttons are labelled with the field name minus Button, so okayButton becomes a child
        // okayButton labelled Okay.
        for (Type t = type; t.Assembly == typeof(Program).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.FieldType.Assembly == typeof(Component).Assembly && typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                    f.SetValue(c, Part(obj.transform, f.FieldType, f.Name, f.Name.Replace("Button", "")));
        foreach (string spec in buttons.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = spec.Split(':');
            // The method is the part after the colon, or the whole spec; the label is the first
            // part.
            string method = p[p.Length - 1];
            Button button = null;
            // An existing child button whose name ends in Button is reused when that name without
            // Button begins the method name, ignoring case, so a confirmButton child serves the
            // spec Confirm. If several children match, the last one wins.
            foreach (Transform k in obj.transform)
                if (k.GetComponent<Button>() && k.name.EndsWith("Button") && method.StartsWith(k.name.Replace("Button", ""), StringComparison.OrdinalIgnoreCase)) button = k.GetComponent<Button>();
            // Otherwise a new button child, named after the method, is made.
            if (!button) button = (Button)Part(obj.transform, typeof(Button), method, p[0]);
            // Binds the click to the component's instance method of that name; a name with no
            // matching method makes CreateDelegate throw during the build.
            button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, method));
        }
        return obj;
    }

    static Component Part(Transform parent, Type type, string name, string label)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent, false);
        // A Transform part is the new object's own transform, since every object already has one.
        Component c = type == typeof(Transform) ? obj.transform : Add(obj, type);
        // Button parts get a Label text with the first letter capitalised; an empty label stays
        // empty.
        if (c is Button) ((Text)Part(obj.transform, typeof(Text), "Label", "")).text = label.Length > 0 ? char.ToUpper(label[0]) + label.Substring(1) : label;
        return c;
    }

    static Component Add(GameObject obj, Type type)
    {
        // AddComponent<T> is reached through reflection because the type is only known at run
        // time.
        return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(obj, null);
    }

    // A disabled prefab of the given parts under prefabs, each part's fields pointing at the other parts; guns zoom, other equipables do not.
    static ShEntity Parts(Transform prefabs, string name, params Type[] types)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(prefabs, false);
        // All parts are added before any linking, so every field can see every part.
        Component[] parts = Array.ConvertAll(types, t => Add(obj, t));
        // Each part starts disabled.
        foreach (Component part in parts)
        {
            ((Behaviour)part).enabled = false;
            if (part is ClEquipable equipable) equipable.zoomFactor = part is ClGun ? 2f : 1f;
            // Walks each part's types up to MonoBehaviour and fills every field not marked
            // NonSerialized whose type accepts another part; ClPlayer's player field gets the
            // ShPlayer part this way. When several parts fit one field, the last one in the list
            // wins.
            for (Type t = part.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (Component other in parts)
                        if (other != part && !f.IsNotSerialized && f.FieldType.IsInstanceOfType(other)) f.SetValue(part, other);
        }
        // The first type given is the one returned, so callers list the Sh part first.
        return (ShEntity)parts[0];
    }

    static MainCamera Camera()
    {
        // The rig holds the world camera, and a FirstPerson child holds the first-person camera.
        GameObject rig = new GameObject("MainCamera");
        MainCamera c = rig.AddComponent<MainCamera>();
        c.worldCameraT = rig.transform;
        c.worldCamera = rig.AddComponent<Camera>();
        c.firstPersonT = Child(rig.transform, "FirstPerson");
        c.firstPersonCamera = c.firstPersonT.gameObject.AddComponent<Camera>();
        // The five post effects are plain Behaviours, each with its own settings key.
        c.fogComponent = rig.AddComponent<Behaviour>();
        c.occlusionComponent = rig.AddComponent<Behaviour>();
        c.bloomComponent = rig.AddComponent<Behaviour>();
        c.sunShaftsComponent = rig.AddComponent<Behaviour>();
        c.colorComponent = rig.AddComponent<Behaviour>();
        c.fogKey = "Fog";
        c.occlusionKey = "Occlusion";
        c.bloomKey = "Bloom";
        c.sunShaftsKey = "SunShafts";
        c.colorKey = "Color";
        // One camera location at the root, with From at its origin and To 10 m ahead.
        Transform locations = Child(null, "CameraLocations");
        Transform location = Child(locations, "Location");
        Child(location, "From");
        Child(location, "To").localPosition = new Vector3(0, 0, 10);
        // Camera effects start empty and are replaced in Economy.
        Set(c, "cameraLocations", locations, "sweepTime", 10f, "effects", new CameraEffects[0], "mainMenuComponents", new Component[0]);
        return c;
    }

    static void Hud(ShManager manager, ClManager clManager, Transform prefabs)
    {
        // MoveEffects picks from footstepClips at random, so the array needs at least one clip.
        clManager.footstepClips = new[] { new AudioClip() };
        Child(manager.mapIconsT, "Spawn").gameObject.AddComponent<SpriteRenderer>();
        // The HUD prefab gets four stat texts named after Stat values 0 to 3, the indexes that
        // UpdateStat uses.
        foreach (Transform t in prefabs)
            if (t.GetComponent<HUD>())
            {
                Text[] stats = new Text[4];
                for (int i = 0; i < stats.Length; i++) stats[i] = (Text)Part(t, typeof(Text), ((Stat)i).ToString(), "");
                Set(t.GetComponent<HUD>(), "statTexts", stats);
            }
    }

    static void Effects(ClManager clManager, Transform prefabs)
    {
        // Blood carries a Blood component over its particles; the trail is an inactive line
        // renderer.
        GameObject blood = Effect(prefabs, "Blood"), trail = Child(prefabs, "Trail").gameObject;
        Set(blood.AddComponent<Blood>(), "myTransform", blood.transform, "particles", blood.GetComponent<ParticleSystem>());
        trail.AddComponent<LineRenderer>();
        trail.SetActive(false);
        Set(clManager, "debrisPrefab", Effect(prefabs, "Debris"), "sparksPrefab", Effect(prefabs, "Sparks"), "bloodPrefab", blood, "trailPrefab", trail);
    }

    /// <summary>
    /// Each effect is an inactive template with particles and a sound.
    /// </summary>
    static GameObject Effect(Transform prefabs, string name)
    {
        GameObject effect = Child(prefabs, name).gameObject;
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<AudioSource>();
        effect.SetActive(false);
        return effect;
    }

    static void World(ShManager manager, Transform prefabs)
    {
        SvManager svManager = manager.svManager;
        manager.placesT = new GameObject("Places").transform;
        // The Outside place, with the two waypoint roots that AI fills later.
        Transform outside = Child(manager.placesT, "Outside");
        Transform people = Child(outside, "PlayerWaypoints"), cars = Child(outside, "VehicleWaypoints");
        manager.places.Add(new Place { transform = outside, playerWaypoints = people, vehicleWaypoints = cars });
        manager.spawnT = new GameObject("Spawns").transform;
        // One spawn point at the world origin; every placement around the spawn measures from it.
        Child(manager.spawnT, "Spawn");
        GameObject serverObjects = new GameObject("ServerObjects");
        serverObjects.SetActive(false);
        Set(manager, "serverObjects", serverObjects);
        // The police car's range 15 m ahead of it (Property), on the server only: a target that pays the thrower, in an area closed to all but the police.
        Transform target = Child(serverObjects.transform, "Target"), area = Child(serverObjects.transform, "RestrictedArea");
        // Box stands each box on its transform, so the area's 16 m depth covers z 29 to 45 and
        // encloses the target's 37 to 43.
        target.position = new Vector3(0, 0, 40);
        area.position = new Vector3(0, 0, 37);
        Box(target, new Vector3(6, 3, 6));
        Box(area, new Vector3(8, 4, 16));
        target.gameObject.layer = area.gameObject.layer = LayerIndex.simpleLayer;
        Set(target.gameObject.AddComponent<Target>(), "positionT", target);
        area.gameObject.AddComponent<RestrictedArea>();
        manager.randomInfo = new RandomInfo[0];
        // The world waypoint groups use the Outside place's waypoint roots, so the rings AI builds
        // there serve both.
        svManager.playerWorldWaypoints = new WaypointGroup { waypointT = people };
        svManager.vehicleWorldWaypoints = new VehicleWaypointGroup { waypointT = cars };
        // Sectors are 64 m wide, with a range of 2.
        svManager.sectorSize = 64f;
        svManager.sectorRange = 2;
        svManager.serverInfoFile = "Data/serverinfo.txt";
        Set(svManager, "settingsFile", "Data/settings.txt", "adminFile", "Data/admins.txt", "whitelistFile", "Data/whitelist.txt", "banFile", "Data/bans.txt");
    }

    // The player skins and the items that ShManager names, each an entity prefab with its Sh, Sv and Cl parts (indices from 100).
    static void Players(ShManager manager, Transform prefabs)
    {
        List<ShEntity> entities = new List<ShEntity>(manager.entityArray);
        // Indexes run from 100 in creation order. entities starts as a copy of entityArray, which
        // is written back only at the end, so Count minus its Length counts this section's
        // additions.
        ShEntity Entity(string name, Type sh, Type sv, Type cl)
        {
            ShEntity e = Parts(prefabs, name, sh, sv, cl);
            e.index = 100 + entities.Count - manager.entityArray.Length;
            entities.Add(e);
            return e;
        }
        ShWearable Wearable(string name, WearableType type)
        {
            ShWearable w = (ShWearable)Entity(name, typeof(ShWearable), typeof(SvWearable), typeof(ClWearable));
            w.itemName = name;
            w.type = type;
            return w;
        }
        // Hands, Surrender, Handcuffed and Money take indexes 100 to 103, and Money uses the
        // equipable parts.
        manager.hands = (ShWeapon)Entity("Hands", typeof(ShWeapon), typeof(SvWeapon), typeof(ClWeapon));
        manager.surrender = (ShEquipable)Entity("Surrender", typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable));
        manager.handcuffed = (ShRestrained)Entity("Handcuffed", typeof(ShRestrained), typeof(SvRestrained), typeof(ClRestrained));
        manager.money = (ShItem)Entity("Money", typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable));
        manager.money.itemName = "Money";
        // One null wearable for each WearableType 0 to 7 (indexes 104 to 111), and each type
        // starts with no options.
        manager.nullWearable = new ShWearable[8];
        WearableOptions[] options = new WearableOptions[8];
        for (int i = 0; i < 8; i++)
        {
            manager.nullWearable[i] = Wearable("No " + (WearableType)i, (WearableType)i);
            options[i] = new WearableOptions { options = new ShWearable[0] };
        }
        // Only Body, Legs and Feet get options: Shirt and Jacket, Jeans, and Shoes.
        options[(int)WearableType.Body].options = new[] { Wearable("Shirt", WearableType.Body), Wearable("Jacket", WearableType.Body) };
        options[(int)WearableType.Legs].options = new[] { Wearable("Jeans", WearableType.Legs) };
        options[(int)WearableType.Feet].options = new[] { Wearable("Shoes", WearableType.Feet) };
        // Only option wearables get a Model/Mesh child, and AssignToActor later moves that skinned
        // mesh up to the wearable.
        foreach (WearableOptions o in options)
            foreach (ShWearable w in o.options)
                w.skinnedMesh = Child(Child(w.transform, "Model"), "Mesh").gameObject.AddComponent<SkinnedMeshRenderer>();
        // Listed in JobIndex order, since the loop below compares each position with JobIndex
        // constants.
        string[] jobs = { "Citizen", "Criminal", "Prisoner", "Police", "Paramedic", "Firefighter", "Red Gangster", "Green Gangster", "Blue Gangster", "Mayor", "Delivery Driver", "Taxi Driver", "SpecOps" };
        manager.jobInfo = new JobInfo[jobs.Length];
        // && binds before ||, so the gangster test covers the range GangsterRed to GangsterBlue.
        // Citizen is white and other jobs mix i mod 3, 4 and 5, so job 4 gets (0.5, 0, 1).
        for (int i = 0; i < jobs.Length; i++)
            manager.jobInfo[i] = new JobInfo { jobName = jobs[i], jobDescription = "Work as " + jobs[i], attackLevel = 1, rankItems = new RankItems[0],
                groupIndex = i == JobIndex.Police || i == JobIndex.SpecOps ? GroupIndex.LawEnforcement : i == JobIndex.Criminal || i == JobIndex.Prisoner || i >= JobIndex.GangsterRed && i <= JobIndex.GangsterBlue ? GroupIndex.Criminal : GroupIndex.Citizen,
                jobColor = i == JobIndex.Citizen ? Color.white : new Color(i % 3 * 0.5f, i % 4 / 3f, i % 5 / 4f, 1f) };
        manager.skinPrefabs = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Two skins, Casual and Formal, each a full player prefab with physics, a view origin
            // and a head bone.
            ShPlayer p = (ShPlayer)Entity(i == 0 ? "Casual" : "Formal", typeof(ShPlayer), typeof(SvPlayer), typeof(ClPlayer));
            p.positionRB = p.gameObject.AddComponent<Rigidbody>();
            p.gameObject.AddComponent<BoxCollider>();
            p.rotationT = Child(p.transform, "Rotation");
            p.originT = Child(p.rotationT, "Origin");
            // Combat later halves the skin's scale and moves these positions.
            p.originT.localPosition = new Vector3(0, 1.6f, 0);
            p.maxStat = 100f;
            p.maxSpeed = 5f;
            p.slowInput = 0.5f;
            p.fastInput = 2f;
            p.hasInventory = true;
            p.svPlayer.itemOptions = new ItemOption[0];
            p.wearableOptions = options;
            p.clPlayer.headBone = Child(p.transform, "Head");
            p.clPlayer.headBone.localPosition = new Vector3(0, 1.7f, 0);
            p.clPlayer.footstepSource = p.gameObject.AddComponent<AudioSource>();
            manager.skinPrefabs[i] = p.gameObject;
        }
        // The additions become the new entity array.
        manager.entityArray = entities.ToArray();
    }

    // The economy's entities (indices from 300): items, a shopkeeper, a crate, an ATM and a processor around the spawn, a briefcase, effects.
    static void Economy(ShManager manager, Transform prefabs)
    {
        List<ShEntity> entities = new List<ShEntity>(manager.entityArray);
        // Item boxes stand on their base with the footprint capped at 1 m, so size 2 gives a 1 × 2
        // × 1 box centred 1 m up. Indexes run from 300.
        ShEntity Entity(string name, Type sh, Type sv, Type cl, float size, float weight, int value)
        {
            ShEntity e = Parts(prefabs, name, sh, sv, cl);
            GameObject obj = e.gameObject;
            obj.AddComponent<MeshRenderer>();
            BoxCollider box = obj.AddComponent<BoxCollider>();
            box.center = new Vector3(0, size / 2, 0);
            box.size = new Vector3(Mathf.Min(size, 1), size, Mathf.Min(size, 1));
            e.index = 300 + entities.Count - manager.entityArray.Length;
            e.value = value;
            e.svEntity.itemOptions = new ItemOption[0];
            if (e is ShItem item)
            {
                item.itemName = name;
                item.weight = weight;
                item.sortIndex = e.index;
            }
            // Usables get a use sound, and placeables use themselves as ammo.
            if (e is ShUsable) Set(e, "useSound", obj.AddComponent<AudioSource>());
            if (e is ShPlaceable placeable) placeable.ammoItem = placeable;
            entities.Add(e);
            return e;
        }
        // Takes (item, count) pairs. Each stock line has chance 1, minCount count and maxCount
        // count + 1, so Stock(apple, 3) gives 3 and 4.
        ItemOption[] Stock(params object[] items)
        {
            ItemOption[] options = new ItemOption[items.Length / 2];
            for (int i = 0; i < options.Length; i++)
                options[i] = new ItemOption { option = (ShItem)items[2 * i], chance = 1f, minCount = (int)items[2 * i + 1], maxCount = (int)items[2 * i + 1] + 1 };
            return options;
        }
        ShConsumable apple = (ShConsumable)Entity("Apple", typeof(ShConsumable), typeof(SvConsumable), typeof(ClConsumable), 0.5f, 1f, 10);
        apple.healthBoost = 10f;
        apple.statBoost = new[] { 0.25f, 0.1f, 0f, 0f };
        ShConsumable weed = (ShConsumable)Entity("Weed", typeof(ShConsumable), typeof(SvConsumable), typeof(ClConsumable), 0.5f, 0.5f, 60);
        weed.statBoost = new[] { -0.1f, -0.1f, 0.2f, 0.25f };
        weed.illegal = true;
        ShItem leaves = (ShItem)Entity("Leaves", typeof(ShDrugMaterial), typeof(SvDrugMaterial), typeof(ClDrugMaterial), 0.5f, 0.5f, 15);
        ShSeed seed = (ShSeed)Entity("Seed", typeof(ShSeed), typeof(SvSeed), typeof(ClSeed), 0.5f, 0.5f, 20);
        // A seed's placeable entity is the Leaves prefab.
        seed.placeableEntity = leaves.gameObject;
        // What is placed from the hand has its box a half-size up: the check (ShPlaceable.CanPlace) turns the box's offset through the
        // player, whom the start scales by half so that the stances' shape (ShManager.Awake) stays a person's.
        foreach (ShItem placed in new[] { apple, weed, leaves })
            placed.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        Set(seed, "growTime", 5f);
        ShPhone phone = (ShPhone)Entity("Phone", typeof(ShPhone), typeof(SvPhone), typeof(ClPhone), 0.5f, 0.5f, 800);
        Set(phone, "menu", UI(prefabs, typeof(PhoneMenu), "", "button", UI(prefabs, typeof(ClPhoneCallButton), "")));
        ShEntity processor = Entity("Processor", typeof(ShProcessor), typeof(SvProcessor), typeof(ClProcessor), 2f, 20f, 500);
        // The processor's input is 2 Leaves and its output is 1 Weed.
        Set(processor, "input", new[] { new InventoryItem(leaves, 2) }, "output", new[] { new InventoryItem(weed, 1) });
        ShEntity atm = Entity("ATM", typeof(ShATM), typeof(SvATM), typeof(ClATM), 2f, 0f, 0);
        ShEntity crate = Entity("Crate", typeof(ShEntity), typeof(SvEntity), typeof(ClEntity), 2f, 0f, 0);
        crate.hasInventory = true;
        // The crate stocks 3 apples, 2 leaves and 1 phone.
        crate.svEntity.itemOptions = Stock(apple, 3, leaves, 2, phone, 1);
        ShEntity briefcase = Entity("Briefcase", typeof(ShEntity), typeof(SvEntity), typeof(ClEntity), 0.5f, 0f, 0);
        briefcase.hasInventory = true;
        // The briefcase is the only briefcase prefab and is marked destroyEmpty.
        briefcase.svEntity.destroyEmpty = true;
        manager.svManager.briefcasePrefabs = new[] { briefcase.gameObject };
        // Every inventory menu's content panels get a grid layout; shopping menus use Sellable
        // buttons and the equipment menu uses Unequipped ones.
        foreach (Transform t in prefabs)
        {
            if (t.GetComponent<InventoryMenu>() || t.GetComponent<MyInventory>())
                foreach (Transform k in t)
                    if (k.name == "contentPanel" || k.name == "myInventoryPanel") k.gameObject.AddComponent<GridLayoutGroup>();
            if (t.GetComponent<ShoppingMenu>()) Set(t.GetComponent<ShoppingMenu>(), "myButtonType", ButtonType.Sellable);
            if (t.GetComponent<EquipmentMenu>()) Set(t.GetComponent<EquipmentMenu>(), "myButtonType", ButtonType.Unequipped);
        }
        // Only apples and phones can be requested.
        manager.requestableItems = new ShItem[] { apple, phone };
        Text[] overlays = new Text[2];
        CameraEffects[] effects = new CameraEffects[2];
        for (int i = 0; i < 2; i++)
        {
            // Each effect index gets an overlay text that starts disabled and serves as that
            // camera effect's behaviour; the EffectIndex.Intoxicated slot is named Intoxicated and
            // the other is named Flashed.
            overlays[i] = Child(manager.clManager.UIRect, i == EffectIndex.Intoxicated ? "Intoxicated" : "Flashed").gameObject.AddComponent<Text>();
            overlays[i].text = overlays[i].name;
            overlays[i].enabled = false;
            effects[i] = new CameraEffects { behaviors = new Behaviour[] { overlays[i] } };
        }
        Set(manager.mainCamera, "effects", effects);
        foreach (GameObject skin in manager.skinPrefabs)
        {
            ShPlayer p = skin.GetComponent<ShPlayer>();
            p.weightLimit = 50f;
            // Both skins carry two player effects and a weight limit of 50.
            p.effects = new[] { new PlayerEffect(20f), new PlayerEffect(5f) };
        }
        // The shopkeeper is a copy of the first skin kept under the inactive root, numbered after
        // this section's items in the same way Entity numbers them.
        ShPlayer keeper = UnityEngine.Object.Instantiate(manager.skinPrefabs[0], prefabs).GetComponent<ShPlayer>();
        keeper.name = "Shopkeeper";
        keeper.index = 300 + entities.Count - manager.entityArray.Length;
        // A stationary shop whose stock includes 2000 money.
        keeper.shop = true;
        keeper.svPlayer.stop = true;
        keeper.svPlayer.itemOptions = Stock(apple, 10, seed, 10, weed, 5, phone, 3, manager.money, 2000);
        entities.Add(keeper);
        manager.entityArray = entities.ToArray();
        Transform spawn = manager.spawnT.GetChild(0), outside = manager.places[0].transform;
        // Placed 2.5 m around the spawn, each facing it: the apple at 0° and 1.15 m up, the
        // shopkeeper at 45°, the crate at 90°, the ATM at 135° and the processor at 180°.
        Put(manager, apple, 0, 1.15f, 2.5f);
        Put(manager, keeper, 45, 0, 2.5f);
        Put(manager, crate, 90, 0, 2.5f);
        Put(manager, atm, 135, 0, 2.5f);
        Put(manager, processor, 180, 0, 2.5f);
        // A 3 m grass patch tagged for ShManager, 3.5 m along z from the spawn and centred on its
        // transform.
        BoxCollider grass = Child(outside, "Grass").gameObject.AddComponent<BoxCollider>();
        grass.gameObject.tag = ShManager.grassTag;
        grass.size = new Vector3(3, 0.2f, 3);
        grass.transform.position = spawn.position + new Vector3(0, 0, 3.5f);
    }

    // Territories, a vault, a fire, the bomb and the extinguisher, the death zone.
    static void Events(ShManager manager, Transform prefabs)
    {
        List<ShEntity> entities = new List<ShEntity>(manager.entityArray);
        Transform outside = manager.places[0].transform;
        // Indexes run from 400, and a positive size gives a box twice as tall as it is wide.
        ShEntity Entity(string name, Type sh, Type sv, Type cl, float size)
        {
            ShEntity e = Parts(prefabs, name, sh, sv, cl);
            if (size > 0) Box(e.transform, new Vector3(size, size * 2, size));
            e.index = 400 + entities.Count - manager.entityArray.Length;
            e.svEntity.itemOptions = new ItemOption[0];
            if (e is ShItem item)
            {
                item.itemName = name;
                item.sortIndex = e.index;
                item.weight = 1f;
            }
            entities.Add(e);
            return e;
        }
        // One territory prefab, copied four times.
        manager.svManager.territorySize = 100f;
        ShTerritory territory = (ShTerritory)Entity("Territory", typeof(ShTerritory), typeof(SvTerritory), typeof(ClTerritory), 0);
        Set(territory.clTerritory, "sprite", territory.gameObject.AddComponent<SpriteRenderer>());
        territory.svTerritory.attackTime = 300f;
        int[] owners = { JobIndex.GangsterGreen, JobIndex.GangsterRed, JobIndex.GangsterBlue, JobIndex.GangsterRed };
        for (int i = 0; i < owners.Length; i++)
        {
            // Put turns the copy toward the spawn, and its position is then overwritten. i % 2 and
            // i / 2 lay out a 2 × 2 grid 100 m apart, at (0, 0), (100, 0), (0, 100) and (100,
            // 100), owned by green, red, blue and red.
            ShTerritory t = (ShTerritory)Put(manager, territory, 0, 0, 0);
            t.transform.position = new Vector3(i % 2, 0, i / 2) * 100f;
            t.ownerIndex = owners[i];
        }
        ShVault vault = (ShVault)Entity("Vault", typeof(ShVault), typeof(SvVault), typeof(ClVault), 1.5f);
        Set(vault, "vaultTransform", Child(vault.transform, "Door"));
        Set(vault.clVault, "bomb", Child(vault.transform, "Bomb").gameObject.AddComponent<MeshRenderer>(), "alarmSound", vault.gameObject.AddComponent<AudioSource>(),
            "beepSound", vault.gameObject.AddComponent<AudioSource>(), "bombSound", vault.gameObject.AddComponent<AudioSource>(), "explosionParticles", vault.gameObject.AddComponent<ParticleSystem>());
        // The vault stands 14 m from the spawn at 90°.
        Put(manager, vault, 90f, 0, 14f);
        manager.bomb = (ShItem)Entity("Bomb", typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable), 0);
        manager.bomb.value = 300;
        ShExtinguisher extinguisher = (ShExtinguisher)Entity("Extinguisher", typeof(ShExtinguisher), typeof(SvExtinguisher), typeof(ClExtinguisher), 0);
        Set(extinguisher, "effectiveness", 20f, "useSound", extinguisher.gameObject.AddComponent<AudioSource>(), "useDelay", 0.5f);
        extinguisher.range = 8f;
        extinguisher.value = 200;
        manager.extinguisher = extinguisher;
        // A firefighter's first rank gets an extinguisher.
        manager.jobInfo[JobIndex.Firefighter].rankItems = new[] { new RankItems { items = new[] { new InventoryItem(extinguisher, 1) } } };
        // The shopkeeper template and its placed copy both existed before the bomb did, so each
        // gets 3 to 4 bombs added; StartsWith also matches the copy's name.
        foreach (Transform parent in new[] { prefabs, outside })
            foreach (Transform t in parent)
                if (t.name.StartsWith("Shopkeeper"))
                {
                    SvPlayer keeper = t.GetComponent<SvPlayer>();
                    keeper.itemOptions = new List<ItemOption>(keeper.itemOptions) { new ItemOption { option = manager.bomb, chance = 1f, minCount = 3, maxCount = 4 } }.ToArray();
                }
        // The fire prefab is tagged for fire, on the raycast-only layer, with a 4 m radius; one
        // copy stands 50 m out at 112.5°.
        ShEntity fire = Entity("Fire", typeof(ShFire), typeof(SvFire), typeof(ClFire), 1f);
        fire.gameObject.tag = ShManager.fireTag;
        fire.gameObject.layer = LayerIndex.onlyRaycastLayer;
        Set(fire.svEntity, "radius", 4f);
        manager.firePrefab = fire.gameObject;
        Put(manager, fire, 112.5f, 0, 50f);
        manager.deathZonePrefab = Entity("DeathZone", typeof(ShDeathZone), typeof(SvDeathZone), typeof(ClDeathZone), 0).gameObject;
        // The world bounds are a 200 m square around the origin.
        manager.bounds = new Bounds(Vector3.zero, new Vector3(200, 0, 200));
        GameObject marker = Child(prefabs, "MapMarker").gameObject;
        marker.AddComponent<SpriteRenderer>();
        manager.clManager.mapMarkerPrefab = marker;
        manager.entityArray = entities.ToArray();
    }

    // Vehicles and apartments (indices from 600): items around the spawn, cars 25 m out and 25 m apart (out of reach of a wreck's 20 m blast), a building and an apartment with their interiors, furniture.
    static void Property(ShManager manager, Transform prefabs)
    {
        // Three more inactive effect templates.
        Set(manager.clManager, "smokePrefab", Effect(prefabs, "Smoke"), "firePrefab", Effect(prefabs, "Flames"), "explosionPrefab", Effect(prefabs, "Explosion"));
        // Resources is an inactive root; its 12 m Floor box is shifted down so that its top lies
        // at y 0.
        Transform spawn = manager.spawnT.GetChild(0), outside = manager.places[0].transform, resources = Child(null, "Resources");
        resources.gameObject.SetActive(false);
        Box(Child(resources, "Floor"), new Vector3(12, 0.2f, 12)).center = new Vector3(0, -0.1f, 0);
        // The floor is also listed by prefab name.
        manager.prefabArray = new List<string>(manager.prefabArray) { "Floor.prefab" }.ToArray();
        manager.apartmentLimit = 5;
        // Progress bars get a Text on their first child.
        foreach (Transform t in prefabs)
            if (t.GetComponent<ProgressBar>()) t.GetChild(0).gameObject.AddComponent<Text>();
        ShEntity Prefab(string name, Vector3 size, params Type[] types)
        {
            ShEntity e = Parts(prefabs, name, types);
            e.gameObject.AddComponent<MeshRenderer>();
            Box(e.transform, size);
            // Indexes from 600 count the entries already at 600 or above. Each Prefab is appended
            // at once, so consecutive calls get 600, 601 and so on.
            e.index = 600 + Array.FindAll(manager.entityArray, x => x.index >= 600).Length;
            e.svEntity.itemOptions = new ItemOption[0];
            if (e is ShItem item)
            {
                item.itemName = name;
                item.sortIndex = e.index;
            }
            manager.entityArray = new List<ShEntity>(manager.entityArray) { e }.ToArray();
            return e;
        }
        ShEntity Put(ShEntity prefab, Transform place, Vector3 position, float yaw)
        {
            // This local Put sets an exact position and yaw under any place, unlike the static
            // Put, which measures from the spawn.
            ShEntity e = UnityEngine.Object.Instantiate(prefab.gameObject, place).GetComponent<ShEntity>();
            e.transform.position = position;
            e.transform.rotation = Quaternion.Euler(0, yaw, 0);
            return e;
        }
        // A point yaw degrees around the spawn, distance out and y up, so Around(90, 6, 0) lies 6
        // m along +x.
        Vector3 Around(float yaw, float distance, float y) => spawn.position + Quaternion.Euler(0, yaw, 0) * new Vector3(0, y, distance);
        AudioSource Sound(Transform parent, string name, int samples, bool loop = true)
        {
            AudioSource source = Child(parent, name).gameObject.AddComponent<AudioSource>();
            source.loop = loop;
            // A silent mono clip of the given number of samples at 8000 Hz, so 800 samples last
            // 0.1 s.
            source.clip = AudioClip.Create(name, samples, 1, 8000, false);
            return source;
        }
        ShVehicle Car(string name, Type sh, Type sv, Type cl, int value, byte state)
        {
            // Cars are 2 × 2 × 4.5 m and 1000 kg, on the physical layer.
            ShVehicle car = (ShVehicle)Prefab(name, new Vector3(2, 2, 4.5f), sh, sv, cl);
            car.gameObject.layer = LayerIndex.physicalLayer;
            car.positionRB = car.gameObject.AddComponent<Rigidbody>();
            car.positionRB.mass = 1000;
            car.maxSpeed = 20;
            car.maxStat = 100;
            car.value = value;
            car.state = state;
            (car.exitTransform = Child(car.transform, "Exit")).localPosition = new Vector3(-2, 0, 0);
            // The exit is 2 m to the left, the driver's seat on the left and the passenger's on
            // the right.
            car.seats = new[] { Child(car.transform, "Driver"), Child(car.transform, "Passenger") };
            car.seats[0].localPosition = new Vector3(-0.5f, 0.2f, 0);
            car.seats[1].localPosition = new Vector3(0.5f, 0.2f, 0);
            car.wheels = new WheelCollider[4];
            car.clVehicle.wheelsModels = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                Transform wheel = Child(car.transform, "WheelCollider" + i);
                // Even-numbered wheels sit on the left and wheels 0 and 1 at the front, so wheel 3
                // sits at (1, 0.5, -1.5); each model matches its collider.
                wheel.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, 0.5f, i < 2 ? 1.5f : -1.5f);
                car.wheels[i] = wheel.gameObject.AddComponent<WheelCollider>();
                (car.clVehicle.wheelsModels[i] = Child(car.transform, "Wheel" + i)).localPosition = wheel.localPosition;
            }
            // No weapons unless they are set later, as the police car's are.
            Set(car, "weapons", new Weapon[0]);
            car.clVehicle.engineTransform = Child(car.transform, "Engine");
            car.clVehicle.lightsObject = Child(car.transform, "Lights").gameObject;
            car.clVehicle.engineSound = Sound(car.transform, "EngineSound", 0);
            car.clVehicle.skidSound = Sound(car.transform, "SkidSound", 0);
            Set(car.clVehicle, "horn", Sound(car.transform, "Horn", 800, false));
            return car;
        }
        ShDoor Door(string name, Type sh, Type sv, Type cl, int value, Transform place, Vector3 position, float yaw)
        {
            // Doors are 1.5 × 2.5 × 0.3 m, with a spawn point 3 m in front that faces back toward
            // the door.
            ShDoor door = (ShDoor)Prefab(name, new Vector3(1.5f, 2.5f, 0.3f), sh, sv, cl);
            door.value = value;
            (door.spawnPoint = Child(door.transform, "SpawnPoint")).localPosition = new Vector3(0, 0, 3);
            door.spawnPoint.localRotation = Quaternion.Euler(0, 180, 0);
            return (ShDoor)Put(door, place, position, yaw);
        }
        void Interior(string name, Vector3 position, Type sh, Type sv, Type cl, int value, float yaw)
        {
            // Each interior is a new place holding a floor copy, with its exit door 5 m along z.
            // The outside entrance stands 6 m from the spawn at yaw and faces the spawn, and each
            // door points at the other.
            Transform t = Child(manager.placesT, name + "Interior");
            t.position = position;
            UnityEngine.Object.Instantiate(resources.GetChild(0).gameObject, t).name = "Floor";
            Place place = new Place { transform = t };
            manager.places.Add(place);
            place.mainDoor = (ShExit)Door(name + "Exit", typeof(ShExit), typeof(SvExit), typeof(ClExit), 0, t, position + new Vector3(0, 0, 5), 180);
            ShDoor entrance = Door(name, sh, sv, cl, value, outside, Around(yaw, 6, 0), yaw + 180);
            place.mainDoor.svDoor.other = entrance;
            entrance.svDoor.other = place.mainDoor;
        }
        ShItem Item(string name, float yaw)
        {
            // Loose items are 0.5 m boxes, 3 m from the spawn and 1.4 m up.
            ShItem item = (ShItem)Prefab(name, new Vector3(0.5f, 0.5f, 0.5f), typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable));
            Put(item, outside, Around(yaw, 3, 1.4f), yaw);
            return item;
        }
        manager.lockpick = Item("Lockpick", 225);
        manager.toolkit = Item("Toolkit", 255);
        // The car for sale (state 2) is copied twice. 285° and 225° are 60° apart on the 25 m
        // circle, a chord of 2 × 25 × sin 30° = 25 m, and the police car at 0° is 75° from the
        // first copy, about 30 m away.
        ShVehicle forSale = Car("Car", typeof(ShVehicle), typeof(SvVehicle), typeof(ClVehicle), 600, 2);
        Put(forSale, outside, Around(285, 25, 0), 285);
        Put(forSale, outside, Around(225, 25, 0), 225);
        ShEmergencyVehicle police = (ShEmergencyVehicle)Car("PoliceCar", typeof(ShEmergencyVehicle), typeof(SvEmergencyVehicle), typeof(ClEmergencyVehicle), 1000, 0);
        Transform lights = Child(police.transform, "PoliceLights");
        // The light bar starts hidden.
        lights.gameObject.SetActive(false);
        Set(police.clEmergencyVehicle, "policeLightsObject", lights.gameObject, "policeLightsT", Child(lights, "Beacon"), "sirenSound", Sound(police.transform, "Siren", 1600));
        Transform gun = Child(police.transform, "Gun");
        gun.localPosition = new Vector3(0, 1, 3);
        // The gun fires Combat's Shell, found by name, with a fire delay of 1 s; Array.Find gives
        // null if Combat has not run.
        Set(police, "weapons", new[] { new Weapon { weaponPrefab = Array.Find(manager.entityArray, e => e.name == "Shell").gameObject, transform = gun, particles = gun.gameObject.AddComponent<ParticleSystem>() } },
            "fireDelay", 1f, "fireSound", Sound(police.transform, "GunSound", 400, false));
        Put(police, outside, Around(0, 25, 0), 0);
        // The building and apartment interiors sit 300 m east and 50 m up; the apartment is worth
        // 900.
        Interior("Building", new Vector3(300, 50, 0), typeof(ShEntrance), typeof(SvEntrance), typeof(ClEntrance), 0, 330);
        Interior("Apartment", new Vector3(300, 50, 100), typeof(ShApartment), typeof(SvApartment), typeof(ClApartment), 900, 345);
        // The chair is kept only as a prefab and is not placed; its box centre is raised to 1 m
        // and it is its own ammo.
        ShFurniture chair = (ShFurniture)Prefab("Chair", new Vector3(1, 1, 1), typeof(ShFurniture), typeof(SvFurniture), typeof(ClFurniture));
        chair.value = 50;
        chair.GetComponent<BoxCollider>().center = Vector3.up;
        chair.ammoItem = chair;
        Set(chair, "useSound", chair.gameObject.AddComponent<AudioSource>(), "fireAnimation", false);
    }

    // Movement, equipment and combat (indices from 200): the stances' shape, the ground, weapons, throwables, healers, armour, cuffs, a gun store beside the spawn and the police car's shell.
    static void Combat(ShManager manager, Transform prefabs)
    {
        List<ShEntity> entities = new List<ShEntity>(manager.entityArray);
        // Indexes run from 200. Items weigh 1, equipables other than weapons use themselves as
        // ammo, and physical ones get a 0.4 × 0.2 × 0.4 box and a Rigidbody with drag 3. The
        // fields are set last, so "ammoItem", null undoes the self-ammo for the detonator and the
        // defibrillator.
        ShEntity Entity(string name, Type sh, Type sv, Type cl, int value, params object[] fields)
        {
            ShEntity e = Parts(prefabs, name, sh, sv, cl);
            GameObject obj = e.gameObject;
            e.index = 200 + entities.Count - manager.entityArray.Length;
            e.value = value;
            e.svEntity.itemOptions = new ItemOption[0];
            if (e is ShItem item)
            {
                item.itemName = name;
                item.sortIndex = e.index;
                item.weight = 1f;
            }
            if (e is ShUsable) Set(e, "useSound", obj.AddComponent<AudioSource>());
            if (e is ShEquipable equipable && !(e is ShWeapon)) equipable.ammoItem = equipable;
            if (e is ShPhysical physical)
            {
                Box(obj.transform, new Vector3(0.4f, 0.2f, 0.4f));
                physical.positionRB = obj.AddComponent<Rigidbody>();
                physical.positionRB.drag = 3f;
            }
            Set(e, fields);
            entities.Add(e);
            return e;
        }
        // Makes the thrown form first, with velocity 6, damage, range and the fuse as
        // destroyAfter, and then the carried ShProjectile worth 40 that points at it; the two take
        // consecutive indexes.
        ShProjectile Throwable(string name, Type sh, Type sv, Type cl, float damage, float range, float fuse)
        {
            ShEntity thrown = Entity(name + " (thrown)", sh, sv, cl, 0, "velocity", 6f);
            Set(thrown.svEntity, "damage", damage, "range", range);
            thrown.svEntity.destroyAfter = fuse;
            return (ShProjectile)Entity(name, typeof(ShProjectile), typeof(SvProjectile), typeof(ClProjectile), 40, "thrownEntity", thrown.gameObject);
        }
        Set(manager, "capsuleHeight", 3.6f, "headLocalPosition", new Vector3(0, 3.2f, 0));
        manager.damageTypes = new DamageType[6];
        // Six damage types, of which only Melee and Stun have a fall chance of 1.
        for (int i = 0; i < 6; i++)
            manager.damageTypes[i] = new DamageType { index = (DamageIndex)i, fallChance = i == (int)DamageIndex.Melee || i == (int)DamageIndex.Stun ? 1f : 0f };
        foreach (GameObject skin in manager.skinPrefabs)
        {
            ShPlayer p = skin.GetComponent<ShPlayer>();
            // The skins are halved in scale, so a head bone at 3.4 local units stands 1.7 m up,
            // the same height Players gave it at full scale.
            skin.transform.localScale = Vector3.one * 0.5f;
            p.switchTime = 0.5f;
            p.positionRB.mass = 80f;
            p.originT.localPosition = Vector3.zero;
            p.clPlayer.headBone.localPosition = new Vector3(0, 3.4f, 0);
            p.clPlayer.animator = skin.AddComponent<Animator>();
            p.clPlayer.voiceSource = skin.AddComponent<AudioSource>();
        }
        foreach (ShUsable usable in new ShUsable[] { manager.hands, manager.handcuffed })
            Set(usable, "useSound", usable.gameObject.AddComponent<AudioSource>());
        Transform outside = manager.places[0].transform, spawn = manager.spawnT.GetChild(0);
        // A 4 km square ground box with its top at y 0.
        Box(Child(outside, "Terrain"), new Vector3(4000, 1, 4000)).center = new Vector3(0, -0.5f, 0);
        // Ammo is this section's first entity, index 200, worth 1 and weighing 0.01.
        ShItem ammo = (ShItem)Entity("Ammo", typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable), 1);
        ammo.weight = 0.01f;
        // One sound serves as both the pistol's click and its reload sound.
        AudioSource sound = ammo.gameObject.AddComponent<AudioSource>();
        ShGun pistol = (ShGun)Entity("Pistol", typeof(ShGun), typeof(SvGun), typeof(ClGun), 200, "ammoItem", ammo, "clipSize", 12, "damage", 25f, "range", 100f, "useDelay", 0.25f,
            "recoil", 0.1f, "damageIndex", DamageIndex.Gun, "clickSound", sound, "reloadSound", sound);
        ShWeapon bat = (ShWeapon)Entity("Bat", typeof(ShWeapon), typeof(SvWeapon), typeof(ClWeapon), 40, "damage", 20f, "range", 2f, "useDelay", 0.5f, "damageIndex", DamageIndex.Melee);
        ShProjectile grenade = Throwable("Grenade", typeof(ShExplosion), typeof(SvExplosion), typeof(ClExplosion), 60f, 6f, 2f);
        ShProjectile mine = Throwable("Mine", typeof(ShMineAP), typeof(SvMineAP), typeof(ClMineAP), 60f, 4f, 0f);
        ShProjectile charge = Throwable("Charge", typeof(ShCharge), typeof(SvCharge), typeof(ClCharge), 80f, 5f, 0f);
        ShEntity detonator = Entity("Detonator", typeof(ShDetonator), typeof(SvDetonator), typeof(ClDetonator), 40, "ammoItem", null);
        ShEntity medkit = Entity("Medkit", typeof(ShHealer), typeof(SvHealer), typeof(ClHealer), 30, "healAmount", 50f, "range", 3f);
        manager.defibrillator = (ShItem)Entity("Defibrillator", typeof(ShHealer), typeof(SvHealer), typeof(ClHealer), 80, "healAmount", 10f, "range", 3f, "canRevive", true, "ammoItem", null);
        ShWearable vest = (ShWearable)Entity("Vest", typeof(ShWearable), typeof(SvWearable), typeof(ClWearable), 100, "type", WearableType.Armor, "protection", 0.5f);
        // Handcuffs and the handcuffed state point at each other.
        manager.handcuffs = (ShRestraint)Entity("Handcuffs", typeof(ShRestraint), typeof(SvRestraint), typeof(ClRestraint), 40, "restrained", manager.handcuffed, "range", 3f);
        manager.handcuffed.restraint = manager.handcuffs;
        // A shop counter with a 1 × 1.2 × 0.6 m box.
        ShEntity store = Entity("Gun Store", typeof(ShEntity), typeof(SvEntity), typeof(ClEntity), 0);
        Box(store.transform, new Vector3(1, 1.2f, 0.6f));
        store.shop = store.hasInventory = true;
        // The license is made after the store, so its index comes after the store's.
        pistol.license = (ShItem)Entity("Gun License", typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable), 100);
        ShItem[] stock = { pistol, ammo, bat, grenade, mine, charge, (ShItem)detonator, (ShItem)medkit, manager.defibrillator, vest, manager.handcuffs, pistol.license };
        // Ten of each line (10 to 11), but 500 of ammo (500 to 501).
        store.svEntity.itemOptions = Array.ConvertAll(stock, i => new ItemOption { option = i, chance = 1f, minCount = i == ammo ? 500 : 10, maxCount = i == ammo ? 501 : 11 });
        // Placed by hand 2.5 m out at 22.5° and turned to 202.5° to face the spawn, the same pose
        // the static Put gives.
        Transform counter = UnityEngine.Object.Instantiate(store.gameObject, outside).transform;
        counter.position = spawn.position + Quaternion.Euler(0, 22.5f, 0) * new Vector3(0, 0, 2.5f);
        counter.rotation = Quaternion.Euler(0, 202.5f, 0);
        // The police car's round: velocity 40, damage 60 within a range of 6, destroyAfter 1.5.
        ShEntity shell = Entity("Shell", typeof(ShExplosion), typeof(SvExplosion), typeof(ClExplosion), 0, "velocity", 40f);
        Set(shell.svEntity, "damage", 60f, "range", 6f);
        shell.svEntity.destroyAfter = 1.5f;
        manager.entityArray = entities.ToArray();
    }

    // Crime and jobs (indices from 700): the jail with its spawn, a safe, an employer for each job that can be taken, the rank items.
    static void Crime(ShManager manager, Transform prefabs)
    {
        List<ShEntity> entities = new List<ShEntity>(manager.entityArray);
        // Indexes run from 700, with no box unless one is added.
        ShEntity Entity(string name, params Type[] types)
        {
            ShEntity e = Parts(prefabs, name, types);
            e.index = 700 + entities.Count - manager.entityArray.Length;
            e.svEntity.itemOptions = new ItemOption[0];
            entities.Add(e);
            return e;
        }
        ShJail jail = (ShJail)Entity("Jail", typeof(ShJail), typeof(SvJail), typeof(ClJail));
        jail.gameObject.layer = LayerIndex.simpleLayer;
        Box(jail.transform, new Vector3(6, 3, 6));
        jail.jailSpawn = Child(jail.transform, "JailSpawn");
        // The jail's ball is an entity of its own.
        Set(jail.svJail, "ballthrown", Entity("Ball", typeof(ShThrown), typeof(SvThrown), typeof(ClThrown)));
        // The jail stands 30 m from the spawn at 180°, and the safe 3 m out at 157.5° holding 500
        // money.
        Put(manager, jail, 180, 0, 30);
        ShEntity safe = Entity("Safe", typeof(ShSafe), typeof(SvSafe), typeof(ClSafe));
        safe.gameObject.AddComponent<MeshRenderer>();
        Box(safe.transform, new Vector3(1, 2, 1));
        safe.hasInventory = true;
        safe.svEntity.itemOptions = new[] { new ItemOption { option = manager.money, chance = 1f, minCount = 500, maxCount = 501 } };
        Put(manager, safe, 157.5f, 0, 3);
        // An employer template copied from the second skin and kept stationary.
        ShPlayer employer = UnityEngine.Object.Instantiate(manager.skinPrefabs[1], prefabs).GetComponent<ShPlayer>();
        employer.name = "Employer";
        employer.index = 700 + entities.Count - manager.entityArray.Length;
        employer.svPlayer.stop = true;
        entities.Add(employer);
        byte[] jobs = { JobIndex.Police, JobIndex.Criminal, JobIndex.Paramedic, JobIndex.Firefighter, JobIndex.GangsterRed, JobIndex.GangsterGreen,
            JobIndex.GangsterBlue, JobIndex.Mayor, JobIndex.DeliveryDriver, JobIndex.TaxiDriver, JobIndex.SpecOps };
        // Eleven copies in a line at 67.5°, starting 3 m out and 1.5 m apart, so the last stands
        // at 18 m; each is named after its job. Citizen and Prisoner get no employer.
        for (int i = 0; i < jobs.Length; i++)
        {
            ShPlayer p = (ShPlayer)Put(manager, employer, 67.5f, 0, 3 + 1.5f * i);
            p.spawnJobIndex = jobs[i];
            p.username = manager.jobInfo[jobs[i]].jobName;
        }
        ShItem pistol = (ShItem)Array.Find(manager.entityArray, e => e.name == "Pistol");
        // Police rank 0 gets 3 handcuffs and rank 1 a pistol with its license; paramedics get a
        // defibrillator.
        manager.jobInfo[JobIndex.Police].rankItems = new[] { new RankItems { items = new[] { new InventoryItem(manager.handcuffs, 3) } }, new RankItems { items = new[] { new InventoryItem(pistol, 1), new InventoryItem(pistol.license, 1) } } };
        manager.jobInfo[JobIndex.Paramedic].rankItems = new[] { new RankItems { items = new[] { new InventoryItem(manager.defibrillator, 1) } } };
        manager.entityArray = entities.ToArray();
    }

    // The NPC district 600 m east of the spawn (indices from 800): walkways, two one-way ring roads crossing at two lights, the NPC
    // pools in RandomIndex order with their cars, a police, medic and fire post, a parked police car, a fire and the SpecOps goal marker.
    static void AI(ShManager manager, Transform prefabs)
    {
        List<ShEntity> entities = new List<ShEntity>(manager.entityArray);
        Place outside = manager.places[0];
        // c is the district's centre, and the ring corners are offsets from it.
        Vector3 c = new Vector3(600, 0, 0);
        // Adds a one-way edge by rebuilding the neighbour array.
        void Link(WaypointNode a, WaypointNode b) => a.neighbors = new List<WaypointNode>(a.neighbors) { b }.ToArray();
        // A walkway ring runs both ways; a road ring runs one way, its corners cut 8 m back so that cars turn 45 degrees at a time.
        WaypointNode[] Ring(Transform parent, bool twoWay, params float[] xz)
        {
            int n = xz.Length / 2;
            // At wraps the index by n; the loop runs i from n to 2n - 1 so that i - 1 is never
            // negative, since % would leave a negative index negative.
            Vector3 At(int i) => c + new Vector3(xz[2 * (i % n)], 0, xz[2 * (i % n) + 1]);
            List<Vector3> points = new List<Vector3>();
            for (int i = n; i < 2 * n; i++)
                if (twoWay)
                    points.Add(At(i));
                else
                {
                    // A road corner becomes two points 8 m back along each of its edges: corner
                    // (20, 100) with neighbours (-60, 100) and (20, 20) gives (12, 100) and then
                    // (20, 92).
                    points.Add(At(i) + (At(i - 1) - At(i)).normalized * 8);
                    points.Add(At(i) + (At(i + 1) - At(i)).normalized * 8);
                }
            WaypointNode[] ring = new WaypointNode[points.Count];
            for (int i = 0; i < ring.Length; i++)
            {
                Transform t = Child(parent, "Node");
                t.position = points[i];
                (ring[i] = t.gameObject.AddComponent<WaypointNode>()).neighbors = new WaypointNode[0];
            }
            // Each node links to the next one, and walkway nodes also link back.
            for (int i = 0; i < ring.Length; i++)
            {
                Link(ring[i], ring[(i + 1) % ring.Length]);
                if (twoWay) Link(ring[(i + 1) % ring.Length], ring[i]);
            }
            return ring;
        }
        // Walkway squares of 30 m and 90 m, with each inner corner linked both ways to the outer
        // corner in the same direction.
        WaypointNode[] inner = Ring(outside.playerWaypoints, true, -15, -15, 15, -15, 15, 15, -15, 15), outer = Ring(outside.playerWaypoints, true, -45, -45, 45, -45, 45, 45, -45, 45);
        for (int i = 0; i < 4; i++)
        {
            Link(inner[i], outer[i]);
            Link(outer[i], inner[i]);
        }
        // Two overlapping one-way road squares of 80 m. The edges x = 20 and z = 60 cross at (20,
        // 60), and z = 100 and x = -20 cross at (-20, 100), where the lights stand.
        Ring(outside.vehicleWaypoints, false, -60, 100, 20, 100, 20, 20, -60, 20);
        Ring(outside.vehicleWaypoints, false, -20, 140, 60, 140, 60, 60, -20, 60);
        foreach (Vector3 p in new[] { new Vector3(20, 0, 60), new Vector3(-20, 0, 100) })
        {
            // Each crossing gets an 8 × 4 × 8 box on the junction layer, tagged Intersection.
            Transform lights = Child(outside.transform, "Intersection");
            lights.position = c + p;
            lights.gameObject.layer = LayerIndex.junctionLayer;
            lights.gameObject.tag = "Intersection";
            Box(lights, new Vector3(8, 4, 8));
        }
        ShEntity Find(string name) => Array.Find(manager.entityArray, e => e.name == name);
        ShTransport Vehicle(string from, string name)
        {
            // NPC vehicles are unowned (state 0) copies of Property's cars, numbered from 800,
            // with a taller box and a mesh whose bounds match that box.
            ShTransport v = UnityEngine.Object.Instantiate(Find(from).gameObject, prefabs).GetComponent<ShTransport>();
            v.name = name;
            v.index = 800 + entities.Count - manager.entityArray.Length;
            v.state = 0;
            BoxCollider box = v.GetComponent<BoxCollider>();
            box.center = new Vector3(0, 1.25f, 0);
            box.size = new Vector3(2, 2.5f, 4.5f);
            (v.svTransport.meshFilter = v.gameObject.AddComponent<MeshFilter>()).mesh = new Mesh { bounds = new Bounds(box.center, box.size) };
            entities.Add(v);
            return v;
        }
        GameObject[] cars = { Vehicle("Car", "Sedan").gameObject }, police = { Vehicle("PoliceCar", "Cruiser").gameObject };
        byte[] jobs = { JobIndex.Citizen, JobIndex.Criminal, JobIndex.Police, JobIndex.Paramedic, JobIndex.Firefighter, JobIndex.GangsterRed, JobIndex.GangsterGreen, JobIndex.GangsterBlue, JobIndex.SpecOps };
        // Pool sizes line up with the jobs: 4 citizens, 3 criminals, 2 police, and one of each
        // other job.
        int[] pools = { 4, 3, 2, 1, 1, 1, 1, 1, 1 };
        manager.randomInfo = new RandomInfo[jobs.Length];
        // Only the RandomIndex.Police entry drives the cruiser.
        for (int i = 0; i < jobs.Length; i++)
            manager.randomInfo[i] = new RandomInfo { jobIndex = jobs[i], poolSize = pools[i], vehicles = i == RandomIndex.Police ? police : cars };
        foreach (WaypointGroup group in new WaypointGroup[] { manager.svManager.playerWorldWaypoints, manager.svManager.vehicleWorldWaypoints })
        {
            // Both waypoint groups get a spawn rate of 0.25 and a loop limit of 20.
            group.spawnRate = 0.25f;
            group.loopLimit = 20;
        }
        manager.jobInfo[JobIndex.Criminal].rankItems = new[] { new RankItems { items = new[] { new InventoryItem((ShItem)Find("Bat"), 1) } } };
        // Every SvPlayer directly under the templates or the Outside place gets the same ranges;
        // the posts made below are copies of a skin that already has them.
        foreach (Transform parent in new[] { prefabs, outside.transform })
            foreach (Transform t in parent)
                if (t.GetComponent<SvPlayer>())
                {
                    t.GetComponent<SvPlayer>().waypointRange = 1.5f;
                    t.GetComponent<SvPlayer>().pathfindRange = 6f;
                }
        // The skins then carry 20 to 200 money, while copies made earlier keep their own stock.
        foreach (GameObject skin in manager.skinPrefabs)
            skin.GetComponent<SvPlayer>().itemOptions = new[] { new ItemOption { option = manager.money, chance = 1f, minCount = 20, maxCount = 200 } };
        void Post(string name, byte job, float x, string item)
        {
            ShPlayer p = UnityEngine.Object.Instantiate(manager.skinPrefabs[0], outside.transform).GetComponent<ShPlayer>();
            // The posts stand 30 m along -z from the centre, 10 m apart and stationary, each
            // stocking 3 to 4 of its item.
            p.transform.position = c + new Vector3(x, 0, -30);
            p.username = name;
            p.spawnJobIndex = job;
            p.svPlayer.stop = true;
            p.svPlayer.itemOptions = new[] { new ItemOption { option = (ShItem)Find(item), chance = 1f, minCount = 3, maxCount = 4 } };
        }
        Post("Officer", JobIndex.Police, -10, "Handcuffs");
        Post("Medic", JobIndex.Paramedic, 0, "Defibrillator");
        Post("Fireman", JobIndex.Firefighter, 10, "Extinguisher");
        // A parked cruiser and a fire in the district.
        UnityEngine.Object.Instantiate(police[0], outside.transform).transform.position = c + new Vector3(-20, 0, -1.5f);
        UnityEngine.Object.Instantiate(manager.firePrefab, outside.transform).transform.position = c + new Vector3(30, 0, -30);
        GameObject marker = Child(prefabs, "GoalMarker").gameObject;
        marker.AddComponent<SpriteRenderer>();
        // The goal marker's three parts are added and linked by hand, all disabled, and numbered
        // after the vehicles.
        ShEntity goal = marker.AddComponent<ShEntity>();
        goal.index = 800 + entities.Count - manager.entityArray.Length;
        Set(goal, "svEntity", marker.AddComponent<SvEntity>(), "clEntity", marker.AddComponent<ClEntity>());
        Set(goal.svEntity, "entity", goal, "itemOptions", new ItemOption[0]);
        Set(goal.clEntity, "entity", goal);
        goal.enabled = goal.svEntity.enabled = goal.clEntity.enabled = false;
        entities.Add(goal);
        manager.svManager.markerGoalPrefab = marker;
        manager.entityArray = entities.ToArray();
    }

    // Places a copy of prefab outside, distance metres from the spawn at yaw degrees and y high, facing the spawn.
    static ShEntity Put(ShManager manager, Component prefab, float yaw, float y, float distance)
    {
        Transform t = UnityEngine.Object.Instantiate(prefab.gameObject, manager.places[0].transform).transform;
        // Yaw 90 at distance 2.5 gives the spawn plus (2.5, y, 0), and yaw + 180 turns the copy
        // toward the spawn.
        t.position = manager.spawnT.GetChild(0).position + Quaternion.Euler(0, yaw, 0) * new Vector3(0, y, distance);
        t.rotation = Quaternion.Euler(0, yaw + 180, 0);
        return t.GetComponent<ShEntity>();
    }

    static BoxCollider Box(Transform parent, Vector3 size)
    {
        BoxCollider box = parent.gameObject.AddComponent<BoxCollider>();
        // The centre is lifted by half the height, so the box stands on its transform.
        box.center = new Vector3(0, size.y / 2, 0);
        box.size = size;
        return box;
    }

    static Transform Child(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        // With no parent the object is made at the root.
        if (parent) t.SetParent(parent, false);
        return t;
    }

    static void Set(object o, params object[] fieldValues)
    {
        // Takes name/value pairs.
        for (int i = 0; i < fieldValues.Length; i += 2)
        {
            // Searches the declared fields from the runtime type up through its base types, so
            // private fields of base classes can be set; an unknown name climbs past object to a
            // null type and throws.
            Type t = o.GetType();
            FieldInfo f;
            while ((f = t.GetField((string)fieldValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) == null) t = t.BaseType;
            // The value must fit the field's type, or SetValue throws.
            f.SetValue(o, fieldValues[i + 1]);
        }
    }
}
