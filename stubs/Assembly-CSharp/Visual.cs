// Stand-in for the game's character display (Assembly-CSharp): PlayerVisual, race models, equipment display, model sounds.
using System;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;

public class PlayerVisual : NetworkBehaviour
{
    public enum HideRenderType { Helm, Cape, Chestpiece, Leggings }

    public Player _player;
    public PlayerSound _pSound;
    public PlayerRaceModel _playerRaceModel;
    public PlayerModelAnimManager _raceModelAnimManager;
    public GameObject _raceModelRenderMod;
    public GameObject _shadowProjectionObject;
    public Vector3 _headPos = new(0f, 2.5f, 0f);
    public PlayerAppearanceStruct _playerAppearanceStruct;
    public bool _forceHidden;
    public bool[] _hiddenRenders = new bool[4];
    public string _lastItemEmote;
    public float _lastSparkleTime = -1f;

    public bool Network_forceHidden { get => _forceHidden; set { _forceHidden = value; RenderPlayerModel(!value); } }

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pSound = GetComponent<PlayerSound>();
    }

    public void Cmd_SendNew_PlayerAppearanceStruct(PlayerAppearanceStruct _appearanceStruct)
    {
        _playerAppearanceStruct = _appearanceStruct;
        Apply_NetworkedCharacterDisplay();
    }

    /// <summary>Shows the networked looks: the race's model, then the checked profile on it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_NetworkedCharacterDisplay()
    {
        ScriptablePlayerRace race = GameManager.Locate_PlayerRace(_playerAppearanceStruct._raceName);
        if (!race) return;
        if (!_playerRaceModel || _playerRaceModel._scriptablePlayerRace != race) Spawn_RaceModel(race);
        PlayerAppearance_Profile profile = AppearanceConvert.ToProfile(_playerAppearanceStruct);
        profile = _playerRaceModel._scriptablePlayerRace.Init_ParamsCheck(profile);
        _playerRaceModel.Apply_Profile(profile);
        _pSound._voicePitch = profile._voicePitch;
    }

    private void Spawn_RaceModel(ScriptablePlayerRace race)
    {
        if (_raceModelRenderMod) Destroy(_raceModelRenderMod);
        GameObject model = Instantiate(race._raceModel, transform);
        model.name = race._raceModel.name;
        _raceModelRenderMod = model;
        _playerRaceModel = model.GetComponent<PlayerRaceModel>();
        _raceModelAnimManager = model.GetComponent<PlayerModelAnimManager>();
        _raceModelAnimManager._player = _player;
        _raceModelAnimManager._pCombat = _player._pCombat;
        _raceModelAnimManager._pSound = _pSound;
        RaceModelEquipDisplay display = _playerRaceModel._equipDisplay;
        display._player = _player;
        display._pEquip = _player._pEquipment;
        model.SetActive(true);
        display._displayBuffer++;
    }

    public void RenderPlayerModel(bool _render)
    {
        if (_raceModelRenderMod) _raceModelRenderMod.SetActive(_render && !_forceHidden);
    }

    public void Cmd_ShowItemEmote(string _itemName)
    {
        _lastItemEmote = _itemName;
        string shown = GameManager._current._cachedScriptableItems.TryGetValue(_itemName, out ScriptableItem item) ? item._itemName : _itemName;
        _player._chatBehaviour.Init_GameLogicMessage(_player._nickname + " shows off " + shown + "!");
    }

    public void Send_CrossFadeAnim(string _animName, float _time, int _layer, LatencyCheck _latencyCheck)
        => UserCode_IncludeRpc_Crossfade__String__Single__Int32(_animName, _time, _layer);

    public void UserCode_IncludeRpc_Crossfade__String__Single__Int32(string _animName, float _time, int _layer)
    {
        if (_playerRaceModel) _playerRaceModel._raceAnimator.CrossFade(_animName, _time, _layer);
    }

    public void UserCode_Rpc_RandomSpinPlayerModel__Single(float _spinForce)
    {
        if (_raceModelRenderMod) _raceModelRenderMod.transform.Rotate(0f, UnityEngine.Random.Range(-_spinForce, _spinForce), 0f);
    }

    public void UserCode_Rpc_PreventRotationLerp__Single(float _time) { }

    /// <summary>Hides or shows one armour slot's render.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UserCode_Cmd_ToggleArmorRender__Int32__EquipCellTab(int _value, EquipCellTab _equipCellTab)
    {
        _hiddenRenders[_value] = !_hiddenRenders[_value];
        if (_player._pEquipment) _player._pEquipment._setToDisplay = true;
    }

    /// <summary>Sparkles around the player after a new look.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UserCode_Rpc_VanitySparkleEffect()
    {
        if (_player._pSound._aSrcGeneral && _player._pSound._portalInteract) _player._pSound._aSrcGeneral.PlayOneShot(_player._pSound._portalInteract);
        _lastSparkleTime = Time.time;
    }

    /// <summary>Hurt eyes for a moment while health is low.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Flash_PlayerLowHealth()
    {
        if (_playerRaceModel) _playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 0.5f);
    }

    private void Update()
    {
        StatusEntity status = _player._statusEntity;
        if (status && status._currentHealth > 0 && status._currentHealth < _player._pStats._statStruct._maxHealth / 4 && Time.frameCount % 60 == 0)
            Flash_PlayerLowHealth();
    }
}

