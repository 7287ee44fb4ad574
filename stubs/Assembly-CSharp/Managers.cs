// Stand-in for the game's managers (Assembly-CSharp): caches, world, maps, settings, input, prompts, camera, profiles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Mirror;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager _current;

    public Dictionary<string, ScriptableItem> _cachedScriptableItems = new();
    public Dictionary<int, ScriptableCondition> _cachedScriptableConditions = new();
    public Dictionary<string, ScriptableMapData> _cachedScriptableMapDatas = new();
    public Dictionary<string, ScriptablePlayerRace> _cachedScriptableRaces = new(StringComparer.OrdinalIgnoreCase);
    public ScriptableStatLogics _statLogics;

    private void Awake()
    {
        _current = this;
        Cache_ScriptableAssets();
    }

    /// <summary>Fills the caches from the game's Resources.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Cache_ScriptableAssets()
    {
        foreach (ScriptableItem item in Resources.LoadAll<ScriptableItem>("_item")) _cachedScriptableItems.TryAdd(item._itemName, item);
        foreach (ScriptableCondition c in Resources.LoadAll<ScriptableCondition>("_generalconditions")) _cachedScriptableConditions.TryAdd(c._conditionID, c);
        foreach (ScriptableMapData map in Resources.LoadAll<ScriptableMapData>("_mapdata")) _cachedScriptableMapDatas.TryAdd(map._mapName, map);
        foreach (ScriptablePlayerRace race in Resources.LoadAll<ScriptablePlayerRace>("_race")) _cachedScriptableRaces.TryAdd(race._raceName, race);
        _statLogics = Resources.Load<ScriptableStatLogics>("_prefab/_manager/statlogics_default");
        _statLogics._armorDyes = Resources.LoadAll<ScriptableArmorDye>("_item/02_consumable/01_dye");
    }

    public static ScriptablePlayerRace Locate_PlayerRace(string _raceName)
        => _raceName != null && _current._cachedScriptableRaces.TryGetValue(_raceName, out ScriptablePlayerRace race) ? race : null;

    /// <summary>The cache key an item is stored under.</summary>
    public static string Locate_ItemKey(ScriptableItem _item)
    {
        foreach (KeyValuePair<string, ScriptableItem> pair in _current._cachedScriptableItems)
            if (pair.Value == _item) return pair.Key;
        return _item.name;
    }

    /// <summary>Puts an item into the world where it can be picked up.</summary>
    public ItemObject Client_SpawnLocalItemObject(ItemData _itemData, NetworkIdentity _netIdentity, Vector3 _spawnPosition, int _currencyAmount, Transform _followTransform, bool _isLocalItem)
    {
        if (!_cachedScriptableItems.TryGetValue(_itemData._itemName, out ScriptableItem item)) return null;
        GameObject obj = new("_itemObject_" + _itemData._itemName);
        obj.transform.position = _spawnPosition;
        ItemObject itemObject = obj.AddComponent<ItemObject>();
        itemObject._foundItem = item;
        itemObject._itemData = _itemData;
        obj.AddComponent<ItemObjectVisual>().Apply_ItemObjectVisual();
        return itemObject;
    }
}

public class GameWorldManager : MonoBehaviour
{
    public static GameWorldManager _current;
    public float _dayNightCycleInterval = 40f;
    public ClockSetting _clockSetting;
    public int _timeDisplay = 8;
    public WorldTime _worldTime;

    private void Awake() => _current = this;
}

public class AtlyssNetworkManager : MonoBehaviour
{
    public static AtlyssNetworkManager _current;
    public bool _soloMode = true;

    private void Awake() => _current = this;
}

[Serializable]
public class MapVisuals
{
    public ParticleSystem _weatherParticleSystem;
    public float _chanceForWeather;
    public bool _enableFog = true;
}

/// <summary>A loaded map: its zone, looks and weather.</summary>
public class MapInstance : NetworkBehaviour
{
    public ScriptableMapData _mapData;
    public ZoneType _zoneType;
    public MapVisuals _mapVisuals = new();
    public bool _isWeatherEnabled;
    public float _currentWeatherIntervalBuffer = 60f;

    /// <summary>
    /// This is only a plain getter and setter here. A Mirror SyncVar property also marks the value
    /// dirty, so the server sends it to clients.
    /// </summary>
    public bool Network_isWeatherEnabled { get => _isWeatherEnabled; set => _isWeatherEnabled = value; }

