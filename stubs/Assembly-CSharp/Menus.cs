// Stand-in for the game's menus (Assembly-CSharp): main menu, character select and creator, vanity mirror.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public static MainMenuManager _current;
    public MainMenuCondition _mainMenuCondition;
    public CharacterSelectManager _characterSelectManager;
    public CharacterCreationManager _characterCreationManager;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        _current = this;
        _mainMenuCondition = MainMenuCondition.Inactive;
    }

    /// <summary>Switches the menu screen: character select, creation, or none (in game).</summary>
    public void Set_MenuCondition(MainMenuCondition _condition)
    {
        _mainMenuCondition = _condition;
        if (_condition != MainMenuCondition.CharacterSelect) _characterSelectManager.Show_Model(null);
        _characterCreationManager.Show(_condition == MainMenuCondition.CharacterCreation);
        if (_condition == MainMenuCondition.CharacterSelect) _characterSelectManager.Invoke(nameof(CharacterSelectManager.Select_CharacterFile), 0f);
    }
}

public class CharacterSelectManager : MonoBehaviour
{
    public MainMenuManager _mainMenuManager;
    public CharacterCreationManager _characterCreationManager;
    public Transform _baseCamTransform;
    public PlayerRaceModel[] _selectDisplayModels = Array.Empty<PlayerRaceModel>();
    public RaceModelEquipDisplay _setRaceModelED;
    public int _selectedSlot;

    private void Update()
    {
        if (_mainMenuManager._mainMenuCondition != MainMenuCondition.Inactive) Handle_CameraControl();
    }

    /// <summary>Loads the selected slot's character and shows it.</summary>
    public void Select_CharacterFile()
    {
        ProfileDataManager._current.Load_ProfileData(_selectedSlot);
        CharacterFile file = ProfileDataManager._current._characterFile;
        PlayerRaceModel model = file._isEmptySlot ? null : Array.Find(_selectDisplayModels, m => string.Equals(m._scriptablePlayerRace._raceName, file._appearanceProfile._setRaceTag, StringComparison.OrdinalIgnoreCase));
        Show_Model(model);
        if (!model) return;
        Init_Display(model);
        Handle_EquipDisplays();
        Reset_CameraRotation();
    }

    public void Show_Model(PlayerRaceModel _model)
    {
        foreach (PlayerRaceModel m in _selectDisplayModels) m.gameObject.SetActive(m == _model);
        _setRaceModelED = _model ? _model._equipDisplay : null;
    }

    /// <summary>Shows the selected character's looks on a display model.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_Display(PlayerRaceModel _setRaceModel)
    {
        PlayerAppearance_Profile profile = ProfileDataManager._current._characterFile._appearanceProfile;
        profile = _setRaceModel._scriptablePlayerRace.Init_ParamsCheck(profile);
        _setRaceModel.Apply_Profile(profile);
    }

    /// <summary>Dresses the display model in the character's vanity gear.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_EquipDisplays()
    {
        if (!_setRaceModelED) return;
        ItemVanityStruct v = ProfileDataManager._current._characterFile._vanityStruct;
        _setRaceModelED._displayBuffer++;
        Show(v._helmTag, _setRaceModelED.Remove_HelmDisplay);
        Show(v._capeTag, _setRaceModelED.Remove_CapeDisplay);
        Show(v._chestTag, _setRaceModelED.Remove_ChestPieceDisplay);
        Show(v._leggingTag, _setRaceModelED.Remove_LeggingsDisplay);
        _setRaceModelED._displayBuffer = 0;
    }