/// <summary>Converts between the networked looks and a saved profile.</summary>
public static class AppearanceConvert
{
    public static PlayerAppearance_Profile ToProfile(PlayerAppearanceStruct s) => new()
    {
        _setRaceTag = s._raceName, _setEar = s._setEar, _setEye = s._setEye, _setHairStyle = s._setHairStyle, _setMouth = s._setMouth,
        _setTexture = s._setTexture, _setMisc = s._setMisc, _setTail = s._setTail, _displayBoobs = s._displayBoobs,
        _isLeftHanded = s._isLeftHanded, _hairIsBodyColor = s._hairIsBodyColor, _boobWeight = s._boobWeight, _bottomWeight = s._bottomWeight,
        _bellyWeight = s._bellyWeight, _armWeight = s._armWeight, _torsoWeight = s._torsoWeight, _muzzleWeight = s._muzzleWeight,
        _headWidth = s._headWidth, _heightWeight = s._heightWeight, _widthWeight = s._widthWeight, _voicePitch = s._voicePitch,
        _setSkinColorProfile = new() { _hue = s._bodyColorHue, _saturation = s._bodyColorSaturation, _brightness = s._bodyColorBrightness, _contrast = s._bodyColorContrast },
        _hairColorProfile = new() { _hue = s._hairStyleHue, _saturation = s._hairStyleSaturation, _brightness = s._hairStyleBrightness, _contrast = s._hairStyleContrast },
        _miscColorProfile = new() { _hue = s._miscHue, _saturation = s._miscSaturation, _brightness = s._miscBrightness, _contrast = s._miscContrast },
    };

