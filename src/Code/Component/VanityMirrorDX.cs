using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Component;

/// <summary>
/// Added to the mirror manager at its Awake. All state lives in statics, so only one mirror at a
/// time is expected; each new instance replaces _current and refills the shared fields.
/// </summary>
internal sealed class VanityMirrorDX : MonoBehaviour
{
    // Current global instance
    internal static VanityMirrorDX _current = null!;

    // Variables for part labels
    private static Text _skinLabel = null!;
    /// <summary>
    /// An index of -1 means "not read yet". Update puts every index back to -1 when the mirror
    /// closes, so all labels are rewritten on the next opening.
    /// </summary>
    private static int _skinIndex = -1;
    private static Text _eyesLabel = null!;
    private static int _eyesIndex = -1;
    private static Text _mouthLabel = null!;
    private static int _mouthIndex = -1;
    private static Text _hairLabel = null!;
    private static int _hairIndex = -1;
    private static Text _tailLabel = null!;
    private static int _tailIndex = -1;
    private static Text _miscLabel = null!;
    private static int _miscIndex = -1;
    private static Text _earsLabel = null!;
    private static int _earsIndex = -1;

    // Variables for sliders
    private static RaceType _race;
    /// <summary>
    /// Compared each frame with the game's chest display flag. A change forces the slider ranges to
    /// reload.
    /// </summary>
    private static bool _boobsOn;
    /// <summary>
    /// Set when the race is read or the chest display changes. Only SetSliders clears it.
    /// </summary>
    private static bool _loadSliders;
    /// <summary>
    /// Keyed by CondType. Every key must exist under each race in the limit binds, or SetSliders
    /// throws. Torso is reused for the Boobs limits.
    /// </summary>
    private static readonly Dictionary<CondType, Slider> _sliders = [];

    // Variables for flip toggles
    private static bool _loadedToggleStates;
    private static Toggle _flipEarsToggle = null!;
    private static Toggle _flipEyesToggle = null!;
    private static Toggle _flipHairToggle = null!;
    private static Toggle _flipMiscToggle = null!;
    private static Toggle _flipMouthToggle = null!;
    private static Toggle _flipTailToggle = null!;

    /// <summary>
    /// Gets the current race of the character.
    /// </summary>
    private static void GetRace() => _race = Lookup._raceTypes.TryGetValue(VanityMirrorManager._current._setRaceModel._scriptablePlayerRace._raceName, out var race) ? race : RaceType.Undefined;

    /// <summary>
    /// Checks the state of the "Flip" toggle.
    /// </summary>
    /// <param name="type"><see cref="FlipStates">Part type to check</see></param>
    /// <returns>The state of the specified toggle.</returns>
    internal static bool FlipTogglesCheck(FlipStates type) => type switch
    {
        FlipStates.Ears => _flipEarsToggle.isOn,
        FlipStates.Eyes => _flipEyesToggle.isOn,
        FlipStates.Hair => _flipHairToggle.isOn,
        FlipStates.Misc => _flipMiscToggle.isOn,
        FlipStates.Mouth => _flipMouthToggle.isOn,
        FlipStates.Tail => _flipTailToggle.isOn,
        _ => throw new InvalidOperationException("Part type not valid!")
    };