    private void Show(string tag, Action remove)
    {
        if (!string.IsNullOrEmpty(tag) && GameManager._current._cachedScriptableItems.TryGetValue(tag, out ScriptableItem item) && item is ScriptableArmor armor)
            _setRaceModelED.Apply_ArmorDisplay(armor);
        else remove();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Reset_CameraRotation()
    {
        _baseCamTransform.localRotation = Quaternion.identity;
        _baseCamTransform.localScale = new Vector3(1f, 1f, 1.4f);
    }

    /// <summary>Turns the preview camera with the horizontal input.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_CameraControl()
    {
        if (InputControlManager.current && !_characterCreationManager._characterNameInputField.isFocused)
            _baseCamTransform.Rotate(0f, InputControlManager.current._horiz_input * 90f * Time.deltaTime, 0f);
    }
}

/// <summary>The sliders and toggles the creator and the vanity mirror share.</summary>
public abstract class CharacterCustomizer : MonoBehaviour
{
    public Slider _bodySlider_chestSize, _bodySlider_bottomWidth, _bodySlider_bellySize, _bodySlider_armWidth, _bodySlider_height, _bodySlider_width;
    public Slider _headSlider_headWidth, _headSlider_muzzle, _voicePitchSlider;
    public Slider _hueSlider, _saturationSlider, _brightnessSlider, _contrastSlider;
    public Slider _hairHueSlider, _hairSaturationSlider, _hairBrightnessSlider, _hairContrastSlider;
    public Slider _miscHueSlider, _miscSaturationSlider, _miscBrightnessSlider, _miscContrastSlider;
    public Toggle _leftHandedToggle;
    public Image _chestIcon;
    public Sprite _boobIcoSprite, _torsoIcoSprite;
    public RaceModelEquipDisplay _eD;

    /// <summary>Ranges of the sliders from a race's display params.</summary>
    protected void Set_SliderRanges(ScriptablePlayerRace race)
    {
        foreach (Slider s in new[] { _bodySlider_chestSize, _bodySlider_bottomWidth, _bodySlider_bellySize, _bodySlider_armWidth, _headSlider_headWidth, _headSlider_muzzle })
            (s.minValue, s.maxValue) = (0f, 100f);
        (_bodySlider_height.minValue, _bodySlider_height.maxValue) = (race._raceDisplayParams._heightRange.x, race._raceDisplayParams._heightRange.y);
        (_bodySlider_width.minValue, _bodySlider_width.maxValue) = (race._raceDisplayParams._widthRange.x, race._raceDisplayParams._widthRange.y);
        (_voicePitchSlider.minValue, _voicePitchSlider.maxValue) = (0.8f, 1.2f);
    }

    /// <summary>Puts the sliders' values on a model.</summary>
    protected static void Apply_Sliders(CharacterCustomizer c, PlayerRaceModel m)
    {
        if (m._displayBoobs) m._boobWeight = c._bodySlider_chestSize.value;
        else m._torsoWeight = c._bodySlider_chestSize.value;
        m._bottomWeight = c._bodySlider_bottomWidth.value;
        m._bellyWeight = c._bodySlider_bellySize.value;
        m._armWeight = c._bodySlider_armWidth.value;
        m._heightWeight = c._bodySlider_height.value;
        m._widthWeight = c._bodySlider_width.value;
        m._headWidth = c._headSlider_headWidth.value;
        m._muzzleWeight = c._headSlider_muzzle.value;
        m._setSkinColorProfile = new() { _hue = c._hueSlider.value, _saturation = c._saturationSlider.value, _brightness = c._brightnessSlider.value, _contrast = c._contrastSlider.value };
        m._setHairColorProfile = new() { _hue = c._hairHueSlider.value, _saturation = c._hairSaturationSlider.value, _brightness = c._hairBrightnessSlider.value, _contrast = c._hairContrastSlider.value };
        m._setMiscColorProfile = new() { _hue = c._miscHueSlider.value, _saturation = c._miscSaturationSlider.value, _brightness = c._miscBrightnessSlider.value, _contrast = c._miscContrastSlider.value };
        m.Apply_CharacterDisplay();
        if (c._chestIcon) c._chestIcon.sprite = m._displayBoobs ? c._boobIcoSprite : c._torsoIcoSprite;
    }