    public static PlayerAppearanceStruct ToStruct(PlayerAppearance_Profile p) => new()
    {
        _raceName = p._setRaceTag, _setEar = p._setEar, _setEye = p._setEye, _setHairStyle = p._setHairStyle, _setMouth = p._setMouth,
        _setTexture = p._setTexture, _setMisc = p._setMisc, _setTail = p._setTail, _displayBoobs = p._displayBoobs,
        _isLeftHanded = p._isLeftHanded, _hairIsBodyColor = p._hairIsBodyColor, _boobWeight = p._boobWeight, _bottomWeight = p._bottomWeight,
        _bellyWeight = p._bellyWeight, _armWeight = p._armWeight, _torsoWeight = p._torsoWeight, _muzzleWeight = p._muzzleWeight,
        _headWidth = p._headWidth, _heightWeight = p._heightWeight, _widthWeight = p._widthWeight, _voicePitch = p._voicePitch,
        _bodyColorHue = p._setSkinColorProfile._hue, _bodyColorSaturation = p._setSkinColorProfile._saturation,
        _bodyColorBrightness = p._setSkinColorProfile._brightness, _bodyColorContrast = p._setSkinColorProfile._contrast,
        _hairStyleHue = p._hairColorProfile._hue, _hairStyleSaturation = p._hairColorProfile._saturation,
        _hairStyleBrightness = p._hairColorProfile._brightness, _hairStyleContrast = p._hairColorProfile._contrast,
        _miscHue = p._miscColorProfile._hue, _miscSaturation = p._miscColorProfile._saturation,
        _miscBrightness = p._miscColorProfile._brightness, _miscContrast = p._miscColorProfile._contrast,
    };
}

/// <summary>The body of one race: meshes, parts, expressions and jiggle bones.</summary>
public class PlayerRaceModel : MonoBehaviour
{
    public static readonly int _HUE = Shader.PropertyToID("_Hue"), _SATURATION = Shader.PropertyToID("_Saturation");
    public static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness"), _CONTRAST = Shader.PropertyToID("_Contrast");

    public ScriptablePlayerRace _scriptablePlayerRace;
    public RaceModelEquipDisplay _equipDisplay;
    public Animator _raceAnimator;
    public SkinnedMeshRenderer _baseBodyMesh, _baseArmMesh, _baseFeetMesh, _baseBoobMesh, _faceMesh;
    public Material _baseHeadMaterial;
    public MeshRenderer _hairStyleMeshRenderer;
    public MeshFilter _hairStyleMeshFilter;
    public Transform _miscDisplayContainer, _tailDisplayContainer, _earDisplayContainer;
    public MeshRenderer[] _cachedMiscDisplays = Array.Empty<MeshRenderer>();
    public SkinnedMeshRenderer[] _cachedSkinnedMiscDisplays = Array.Empty<SkinnedMeshRenderer>();
    public SkinnedMeshRenderer[] _cachedTails = Array.Empty<SkinnedMeshRenderer>();
    public SkinnedMeshRenderer[] _cachedEarDisplays = Array.Empty<SkinnedMeshRenderer>();
    public Transform _armatureTransform, _headBoneTransform, _leftHandBone, _rightHandBone;
    public DynamicBone[] _boobDynamicBones = Array.Empty<DynamicBone>(), _assDynamicBones = Array.Empty<DynamicBone>(), _bellyDynamicBone = Array.Empty<DynamicBone>();

    public int _setEarIndex, _setEyeIndex, _setHairIndex, _setMiscIndex, _setMouthIndex, _setTailIndex, _setTextureIndex;
    public float _boobWeight, _bottomWeight, _bellyWeight, _torsoWeight, _armWeight, _muzzleWeight, _headWidth;
    public float _heightWeight = 1f, _widthWeight = 1f;
    public bool _displayBoobs, _headCulled, _legsCulled, _useHelmHair, _hairHueIsBodyHue, _tailIsBodyColor = true, _isCharacterCreationDisplay;
    public ColorAdjustShader_Profile _setSkinColorProfile = new(), _setHairColorProfile = new(), _setMiscColorProfile = new();

    public EyeCondition _currentEyeCondition;
    public MouthCondition _currentMouthCondition;
    public bool _eyeConditionIsInfinite, _restBlink;
    public float _eyeConditionTimer, _mouthConditionTimer, _blinkTimer;