    /// <summary>
    /// Initialize the global instance and sliders
    /// </summary>
    private void Awake()
    {
        _current = this;

        // The indexer is used instead of Add, so a second Awake overwrites entries instead of
        // throwing on duplicate keys.
        _sliders[CondType.Torso] = VanityMirrorManager._current._bodySlider_chestSize;
        _sliders[CondType.Butt] = VanityMirrorManager._current._bodySlider_bottomWidth;
        _sliders[CondType.Belly] = VanityMirrorManager._current._bodySlider_bellySize;
        _sliders[CondType.Arms] = VanityMirrorManager._current._bodySlider_armWidth;

        _sliders[CondType.Muzzle] = VanityMirrorManager._current._headSlider_muzzle;
        _sliders[CondType.Height] = VanityMirrorManager._current._bodySlider_height;
        _sliders[CondType.Width] = VanityMirrorManager._current._bodySlider_width;
        _sliders[CondType.Head] = VanityMirrorManager._current._headSlider_headWidth;
        _sliders[CondType.Voice] = VanityMirrorManager._current._voicePitchSlider;

        _sliders[CondType.BodyHue] = VanityMirrorManager._current._hueSlider;
        _sliders[CondType.BodySaturation] = VanityMirrorManager._current._saturationSlider;
        _sliders[CondType.BodyBrightness] = VanityMirrorManager._current._brightnessSlider;
        _sliders[CondType.BodyContrast] = VanityMirrorManager._current._contrastSlider;

        _sliders[CondType.HairHue] = VanityMirrorManager._current._hairHueSlider;
        _sliders[CondType.HairSaturation] = VanityMirrorManager._current._hairSaturationSlider;
        _sliders[CondType.HairBrightness] = VanityMirrorManager._current._hairBrightnessSlider;
        _sliders[CondType.HairContrast] = VanityMirrorManager._current._hairContrastSlider;

        _sliders[CondType.MiscHue] = VanityMirrorManager._current._miscHueSlider;
        _sliders[CondType.MiscSaturation] = VanityMirrorManager._current._miscSaturationSlider;
        _sliders[CondType.MiscBrightness] = VanityMirrorManager._current._miscBrightnessSlider;
        _sliders[CondType.MiscContrast] = VanityMirrorManager._current._miscContrastSlider;

        // The "_tag" sibling of the head width slider is the template cloned for every part label.
        var tagLabel = VanityMirrorManager._current._headSlider_headWidth.transform.parent.Find("_tag").gameObject;
        // GameObject.Find only returns active objects, so each path must be active at Awake, or
        // AddLabel fails on null.
        _skinLabel = AddLabel(tagLabel, Folder.Skin, "_dolly_vanityMirrorBox_00/_customizer_color/_dolly_bodyColor/_characterButtonSelector");
        _eyesLabel = AddLabel(tagLabel, Folder.Eyes, "_dolly_vanityMirrorBox_00/_customizer_head/_dolly_headCustomizer/_characterButtons_eyes");
        _mouthLabel = AddLabel(tagLabel, Folder.Mouth, "_dolly_vanityMirrorBox_00/_customizer_head/_dolly_headCustomizer/_characterButtons_mouth");
        _hairLabel = AddLabel(tagLabel, Folder.Hair, "_dolly_vanityMirrorBox_00/_customizer_head/_dolly_headCustomizer/_characterButtons_hairStyle");
        
        _tailLabel = AddLabel(tagLabel, Folder.Tail, "_dolly_vanityMirrorBox_00/_customizer_body/_dolly_bodyCustomizer/_characterButtonSelector_tail");
        _miscLabel = AddLabel(tagLabel, Folder.Misc, "_dolly_vanityMirrorBox_00/_customizer_head/_dolly_headCustomizer/_characterButtons_misc");
        _earsLabel = AddLabel(tagLabel, Folder.Ears, "_dolly_vanityMirrorBox_00/_customizer_head/_dolly_headCustomizer/_characterButtons_ears");
        
        // Set up the toggles
        var leftHandedToggle = VanityMirrorManager._current._leftHandedToggle.gameObject;
        // Labels must exist first. A label's parent is its scroll holder and the parent above that
        // is the part object found by path, so each toggle sits on its part row. Skin gets no
        // toggle.
        _flipEarsToggle = AddToggle(leftHandedToggle, _earsLabel.transform.parent.parent, Folder.Ears);
        _flipEyesToggle = AddToggle(leftHandedToggle, _eyesLabel.transform.parent.parent, Folder.Eyes);
        _flipHairToggle = AddToggle(leftHandedToggle, _hairLabel.transform.parent.parent, Folder.Hair);
        _flipMiscToggle = AddToggle(leftHandedToggle, _miscLabel.transform.parent.parent, Folder.Misc);
        _flipMouthToggle = AddToggle(leftHandedToggle, _mouthLabel.transform.parent.parent, Folder.Mouth);
        _flipTailToggle = AddToggle(leftHandedToggle, _tailLabel.transform.parent.parent, Folder.Tail);

        // After a reset, the toggles are read back from the character so they match the restored
        // appearance.
        VanityMirrorManager._current._resetAppearanceButton.onClick.AddListener(LoadToggleStates);
    }

