// The start: builds what the missing scene 0 held and hands it to the engine stand-in's loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        PlayerLoop.Run(Build);
    }

    static void Build()
    {
        string host = Environment.GetEnvironmentVariable("MASTER_HOST") ?? "127.0.0.1", web = "http://" + host + ":5560/";
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        GameObject obj = new GameObject("Manager");
        obj.AddComponent<RectTransform>();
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
        Set(manager, "mapT", new GameObject("Map").transform, "nullTexture", new Texture2D());
        manager.mapIconsT = new GameObject("MapIcons").transform;
        Sky(clManager);
        Interface(clManager, prefabs);
        Hud(manager, clManager, prefabs);
        World(manager, prefabs);
        Players(manager, prefabs);
    }

    static void Sky(ClManager clManager)
    {
        GameObject light = new GameObject("Light");
        Set(clManager, "skyT", new GameObject("Sky").transform, "skyMat", new Material { mainTexture = new Texture2D { width = 1, height = 2 } }, "cloudsMaterial", new Material(),
            "offsetsRYG", new float[3], "colorsRYG", new[] { Color.red, Color.yellow, Color.green }, "waterTile", new Mesh(),
            "starParticles", light.AddComponent<ParticleSystem>(), "mainLightT", light.transform, "mainLight", light.AddComponent<Light>(),
            "rainAudio", light.AddComponent<AudioSource>(), "rainParticles", new GameObject("Rain").AddComponent<ParticleSystem>(), "messageLimit", 5);
    }

    static void Interface(ClManager clManager, Transform prefabs)
    {
        GameObject ui = new GameObject("UI");
        clManager.UIRect = ui.AddComponent<RectTransform>();
        clManager.eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        clManager.gameMessageBox = Child(ui.transform, "GameMessages");
        clManager.inventoryMessageBox = Child(ui.transform, "InventoryMessages");
        clManager.legendT = Child(ui.transform, "Legend");
        GameObject actionButton = Part(prefabs, typeof(Button), "ActionButton", "").gameObject;
        GameObject remapPanel = UI(prefabs, typeof(RemapPanel), "Cancel");
        ((Text)Part(remapPanel.transform, typeof(Text), "Prompt", "")).text = "Press a key";
        GameObject controlsMenu = UI(prefabs, typeof(ControlsMenu), "Confirm Defaults", "button", UI(prefabs, typeof(ClControlButton), ""), "remapPanel", remapPanel);
        GameObject settingsMenu = UI(prefabs, typeof(SettingsMenu), "Confirm", "button", UI(prefabs, typeof(ClResolutionButton), ""));
        GameObject creditsMenu = UI(prefabs, typeof(Menu), "Back:CloseMenu");
        ((Text)Part(creditsMenu.transform, typeof(Text), "Credits", "")).text = "Credits";
        GameObject itemButton = UI(prefabs, typeof(ClItemButton), "", "tooltip", UI(prefabs, typeof(Tooltip), ""));
        object[] inventory = { "button", itemButton, "myInventoryPrefab", UI(prefabs, typeof(MyInventory), ""), "amountPanel", UI(prefabs, typeof(AmountPanel), "") };
        Set(clManager, "mainMenu", UI(prefabs, typeof(MainMenu), "Multiplayer Singleplayer Controls Settings Credits Quit", "controlsMenu", controlsMenu, "settingsMenu", settingsMenu, "creditsMenu", creditsMenu,
                "serversMenu", UI(prefabs, typeof(ServersMenu), "Refresh:RefreshHosts Localhost Back:CloseMenu", "button", UI(prefabs, typeof(ClServerButton), ""))),
            "entityActionMenu", UI(prefabs, typeof(EntityActionMenu), "", "actionButton", actionButton),
            "buttonActionMenu", UI(prefabs, typeof(ButtonActionMenu), "", "actionButton", actionButton),
            "timescaleMenu", UI(prefabs, typeof(TimescaleMenu), "Set:SendTimescale"),
            "equipmentInventoryMenu", UI(prefabs, typeof(EquipmentMenu), "", inventory),
            "furnitureInventoryMenu", UI(prefabs, typeof(FurnitureMenu), "", inventory),
            "viewInventoryMenu", UI(prefabs, typeof(ViewMenu), "", inventory),
            "shoppingInventoryMenu", UI(prefabs, typeof(ShoppingMenu), "", inventory),
            "searchingInventoryMenu", UI(prefabs, typeof(SearchingMenu), "", inventory),
            "searchedInventoryMenu", UI(prefabs, typeof(SearchedMenu), "", inventory),
            "tradeInventoryMenu", UI(prefabs, typeof(TradeMenu), "", inventory),
            "ATMMenu", UI(prefabs, typeof(ATMMenu), "Deposit Withdraw"),
            "playersMenu", UI(prefabs, typeof(PlayersMenu), "Missions:MissionsMenu Info:ServerInfo Admin:AdminMenu", "button", UI(prefabs, typeof(ClPlayerButton), "")),
            "loginMenu", UI(prefabs, typeof(LoginMenu), "Confirm Register Exit", "failMessage", "Wrong username or password"),
            "registerMenu", UI(prefabs, typeof(RegisterMenu), "Confirm Exit Skin:NextSkin Slot:NextSlot Wearable:NextWearable", "failMessage", "Username taken"),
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
        GameObject obj = new GameObject(type.Name);
        obj.AddComponent<RectTransform>().SetParent(parent, false);
        Component c = Add(obj, type);
        Set(c, fieldValues);
        if (c is ClButton clButton)
        {
            Button button = obj.AddComponent<Button>();
            button.onClick.AddListener(clButton.ShowActionMenu);
            Set(c, "button", button, "buttonTransform", obj.transform);
        }
        for (Type t = type; t.Assembly == typeof(Program).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.FieldType.Assembly == typeof(Component).Assembly && typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                    f.SetValue(c, Part(obj.transform, f.FieldType, f.Name, f.Name.Replace("Button", "")));
        foreach (string spec in buttons.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = spec.Split(':');
            string method = p[p.Length - 1];
            Button button = null;
            foreach (Transform k in obj.transform)
                if (k.GetComponent<Button>() && k.name.EndsWith("Button") && method.StartsWith(k.name.Replace("Button", ""), StringComparison.OrdinalIgnoreCase)) button = k.GetComponent<Button>();
            if (!button) button = (Button)Part(obj.transform, typeof(Button), method, p[0]);
            button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, method));
        }
        return obj;
    }

    static Component Part(Transform parent, Type type, string name, string label)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent, false);
        Component c = type == typeof(Transform) ? obj.transform : Add(obj, type);
        if (c is Button) ((Text)Part(obj.transform, typeof(Text), "Label", "")).text = label.Length > 0 ? char.ToUpper(label[0]) + label.Substring(1) : label;
        return c;
    }

    static Component Add(GameObject obj, Type type)
    {
        return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(obj, null);
    }

    static MainCamera Camera()
    {
        GameObject rig = new GameObject("MainCamera");
        MainCamera c = rig.AddComponent<MainCamera>();
        c.worldCameraT = rig.transform;
        c.worldCamera = rig.AddComponent<Camera>();
        c.firstPersonT = Child(rig.transform, "FirstPerson");
        c.firstPersonCamera = c.firstPersonT.gameObject.AddComponent<Camera>();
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
        Transform locations = Child(null, "CameraLocations");
        Transform location = Child(locations, "Location");
        Child(location, "From");
        Child(location, "To").localPosition = new Vector3(0, 0, 10);
        Set(c, "cameraLocations", locations, "sweepTime", 10f, "effects", new CameraEffects[0], "mainMenuComponents", new Component[0]);
        return c;
    }

    static void Hud(ShManager manager, ClManager clManager, Transform prefabs)
    {
        clManager.footstepClips = new[] { new AudioClip() };
        foreach (Transform t in prefabs)
            if (t.GetComponent<HUD>())
            {
                Text[] stats = new Text[4];
                for (int i = 0; i < stats.Length; i++) stats[i] = (Text)Part(t, typeof(Text), ((Stat)i).ToString(), "");
                Set(t.GetComponent<HUD>(), "statTexts", stats);
            }
    }

    static void World(ShManager manager, Transform prefabs)
    {
        SvManager svManager = manager.svManager;
        manager.placesT = new GameObject("Places").transform;
        Transform outside = Child(manager.placesT, "Outside");
        Transform people = Child(outside, "PlayerWaypoints"), cars = Child(outside, "VehicleWaypoints");
        manager.places.Add(new Place { transform = outside, playerWaypoints = people, vehicleWaypoints = cars });
        manager.spawnT = new GameObject("Spawns").transform;
        Child(manager.spawnT, "Spawn");
        GameObject serverObjects = new GameObject("ServerObjects");
        serverObjects.SetActive(false);
        Set(manager, "serverObjects", serverObjects);
        manager.randomInfo = new RandomInfo[0];
        svManager.playerWorldWaypoints = new WaypointGroup { waypointT = people };
        svManager.vehicleWorldWaypoints = new VehicleWaypointGroup { waypointT = cars };
        svManager.sectorSize = 64f;
        svManager.sectorRange = 2;
        svManager.serverInfoFile = "Data/serverinfo.txt";
        Set(svManager, "settingsFile", "Data/settings.txt", "adminFile", "Data/admins.txt", "whitelistFile", "Data/whitelist.txt", "banFile", "Data/bans.txt");
    }

    // The player skins and the items that ShManager names, each an entity prefab with its Sh, Sv and Cl parts (indices from 100).
    static void Players(ShManager manager, Transform prefabs)
    {
        List<ShEntity> entities = new List<ShEntity>(manager.entityArray);
        ShEntity Entity(string name, Type sh, Type sv, Type cl)
        {
            GameObject obj = new GameObject(name);
            obj.transform.SetParent(prefabs, false);
            Component[] parts = { Add(obj, sh), Add(obj, sv), Add(obj, cl) };
            foreach (Component part in parts)
            {
                ((Behaviour)part).enabled = false;
                for (Type t = part.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        foreach (Component other in parts)
                            if (other != part && !f.IsNotSerialized && f.FieldType.IsInstanceOfType(other)) f.SetValue(part, other);
            }
            ShEntity e = (ShEntity)parts[0];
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
        manager.hands = (ShWeapon)Entity("Hands", typeof(ShWeapon), typeof(SvWeapon), typeof(ClWeapon));
        manager.surrender = (ShEquipable)Entity("Surrender", typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable));
        manager.handcuffed = (ShRestrained)Entity("Handcuffed", typeof(ShRestrained), typeof(SvRestrained), typeof(ClRestrained));
        manager.money = (ShItem)Entity("Money", typeof(ShEquipable), typeof(SvEquipable), typeof(ClEquipable));
        manager.money.itemName = "Money";
        manager.nullWearable = new ShWearable[8];
        WearableOptions[] options = new WearableOptions[8];
        for (int i = 0; i < 8; i++)
        {
            manager.nullWearable[i] = Wearable("No " + (WearableType)i, (WearableType)i);
            options[i] = new WearableOptions { options = new ShWearable[0] };
        }
        options[(int)WearableType.Body].options = new[] { Wearable("Shirt", WearableType.Body), Wearable("Jacket", WearableType.Body) };
        options[(int)WearableType.Legs].options = new[] { Wearable("Jeans", WearableType.Legs) };
        options[(int)WearableType.Feet].options = new[] { Wearable("Shoes", WearableType.Feet) };
        string[] jobs = { "Citizen", "Criminal", "Prisoner", "Police", "Paramedic", "Firefighter", "Red Gangster", "Green Gangster", "Blue Gangster", "Mayor", "Delivery Driver", "Taxi Driver", "SpecOps" };
        manager.jobInfo = new JobInfo[jobs.Length];
        for (int i = 0; i < jobs.Length; i++)
            manager.jobInfo[i] = new JobInfo { jobName = jobs[i], jobDescription = "Work as " + jobs[i], attackLevel = 1, rankItems = new RankItems[0],
                groupIndex = i == 3 || i == 12 ? GroupIndex.LawEnforcement : i == 1 || i == 2 || i >= 6 && i <= 8 ? GroupIndex.Criminal : GroupIndex.Citizen,
                jobColor = i == 0 ? Color.white : new Color(i % 3 * 0.5f, i % 4 / 3f, i % 5 / 4f, 1f) };
        manager.skinPrefabs = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            ShPlayer p = (ShPlayer)Entity(i == 0 ? "Casual" : "Formal", typeof(ShPlayer), typeof(SvPlayer), typeof(ClPlayer));
            p.positionRB = p.gameObject.AddComponent<Rigidbody>();
            p.gameObject.AddComponent<BoxCollider>();
            p.rotationT = Child(p.transform, "Rotation");
            p.originT = Child(p.rotationT, "Origin");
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
        manager.entityArray = entities.ToArray();
    }

    static Transform Child(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        if (parent) t.SetParent(parent, false);
        return t;
    }

    static void Set(object o, params object[] fieldValues)
    {
        for (int i = 0; i < fieldValues.Length; i += 2)
        {
            Type t = o.GetType();
            FieldInfo f;
            while ((f = t.GetField((string)fieldValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) == null) t = t.BaseType;
            f.SetValue(o, fieldValues[i + 1]);
        }
    }
}
