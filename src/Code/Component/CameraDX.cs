/*
 * Takes over the game's third-person camera. A helper object held at head height becomes the
 * camera's follow target. Zoom distance comes from the scroll wheel, the d-pad and optional extra
 * keys, and the player model is hidden at minimum zoom. A freecam mode flies that helper around.
 * Update moves the follow target and runs freecam input; LateUpdate then sets the zoom range, the
 * collision distance and the final camera position. A Harmony prefix skips CameraCollision.Update
 * while this component is enabled with the feature on, and another prefix rewrites the camera
 * offset slider limits before SettingsManager.Start.
 */
using UnityEngine;
using HarmonyLib;

using Homebrewery.Code.Config;


namespace Homebrewery.Code.Component
{
    internal sealed class CameraDX : MonoBehaviour
    {
        #region Vars + Acess

        /// <summary>
        /// Assigned in Awake; the Harmony prefix reads it to decide whether the game's own
        /// collision update runs.
        /// </summary>
        internal static CameraDX _current;
        /// <summary>
        /// Evaluated on every access, so each use needs Player._mainPlayer and its model to exist.
        /// </summary>
        private static Transform _head => Player._mainPlayer._pVisual._playerRaceModel._headBoneTransform;
        /// <summary>
        /// Vertical armature scale used as the character's height factor, where 1 is the base size.
        /// </summary>
        private static float _heightWeight => Player._mainPlayer._pVisual._playerRaceModel._armatureTransform.localScale.y;
        /// <summary>
        /// With _spacing this gives the vertical follow offset: height 1.2 yields 0.45 + 0.5 * 0.2
        /// = 0.55.
        /// </summary>
        private readonly float _baseOffset = 0.45f;
        private readonly float _spacing = 0.5f;
        /// <summary>
        /// Height factor the helper was last aligned for; a change triggers realignment in Update.
        /// </summary>
        private float _heightCache;
        private GameObject _camObject;
        internal bool _freecam;
        /// <summary>
        /// When set, input moves the helper and the player is locked; when clear, the helper is
        /// pinned to _freecamPos.
        /// </summary>
        internal bool _freecamLock;
        /// <summary>
        /// When set, freecam moves along fixed axes instead of being rotated by the camera's local
        /// rotation.
        /// </summary>
        internal bool _freecamAxis;
        /// <summary>
        /// Follows the camera while freecam is off, so entering freecam starts the helper where the
        /// camera already is.
        /// </summary>
        private Vector3 _freecamPos;
        #endregion


        /// <summary>
        /// Needs the main player to exist, because the helper is parented to the player and placed
        /// at head height.
        /// </summary>
        private void Awake()
        {
            _current = this;

            _camObject = new("CameraDXObject");
            _camObject.transform.parent = Player._mainPlayer.transform;

            ResetCamObject();

            _camObject.transform.rotation = _head.rotation;
            _heightCache = _heightWeight;

            // A disabled component skips Update and LateUpdate, so the Harmony prefix lets the
            // original collision update run.
            if (!MainConfig._current._cameraDX.Value) _current.enabled = false;
        }

        #region Misc

        /// <summary>
        /// Keeps the helper's x and z and only moves it to the head's height.
        /// </summary>
        private void AlignCamObject()
        {
            _camObject.transform.position = new(_camObject.transform.position.x, _head.position.y, _camObject.transform.position.z);
        }

        private void ResetCamObject()
        {
            _camObject.transform.position = new(Player._mainPlayer.transform.position.x, _head.position.y, Player._mainPlayer.transform.position.z);
        }

        /// <summary>
        /// Hands the follow target back to the player transform; in orbit mode the next Update
        /// swaps it to the helper again.
        /// </summary>
        internal void FreecamOff()
        {
            if (!_freecam) return;

            _freecam = false;
            _freecamLock = false;

            ResetCamObject();

            CameraFunction._current._CameraFollowObj = Player._mainPlayer.transform;

            CameraCollision._current._maxDistance = 10;

            // Only an Action lock is cleared, so other movement locks are left in place.
            if (Player._mainPlayer._pMove._movementLockType == MovementLockType.Action) Player._mainPlayer._pMove._movementLockType = MovementLockType.None;
        }
        #endregion


