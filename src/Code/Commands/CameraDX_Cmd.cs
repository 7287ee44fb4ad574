/*
 * Handles a chat command that turns the CameraDX camera component on or off and edits its
 * settings: zoom limits, zoom keys, view toggles, offset slider ranges and far clip distance. Cam
 * is the entry point. It stores the caller in a shared static field, toggles CameraDX when given
 * no arguments, and otherwise looks up the first argument in a table of subcommands. Each
 * subcommand handler receives the next two arguments, with empty strings in place of missing ones,
 * and reports back through the stored caller. Handlers change MainConfig entries, and the offset
 * commands also write to the SettingsManager sliders directly.
 */
using AtlyssCommandLib.API;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Homebrewery.Code.Commands
{
    internal static class CameraDX_Cmd
    {
        /// <summary>
        /// Caller of the most recent Cam call. The subcommand handlers have no caller parameter and
        /// send every message to this value, so they must be reached through Cam, which sets it
        /// before dispatching.
        /// </summary>
        private static Caller _caller;
        internal static void Message(Caller caller, string input) => Cmd.Message(caller, input);
        internal static void Error(Caller caller, string input) => Cmd.Error(caller, input);
        /// <summary>
        /// Every caller below treats a false result as a failed parse, and the setters then keep
        /// the current value.
        /// </summary>
        internal static bool Float(string input, out float f) => Cmd.Float(input, out f);

        /// <summary>
        /// Maps subcommand names to handlers, ignoring case. Several aliases share one handler, so
        /// "fps", "orbit" and "head" all toggle the same setting. A handler's two parameters are
        /// the second and third command arguments.
        /// </summary>
        internal static readonly Dictionary<string, Action<string, string>> _cameraSubcommands = new Dictionary<string, Action<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "on", CameraDXOn },
            { "off", CameraDXOff },
            { "fps", CameraDXFps },
            { "orbit", CameraDXFps },
            { "head", CameraDXFps },
            { "cull", CameraDXCull },
            { "show", CameraDXCull },
            { "hide", CameraDXCull },
            { "clip", CameraDXClip },
            { "collide", CameraDXClip },
            { "reset", CameraDXReset },
            { "min", CameraDXMin },
            { "max", CameraDXMax },
            { "minmax", CameraDXMinmax },
            { "zoom", CameraDXMinmax },
            { "step", CameraDXStep },
            { "speed", CameraDXSpeed },
            { "key", CameraDXKeys },
            { "keys", CameraDXKeys },
            { "bind", CameraDXKeys },
            { "offset", CameraOffset },
            { "far", CameraFarClipPlane },
            { "farclip", CameraFarClipPlane },
            { "farclipplane", CameraFarClipPlane }
        };

        /// <summary>
        /// Returns true whenever the input was handled, even when an error about Freecam was
        /// reported. It returns false only for an unknown subcommand.
        /// </summary>
        internal static bool Cam(Caller caller, string[] input)
        {
            _caller = caller;
            if (input.Length == 0)
            {
                // Turning off is refused while Freecam is active. The check applies only when
                // CameraDX is currently on, so turning it on is never blocked here.
                if (MainConfig._current._cameraDX.Value && CameraDX._current._freecam)
                {
                    Error(caller, "Cannot turn off CameraDX while using Freecam!");
                    return true;
                }
                // The config value is flipped first and the component's enabled flag is then
                // copied from it, which keeps the two in step.
                MainConfig._current._cameraDX.Value = !MainConfig._current._cameraDX.Value;
                CameraDX._current.enabled = MainConfig._current._cameraDX.Value;
                Message(caller, MainConfig._current._cameraDX.Value ? "CameraDX is now on" : "CameraDX is now off");
                return true;
            }
            if (_cameraSubcommands.TryGetValue(input[0], out var sub))
            {
                // Missing arguments become empty strings, and anything past the third word is
                // ignored. For example, "cam zoom 2 40" calls CameraDXMinmax("2", "40"), while
                // "cam zoom" calls it with two empty strings.
                if (input.Length == 1) sub(string.Empty, string.Empty);
                else if (input.Length == 2) sub(input[1], string.Empty);
                else sub(input[1], input[2]);
                return true;
            }
            Error(caller, "Argument not recognised!");
            return false;
        }

        /// <summary>
        /// Unlike CameraDXOff and the bare toggle in Cam, switching on has no Freecam check.
        /// </summary>
        internal static void CameraDXOn(string c, string _)
        {
            MainConfig._current._cameraDX.Value = true;
            CameraDX._current.enabled = MainConfig._current._cameraDX.Value;
            Message(_caller, "CameraDX is now on");
        }
        internal static void CameraDXOff(string c, string _)
        {
            if (MainConfig._current._cameraDX.Value && CameraDX._current._freecam)
            {
                Error(_caller, "Cannot turn off CameraDX while using Freecam!");
                return;
            }
            MainConfig._current._cameraDX.Value = false;
            CameraDX._current.enabled = MainConfig._current._cameraDX.Value;
            Message(_caller, "CameraDX is now off");
        }
        /// <summary>
        /// A plain toggle that ignores both arguments, as do CameraDXCull and CameraDXClip below.
        /// </summary>
        internal static void CameraDXFps(string c, string _)
        {
            MainConfig._current._cameraDX_CameraOrbitsHead.Value = !MainConfig._current._cameraDX_CameraOrbitsHead.Value;
            if (!MainConfig._current._cameraDX_CameraOrbitsHead.Value)
            {
                // When head orbiting is switched off, the camera follows the player again with its
                // position adjustment at the player's head position.
                CameraFunction._current._CameraFollowObj = Player._mainPlayer.transform;
                CameraFunction._current.positionAdjust = Player._mainPlayer._pVisual._headPos;
            }
            Message(_caller, $"CameraDX CameraOrbitsHead is now {(MainConfig._current._cameraDX_CameraOrbitsHead.Value ? "on" : "off")}");
        }
        internal static void CameraDXCull(string c, string _)
        {
            MainConfig._current._cameraDX_AlwaysShowPlayer.Value = !MainConfig._current._cameraDX_AlwaysShowPlayer.Value;
            Message(_caller, $"CameraDX AlwaysShowPlayer is now {(MainConfig._current._cameraDX_AlwaysShowPlayer.Value ? "on" : "off")}");
        }
        internal static void CameraDXClip(string c, string _)
        {
            MainConfig._current._cameraDX_IgnoreCollision.Value = !MainConfig._current._cameraDX_IgnoreCollision.Value;
            Message(_caller, $"CameraDX IgnoreCollision is now {(MainConfig._current._cameraDX_IgnoreCollision.Value ? "on" : "off")}");
        }
        /// <summary>
        /// Restores the zoom limits, step and speed from each entry's DefaultValue, falling back to
        /// the literal only when DefaultValue is not a float, and switches the three view toggles
        /// off. ExtraKeys, the offsets and the far clip settings are left as they are.
        /// </summary>
        internal static void CameraDXReset(string c, string _)
        {
            MainConfig._current._cameraDX_MinZoom.Value = MainConfig._current._cameraDX_MinZoom.DefaultValue is float dmin ? dmin : 0.6f;
            MainConfig._current._cameraDX_MaxZoom.Value = MainConfig._current._cameraDX_MaxZoom.DefaultValue is float dmax ? dmax : 60f;
            MainConfig._current._cameraDX_ZoomStep.Value = MainConfig._current._cameraDX_ZoomStep.DefaultValue is float dstep ? dstep : 35.5f;
            MainConfig._current._cameraDX_ZoomSpeed.Value = MainConfig._current._cameraDX_ZoomSpeed.DefaultValue is float dspd ? dspd : 65.5f;
            MainConfig._current._cameraDX_AlwaysShowPlayer.Value = false;
            MainConfig._current._cameraDX_CameraOrbitsHead.Value = false;
            MainConfig._current._cameraDX_IgnoreCollision.Value = false;
            // These figures are fixed text and are not read back from the config.
            Message(_caller, "CameraDX zoom min-max reset (0.6 - 60)");
            Message(_caller, "CameraDX step & speed reset (35.5 & 65.5)");
            Message(_caller, "CameraDX options set to false");
        }
        /// <summary>
        /// When Float reports failure the value is reassigned unchanged, so an unparsable or absent
        /// argument only prints the current MinZoom. Max, Step and Speed below work the same way.
        /// </summary>
        internal static void CameraDXMin(string input, string c)
        {
            MainConfig._current._cameraDX_MinZoom.Value = Float(input, out float f) ? f : MainConfig._current._cameraDX_MinZoom.Value;
            Message(_caller, $"CameraDX MinZoom is now {MainConfig._current._cameraDX_MinZoom.Value}");
        }
        internal static void CameraDXMax(string input, string c)
        {
            MainConfig._current._cameraDX_MaxZoom.Value = Float(input, out float f) ? f : MainConfig._current._cameraDX_MaxZoom.Value;
            Message(_caller, $"CameraDX MaxZoom is now {MainConfig._current._cameraDX_MaxZoom.Value}");
        }
        /// <summary>
        /// Parses each bound on its own, so either can fail and keep its old value while the other
        /// is still set. For example, "cam zoom 2 abc" changes only MinZoom.
        /// </summary>
        internal static void CameraDXMinmax(string input1, string input2)
        {
            MainConfig._current._cameraDX_MinZoom.Value = Float(input1, out float fmin) ? fmin : MainConfig._current._cameraDX_MinZoom.Value;
            MainConfig._current._cameraDX_MaxZoom.Value = Float(input2, out float fmax) ? fmax : MainConfig._current._cameraDX_MaxZoom.Value;
            Message(_caller, $"CameraDX Min: {MainConfig._current._cameraDX_MinZoom.Value}, Max: {MainConfig._current._cameraDX_MaxZoom.Value}");
        }
        internal static void CameraDXStep(string input, string c)
        {
            MainConfig._current._cameraDX_ZoomStep.Value = Float(input, out float f) ? f : MainConfig._current._cameraDX_ZoomStep.Value;
            Message(_caller, $"CameraDX ZoomStep is now {MainConfig._current._cameraDX_ZoomStep.Value}");
        }
        internal static void CameraDXSpeed(string input, string c)
        {
            MainConfig._current._cameraDX_ZoomSpeed.Value = Float(input, out float f) ? f : MainConfig._current._cameraDX_ZoomSpeed.Value;
            Message(_caller, $"CameraDX ZoomSpeed is now {MainConfig._current._cameraDX_ZoomSpeed.Value}");
        }
        /// <summary>
        /// With no first argument this toggles ExtraKeys. Otherwise the first argument picks in,
        /// out, step or reset, and the second is a key name.
        /// </summary>
        internal static void CameraDXKeys(string input1, string input2)
        {
            if (input1.Length == 0)
            {
                MainConfig._current._cameraDX_ExtraKeys.Value = !MainConfig._current._cameraDX_ExtraKeys.Value;
                Message(_caller, $"CameraDX ExtraKeys are now {(MainConfig._current._cameraDX_ExtraKeys.Value ? "on" : "off")}");
                return;
            }
            // Only the first character of the key name is upper-cased, so "pageDown" becomes
            // "PageDown" but "pagedown" becomes "Pagedown".
            if (input2.Length > 0)
            {
                char[] c = input2.ToCharArray();
                c[0] = char.ToUpperInvariant(c[0]);
                input2 = new string(c);
            }
            if (input1.Equals("in", StringComparison.OrdinalIgnoreCase))
            {
                // An empty key name skips the rebind and only reports the current Zoom In bind.
                // Controls._zoomIn is passed by ref alongside the config entry, so the call can
                // replace the live bind as well.
                if (input2.Length != 0 && !Controls.TrySetKeyCode(MainConfig._current._cameraDX_ExtraKeys_ZoomIn, input2, ref Controls._zoomIn))
                {
                    Error(_caller, $"{input2} is not a KeyCode!");
                    return;
                }
                // The bind shown is read from Controls._zoomIn, whether or not it was just
                // changed. The Zoom Out branch below mirrors this.
                Message(_caller, $"CameraDX ExtraKeys Zoom In bind is now {Controls._zoomIn}");
                return;
            }
            if (input1.Equals("out", StringComparison.OrdinalIgnoreCase))
            {
                if (input2.Length != 0 && !Controls.TrySetKeyCode(MainConfig._current._cameraDX_ExtraKeys_ZoomOut, input2, ref Controls._zoomOut))
                {
                    Error(_caller, $"{input2} is not a KeyCode!");
                    return;
                }
                Message(_caller, $"CameraDX ExtraKeys Zoom Out bind is now {Controls._zoomOut}");
                return;
            }
            if (input1.Equals("step", StringComparison.OrdinalIgnoreCase))
            {
                // Toggles step mode and ignores any key name given.
                MainConfig._current._cameraDX_ExtraKeys_StepMode.Value = !MainConfig._current._cameraDX_ExtraKeys_StepMode.Value;
                Message(_caller, $"CameraDX ExtraKeysStepMode is now {(MainConfig._current._cameraDX_ExtraKeys_StepMode.Value ? "on" : "off")}");
                return;
            }
            if (input1.Equals("reset", StringComparison.OrdinalIgnoreCase))
            {
                // Zoom In resets to PageUp and Zoom Out to PageDown, the config defaults. A
                // confirmation is printed only for each bind that was actually applied.
                if (Controls.TrySetKeyCode(MainConfig._current._cameraDX_ExtraKeys_ZoomIn, "PageUp", ref Controls._zoomIn))
                {
                    Message(_caller, $"CameraDX ExtraKeys Zoom In bind reset to {Controls._zoomIn}");
                }
                if (Controls.TrySetKeyCode(MainConfig._current._cameraDX_ExtraKeys_ZoomOut, "PageDown", ref Controls._zoomOut))
                {
                    Message(_caller, $"CameraDX ExtraKeys Zoom Out bind reset to {Controls._zoomOut}");
                }
                return;
            }
            // Reached for any first argument other than in, out, step or reset.
            Error(_caller, "Argument not recognised!");
        }
        /// <summary>
        /// With no argument this only reports both slider ranges. "up" and "down" set the vertical
        /// slider's max and min, and "left" and "right" set the horizontal slider's min and max,
        /// storing each value in config as well.
        /// </summary>
        internal static void CameraOffset(string input1, string input2)
        {
            if (input1.Length == 0)
            {
                Message(_caller, $"Camera Horizontal offset range is {SettingsManager._current._cameraHorizPosSlider.minValue} to {SettingsManager._current._cameraHorizPosSlider.maxValue}");
                Message(_caller, $"Camera Vertical offset range is {SettingsManager._current._cameraVertPosSlider.minValue} to {SettingsManager._current._cameraVertPosSlider.maxValue}");
                return;
            }
            if (input1.Equals("up", StringComparison.OrdinalIgnoreCase))
            {
                // An empty value short-circuits before Float is called and keeps the stored value,
                // so "cam offset up" only reports the current limit. The other three directions
                // behave the same.
                MainConfig._current._camera_VerticalMax.Value = input2.Length != 0 && Float(input2, out float f) ? f : MainConfig._current._camera_VerticalMax.Value;
                SettingsManager._current._cameraVertPosSlider.maxValue = MainConfig._current._camera_VerticalMax.Value;
                Message(_caller, $"Camera max Vertical offset (Up) is {SettingsManager._current._cameraVertPosSlider.maxValue}");
                return;
            }
            if (input1.Equals("down", StringComparison.OrdinalIgnoreCase))
            {
                MainConfig._current._camera_VerticalMin.Value = input2.Length != 0 && Float(input2, out float f) ? f : MainConfig._current._camera_VerticalMin.Value;
                SettingsManager._current._cameraVertPosSlider.minValue = MainConfig._current._camera_VerticalMin.Value;
                Message(_caller, $"Camera min Vertical offset (Down) is {SettingsManager._current._cameraVertPosSlider.minValue}");
                return;
            }
            if (input1.Equals("left", StringComparison.OrdinalIgnoreCase))
            {
                MainConfig._current._camera_HorizontalLeft.Value = input2.Length != 0 && Float(input2, out float f) ? f : MainConfig._current._camera_HorizontalLeft.Value;
                SettingsManager._current._cameraHorizPosSlider.minValue = MainConfig._current._camera_HorizontalLeft.Value;
                Message(_caller, $"Camera min Horizontal offset (Left) is {SettingsManager._current._cameraHorizPosSlider.minValue}");
                return;
            }
            if (input1.Equals("right", StringComparison.OrdinalIgnoreCase))
            {
                MainConfig._current._camera_HorrizontalRight.Value = input2.Length != 0 && Float(input2, out float f) ? f : MainConfig._current._camera_HorrizontalRight.Value;
                SettingsManager._current._cameraHorizPosSlider.maxValue = MainConfig._current._camera_HorrizontalRight.Value;
                Message(_caller, $"Camera max Horizontal offset (Right) is {SettingsManager._current._cameraHorizPosSlider.maxValue}");
                return;
            }
            if (input1.Equals("reset", StringComparison.OrdinalIgnoreCase))
            {
                // Each default falls back to the literal only when the entry's DefaultValue is not
                // a float, as in CameraDXReset.
                MainConfig._current._camera_VerticalMax.Value = MainConfig._current._camera_VerticalMax.DefaultValue is float dvmax ? dvmax : 0.15f;
                MainConfig._current._camera_VerticalMin.Value = MainConfig._current._camera_VerticalMin.DefaultValue is float dvmin ? dvmin : -0.1f;
                MainConfig._current._camera_HorizontalLeft.Value = MainConfig._current._camera_HorizontalLeft.DefaultValue is float dhl ? dhl : -0.25f;
                MainConfig._current._camera_HorrizontalRight.Value = MainConfig._current._camera_HorrizontalRight.DefaultValue is float dhr ? dhr : 0.25f;
                // The messages after this read the sliders, not the config, so they show whatever
                // ranges OffsetSliders left on them.
                CameraDX.OffsetSliders();
                Message(_caller, $"Camera Horizontal offset range reset: {SettingsManager._current._cameraHorizPosSlider.minValue} to {SettingsManager._current._cameraHorizPosSlider.maxValue}");
                Message(_caller, $"Camera Vertical offset range reset: {SettingsManager._current._cameraVertPosSlider.minValue} to {SettingsManager._current._cameraVertPosSlider.maxValue}");
                return;
            }
            Error(_caller, "Argument not recognised!");
        }
        /// <summary>
        /// With no argument this toggles the override and, if the override is now on, shows the
        /// stored distance. A number sets the distance without changing the override flag.
        /// </summary>
        internal static void CameraFarClipPlane(string input1, string c)
        {
            if (input1.Length == 0)
            {
                MainConfig._current._cameraDX_OverrideFarClipPlane.Value = !MainConfig._current._cameraDX_OverrideFarClipPlane.Value;
                Message(_caller, $"OverrideFarClipPlane is now {(MainConfig._current._cameraDX_OverrideFarClipPlane.Value ? "on" : "off")}!");
                if (MainConfig._current._cameraDX_OverrideFarClipPlane.Value) Message(_caller, $"FarClipPlane distance is {MainConfig._current._cameraDX_OverrideFarClipPlane_Value.Value}");
                return;
            }
            if (Float(input1, out float f))
            {
                // Distances below 10 are raised to 10: "cam far 5" stores 10, while "cam far 500"
                // stores 500.
                MainConfig._current._cameraDX_OverrideFarClipPlane_Value.Value= Mathf.Max(f, 10f);
                Message(_caller, $"FarClipPlane distance is now {MainConfig._current._cameraDX_OverrideFarClipPlane_Value.Value}");
                return;
            }
            // Reached only when a non-empty argument fails to parse; nothing is changed.
            Error(_caller, "Value could not be parsed!");
        }
    }
}