    public int SetEarIndex { get => _setEarIndex; set { _setEarIndex = value; Apply_PartDisplays(); } }
    public int SetEyeIndex { get => _setEyeIndex; set { _setEyeIndex = value; Handle_CharacterExpression(); } }
    public int SetMouthIndex { get => _setMouthIndex; set { _setMouthIndex = value; Handle_CharacterExpression(); } }
    public int SetTextureIndex { get => _setTextureIndex; set { _setTextureIndex = value; Apply_SkinTexture(); } }
    public int SetMiscIndex { get => _setMiscIndex; set { _setMiscIndex = value; Apply_PartDisplays(); } }
    public int SetTailIndex { get => _setTailIndex; set { _setTailIndex = value; Apply_PartDisplays(); } }
    public int SetHairIndex { get => _setHairIndex; set { _setHairIndex = value; Apply_PartDisplays(); } }

    /// <summary>Caches the part displays the containers hold, one per child, in child order.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        _cachedTails = Part_Renderers<SkinnedMeshRenderer>(_tailDisplayContainer);
        _cachedEarDisplays = Part_Renderers<SkinnedMeshRenderer>(_earDisplayContainer);
        if (_cachedSkinnedMiscDisplays.Length > 0) _cachedSkinnedMiscDisplays = Part_Renderers<SkinnedMeshRenderer>(_miscDisplayContainer);
        else _cachedMiscDisplays = Part_Renderers<MeshRenderer>(_miscDisplayContainer);
    }

    private static T[] Part_Renderers<T>(Transform container) where T : Renderer
    {
        var renderers = new T[container.childCount];
        for (int i = 0; i < renderers.Length; i++) renderers[i] = container.GetChild(i).GetComponentInChildren<T>(true);
        return renderers;
    }

    private void Update()
    {
        if (!_eyeConditionIsInfinite && _currentEyeCondition != EyeCondition.OPEN && (_eyeConditionTimer -= Time.deltaTime) <= 0f)
            _currentEyeCondition = EyeCondition.OPEN;
        if (_currentMouthCondition != MouthCondition.Closed && (_mouthConditionTimer -= Time.deltaTime) <= 0f)
            _currentMouthCondition = MouthCondition.Closed;
        Handle_CharacterBlinkEffect();
        Handle_CharacterExpression();
    }

    /// <summary>Takes a checked profile's choices and shows them.</summary>
    public void Apply_Profile(PlayerAppearance_Profile p)
    {
        _setEarIndex = p._setEar; _setEyeIndex = p._setEye; _setHairIndex = p._setHairStyle; _setMouthIndex = p._setMouth;
        _setTextureIndex = p._setTexture; _setMiscIndex = p._setMisc; _setTailIndex = p._setTail;
        _boobWeight = p._boobWeight; _bottomWeight = p._bottomWeight; _bellyWeight = p._bellyWeight; _torsoWeight = p._torsoWeight;
        _armWeight = p._armWeight; _muzzleWeight = p._muzzleWeight; _headWidth = p._headWidth;
        _heightWeight = p._heightWeight; _widthWeight = p._widthWeight; _displayBoobs = p._displayBoobs; _hairHueIsBodyHue = p._hairIsBodyColor;
        _setSkinColorProfile = p._setSkinColorProfile; _setHairColorProfile = p._hairColorProfile; _setMiscColorProfile = p._miscColorProfile;
        Apply_CharacterDisplay();
    }

    /// <summary>Shows the body: proportions, skin, colours and the chosen parts.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_CharacterDisplay()
    {
        _baseBodyMesh.SetBlendShapeWeight(0, _bellyWeight);
        _baseBodyMesh.SetBlendShapeWeight(1, Mathf.Max(0f, _bottomWeight));
        _baseBodyMesh.SetBlendShapeWeight(2, _torsoWeight);
        _baseBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);
        _baseArmMesh.SetBlendShapeWeight(0, _armWeight);
        _baseBoobMesh.SetBlendShapeWeight(0, _boobWeight);
        _baseBoobMesh.enabled = _displayBoobs;
        _armatureTransform.localScale = new Vector3(_widthWeight, _heightWeight, _widthWeight);
        Apply_SkinTexture();
        Apply_ColorAdjust(_hairStyleMeshRenderer.material, _hairHueIsBodyHue ? _setSkinColorProfile : _setHairColorProfile);
        Apply_PartDisplays();
        Set_DynamicBoneParams();
    }

    private void Apply_SkinTexture()
    {
        if (_scriptablePlayerRace._skinTextureGroups.Length <= _setTextureIndex) return;
        SkinTextureGroup skin = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex];
        Material[] body = _baseBodyMesh.materials;
        body[_scriptablePlayerRace._headMaterialIndex].mainTexture = skin._headTexture;
        body[_scriptablePlayerRace._bodyMaterialIndex].mainTexture = skin._bodyTexture;
        foreach (Material m in body) Apply_ColorAdjust(m, _setSkinColorProfile);
        _baseBodyMesh.materials = body;
        _hairStyleMeshRenderer.material.mainTexture = skin._hairTexture;
    }

    private static void Apply_ColorAdjust(Material m, ColorAdjustShader_Profile c)
    {
        m.SetFloat(_HUE, c._hue);
        m.SetFloat(_SATURATION, c._saturation);
        m.SetFloat(_BRIGHTNESS, c._brightness);
        m.SetFloat(_CONTRAST, c._contrast);
    }

    /// <summary>Shows the chosen hair, misc, tail and ears; hides the others.</summary>
    public void Apply_PartDisplays()
    {
        Mesh[] hairs = _scriptablePlayerRace._hairStyleMeshes;
        _hairStyleMeshFilter.sharedMesh = _setHairIndex >= 0 && _setHairIndex < hairs.Length ? hairs[_setHairIndex] : null;
        ShowOnly(_miscDisplayContainer, _setMiscIndex);
        ShowOnly(_tailDisplayContainer, _setTailIndex);
        ShowOnly(_earDisplayContainer, _setEarIndex);
    }

    private static void ShowOnly(Transform container, int index)
    {
        for (int i = 0; i < container.childCount; i++) container.GetChild(i).gameObject.SetActive(i == index);
    }

    /// <summary>Turns the jiggle bones on for bodies heavy enough to jiggle.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Set_DynamicBoneParams()
    {
        bool boobs = _displayBoobs && _boobWeight >= 50f && !_equipDisplay._jiggleLockArmor;
        foreach (DynamicBone b in _boobDynamicBones) b.enabled = boobs;
        foreach (DynamicBone b in _assDynamicBones) b.enabled = _bottomWeight >= 50f;
        foreach (DynamicBone b in _bellyDynamicBone) b.enabled = _bellyWeight >= 50f;
    }

    public void Set_EyeCondition(EyeCondition _eyeCondition, float _time)
    {
        _currentEyeCondition = _eyeCondition;
        _eyeConditionTimer = _time;
        _eyeConditionIsInfinite = _time <= 0f;
        Handle_CharacterExpression();
    }

    public void Set_MouthCondition(MouthCondition _mouthCondition, float _time)
    {
        _currentMouthCondition = _mouthCondition;
        _mouthConditionTimer = _time;
        Handle_CharacterExpression();
    }

    /// <summary>Closes the eyes for a moment every few seconds while they are open.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_CharacterBlinkEffect()
    {
        if (_currentEyeCondition != EyeCondition.OPEN || _restBlink) return;
        _blinkTimer += Time.deltaTime;
        _faceMesh.SetBlendShapeWeight(0, _blinkTimer % 4f < 0.15f ? 100f : 0f);
    }

    public void ResetRestBlink() => _restBlink = false;

    /// <summary>Puts the eye and mouth textures of the current conditions on the face.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_CharacterExpression()
    {
        Material[] face = _faceMesh.materials;
        if (_scriptablePlayerRace._eyeTextures.Length > _setEyeIndex)
        {
            EyeTextureGroup eyes = _scriptablePlayerRace._eyeTextures[_setEyeIndex];
            face[0].mainTexture = _currentEyeCondition switch
            {
                EyeCondition.Blink or EyeCondition.Happy or EyeCondition.Tired or EyeCondition.Dead or EyeCondition.Squint or EyeCondition.seduce => eyes._closed,
                EyeCondition.Angry or EyeCondition.Peeved => eyes._pissed,
                EyeCondition.Hurt or EyeCondition.Sad or EyeCondition.Stunned => eyes._hurt,
                EyeCondition.Up => eyes._up,
                EyeCondition.Down or EyeCondition.Lookaway => eyes._down,
                EyeCondition.Left => eyes._left,
                EyeCondition.Right => eyes._right,
                EyeCondition.LeftClosed or EyeCondition.RightClosed => null,
                _ => eyes._center,
            };
        }
        if (face.Length > 1 && _scriptablePlayerRace._mouthTextures.Length > _setMouthIndex)
        {
            MouthTextureGroup mouth = _scriptablePlayerRace._mouthTextures[_setMouthIndex];
            face[1].mainTexture = _currentMouthCondition == MouthCondition.Open ? mouth._open : mouth._closed;
        }
    }
}