        #region Controls

        private void FreecamControls()
        {
            // Jump raises the helper and dash lowers it; jump wins when both are held.
            float input_up = Input.GetKey(InputControlManager.current._jump) ? 1f : (Input.GetKey(InputControlManager.current._dash) ? -1f : 0f);
            Vector3 moveVector = new(InputControlManager.current._horiz_input, input_up, InputControlManager.current._vert_input);

            // Normalizing keeps diagonal movement from being faster.
            moveVector = moveVector.normalized;

            if (!_freecamAxis) moveVector = CameraFunction._current.localRotation * moveVector;

            _camObject.transform.position += MainConfig._current._freecam_Speed.Value * Time.deltaTime * moveVector;

            _freecamPos = _camObject.transform.position;
        }

        /// <summary>
        /// Moves the helper forward or back along z at a quarter of freecam speed. The scroll value
        /// is negated here, while Handle_DistanceControl adds it to the zoom distance.
        /// </summary>
        private void FineControl()
        {
            float moveDir = 0f;
            if (Controls.GetScrollwheelAxis(out float scrollwheelAxis)) moveDir += -scrollwheelAxis;
            // The d-pad counts only while neither trigger is held, the same rule the zoom code
            // uses.
            if (!GamepadInput.GetButton(GamepadButton.LeftTrigger) && !GamepadInput.GetButton(GamepadButton.RightTrigger) && GetDpad(out int dpadDir))
            {
                moveDir += dpadDir;
            }

            if(MainConfig._current._cameraDX_ExtraKeys.Value)
            {
                if (MainConfig._current._cameraDX_ExtraKeys_StepMode.Value && GetExtraKeysPress(out int stepDir)) moveDir += stepDir * 0.1f;
                else if(!MainConfig._current._cameraDX_ExtraKeys_StepMode.Value && GetExtraKeysHeld(out int holdDir)) moveDir += (holdDir * Time.deltaTime);
            }

            Vector3 moveVector = new(0, 0, moveDir);

            // After normalizing, only the sign of moveDir matters: a 0.1 key step and a full d-pad
            // press move equally fast, and opposite inputs that cancel to zero move nothing.
            moveVector = moveVector.normalized;

            if (!_freecamAxis) moveVector = CameraFunction._current.localRotation * moveVector;

            _camObject.transform.position += MainConfig._current._freecam_Speed.Value / 4f * Time.deltaTime * moveVector;

            _freecamPos = _camObject.transform.position;
        }

        #endregion


        #region Update

