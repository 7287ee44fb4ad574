/*
 * Adds extra controls to the character-creation screen and keeps them in step with the race model
 * being edited. Awake caches the creation manager and registers its body and colour sliders. It
 * puts a name label under each part selector, a mirror toggle beside six of them, and shrinks and
 * moves a display quad. Each frame in character select, Update polls the current race model's part
 * indices and rewrites only the labels whose index changed. It also handles expression hotkeys,
 * reapplies chest blend shapes and configured slider limits, and scrolls the slider under the
 * pointer. All state is static and shared with other code through _current, FlipTogglesCheck and
 * _sliderScroll.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Homebrewery.Code.Component {
    internal sealed class CharGenDX : MonoBehaviour {
        /// <summary>
        /// Points at the most recently awakened instance, because Awake overwrites it each time.
        /// </summary>
        internal static CharGenDX _current = null;
        /// <summary>
        /// Set in Awake. Every static method below dereferences it, so none of them may run before
        /// an instance has awakened.
        /// </summary>
        private static CharacterCreationManager _charGen = null;
        private static RaceType _race;
        /// <summary>
        /// Last seen value of _currentRaceSelected. The value -1 makes the next Update see a
        /// change, reload the race and flag the sliders for reloading.
        /// </summary>
        private static int _raceInt = -1;
        /// <summary>
        /// When the model's race name is not a key in Lookup._raceTypes, _race becomes
        /// default(RaceType). Labels and slider limits then use that default race.
        /// </summary>
        private static void GetRace() {
            _race = Lookup._raceTypes.TryGetValue(_charGen._currentRaceModel._scriptablePlayerRace._raceName, out var race) ? race : default;
        }
        #region LABELS
        /// <summary>
        /// Each label is paired with the last index it displayed. The value -1 means nothing is
        /// shown yet, so the first comparison in CheckLabels differs from any non-negative index.
        /// </summary>
        private static Text _skinLabel = null;
        private static int _skinIndex = -1;
        private static Text _eyesLabel = null;
        private static int _eyesIndex = -1;
        private static Text _mouthLabel = null;
        private static int _mouthIndex = -1;
        private static Text _hairLabel = null;
        private static int _hairIndex = -1;
        private static Text _dyeLabel = null;
        private static int _dyeIndex = -1;
        private static Text _tailLabel = null;
        private static int _tailIndex = -1;
        private static Text _miscLabel = null;
        private static int _miscIndex = -1;
        private static Text _earsLabel = null;
        private static int _earsIndex = -1;
        #endregion LABELS
        #region SLIDERS
        /// <summary>
        /// Filled in Awake. Its keys decide which sliders SetSliders reconfigures and which ones
        /// CheckForScrollInput can scroll.
        /// </summary>
        private static readonly Dictionary<CondType, Slider> _sliders = new();
        /// <summary>
        /// Copy of the model's _displayBoobs from the last frame. A change sets _loadSliders,
        /// because the Torso slider takes different limits.
        /// </summary>
        private static bool _boobsOn = false;
        /// <summary>
        /// Set when the race or the chest display changes, and cleared only by SetSliders. While
        /// the range override config is off it stays set, so the limits are applied once the
        /// override is turned on.
        /// </summary>
        private static bool _loadSliders = false;
        /// <summary>
        /// Cleared at the start of every Update and set only on a frame where the scroll wheel
        /// moved one of the registered sliders.
        /// </summary>
        internal static bool _sliderScroll = false;
        #endregion SLIDERS

        /// <summary>
        /// Reads the mirror toggles created in Awake. Any FlipStates value other than the six
        /// listed throws InvalidOperationException.
        /// </summary>
        internal static bool FlipTogglesCheck(FlipStates type) {
            return type switch {
                FlipStates.Ears => _flipEarsToggle.isOn,
                FlipStates.Eyes => _flipEyesToggle.isOn,
                FlipStates.Hair => _flipHairToggle.isOn,
                FlipStates.Misc => _flipMiscToggle.isOn,
                FlipStates.Mouth => _flipMouthToggle.isOn,
                FlipStates.Tail => _flipTailToggle.isOn,
                _ => throw new System.InvalidOperationException("Part type not valid!")
            };
        }
        #region FLIP TOGGLES
        private static Toggle _flipEarsToggle = null;
        private static Toggle _flipEyesToggle = null;
        private static Toggle _flipHairToggle = null;
        private static Toggle _flipMiscToggle = null;
        private static Toggle _flipMouthToggle = null;
        private static Toggle _flipTailToggle = null;
        #endregion FLIP TOGGLES
       
        /// <summary>
        /// The labels must be created before the toggles, because each toggle is parented to its
        /// label's grandparent, which is the selector object found by path.
        /// </summary>
        private void Awake() {
            _current = this;
            _charGen = MainMenuManager._current._characterCreationManager;
            // The Torso slider is the chest-size slider. SetSliders gives it Boobs limits instead
            // of Torso limits when the chest is displayed.
            _sliders[CondType.Torso] = _charGen._bodySlider_chestSize;
            _sliders[CondType.Butt] = _charGen._bodySlider_bottomWidth;
            _sliders[CondType.Belly] = _charGen._bodySlider_bellySize;
            _sliders[CondType.Arms] = _charGen._bodySlider_armWidth;
            _sliders[CondType.Muzzle] = _charGen._headSlider_muzzle;
            _sliders[CondType.Height] = _charGen._bodySlider_height;
            _sliders[CondType.Width] = _charGen._bodySlider_width;
            _sliders[CondType.Head] = _charGen._headSlider_headWidth;
            _sliders[CondType.Voice] = _charGen._voicePitchSlider;
            _sliders[CondType.BodyHue] = _charGen._hueSlider;
            _sliders[CondType.BodySaturation] = _charGen._saturationSlider;
            _sliders[CondType.BodyBrightness] = _charGen._brightnessSlider;
            _sliders[CondType.BodyContrast] = _charGen._contrastSlider;
            _sliders[CondType.HairHue] = _charGen._hairHueSlider;
            _sliders[CondType.HairSaturation] = _charGen._hairSaturationSlider;
            _sliders[CondType.HairBrightness] = _charGen._hairBrightnessSlider;
            _sliders[CondType.HairContrast] = _charGen._hairContrastSlider;
            _sliders[CondType.MiscHue] = _charGen._miscHueSlider;
            _sliders[CondType.MiscSaturation] = _charGen._miscSaturationSlider;
            _sliders[CondType.MiscBrightness] = _charGen._miscBrightnessSlider;
            _sliders[CondType.MiscContrast] = _charGen._miscContrastSlider;
            // The existing "_tag" text beside the head-width slider is the template cloned for
            // every part label.
            var label = _charGen._headSlider_headWidth.transform.parent.Find("_tag").gameObject;
            _skinLabel = AddLabel(label, Folder.Skin, "_dolly_customizer/_customizer_color/_dolly_bodyColor/_characterButtonSelector");
            _eyesLabel = AddLabel(label, Folder.Eyes, "_dolly_customizer/_customizer_head/_dolly_headCustomizer/_characterButtons_eyes");
            _mouthLabel = AddLabel(label, Folder.Mouth, "_dolly_customizer/_customizer_head/_dolly_headCustomizer/_characterButtons_mouth");
            _hairLabel = AddLabel(label, Folder.Hair, "_dolly_customizer/_customizer_head/_dolly_headCustomizer/_characterButtons_hairStyle");
            _dyeLabel = AddLabel(label, Folder.Dye, "_dolly_customizer/_customizer_trait/_dolly_traitCustomizer/_selector_gearDye/_text_gearDye");
            _tailLabel = AddLabel(label, Folder.Tail, "_dolly_customizer/_customizer_body/_dolly_bodyCustomizer/_characterButtonSelector_tail");
            _miscLabel = AddLabel(label, Folder.Misc, "_dolly_customizer/_customizer_head/_dolly_headCustomizer/_characterButtons_misc");
            _earsLabel = AddLabel(label, Folder.Ears, "_dolly_customizer/_customizer_head/_dolly_headCustomizer/_characterButtons_ears");
            // The left-handed toggle is cloned as the template for each mirror toggle.
            var mirrorBody = _charGen._leftHandedToggle.gameObject;
           
            _flipEarsToggle = AddToggle(mirrorBody, _earsLabel.transform.parent.parent, Folder.Ears);
            _flipEyesToggle = AddToggle(mirrorBody, _eyesLabel.transform.parent.parent, Folder.Eyes);
            _flipHairToggle = AddToggle(mirrorBody, _hairLabel.transform.parent.parent, Folder.Hair);
            _flipMiscToggle = AddToggle(mirrorBody, _miscLabel.transform.parent.parent, Folder.Misc);
            _flipMouthToggle = AddToggle(mirrorBody, _mouthLabel.transform.parent.parent, Folder.Mouth);
            _flipTailToggle = AddToggle(mirrorBody, _tailLabel.transform.parent.parent, Folder.Tail);
            
            var display = GameObject.Find("_GameUI_MainMenu/_characterSelectMenu/_environmentDisplay/Quad_11");
            // If the quad is not found, the display is left untouched.
            if (display) {
                display.transform.localScale *= 0.5f;
                display.transform.localPosition = new Vector3(-375.34990f, -0.75f, 576.34f);
            }
        }

        /// <summary>
        /// Builds the hierarchy selector Text → wrapper object (with MarqueeText) → cloned tag
        /// text. It returns the clone's Text, which starts as "X: Vanilla" until UpdateLabel runs.
        /// </summary>
        private static Text AddLabel(GameObject label, Folder type, string parentPath) {
            Text text = GameObject.Find(parentPath).GetComponent<Text>();
            GameObject obj = new($"HB CharGenDX {type} Name RectScroll");
            obj.transform.parent = text.transform;
            obj.transform.localScale = Vector3.oneVector;
            obj.transform.localPosition = new Vector3(-100f, -23f);
            // The scale and position are reset after instantiating, so the clone is laid out in
            // the wrapper's local space whatever its world transform was.
            GameObject txt = Instantiate(label, obj.transform, worldPositionStays: true);
            txt.transform.localScale = Vector3.oneVector;
            txt.name = $"HB CharGenDX {type} Name Text";
            // Skin and Dye overwrite the default wrapper offset set earlier.
            if (type == Folder.Skin) { obj.transform.localPosition = new Vector3(-100f, -18f); }
            if (type == Folder.Dye) { obj.transform.localPosition = new Vector3(-44f, -20f); }
            RectTransform rect = txt.GetComponent<RectTransform>();
            // A left pivot with left alignment makes longer names grow to the right, inside a
            // 500-unit-wide box that the marquee scrolls.
            rect.pivot = new Vector2(0f, 0.5f);
            rect.sizeDelta = new Vector2(500f, 16f);
            Text newText = txt.GetComponent<Text>();
            newText.fontSize = 12;
            newText.text = "X: Vanilla";
            newText.alignment = TextAnchor.MiddleLeft;
            obj.AddComponent<MarqueeText>();
            txt.transform.localPosition = Vector3.zeroVector;
            return newText;
        }
        /// <summary>
        /// Only a changed index triggers UpdateLabel. This matters because a dye change also
        /// reapplies the dye to the chest and leg slots.
        /// </summary>
        private static void CheckLabels() {
            if (_skinIndex != _charGen._currentRaceModel.SetTextureIndex) {
                _skinIndex = _charGen._currentRaceModel.SetTextureIndex;
                UpdateLabel(_skinLabel, _skinIndex, Folder.Skin);
            }
            if (_eyesIndex != _charGen._currentRaceModel.SetEyeIndex) {
                _eyesIndex = _charGen._currentRaceModel.SetEyeIndex;
                UpdateLabel(_eyesLabel, _eyesIndex, Folder.Eyes);
            }
            // Unlike the other parts, the mouth label is also rewritten on every frame where the
            // mouth index is 0, even without a change.
            if (_mouthIndex != _charGen._currentRaceModel.SetMouthIndex || _mouthIndex == 0) {
                _mouthIndex = _charGen._currentRaceModel.SetMouthIndex;
                UpdateLabel(_mouthLabel, _mouthIndex, Folder.Mouth);
            }
            if (_hairIndex != _charGen._currentRaceModel.SetHairIndex) {
                _hairIndex = _charGen._currentRaceModel.SetHairIndex;
                UpdateLabel(_hairLabel, _hairIndex, Folder.Hair);
            }
            if (_dyeIndex != _charGen._currentRaceModel._equipDisplay._dyeIndex) {
                _dyeIndex = _charGen._currentRaceModel._equipDisplay._dyeIndex;
                UpdateLabel(_dyeLabel, _dyeIndex, Folder.Dye);
            }
            if (_tailIndex != _charGen._currentRaceModel._setTailIndex) {
                _tailIndex = _charGen._currentRaceModel._setTailIndex;
                UpdateLabel(_tailLabel, _tailIndex, Folder.Tail);
            }
            if (_miscIndex != _charGen._currentRaceModel._setMiscIndex) {
                _miscIndex = _charGen._currentRaceModel._setMiscIndex;
                UpdateLabel(_miscLabel, _miscIndex, Folder.Misc);
            }
            if (_earsIndex != _charGen._currentRaceModel._setEarIndex) {
                _earsIndex = _charGen._currentRaceModel._setEarIndex;
                UpdateLabel(_earsLabel, _earsIndex, Folder.Ears);
            }
        }
        private static void UpdateLabel(Text label, int index, Folder type) {
            // For example, index 3 with part name "Long_Hair" shows "3: Long Hair". Index 3 with
            // no custom part for this folder and race shows "3: Vanilla".
            label.text = PartDictionary.TryGetPartName(type, _race, index, out var name) ? $"{index}: {name.Replace('_', ' ')}" : $"{index}: Vanilla";
            // The dye index is used directly as a position in _armorDyes.
            if (type == Folder.Dye) {
                // A negative dye ID yields its positive counterpart, and that sprite is requested
                // for loading before the dye is applied.
                if (GameManager._current._statLogics._armorDyes[index].IsIDNegative(out var posID)) { ItemFolder.RequestSpriteToLoad(posID); } 
                // The character-creation display manager may not exist yet. In that case only the
                // label changes.
                if (CharDisplayManager._inCharGen) {
                    CharDisplayManager._inCharGen.SetSlotDye(Folder.Chestpiece, GameManager._current._statLogics._armorDyes[index]._dyeParams);
                    CharDisplayManager._inCharGen.SetSlotDye(Folder.Leggings, GameManager._current._statLogics._armorDyes[index]._dyeParams);
                }
            }
        }

        /// <summary>
        /// Child 0 of the clone is the background, and its first child is the check graphic; both
        /// get new sprites. Child 1 is disabled.
        /// </summary>
        private static Toggle AddToggle(GameObject mirrorBody, Transform parent, Folder type) {
            GameObject obj = Instantiate(mirrorBody, parent, worldPositionStays: true);
            obj.name = $"HB CharGenDX Mirror {type} Toggle";
            obj.transform.localPosition = new Vector3(-50f, -1.5f);
            obj.transform.localScale = new Vector3(0.8f, 0.8f);
            Transform togBG = obj.transform.GetChild(0);
            togBG.gameObject.GetComponent<Image>().sprite = HB.Sprites["FlipTogBG"];
            togBG.GetChild(0).GetComponent<Image>().sprite = HB.Sprites["FlipTogOn"];
            togBG.localPosition = new Vector3(-50f, 0f);
            obj.transform.GetChild(1).gameObject.SetActive(value: false);
            return obj.GetComponent<Toggle>();
        }

        private void Update() {
            // Reset before any early return, so the flag never carries over from a previous frame.
            _sliderScroll = false;
            // Outside character select, every cached index and the race are reset to -1, so all
            // labels and slider limits refresh when the player comes back.
            if (MainMenuManager._current._mainMenuCondition != MainMenuCondition.characterSelect) {
                _raceInt = -1;
                _skinIndex = -1;
                _eyesIndex = -1;
                _mouthIndex = -1;
                _hairIndex = -1;
                _dyeIndex = -1;
                _tailIndex = -1;
                _miscIndex = -1;
                _earsIndex = -1;
                // If the character-select model was left paused (speed 0) by the Z hotkey, this
                // resumes it and restores the layer weight that the hotkey zeroed.
                if (MainMenuManager._current._characterSelectManager.L()?._setRaceModelED.L()?._playerRaceModel._raceAnimator.speed == 0) {
                    MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel._raceAnimator.speed = 1;
                    MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel._raceAnimator.SetLayerWeight(5, 1f);
                }
                return;
            }
            EyesAndMouthControls();
            if (_raceInt != _charGen._currentRaceSelected) {
                _raceInt = _charGen._currentRaceSelected;
                // GetRace runs before CheckLabels, so labels updated on the same frame use the new
                // race.
                GetRace();
                _loadSliders = true;
            }
            CheckLabels();
            if (_boobsOn != _charGen._currentRaceModel._displayBoobs) {
                _boobsOn = _charGen._currentRaceModel._displayBoobs;
                _loadSliders = true;
            }
            // With the range override off, neither the chest blend shapes nor the slider limits
            // are touched.
            if (MainConfig._current._sliderRangeOverride.Value) {
                ChestAndBoobs();
                if (_loadSliders) { SetSliders(); }
            }
            CheckForScrollInput();
        }
        /// <summary>
        /// Sends the chest slider value to exactly one shape on both the base and the armor meshes,
        /// and zeroes the other. For example, a value of 40 with the chest displayed sets boob
        /// shape 0 to 40 and body shape 2 to 0. Without the chest displayed it is the reverse.
        /// </summary>
        private static void ChestAndBoobs() {
            if (_charGen._currentRaceModel._displayBoobs) {
                _charGen._currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _charGen._bodySlider_chestSize.value);
                _charGen._eD._armorBoobMesh.SetBlendShapeWeight(0, _charGen._bodySlider_chestSize.value);
                _charGen._currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0f);
                _charGen._eD._armorBodyMesh.SetBlendShapeWeight(2, 0f);
                return;
            }
            _charGen._currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _charGen._bodySlider_chestSize.value);
            _charGen._eD._armorBodyMesh.SetBlendShapeWeight(2, _charGen._bodySlider_chestSize.value);
            _charGen._currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0f);
            _charGen._eD._armorBoobMesh.SetBlendShapeWeight(0, 0f);
        }
        private static void EyesAndMouthControls() {
            // Skipped while the name field has focus, so typing a name does not fire expressions.
            if (_charGen._characterNameInputField.isFocused) { return; }
            #region eyes
            // Each key acts on release, and several keys released on the same frame are applied in
            // the order written.
            if (Input.GetKeyUp(KeyCode.W)) { _charGen._currentRaceModel.Set_EyeCondition(EyeCondition.happy, 2f); }
            if (Input.GetKeyUp(KeyCode.S)) { _charGen._currentRaceModel.Set_EyeCondition(EyeCondition.sad, 2f); }
            if (Input.GetKeyUp(KeyCode.A)) { _charGen._currentRaceModel.Set_EyeCondition(EyeCondition.angry, 2f); }
            if (Input.GetKeyUp(KeyCode.D)) { _charGen._currentRaceModel.Set_EyeCondition(EyeCondition.shocked, 2f); }
            if (Input.GetKeyUp(KeyCode.E)) { _charGen._currentRaceModel.Set_EyeCondition(EyeCondition.sparkle, 2f); }
            if (Input.GetKeyUp(KeyCode.Q)) { _charGen._currentRaceModel.Set_EyeCondition(EyeCondition.seduce, 2f); }
            if (Input.GetKeyUp(KeyCode.R)) { _charGen._currentRaceModel.Set_EyeCondition(EyeCondition.hurt, 2f); }
            #endregion
            #region mouth
            if (Input.GetKeyUp(KeyCode.F)) { _charGen._currentRaceModel.Set_MouthCondition(MouthCondition.talk, 2f); }
            #endregion
            // Z pauses the animator when its speed is exactly 1: it sets the speed and layer 5
            // weight to 0 and snaps to state 0. Any other speed is set back to 1 with weight 1.
            if (Input.GetKeyUp(KeyCode.Z)) {
                bool t = _charGen._currentRaceModel._raceAnimator.speed == 1;
                _charGen._currentRaceModel._raceAnimator.speed = t ? 0 : 1;
                _charGen._currentRaceModel._raceAnimator.SetLayerWeight(5, t ? 0 : 1f);
                if (t) { _charGen._currentRaceModel._raceAnimator.CrossFade(0, 0f); }
            }
        }

        /// <summary>
        /// Requires the config binds to hold Min and Max entries for the current race and for every
        /// key in _sliders, and Boobs as well when the chest is displayed.
        /// </summary>
        private static void SetSliders() {
            _charGen._chestIcon.sprite = _charGen._currentRaceModel._displayBoobs ? _charGen._boobIcoSprite : _charGen._torsoIcoSprite;
            foreach (var item in _sliders.Keys) {
                _sliders[item].minValue = ConfigManager._yourLimitsBinds[_race][item][MinMax.Min].Value;
                _sliders[item].maxValue = ConfigManager._yourLimitsBinds[_race][item][MinMax.Max].Value;
            }
            // This overrides the Torso limits written in the loop.
            if (_charGen._currentRaceModel._displayBoobs) {
                _sliders[CondType.Torso].minValue = ConfigManager._yourLimitsBinds[_race][CondType.Boobs][MinMax.Min].Value;
                _sliders[CondType.Torso].maxValue = ConfigManager._yourLimitsBinds[_race][CondType.Boobs][MinMax.Max].Value;
            }
            _loadSliders = false;
        }

        /// <summary>
        /// Scrolls the first registered slider under the pointer. Shift is checked after Ctrl, so
        /// it wins when both are held.
        /// </summary>
        private static void CheckForScrollInput() {
            if (Controls.GetScrollwheelAxis(out var scrollAxis)) {
                var slider = _sliders.Values.FirstOrDefault(s => s.isPointerInside);
                if (slider) {
                    _sliderScroll = true;
                    int iLimit = 4;
                    if (Controls._anyCtrl) { iLimit = 1; }
                    if (Controls._anyShift) { iLimit = 8; }
                    // For example, stepSize 1, an axis of 1 and Shift held give a new value of the
                    // old value minus 8. Slider.Set clamps the result to the slider's range.
                    slider.Set(slider.value - slider.stepSize * (scrollAxis * iLimit));
                }
            }
        }
    }
}