    public static MapInstance Locate(string _scenePath)
        => FindObjectsByType<MapInstance>(FindObjectsSortMode.None).FirstOrDefault(m => m._mapData && string.Equals(m._mapData._subScene, _scenePath, StringComparison.OrdinalIgnoreCase));

    private void Update()
    {
        if (Player._mainPlayer && Player._mainPlayer._playerMapInstance == this) Handle_VisualSettings();
    }

    /// <summary>Applies the map's looks for the player in it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_VisualSettings()
    {
        RenderSettings.fog = _mapVisuals._enableFog;
        if (!_mapVisuals._weatherParticleSystem) return;
        if (_isWeatherEnabled) _mapVisuals._weatherParticleSystem.Play();
        else _mapVisuals._weatherParticleSystem.Stop();
    }
}

[Serializable]
public class SettingsProfile
{
    public bool _clearUnderClothes;
    public FilterMode _textureFilterMode = FilterMode.Bilinear;
}

public class SettingsManager : MonoBehaviour
{
    public static SettingsManager _current;
    public bool _isOpen;
    public SettingsProfile _settingsProfile = new();
    public Slider _cameraFieldOfViewSlider, _cameraVertPosSlider, _cameraHorizPosSlider;
    public AudioMixer _masterMixer;

    private void Awake() => _current = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() => VisualManager._current.Apply_FilteringMode(_settingsProfile._textureFilterMode);
}

public class VisualManager : MonoBehaviour
{
    public static VisualManager _current;

    private void Awake() => _current = this;

    /// <summary>Sets the filter mode of every texture the game holds.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_FilteringMode(FilterMode _filterMode)
    {
        SettingsManager._current._settingsProfile._textureFilterMode = _filterMode;
        foreach (Texture texture in Resources.LoadAll<Texture>("")) texture.filterMode = _filterMode;
    }
}

public class LoadSceneManager : MonoBehaviour
{
    public static LoadSceneManager _current;
    public bool _fadeIn;
    public CanvasGroup _fadeGroup;
    public Camera _renderLoadSceneCamera;
    public ParticleSystem _loadSwirlEffect, _loadCursorEffect, _loadIcoEffect;

    private void Awake() => _current = this;

    public void Init_LoadScreenDisable()
    {
        _fadeIn = false;
        _fadeGroup.alpha = 0f;
        _renderLoadSceneCamera.enabled = false;
        _loadSwirlEffect.Stop();
        _loadCursorEffect.Stop();
    }
}

public class HostConsole : MonoBehaviour
{
    public static HostConsole _current;
    public bool _isOpen;

    private void Awake() => _current = this;
}

public class TabMenu : MonoBehaviour
{
    public static TabMenu _current;
    public ItemMenuCell _itemCell;

    private void Awake() => _current = this;
}

public class InputControlManager : MonoBehaviour
{
    public static InputControlManager current;
    public KeyCode _jump = KeyCode.Space, _dash = KeyCode.LeftShift;
    public KeyCode _up = KeyCode.W, _down = KeyCode.S, _left = KeyCode.A, _right = KeyCode.D;
    public float _horiz_input, _vert_input;

    private void Awake() => current = this;

    private void Update()
    {
        _horiz_input = (Input.GetKey(_right) ? 1f : 0f) - (Input.GetKey(_left) ? 1f : 0f);
        _vert_input = (Input.GetKey(_up) ? 1f : 0f) - (Input.GetKey(_down) ? 1f : 0f);
    }
}

/// <summary>A gamepad read through the input axes and joystick buttons.</summary>
public static class GamepadInput
{
    public static float GetAxis(GamepadAxis _axis) => Input.GetAxis(_axis.ToString());
    public static bool GetButton(GamepadButton _button) => Input.GetKey(KeyCode.JoystickButton0 + (int)_button);
}

public class ErrorPromptTextManager : MonoBehaviour
{
    public static ErrorPromptTextManager current;
    public string _errorPromptText = "";

    private void Awake() => current = this;

    public void Init_ErrorPrompt(string _message)
    {
        _errorPromptText = _message;
        Console.WriteLine("[ErrorPrompt] " + _message);
    }
}