    /// <summary>
    /// Adds a new part label for a part.
    /// </summary>
    /// <param name="label">The model object of the label.</param>
    /// <param name="type">The type of part this label will be attached to.</param>
    /// <param name="parentPath">The parent location for the current part.</param>
    private static Text AddLabel(GameObject label, Folder type, string parentPath)
    {
        // The object at the path must carry a Text component; otherwise parent is null and the
        // next lines throw.
        var parent = GameObject.Find(parentPath).GetComponent<Text>();

        // This holder gets MarqueeText, so long part names scroll inside it.
        var labelParent = new GameObject($"HB VanityMirrorDX {type} Name RectScroll");
        labelParent.transform.parent = parent.transform;
        labelParent.transform.localScale = Vector3.oneVector;
        labelParent.transform.localPosition = new Vector3(-100, -23);

        // The world position is kept on parenting, so scale and position are reset explicitly
        // afterwards.
        var labelChild = UnityEngine.Object.Instantiate(label, labelParent.transform, true);
        labelChild.transform.localScale = Vector3.oneVector;
        labelChild.name = $"HB VanityMirrorDX {type} Name Text";

        // The skin row places its label 5 units higher than the other parts (-18 against -23).
        if (type is Folder.Skin)
            labelParent.transform.localPosition = new Vector3(-100, -18);

        var rect = labelChild.GetComponent<RectTransform>();
        rect.pivot = new Vector2(0, 0.5f);
        // Left pivot with a 500 by 16 box, so text grows to the right from the holder.
        rect.sizeDelta = new Vector2(500, 16);

        var text = labelChild.GetComponent<Text>();
        text.fontSize = 12;
        // Placeholder shown until the first CheckLabels writes the real index.
        text.text = "X: Vanilla";
        text.alignment = TextAnchor.MiddleLeft;

        labelParent.AddComponent<MarqueeText>();
        labelChild.transform.localPosition = Vector3.zeroVector;

        return text;
    }

    /// <summary>
    /// Checks if is necessary to update a label and updates the label.
    /// </summary>
    private static void CheckLabels()
    {
        UpdateLabel(ref _skinIndex, VanityMirrorManager._current._setRaceModel.SetTextureIndex, _skinLabel, Folder.Skin);
        UpdateLabel(ref _eyesIndex, VanityMirrorManager._current._setRaceModel.SetEyeIndex, _eyesLabel, Folder.Eyes);
        UpdateLabel(ref _mouthIndex, VanityMirrorManager._current._setRaceModel.SetMouthIndex, _mouthLabel, Folder.Mouth);
        UpdateLabel(ref _hairIndex, VanityMirrorManager._current._setRaceModel.SetHairIndex, _hairLabel, Folder.Hair);
        UpdateLabel(ref _tailIndex, VanityMirrorManager._current._setRaceModel.SetTailIndex, _tailLabel, Folder.Tail);
        UpdateLabel(ref _miscIndex, VanityMirrorManager._current._setRaceModel.SetMiscIndex, _miscLabel, Folder.Misc);
        UpdateLabel(ref _earsIndex, VanityMirrorManager._current._setRaceModel.SetEarIndex, _earsLabel, Folder.Ears);
    }

    /// <summary>
    /// Updates the name of a part label.
    /// </summary>
    /// <param name="currentIndex">The current index of the part.</param>
    /// <param name="newIndex">The updated index of the part.</param>
    /// <param name="label">The current label of the part.</param>
    /// <param name="type">The type of the part.</param>
    private static void UpdateLabel(ref int currentIndex, int newIndex, Text label, Folder type)
    {
        // Rewrites the text only when the index changes, which avoids building a string every
        // frame.
        if (currentIndex == newIndex) return; // Skip it

        currentIndex = newIndex;
        // Depends on _race, which Update reads before calling this. Example: index 3 with name
        // "Long_Hair" shows "3: Long Hair"; an unknown part shows "3: Vanilla".
        label.text = PartDictionary.TryGetPartName(type, _race, currentIndex, out var name) ? $"{currentIndex}: {name.Replace('_', ' ')}" : $"{currentIndex}: Vanilla";
    }