/// <summary>What a stowed weapon is shown with.</summary>
public class WeaponStowParams
{
    public ScriptableWeaponType _scriptWeaponType;
    public bool _isAltWeapon;
    public ScriptableWeapon _scriptWeapon;
}

/// <summary>Shows a player's worn gear on its race model.</summary>
public class RaceModelEquipDisplay : MonoBehaviour
{
    public Player _player;
    public PlayerEquipment _pEquip;
    public PlayerRaceModel _playerRaceModel;
    public int _displayBuffer;
    private int _seenDisplayRequests;
    public int _dyeIndex;
    public ScriptableArmorDye _setArmorDye;
    public bool _hasHeadBlendWeights, _usingBoobOverrideChestMesh, _jiggleLockArmor;
    public ScriptableShield _cachedScriptShield;
    public ScriptableWeaponType _scriptWeaponType;

    public MeshRenderer _helmRender, _neckCollarRender, _leftHandWeaponRender, _rightHandWeaponRender;
    public MeshRenderer _takenOutShieldRender, _putAwayShieldRender, _putAwayShieldGlowRender;
    public MeshFilter _helmFilter;
    public SkinnedMeshRenderer _capeMeshRender, _chestPieceMeshRender, _chestPieceHipMeshRender, _chestPieceLegRender, _robeSkirtMeshRender, _armCuffMeshRender;
    public SkinnedMeshRenderer _armorBodyMesh, _armorArmMesh, _armorBoobMesh, _armorFeetMesh;
    public SkinnedMeshRenderer _legPieceMeshRender_01, _legPieceMeshRender_02, _legPieceMeshRender_03, _legPieceMeshRender_04;
    public Material[] _armorFeetMats = Array.Empty<Material>();
    public MeshRenderer[] _shoulderpadRenders = Array.Empty<MeshRenderer>(), _backWeaponRenders = Array.Empty<MeshRenderer>();
    public MeshFilter[] _shoulderpadFilters = Array.Empty<MeshFilter>(), _backWeaponFilters = Array.Empty<MeshFilter>(), _backWeaponGlowFilters = Array.Empty<MeshFilter>();