        private void Update()
        {
            // Returns early when the feature is off or there is no main player.
            if (!MainConfig._current._cameraDX.Value || !Player._mainPlayer) return;


            // Reapplied every frame so the configured far clip plane keeps replacing any other
            // value.
            if(MainConfig._current._cameraDX_OverrideFarClipPlane.Value)
            {
                CameraFunction._current._mainCamera.farClipPlane = MainConfig._current._cameraDX_OverrideFarClipPlane_Value.Value;
                CameraFunction._current._UICamera.farClipPlane = MainConfig._current._cameraDX_OverrideFarClipPlane_Value.Value;
            }


            // The freecam branch returns early, so orbit handling below never runs while freecam
            // is on.
            if (_freecam)
            {
                CameraFunction._current._CameraFollowObj = _camObject.transform;
                // Vertical adjust is zeroed so the camera centres on the helper itself.
                CameraFunction._current.positionAdjust.y = 0f;

                if (_freecamLock)
                {
                    if (Player._mainPlayer._pMove._movementLockType != MovementLockType.Action) Player._mainPlayer._pMove._movementLockType = MovementLockType.Action;

                    // Gravity is still run for the player each frame while movement is locked.
                    Player._mainPlayer._pMove.Handle_Gravity();

                    // Camera input is ignored while the player is typing in chat.
                    if (!Player._mainPlayer._inChat)
                    {
                        FreecamControls();
                        FineControl();
                    }
                }
                else _camObject.transform.position = _freecamPos;

                return;
            }
            else
            {
                _freecamPos = CameraCollision._current.transform.position;
            }


            if (!MainConfig._current._cameraDX_CameraOrbitsHead.Value) return;

            _camObject.transform.rotation = _head.rotation;

            // Realigns only when the height factor changed and the helper is not already at head
            // height, then records the new factor.
            if (_heightWeight != _heightCache && _camObject.transform.position.y != _head.position.y)
            {
                AlignCamObject();

                _heightCache = _heightWeight;
            }

            // Swaps the follow target only while it is still the player transform, which covers
            // the first frame and the frame after FreecamOff.
            if (CameraFunction._current._CameraFollowObj == Player._mainPlayer.transform)
            {
                CameraFunction._current._CameraFollowObj = _camObject.transform;
                CameraFunction._current.positionAdjust.y = _baseOffset + (_spacing * (_heightWeight - 1));
            }
        }

        private void LateUpdate()
        {
            // Positions the camera after Update, replacing the work of the skipped
            // CameraCollision.Update.
            if (!MainConfig._current._cameraDX.Value || !Player._mainPlayer) return;


            Handle_DistanceControl();


            // Freecam pins the distance at 1.21; otherwise zoom is clamped, e.g. min 1 and max 10
            // turn a scrolled 11 into 10.
            CameraCollision._current._maxDistance = _freecam ? 1.21f : Mathf.Clamp(CameraCollision._current._maxDistance, 
                MainConfig._current._cameraDX_MinZoom.Value, MainConfig._current._cameraDX_MaxZoom.Value);

            // Always-show wins unless the model is force-hidden; otherwise the model hides at
            // minimum zoom outside freecam, and the flag set by HideChar triggers the unhide
            // later.
            if (MainConfig._current._cameraDX_AlwaysShowPlayer.Value && !Player._mainPlayer._pVisual._forceHidden) HideChar(false);
            else if (!_freecam && CameraCollision._current._maxDistance <= MainConfig._current._cameraDX_MinZoom.Value) HideChar(true);
            else if(CameraCollision._current._unhidePlayerModel) HideChar(false);

            // A detected ground hit scales its distance by step and clamps it to the zoom range: a
            // hit at 4 with step 0.9 gives 3.6. Otherwise, or when collision is ignored, the full
            // max distance is used.
            CameraCollision._current._distance = 
                (!MainConfig._current._cameraDX_IgnoreCollision.Value && CameraCollision._current.Handle_DetectGroundLayer()) ? 
                    Mathf.Clamp(CameraCollision._current._hit.distance * CameraCollision._current.step, 
                    CameraCollision._current.minDistance, CameraCollision._current._maxDistance) 
                : 
                    CameraCollision._current._maxDistance;

            // Places the camera along the dolly direction at the chosen distance.
            CameraCollision._current.transform.localPosition = CameraCollision._current.dollyDir * CameraCollision._current._distance;
        }

        private static void HideChar(bool hide)
        {
            Player._mainPlayer._pVisual.RenderPlayerModel(!hide);
            // Stores the hide state so LateUpdate can restore the model once the camera leaves
            // minimum zoom.
            CameraCollision._current._unhidePlayerModel = hide;
        }