    /// <summary>
    /// Adds a new flip controller toggle.
    /// </summary>
    /// <param name="mirrorBody">The model toggle object from the left handed function.</param>
    /// <param name="parent">The parent location for the current part.</param>
    /// <param name="type">The type of part this toggle will be attached to.</param>
    /// <returns>A new Unity toggle.</returns>
    private static Toggle AddToggle(GameObject mirrorBody, Transform parent, Folder type)
    {
        // Clones the left-handed toggle and inherits its layout and Toggle component. No listener
        // is added; FlipTogglesCheck reads isOn directly.
        var gameObject = UnityEngine.Object.Instantiate(mirrorBody, parent, true);
        gameObject.name = $"HB VanityMirrorDX Flip {type} Toggle";
        gameObject.transform.localPosition = new Vector3(-50f, -1.5f);
        gameObject.transform.localScale = new Vector3(.8f, .8f);

        var background = gameObject.transform.GetChild(0);
        var bgImage = background.gameObject.GetComponent<Image>();
        var checkmark = background.GetChild(0);

        // Both sprite keys must be in HB.Sprites, or the indexer throws.
        bgImage.sprite = HB.Sprites["FlipTogBG"];
        checkmark.GetComponent<Image>().sprite = HB.Sprites["FlipTogOn"];

        background.localPosition = new Vector3(-50f, 0);
        // Hides the second child, leaving only the background and checkmark visible.
        gameObject.transform.GetChild(1).gameObject.SetActive(false);

        var toggle = gameObject.GetComponent<Toggle>();

        return toggle;
    }

    /// <summary>
    /// Loads the toggle states.
    /// </summary>
    internal static void LoadToggleStates()
    {
        // Needs CharDisplayManager._local to be set. Setting isOn makes the apply button
        // interactable, which is why CheckToggleChanges only runs while it is not.
        _flipEarsToggle.isOn = CharDisplayManager._local.FlipPartCheck(FlipStates.Ears);
        _flipEyesToggle.isOn = CharDisplayManager._local.FlipPartCheck(FlipStates.Eyes);
        _flipHairToggle.isOn = CharDisplayManager._local.FlipPartCheck(FlipStates.Hair);
        _flipMiscToggle.isOn = CharDisplayManager._local.FlipPartCheck(FlipStates.Misc);
        _flipMouthToggle.isOn = CharDisplayManager._local.FlipPartCheck(FlipStates.Mouth);
        _flipTailToggle.isOn = CharDisplayManager._local.FlipPartCheck(FlipStates.Tail);
    }

    /// <summary>
    /// Checks if any one of the toggles changed.
    /// </summary>
    private static void CheckToggleChanges()
    {
        // Only when the button is not interactable
        // Has to do it this way because if changing the toggle isOn it forces the apply appearance button to interactable
        if (VanityMirrorManager._current._applyAppearanceButton.interactable) return;

        // Any toggle that differs from the character's stored flip state enables apply. This
        // method never disables it.
        if (
            _flipEarsToggle.isOn != CharDisplayManager._local.FlipPartCheck(FlipStates.Ears) ||
            _flipEyesToggle.isOn != CharDisplayManager._local.FlipPartCheck(FlipStates.Eyes) ||
            _flipHairToggle.isOn != CharDisplayManager._local.FlipPartCheck(FlipStates.Hair) ||
            _flipMiscToggle.isOn != CharDisplayManager._local.FlipPartCheck(FlipStates.Misc) ||
            _flipMouthToggle.isOn != CharDisplayManager._local.FlipPartCheck(FlipStates.Mouth) ||
            _flipTailToggle.isOn != CharDisplayManager._local.FlipPartCheck(FlipStates.Tail)
        )
            VanityMirrorManager._current._applyAppearanceButton.interactable = true;
    }