    /// <summary>The looks a model shows, as a profile.</summary>
    protected static PlayerAppearance_Profile Read_Profile(PlayerRaceModel m, float voicePitch, bool leftHanded) => new()
    {
        _setRaceTag = m._scriptablePlayerRace._raceName, _setEar = m._setEarIndex, _setEye = m._setEyeIndex, _setHairStyle = m._setHairIndex,
        _setMouth = m._setMouthIndex, _setTexture = m._setTextureIndex, _setMisc = m._setMiscIndex, _setTail = m._setTailIndex,
        _displayBoobs = m._displayBoobs, _isLeftHanded = leftHanded, _hairIsBodyColor = m._hairHueIsBodyHue, _boobWeight = m._boobWeight,
        _bottomWeight = m._bottomWeight, _bellyWeight = m._bellyWeight, _armWeight = m._armWeight, _torsoWeight = m._torsoWeight,
        _muzzleWeight = m._muzzleWeight, _headWidth = m._headWidth, _heightWeight = m._heightWeight, _widthWeight = m._widthWeight,
        _voicePitch = voicePitch, _setSkinColorProfile = m._setSkinColorProfile, _hairColorProfile = m._setHairColorProfile, _miscColorProfile = m._setMiscColorProfile,
    };
}

public class CharacterCreationManager : CharacterCustomizer
{
    public PlayerRaceModel[] _raceDisplayModels = Array.Empty<PlayerRaceModel>();
    public PlayerRaceModel _currentRaceModel;
    public int _currentRaceSelected;
    public InputField _characterNameInputField;
    public ScriptableArmorDye[] _armorDyes = Array.Empty<ScriptableArmorDye>();
    public int _setArmorDyeIndex;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() => _armorDyes = GameManager._current._statLogics._armorDyes;

    private void Update()
    {
        if (_currentRaceModel && _currentRaceModel.gameObject.activeSelf && MainMenuManager._current._mainMenuCondition == MainMenuCondition.CharacterCreation) Handle_CharacterCreationDisplay();
    }

    public void Show(bool _open)
    {
        for (int i = 0; i < _raceDisplayModels.Length; i++) _raceDisplayModels[i].gameObject.SetActive(_open && i == _currentRaceSelected);
        if (_open) Select_Race(_currentRaceSelected);
    }

    public void Select_Race(int _raceIndex)
    {
        _currentRaceSelected = _raceIndex;
        for (int i = 0; i < _raceDisplayModels.Length; i++) _raceDisplayModels[i].gameObject.SetActive(i == _raceIndex);
        _currentRaceModel = _raceDisplayModels[_raceIndex];
        _currentRaceModel._isCharacterCreationDisplay = true;
        _eD = _currentRaceModel._equipDisplay;
        Init_SliderParams();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_SliderParams()
    {
        Set_SliderRanges(_currentRaceModel._scriptablePlayerRace);
        _bodySlider_height.value = _bodySlider_width.value = 1f;
    }

    /// <summary>The male body preset: flat chest, narrow build.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SelectBodyPreset_Male()
    {
        _currentRaceModel._displayBoobs = false;
        _bodySlider_chestSize.value = _bodySlider_bottomWidth.value = _bodySlider_bellySize.value = 0f;
        _bodySlider_height.value = 1f;
    }

    /// <summary>Shows the slider values on the preview model.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_CharacterCreationDisplay()
    {
        Apply_Sliders(this, _currentRaceModel);
        _currentRaceModel._assDynamicBones[0].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45f;
        _currentRaceModel._assDynamicBones[1].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45f;
        _currentRaceModel._bellyDynamicBone[0].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(0) >= 45f;
    }

    /// <summary>Saves the preview as a new character in the selected slot.</summary>
    public void Create_Character(string _nickName)
    {
        ProfileDataManager pdm = ProfileDataManager._current;
        pdm._characterFile = new CharacterFile
        {
            _isEmptySlot = false, _nickName = _nickName,
            _appearanceProfile = Read_Profile(_currentRaceModel, _voicePitchSlider.value, _leftHandedToggle.isOn),
        };
        pdm._characterFile._appearanceProfile._helmDyeIndex = _setArmorDyeIndex;
        pdm.Save_ProfileData();
    }
}

public class VanityMirrorManager : CharacterCustomizer
{
    public static VanityMirrorManager _current;
    public PlayerRaceModel _setRaceModel;
    public bool _isOpen, _displayBoobs;
    public Button _resetAppearanceButton, _applyAppearanceButton;
    public GameObject _mirrorModelHolder;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        _current = this;
        _resetAppearanceButton.onClick.AddListener(Reset_Appearance);
        _applyAppearanceButton.onClick.AddListener(Send_NewCharacterAppearance);
    }

    private void Update()
    {
        if (!_isOpen || !_setRaceModel) return;
        _applyAppearanceButton.interactable = Retrieve_IllusionStoneCount() > 0;
        Apply_RaceModelDisplayParams();
    }