    private void Update()
    {
        if (_pEquip && _pEquip._setToDisplay) { _pEquip._setToDisplay = false; _pEquip._displayRequests++; }
        if (_pEquip && _seenDisplayRequests != _pEquip._displayRequests) { _seenDisplayRequests = _pEquip._displayRequests; _displayBuffer++; }
        if (_displayBuffer <= 0 || !_pEquip) return;
        Apply_EquipDisplays(_pEquip);
        _displayBuffer = 0;
    }

    /// <summary>Shows every slot of the given equipment, vanity gear over worn gear, hidden slots left bare.</summary>
    public void Apply_EquipDisplays(PlayerEquipment equip)
    {
        bool[] hidden = _player ? _player._pVisual._hiddenRenders : new bool[4];
        EquipSyncStruct v = equip._vanityStruct;
        ScriptableArmor helm = PlayerEquipment.Locate<ScriptableHelm>(v._helmTag) ?? (ScriptableArmor)equip._helm;
        ScriptableArmor cape = PlayerEquipment.Locate<ScriptableCape>(v._capeTag) ?? (ScriptableArmor)equip._cape;
        ScriptableArmor chest = PlayerEquipment.Locate<ScriptableChestpiece>(v._chestTag) ?? (ScriptableArmor)equip._chestpiece;
        ScriptableArmor legs = PlayerEquipment.Locate<ScriptableLeggings>(v._leggingTag) ?? (ScriptableArmor)equip._leggings;
        if (helm && !hidden[0]) Apply_ArmorDisplay(helm); else Remove_HelmDisplay();
        if (cape && !hidden[1]) Apply_ArmorDisplay(cape); else Remove_CapeDisplay();
        if (chest && !hidden[2]) Apply_ArmorDisplay(chest); else Remove_ChestPieceDisplay();
        if (legs && !hidden[3]) Apply_ArmorDisplay(legs); else Remove_LeggingsDisplay();
        Apply_WeaponDisplay(equip._weapon);
        Apply_ShieldDisplay(equip._shield);
    }