    /// <summary>
    /// Executes once per frame.
    /// </summary>
    private void Update()
    {
        // _eD is required too, because ChestAndBoobs and HipMeshDisplay use it. While the mirror
        // is unavailable, all cached state is cleared so the next opening reads everything again.
        if (!VanityMirrorManager._current || !VanityMirrorManager._current._isOpen || !VanityMirrorManager._current._setRaceModel || !VanityMirrorManager._current._eD)
        {
            _race = RaceType.Undefined;
            _skinIndex = -1;
            _eyesIndex = -1;
            _mouthIndex = -1;
            _hairIndex = -1;
            _tailIndex = -1;
            _miscIndex = -1;
            _earsIndex = -1;
            _loadedToggleStates = false;
            return;
        }

        // This is so terrible but that's the only way I found to load the states when the toggles aren't loaded yet
        // (ノಠ益ಠ)ノ彡 ┻━┻
        if (!_loadedToggleStates)
        {
            // Runs on the first open frame after each reset, not in Awake.
            LoadToggleStates();
            _loadedToggleStates = true;
        }

        EyesAndMouthControls();

        // If the race name is not in the lookup, _race stays Undefined, so the lookup and slider
        // reload repeat every frame.
        if (_race is RaceType.Undefined)
        {
            GetRace();
            _loadSliders = true; // True only once
        }

        CheckLabels();

        // Switching the chest display swaps the Torso slider between Torso and Boobs limits.
        if (_boobsOn != VanityMirrorManager._current._displayBoobs)
        {
            _boobsOn = VanityMirrorManager._current._displayBoobs;
            _loadSliders = true; // True only when the state is changed
        }

        // Checks if the override is enabled
        if (Config.MainConfig._current._sliderRangeOverride.Value)
        {
            ChestAndBoobs();

            // The chest blend shapes are updated every frame, but ranges only when flagged.
            if (_loadSliders)
                SetSliders();
        }

        HipMeshDisplay();
        CheckForScrollInput();
    }

    /// <summary>
    /// Executes once per frame. Based on Update().
    /// </summary>
    private void LateUpdate()
    {
        // Unlike Update, this does not check _eD. LateUpdate runs after every Update, so this
        // frame's slider changes are already applied.
        if (!VanityMirrorManager._current || !VanityMirrorManager._current._isOpen || !VanityMirrorManager._current._setRaceModel)
            return;
        
        CharDisplayManager._inventoryChar.SetInvDisplayScale();
        CheckToggleChanges();
    }