        private static void Handle_DistanceControl()
        {
            // Zoom input is ignored while buffering, in a UI or in chat.
            if (Player._mainPlayer._bufferingStatus || Player._mainPlayer._inUI || Player._mainPlayer._inChat) return;


            // The scroll wheel adds a fixed step per notch, while held inputs below scale with
            // time.
            if (Controls.GetScrollwheelAxis(out float scrollwheelAxis)) CameraCollision._current._maxDistance += scrollwheelAxis * MainConfig._current._cameraDX_ZoomStep.Value;
            
            if (!GamepadInput.GetButton(GamepadButton.LeftTrigger) && !GamepadInput.GetButton(GamepadButton.RightTrigger) && GetDpad(out int dpadDir))
            {
                CameraCollision._current._maxDistance += dpadDir * MainConfig._current._cameraDX_ZoomSpeed.Value * Time.deltaTime;
            }


            if (MainConfig._current._cameraDX_ExtraKeys.Value)
            {
                if (MainConfig._current._cameraDX_ExtraKeys_StepMode.Value && GetExtraKeysPress(out int stepDir)) CameraCollision._current._maxDistance += (stepDir * 0.1f) * MainConfig._current._cameraDX_ZoomStep.Value;
                else if (!MainConfig._current._cameraDX_ExtraKeys_StepMode.Value && GetExtraKeysHeld(out int holdDir)) CameraCollision._current._maxDistance += (holdDir * MainConfig._current._cameraDX_ZoomSpeed.Value * Time.deltaTime);
            }
        }


        /// <summary>
        /// Up returns -1 (shorter distance) and down +1; up wins when both are pressed.
        /// </summary>
        private static bool GetDpad(out int dir)
        {
            dir = 0;

            if (GamepadInput.GetButton(GamepadButton.DPadUp))
            {
                dir = -1;
                return true;
            }
            else if (GamepadInput.GetButton(GamepadButton.DPadDown))
            {
                dir = 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports keys held on the current frame, for continuous zooming.
        /// </summary>
        private static bool GetExtraKeysHeld(out int dir)
        {
            dir = 0;

            if (Input.GetKey(Controls._zoomIn))
            {
                dir = -1;
                return true;
            }
            else if (Input.GetKey(Controls._zoomOut))
            {
                dir = 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports only the frame a key goes down, for step mode.
        /// </summary>
        private static bool GetExtraKeysPress(out int dir)
        {
            dir = 0;

            if (Input.GetKeyDown(Controls._zoomIn))
            {
                dir = -1;
                return true;
            }
            else if (Input.GetKeyDown(Controls._zoomOut))
            {
                dir = 1;
                return true;
            }

            return false;
        }
        #endregion


        /// <summary>
        /// Slider limits come from config; if either slider is missing, it logs at level 4 and
        /// changes neither.
        /// </summary>
        internal static void OffsetSliders()
        {
            if (!SettingsManager._current._cameraVertPosSlider || !SettingsManager._current._cameraHorizPosSlider) 
            { 
                HB.Log("Camera position offset sliders did not exist!", 4);
                return;
            }

            SettingsManager._current._cameraVertPosSlider.minValue = MainConfig._current._camera_VerticalMin.Value;
            SettingsManager._current._cameraVertPosSlider.maxValue = MainConfig._current._camera_VerticalMax.Value;

            SettingsManager._current._cameraHorizPosSlider.minValue = MainConfig._current._camera_HorizontalLeft.Value;
            SettingsManager._current._cameraHorizPosSlider.maxValue = MainConfig._current._camera_HorrizontalRight.Value;
        }
    }



    [HarmonyPatch(typeof(CameraCollision), "Update")]
    public static class CameraCollisonDX
    {
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        static bool UpdatePatch()
        {
            // Returning false skips the original update: this happens when there is no main
            // player, or when CameraDX exists, is enabled and the feature is on.
            return Player._mainPlayer && (!CameraDX._current || !CameraDX._current.enabled || !MainConfig._current._cameraDX.Value);
        }
    }


    [HarmonyPatch(typeof(SettingsManager), "Start")]
    public static class OverrideCameraOffsetSliders
    {
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        static void StartPatch()
        {
            // Runs before SettingsManager.Start, so the sliders get their new limits at that
            // point.
            CameraDX.OffsetSliders();
        }
    }
}