/// <summary>The third-person camera rig that follows the player.</summary>
public class CameraFunction : MonoBehaviour
{
    public static CameraFunction _current;
    public Camera _mainCamera, _UICamera;
    public Transform _CameraFollowObj;
    public Vector3 positionAdjust = new(0f, 0.45f, 0f);
    public Quaternion localRotation = Quaternion.identity;
    public float _RotX, _RotY;

    private void Awake() => _current = this;

    private void LateUpdate() => Handle_CameraControl();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_CameraControl()
    {
        if (!_CameraFollowObj && Player._mainPlayer) _CameraFollowObj = Player._mainPlayer.transform;
        if (!_CameraFollowObj) return;
        _RotX += Input.GetAxis("Mouse X");
        _RotY = Mathf.Clamp(_RotY - Input.GetAxis("Mouse Y"), -80f, 80f);
        localRotation = Quaternion.Euler(_RotY, _RotX, 0f);
        transform.SetPositionAndRotation(_CameraFollowObj.position + positionAdjust, localRotation);
    }
}

/// <summary>Keeps the camera from passing into the ground.</summary>
public class CameraCollision : MonoBehaviour
{
    public static CameraCollision _current;
    public float minDistance = 1f, _maxDistance = 10f, _distance = 10f, step = 0.87f;
    public Vector3 dollyDir = new(0f, 0f, -1f);
    public RaycastHit _hit;
    public bool _unhidePlayerModel;

    private void Awake() => _current = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        _distance = Handle_DetectGroundLayer() ? Mathf.Clamp(_hit.distance * step, minDistance, _maxDistance) : _maxDistance;
        transform.localPosition = dollyDir * _distance;
    }

    /// <summary>Whether ground lies between the rig and the wanted camera spot; the ground is the floor plane y = 0.</summary>
    public bool Handle_DetectGroundLayer()
    {
        Vector3 from = transform.parent.position, to = transform.parent.TransformPoint(dollyDir * _maxDistance);
        if (from.y <= 0f || to.y >= 0f) return false;
        _hit.distance = Vector3.Distance(from, to) * from.y / (from.y - to.y);
        return true;
    }
}

/// <summary>Loads, saves and deletes the character profiles of the save slots.</summary>
public class ProfileDataManager : MonoBehaviour
{
    public static ProfileDataManager _current;
    private static readonly JsonSerializerOptions _json = new() { IncludeFields = true, WriteIndented = true };

    public string _dataPath;
    public int _selectedFileIndex;
    public CharacterFile _characterFile = new();
    public CharacterFile[] _characterFiles = new CharacterFile[7];

    public int SelectedFileIndex => _selectedFileIndex;

    private void Awake()
    {
        _current = this;
        _dataPath = Path.Combine(Application.persistentDataPath, "profileCollections");
        Directory.CreateDirectory(_dataPath);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        for (int i = 0; i < _characterFiles.Length; i++)
        {
            string path = Slot_Path(i);
            _characterFiles[i] = File.Exists(path) ? JsonSerializer.Deserialize<CharacterFile>(File.ReadAllText(path), _json) : new CharacterFile();
        }
    }

    private string Slot_Path(int slot) => Path.Combine(_dataPath, $"atl_characterProfile_{slot}");

    public void Load_ProfileData(int _slot)
    {
        _selectedFileIndex = _slot;
        _characterFile = _characterFiles[_slot] ??= new CharacterFile();
    }

    /// <summary>Writes the selected character's file.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save_ProfileData()
    {
        _characterFiles[_selectedFileIndex] = _characterFile;
        File.WriteAllText(Slot_Path(_selectedFileIndex), JsonSerializer.Serialize(_characterFile, _json));
    }

    /// <summary>Deletes the selected character's file.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Delete_ProfileData()
    {
        File.Delete(Slot_Path(_selectedFileIndex));
        _characterFiles[_selectedFileIndex] = _characterFile = new CharacterFile();
    }
}

/// <summary>Sends the selected character's looks for a spawned player.</summary>
public class ProfileDataSender : NetworkBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Assign_PlayerVisual()
    {
        PlayerAppearance_Profile profile = ProfileDataManager._current._characterFile._appearanceProfile;
        ScriptablePlayerRace race = GameManager.Locate_PlayerRace(profile._setRaceTag);
        profile = race.Init_ParamsCheck(profile);
        GetComponent<PlayerVisual>().Cmd_SendNew_PlayerAppearanceStruct(AppearanceConvert.ToStruct(profile));
    }
}