    /// <summary>
    /// Checks if the boobs slider is on, and if the game is displaying boobs on the current character.
    /// </summary>
    private static void ChestAndBoobs()
    {
        // The chest slider drives either boob mesh shape 0 or body shape 2, and the other is
        // zeroed, so only one chest shape shows. Armor meshes follow the base meshes.
        if (VanityMirrorManager._current._displayBoobs)
        {
            VanityMirrorManager._current._setRaceModel._baseBoobMesh.SetBlendShapeWeight(0, VanityMirrorManager._current._bodySlider_chestSize.value);
            VanityMirrorManager._current._eD._armorBoobMesh.SetBlendShapeWeight(0, VanityMirrorManager._current._bodySlider_chestSize.value);

            VanityMirrorManager._current._setRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0f);
            VanityMirrorManager._current._eD._armorBodyMesh.SetBlendShapeWeight(2, 0f);
        }
        else
        {
            VanityMirrorManager._current._setRaceModel._baseBodyMesh.SetBlendShapeWeight(2, VanityMirrorManager._current._bodySlider_chestSize.value);
            VanityMirrorManager._current._eD._armorBodyMesh.SetBlendShapeWeight(2, VanityMirrorManager._current._bodySlider_chestSize.value);

            VanityMirrorManager._current._setRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0.0f);
            VanityMirrorManager._current._eD._armorBoobMesh.SetBlendShapeWeight(0, 0.0f);
        }
    }

    /// <summary>
    /// Checks for keyboard input to change the expression of the character in the mirror.
    /// </summary>
    private static void EyesAndMouthControls()
    {
        // GetKeyUp fires once on release; each expression is held for 2 seconds.
        if (Input.GetKeyUp(KeyCode.W))
            VanityMirrorManager._current._setRaceModel.Set_EyeCondition(EyeCondition.Peeved, 2f);

        if (Input.GetKeyUp(KeyCode.S))
            VanityMirrorManager._current._setRaceModel.Set_EyeCondition(EyeCondition.Happy, 2f);

        if (Input.GetKeyUp(KeyCode.A))
            VanityMirrorManager._current._setRaceModel.Set_EyeCondition(EyeCondition.Squint, 2f);

        if (Input.GetKeyUp(KeyCode.D))
            VanityMirrorManager._current._setRaceModel.Set_EyeCondition(EyeCondition.Angry, 2f);

        if (Input.GetKeyUp(KeyCode.E))
            VanityMirrorManager._current._setRaceModel.Set_EyeCondition(EyeCondition.Sleepy, 2f);

        if (Input.GetKeyUp(KeyCode.Q))
            VanityMirrorManager._current._setRaceModel.Set_EyeCondition(EyeCondition.Focused, 2f);

        if (Input.GetKeyUp(KeyCode.R))
            VanityMirrorManager._current._setRaceModel.Set_EyeCondition(EyeCondition.Sad, 2f);

        if (Input.GetKeyUp(KeyCode.F))
            VanityMirrorManager._current._setRaceModel.Set_MouthCondition(MouthCondition.Sad, 2f);
    }

    /// <summary>
    /// Sets the sliders range values.
    /// </summary>
    private static void SetSliders()
    {
        VanityMirrorManager._current._chestIcon.sprite = VanityMirrorManager._current._displayBoobs ? VanityMirrorManager._current._boobIcoSprite : VanityMirrorManager._current._torsoIcoSprite;

        // First load the normal limits for every slider
        foreach (var cond in _sliders.Keys)
        {
            // Throws if the binds lack this race or condition, including Undefined.
            _sliders[cond].minValue = ConfigManager._yourLimitsBinds[_race][cond][MinMax.Min].Value;
            _sliders[cond].maxValue = ConfigManager._yourLimitsBinds[_race][cond][MinMax.Max].Value;
        }

        // Then load the boob slider too when the character has boobs
        if (VanityMirrorManager._current._displayBoobs)
        {
            // Overrides the Torso range just set by the loop.
            _sliders[CondType.Torso].minValue = ConfigManager._yourLimitsBinds[_race][CondType.Boobs][MinMax.Min].Value;
            _sliders[CondType.Torso].maxValue = ConfigManager._yourLimitsBinds[_race][CondType.Boobs][MinMax.Max].Value;
        }

        _loadSliders = false; // The sliders were loaded, so no need to reload until needed
    }

    /// <summary>
    /// Checks for scrollwheel movement with the mouse over a value slider.
    /// </summary>
    private static void CheckForScrollInput()
    {
        if (!Controls.GetScrollwheelAxis(out var value))
            return; // Scrollwheel not moving, no action needed

        foreach (var slider in _sliders.Values)
        {
            // Only the first slider under the pointer moves; the others are ignored.
            if (!slider.isPointerInside)
                continue;

            // Shift is checked last, so it wins over Ctrl. Example: stepSize 0.1 and axis 1 give 1
            // - 0.1 × 4 = 0.6 from 1; Ctrl moves one step and Shift eight. A positive axis lowers
            // the value.
            var multiplier = 4; // Normal increase

            if (Controls._anyCtrl)
                multiplier = 1; // Precise increase

            if (Controls._anyShift)
                multiplier = 8; // Faster increase

            slider.Set(slider.value - slider.stepSize * (value * multiplier)); // Add or remove based on movement 
            return; // Early exit
        }
    }

    /// <summary>
    /// Changes the display for thigh shape in certain chest sizes.
    /// </summary>
    private static void HipMeshDisplay()
    {
        // Any missing mesh, chest, hip display, flag or thigh blend shape leaves the hip mesh
        // untouched.
        if (!VanityMirrorManager._current._eD._chestPieceHipMeshRender.sharedMesh)
            return;

        if (!CharDisplayManager._inventoryChar._cachedChest)
            return;

        if (!CharDisplayManager._inventoryChar._cachedChest._hipMeshDisplay)
            return;

        if (!CharDisplayManager._inventoryChar._cachedChest._hipMeshDisplay._useThighBlendshape)
            return;

        if (VanityMirrorManager._current._eD._chestPieceHipMeshRender.sharedMesh.GetBlendShapeIndex("_thigh") is -1 && VanityMirrorManager._current._eD._chestPieceHipMeshRender.sharedMesh.GetBlendShapeIndex("_thighWeight") is -1)
            return;

        // Positive width goes to shape 0 and negative width to shape 2 as its magnitude. Example:
        // 25 gives 25 and 0; -30 gives 0 and 30.
        var condition = VanityMirrorManager._current._bodySlider_bottomWidth.value < 0;
        VanityMirrorManager._current._eD._chestPieceHipMeshRender.SetBlendShapeWeight(0, condition ? 0f : VanityMirrorManager._current._bodySlider_bottomWidth.value);
        VanityMirrorManager._current._eD._chestPieceHipMeshRender.SetBlendShapeWeight(2, condition ? VanityMirrorManager._current._bodySlider_bottomWidth.value * -1f : 0f);
    }
}