    /// <summary>Opens the mirror with a copy of the local player's looks.</summary>
    public void Open_VanityMirror()
    {
        PlayerVisual visual = Player._mainPlayer._pVisual;
        if (_setRaceModel) Destroy(_setRaceModel.gameObject);
        GameObject model = Instantiate(visual._playerRaceModel._scriptablePlayerRace._raceModel, _mirrorModelHolder.transform);
        _setRaceModel = model.GetComponent<PlayerRaceModel>();
        _eD = _setRaceModel._equipDisplay;
        model.SetActive(true);
        Reset_Appearance();
        _isOpen = true;
    }

    public void Close_VanityMirror() => _isOpen = false;

    /// <summary>Puts the player's current looks on the mirror model and the sliders.</summary>
    public void Reset_Appearance()
    {
        if (!_setRaceModel || !Player._mainPlayer) return;
        PlayerAppearance_Profile p = AppearanceConvert.ToProfile(Player._mainPlayer._pVisual._playerAppearanceStruct);
        _setRaceModel.Apply_Profile(p);
        _displayBoobs = p._displayBoobs;
        Init_SliderParams();
        _bodySlider_chestSize.value = p._displayBoobs ? p._boobWeight : p._torsoWeight;
        _bodySlider_bottomWidth.value = p._bottomWeight; _bodySlider_bellySize.value = p._bellyWeight; _bodySlider_armWidth.value = p._armWeight;
        _bodySlider_height.value = p._heightWeight; _bodySlider_width.value = p._widthWeight;
        _headSlider_headWidth.value = p._headWidth; _headSlider_muzzle.value = p._muzzleWeight; _voicePitchSlider.value = p._voicePitch;
        (_hueSlider.value, _saturationSlider.value, _brightnessSlider.value, _contrastSlider.value) = (p._setSkinColorProfile._hue, p._setSkinColorProfile._saturation, p._setSkinColorProfile._brightness, p._setSkinColorProfile._contrast);
        (_hairHueSlider.value, _hairSaturationSlider.value, _hairBrightnessSlider.value, _hairContrastSlider.value) = (p._hairColorProfile._hue, p._hairColorProfile._saturation, p._hairColorProfile._brightness, p._hairColorProfile._contrast);
        (_miscHueSlider.value, _miscSaturationSlider.value, _miscBrightnessSlider.value, _miscContrastSlider.value) = (p._miscColorProfile._hue, p._miscColorProfile._saturation, p._miscColorProfile._brightness, p._miscColorProfile._contrast);
        _leftHandedToggle.isOn = p._isLeftHanded;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_SliderParams() => Set_SliderRanges(_setRaceModel._scriptablePlayerRace);

    /// <summary>The illusion stones the player holds; each new look costs one.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Retrieve_IllusionStoneCount()
        => GameManager._current._cachedScriptableItems.TryGetValue("Illusion Stone", out ScriptableItem stone) ? Player._mainPlayer._pInventory.Count_Item(stone) : 0;

    /// <summary>Shows the slider values on the mirror model.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_RaceModelDisplayParams()
    {
        _setRaceModel._displayBoobs = _displayBoobs;
        Apply_Sliders(this, _setRaceModel);
        _setRaceModel._assDynamicBones[0].enabled = _setRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45f;
        _setRaceModel._assDynamicBones[1].enabled = _setRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45f;
        _setRaceModel._bellyDynamicBone[0].enabled = _setRaceModel._baseBodyMesh.GetBlendShapeWeight(0) >= 45f;
    }

    /// <summary>Gives the player the mirror's looks for one illusion stone and saves them.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Send_NewCharacterAppearance()
    {
        int stones = Retrieve_IllusionStoneCount();
        if (stones <= 0) return;
        PlayerAppearance_Profile profile = Read_Profile(_setRaceModel, _voicePitchSlider.value, _leftHandedToggle.isOn);
        profile = _setRaceModel._scriptablePlayerRace.Init_ParamsCheck(profile);
        profile._helmDyeIndex = ProfileDataManager._current._characterFile._appearanceProfile._helmDyeIndex;
        ProfileDataManager._current._characterFile._appearanceProfile = profile;
        ProfileDataManager._current.Save_ProfileData();
        Player._mainPlayer._pInventory.Remove_Item("Illusion Stone", 1);
        Player._mainPlayer._pVisual.Cmd_SendNew_PlayerAppearanceStruct(AppearanceConvert.ToStruct(profile));
        Player._mainPlayer._pVisual.UserCode_Rpc_VanitySparkleEffect();
    }
}