    public bool Check_DisplayBuffering() => _displayBuffer > 0;

    public bool Has_DyeableArmor() => _pEquip && (_pEquip._helm && _pEquip._helm._canDyeArmor || _pEquip._cape && _pEquip._cape._canDyeArmor
        || _pEquip._chestpiece && _pEquip._chestpiece._canDyeArmor || _pEquip._leggings && _pEquip._leggings._canDyeArmor);

    /// <summary>The render for this model's race.</summary>
    public RaceArmorRender Retrieve_RaceArmorRender(RaceArmorRender[] _raceArmorRenders)
    {
        string race = _playerRaceModel._scriptablePlayerRace._raceName;
        foreach (RaceArmorRender r in _raceArmorRenders)
            if (r != null && string.Equals(r._raceNameTag, race, StringComparison.OrdinalIgnoreCase)) return r;
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        switch (_scriptArmor)
        {
            case ScriptableHelm helm:
                RaceArmorRender helmRender = helm._helmRender ? Retrieve_RaceArmorRender(helm._helmRender._raceArmorRenders) : null;
                _helmFilter.sharedMesh = helm._helmOverrideMesh ? helm._helmOverrideMesh : helmRender?._raceArmorMesh;
                _helmRender.enabled = true;
                _helmRender.material.mainTexture = helm._armorTexture;
                break;
            case ScriptableCape cape:
                _capeMeshRender.enabled = true;
                _capeMeshRender.material.mainTexture = cape._armorTexture;
                break;
            case ScriptableChestpiece chest:
                _chestPieceMeshRender.sharedMesh = chest._chestRenderDisplay ? Retrieve_RaceArmorRender(chest._chestRenderDisplay._raceArmorRenders)?._raceArmorMesh : null;
                _chestPieceMeshRender.enabled = true;
                _armorBodyMesh.material.mainTexture = chest._armorTexture;
                _jiggleLockArmor = chest._lockBoobs;
                break;
            case ScriptableLeggings legs:
                _legPieceMeshRender_01.sharedMesh = legs._legPieceRender_01 ? Retrieve_RaceArmorRender(legs._legPieceRender_01._raceArmorRenders)?._raceArmorMesh : null;
                _legPieceMeshRender_01.enabled = true;
                _armorBodyMesh.material.mainTexture = legs._armorTexture;
                break;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Remove_HelmDisplay() { _helmFilter.sharedMesh = null; _helmRender.enabled = false; }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Remove_CapeDisplay() => _capeMeshRender.enabled = false;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Remove_ChestPieceDisplay() { _chestPieceMeshRender.sharedMesh = null; _chestPieceMeshRender.enabled = false; _jiggleLockArmor = false; }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Remove_LeggingsDisplay() { _legPieceMeshRender_01.sharedMesh = null; _legPieceMeshRender_01.enabled = false; }

    /// <summary>Shows the weapon in hand when drawn, on the back when stowed.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_WeaponDisplay(ScriptableWeapon _scriptWeapon)
    {
        _scriptWeaponType = _scriptWeapon ? _scriptWeapon.weaponType : null;
        foreach (MeshRenderer r in _backWeaponRenders) r.enabled = false;
        bool drawn = _player && _player._pCombat._currentSheathCondition == WeaponSheatheCondition.Unsheathed;
        _rightHandWeaponRender.enabled = _scriptWeapon && drawn;
        if (!_scriptWeapon) return;
        _rightHandWeaponRender.GetComponent<MeshFilter>().sharedMesh = _scriptWeapon.weaponMesh;
        _rightHandWeaponRender.material.mainTexture = _scriptWeapon.weaponTexture;
        if (!drawn && _scriptWeaponType) Display_PutAwayWeapon(new WeaponStowParams { _scriptWeaponType = _scriptWeaponType, _scriptWeapon = _scriptWeapon });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Display_PutAwayWeapon(WeaponStowParams _stowParams)
    {
        int i = _stowParams._scriptWeaponType._backWeaponIndex;
        if (i < 0 || i >= _backWeaponRenders.Length) return;
        _backWeaponFilters[i].mesh = _stowParams._scriptWeapon.weaponMesh;
        _backWeaponGlowFilters[i].mesh = _stowParams._scriptWeapon.weaponMesh;
        _backWeaponRenders[i].material.mainTexture = _stowParams._scriptWeapon.weaponTexture;
        _backWeaponRenders[i].enabled = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_ShieldDisplay(ScriptableShield _scriptShield)
    {
        _cachedScriptShield = _scriptShield;
        bool drawn = _player && _player._pCombat._currentSheathCondition == WeaponSheatheCondition.Unsheathed;
        _takenOutShieldRender.enabled = _scriptShield && drawn;
        _putAwayShieldRender.enabled = _scriptShield && !drawn;
        if (!_scriptShield) return;
        _takenOutShieldRender.GetComponent<MeshFilter>().sharedMesh = _scriptShield._shieldMesh;
        _takenOutShieldRender.material.mainTexture = _scriptShield._shieldTexture;
        if (!drawn) Display_PutAwayShield();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Display_PutAwayShield()
    {
        _putAwayShieldRender.GetComponent<MeshFilter>().sharedMesh = _cachedScriptShield._shieldMesh;
        _putAwayShieldRender.material.mainTexture = _cachedScriptShield._shieldTexture;
    }
}

/// <summary>Sounds and effects the model's animations trigger.</summary>
public class PlayerModelAnimManager : MonoBehaviour
{
    public Player _player;
    public PlayerCombat _pCombat;
    public PlayerSound _pSound;
    public bool _isCharging;

    public bool Validate_PlayerCondition() => _player && !_player._isDead && !_player._bufferingStatus;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayWeaponSwingSound()
    {
        if (Validate_PlayerCondition() && _pCombat._equippedWeapon && _pCombat._equippedWeapon._uniqueWeaponSwingSfx)
            _pSound._aSrcCombat.PlayOneShot(_pCombat._equippedWeapon._uniqueWeaponSwingSfx);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayWeaponTakeOutSound()
    {
        if (Validate_PlayerCondition() && _pCombat._equippedWeapon && _pCombat._equippedWeapon._uniqueWeaponTakeOutSfx)
            _pSound._aSrcGeneral.PlayOneShot(_pCombat._equippedWeapon._uniqueWeaponTakeOutSfx);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_ChargeEffect(bool _isTrue) => _isCharging = _isTrue;
}

/// <summary>Blinking of an NPC's eyes.</summary>
public class CharacterBlink : MonoBehaviour { }
