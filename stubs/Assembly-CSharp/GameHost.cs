// Stand-in for the game's start-up and scenes (Assembly-CSharp), driven by the host program.
using System;
using System.Collections;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameHost
{
    public const string LocalSteamId = "76561198000000001";
    private const string SanctumScene = "Assets/Scenes/00_zone_forest/_zone00_sanctum.unity";
    private static GameObject _inGameUI;
    private static bool _soloLobby = true;

    /// <summary>Registers the game's placeholder assets; runs once, before plugins load (they read them in Awake).</summary>
    public static void RegisterAssets() => EngineHost.Invoke(GameAssets.Register);

    /// <summary>Starts the game: assets, persistent managers, then (after the splash) the main menu on character select.</summary>
    public static void Boot() => EngineHost.Invoke(Start_Game);

    private static void Start_Game()
    {
        GameAssets.Register();
        var managers = new GameObject("_GameManagers");
        UnityEngine.Object.DontDestroyOnLoad(managers);
        managers.SetActive(false);
        Transform m = managers.transform;
        managers.AddComponent<ProfileDataManager>();
        managers.AddComponent<VisualManager>();
        SettingsManager settings = managers.AddComponent<SettingsManager>();
        settings._masterMixer = GamePrefabs.Mixer();
        settings._cameraFieldOfViewSlider = GamePrefabs.Slider(m, "_cameraFieldOfViewSlider", 60f, 110f, 80f);
        settings._cameraVertPosSlider = GamePrefabs.Slider(m, "_cameraVertPosSlider", -1f, 1f, 0f);
        settings._cameraHorizPosSlider = GamePrefabs.Slider(m, "_cameraHorizPosSlider", -1f, 1f, 0f);
        managers.AddComponent<AtlyssNetworkManager>();
        managers.AddComponent<GameWorldManager>();
        managers.AddComponent<HostConsole>();
        managers.AddComponent<InputControlManager>();
        managers.AddComponent<ErrorPromptTextManager>();
        LoadSceneManager load = managers.AddComponent<LoadSceneManager>();
        managers.AddComponent<Animator>();
        load._fadeGroup = GamePrefabs.Node("_fadeGroup", m).gameObject.AddComponent<CanvasGroup>();
        load._renderLoadSceneCamera = GamePrefabs.Node("_loadSceneCamera", m).gameObject.AddComponent<Camera>();
        load._renderLoadSceneCamera.enabled = false;
        load._loadSwirlEffect = GamePrefabs.Node("_loadSwirl", m).gameObject.AddComponent<ParticleSystem>();
        load._loadCursorEffect = GamePrefabs.Node("_loadCursor", m).gameObject.AddComponent<ParticleSystem>();
        load._loadIcoEffect = GamePrefabs.Node("_loadIco", m).gameObject.AddComponent<ParticleSystem>();
        DialogManager dialog = managers.AddComponent<DialogManager>();
        dialog._dialogTextField = GamePrefabs.Text(m, "_dialogText");
        dialog._selectionButtons = new Button[6];
        for (int i = 0; i < 6; i++) (dialog._selectionButtons[i] = GamePrefabs.Button(m, $"_dialogSelection_{i:00}", "")).gameObject.SetActive(false);
        ShopkeepManager shop = managers.AddComponent<ShopkeepManager>();
        shop._listingContainer = GamePrefabs.Node("_shopListings", m);
        shop._tabButtons = new[] { GamePrefabs.Node("_tab_gear", m).gameObject, GamePrefabs.Node("_tab_consumables", m).gameObject, GamePrefabs.Node("_tab_trade", m).gameObject };
        managers.AddComponent<ChatBehaviourAssets>()._chatInput = GamePrefabs.Node("_chatInput", m).gameObject.AddComponent<InputField>();
        managers.AddComponent<GameManager>();
        managers.SetActive(true);
        Build_InGameUI();
        GameManager._current.StartCoroutine(Show_MainMenu());
    }

    /// <summary>The main menu comes up after the start-up splash, half a second after the managers wake.</summary>
    private static IEnumerator Show_MainMenu()
    {
        yield return new WaitForSeconds(0.5f);
        Build_MainMenu().Set_MenuCondition(MainMenuCondition.CharacterSelect);
    }

    private static MainMenuManager Build_MainMenu()
    {
        var menu = new GameObject("_GameUI_MainMenu");
        UnityEngine.Object.DontDestroyOnLoad(menu);
        menu.SetActive(false);
        Transform t = menu.transform;
        Text version = GamePrefabs.Text(GamePrefabs.Path(t, "_mainMenu/Canvas_MainMenu"), "_text_versionDisplay", "Version " + Application.version);
        version.gameObject.AddComponent<Shadow>();
        GamePrefabs.Path(t, "_characterSelectMenu/_environmentDisplay/Quad_11");
        var main = menu.AddComponent<MainMenuManager>();
        var select = menu.AddComponent<CharacterSelectManager>();
        var create = menu.AddComponent<CharacterCreationManager>();
        main._characterSelectManager = select;
        main._characterCreationManager = create;
        select._mainMenuManager = main;
        select._characterCreationManager = create;
        select._baseCamTransform = GamePrefabs.Path(t, "_characterSelectMenu/_baseCam");
        var customizer = new GameObject("_dolly_customizer");
        UnityEngine.Object.DontDestroyOnLoad(customizer);
        GamePrefabs.Customizer(create, customizer.transform, true);
        create._characterNameInputField = GamePrefabs.Node("_characterNameInput", customizer.transform).gameObject.AddComponent<InputField>();
        create._raceDisplayModels = GamePrefabs.DisplayModels(GamePrefabs.Path(t, "_characterCreationMenu/_raceDisplays"));
        select._selectDisplayModels = create._raceDisplayModels; // the select screen shows the menu's race models
        menu.SetActive(true);
        return main;
    }

    /// <summary>Loads (or makes) the slot's character and spawns it, local, in the sanctum: alone, or hosting a lobby others can join.</summary>
    public static Player EnterGame(int slot = 0, bool solo = true)
    {
        Player player = null;
        EngineHost.Invoke(() => player = Spawn_LocalPlayer(slot, solo));
        return player;
    }

    /// <summary>Quits to the main menu: every player leaves the game, the menu shows character select.</summary>
    public static void LeaveGame() => EngineHost.Invoke(() =>
    {
        foreach (Player player in UnityEngine.Object.FindObjectsOfType<Player>()) UnityEngine.Object.Destroy(player.gameObject);
        NetworkClient.localPlayer = null;
        _inGameUI.SetActive(false);
        MainMenuManager._current.Set_MenuCondition(MainMenuCondition.CharacterSelect);
    });

    private static Player Spawn_LocalPlayer(int slot, bool solo)
    {
        ProfileDataManager profiles = ProfileDataManager._current;
        profiles.Load_ProfileData(slot);
        if (profiles._characterFile._isEmptySlot)
        {
            profiles._characterFile = new CharacterFile { _isEmptySlot = false, _nickName = $"Player{slot + 1}" };
            profiles.Save_ProfileData();
        }
        MainMenuManager._current.Set_MenuCondition(MainMenuCondition.Inactive);
        MapInstance map = Load_Sanctum();
        _inGameUI.SetActive(true);
        AtlyssNetworkManager._current._soloMode = _soloLobby = solo;
        NetworkClient.active = NetworkServer.active = true;
        Player player = GamePrefabs.Player(profiles._characterFile._nickName, LocalSteamId, true, Vector3.zero);
        NetworkClient.localPlayer = player.netIdentity;
        Enter_Map(player, map);
        player.GetComponent<ProfileDataSender>().Assign_PlayerVisual();
        player._pEquipment.Init_SendVanityStruct();
        player._pEquipment.Init_SendEquipStruct();
        TabMenu._current._itemCell.Apply_RaceModelDisplayParams();
        return player;
    }

    /// <summary>Another player joining the lobby; the game leaves solo mode.</summary>
    public static Player SpawnRemotePlayer(string nickname, string steamId)
    {
        Player player = null;
        EngineHost.Invoke(() => player = Spawn_RemotePlayer(nickname, steamId));
        return player;
    }

    private static Player Spawn_RemotePlayer(string nickname, string steamId)
    {
        AtlyssNetworkManager._current._soloMode = false;
        Player player = GamePrefabs.Player(nickname, steamId, false, new Vector3(2f, 0f, 2f));
        Enter_Map(player, Player._mainPlayer ? Player._mainPlayer._playerMapInstance : null);
        player._pVisual.Cmd_SendNew_PlayerAppearanceStruct(AppearanceConvert.ToStruct(new PlayerAppearance_Profile()));
        player._pEquipment.Init_SendEquipStruct();
        return player;
    }

    /// <summary>A remote player leaves the lobby; a solo game is solo again once the last one has left.</summary>
    public static void RemoveRemotePlayer(Player player) => EngineHost.Invoke(() =>
    {
        UnityEngine.Object.Destroy(player.gameObject);
        if (_soloLobby && !Array.Exists(UnityEngine.Object.FindObjectsOfType<Player>(), p => p != player && !p.isLocalPlayer))
            AtlyssNetworkManager._current._soloMode = true;
    });

    /// <summary>The player types a line into chat and presses Enter.</summary>
    public static void SendChat(string line) => EngineHost.Invoke(() =>
    {
        if (ChatBehaviour._current) ChatBehaviour._current.Send_ChatMessage(line);
        else Debug.LogWarning("[Chat] No player is in game to chat.");
    });

    private static void Enter_Map(Player player, MapInstance map)
    {
        player._currentGameCondition = GameCondition.IN_GAME;
        player.Network_playerMapInstance = map;
        player.Network_playerZoneType = map ? map._zoneType : ZoneType.Field;
    }

    /// <summary>The sanctum scene: its map instance, Skrit, the vanity mirror and the world portal.</summary>
    private static MapInstance Load_Sanctum()
    {
        Scene scene = SceneManager.GetSceneByName(SanctumScene);
        if (scene.IsValid()) return MapInstance.Locate(SanctumScene);
        SceneManager.LoadScene(SanctumScene, LoadSceneMode.Additive);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(SanctumScene));
        MapInstance map = new GameObject("_mapInstance_sanctum").AddComponent<MapInstance>();
        map._mapData = GameManager._current._cachedScriptableMapDatas["sanctum"];
        map._zoneType = ZoneType.Safe;
        GamePrefabs.Npc("_npc_Skrit", Resources.Load<ScriptableDialogData>("_prefab/_entity/_npc/_skrit/dialogdata_skrit"), new Vector3(10f, 0f, 4f));
        GamePrefabs.Npc("_npc_vanityMirror", Resources.Load<ScriptableDialogData>("_prefab/_entity/_npc/_vanitymirror/dialogdata_vanitymirror"), new Vector3(-6f, 0f, 6f));
        var portal = new GameObject("_entity_worldPortal").AddComponent<DialogTrigger>();
        portal.transform.position = new Vector3(0f, 0f, 12f);
        portal._scriptDialogData = Resources.Load<ScriptableDialogData>("_prefab/_entity/_worldportal/dialogdata_worldportal");
        portal._worldPortalMapData = map._mapData;
        return map;
    }

    /// <summary>The in-game UI, inactive until the game is entered: camera rig, inventory cell with preview models, vanity mirror.</summary>
    private static void Build_InGameUI()
    {
        _inGameUI = new GameObject("_GameUI_InGame");
        UnityEngine.Object.DontDestroyOnLoad(_inGameUI);
        _inGameUI.SetActive(false);
        Transform t = _inGameUI.transform;
        CameraFunction rig = GamePrefabs.Node("_cameraRig", t).gameObject.AddComponent<CameraFunction>();
        Transform dolly = GamePrefabs.Node("_cameraCollision", rig.transform);
        dolly.gameObject.AddComponent<CameraCollision>();
        rig._mainCamera = dolly.gameObject.AddComponent<Camera>();
        rig._mainCamera.tag = "MainCamera";
        rig._UICamera = GamePrefabs.Node("_UICamera", dolly).gameObject.AddComponent<Camera>();

        TabMenu tab = GamePrefabs.Node("_tabMenu", t).gameObject.AddComponent<TabMenu>();
        GameObject cellObject = GamePrefabs.Node("_itemCell", tab.transform).gameObject;
        cellObject.SetActive(false);
        ItemMenuCell cell = cellObject.AddComponent<ItemMenuCell>();
        cell._listContainer = GamePrefabs.Node("_itemList", cellObject.transform);
        cell._promptWindow = GamePrefabs.Node("_itemPromptWindow", cellObject.transform).gameObject;
        Transform buttons = GamePrefabs.Node("_buttons", cell._promptWindow.transform);
        cell._equipButton = GamePrefabs.Button(buttons, "_equipButton", "Equip");
        cell._useButton = GamePrefabs.Button(buttons, "_useButton", "Use");
        cell._dropButton = GamePrefabs.Button(buttons, "_dropButton", "Drop");
        cell._cancelButton = GamePrefabs.Button(buttons, "_cancelButton", "Cancel");
        cell._raceModelDisplayContainer = GamePrefabs.Node("_raceModelDisplay", cellObject.transform);
        cell._playerRaceModelDisplays = GamePrefabs.DisplayModels(cell._raceModelDisplayContainer);
        tab._itemCell = cell;

        var mirrorUI = new GameObject("_dolly_vanityMirrorBox_00");
        UnityEngine.Object.DontDestroyOnLoad(mirrorUI);
        GameObject mirrorObject = GamePrefabs.Node("_vanityMirrorManager", t).gameObject;
        mirrorObject.SetActive(false);
        VanityMirrorManager mirror = mirrorObject.AddComponent<VanityMirrorManager>();
        GamePrefabs.Customizer(mirror, mirrorUI.transform, false);
        mirror._resetAppearanceButton = GamePrefabs.Button(mirrorUI.transform, "_resetAppearanceButton", "Reset");
        mirror._applyAppearanceButton = GamePrefabs.Button(mirrorUI.transform, "_applyAppearanceButton", "Apply");
        mirror._mirrorModelHolder = GamePrefabs.Node("_mirrorModel", mirrorObject.transform).gameObject;
        mirrorObject.SetActive(true);
        cellObject.SetActive(true);
    }
}
