/*
 * Reads key bindings from string config entries into KeyCode fields and answers per-frame input
 * queries for the modifier keys, the scroll wheel and a gamepad axis. The zoom keys start as
 * PageUp and PageDown until a config value replaces them.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace Homebrewery.Code;

internal static class Controls
{
    internal static void TrySetKeyCode(ConfigEntry<string> config, KeyCode def, ref KeyCode field)
    {
        // Parsing is case-sensitive, so 'pageup' fails. On failure the stored config text is
        // overwritten with the default's name.
        if (!System.Enum.TryParse(config.Value, out KeyCode key))
        {
            HB.Log($"Invalid KeyCode name for {config.Definition.Key}! Setting to default: {def}", 4);
            config.Value = def.ToString();
            field = def;
            return;
        }

        field = key;
    }

    internal static bool TrySetKeyCode(ConfigEntry<string> config, string input, ref KeyCode field)
    {
        if (!System.Enum.TryParse(input, out KeyCode key))
            return false;

        config.Value = key.ToString();
        field = key;
        return true;
    }

    internal static bool _anyShift => Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    
    internal static bool _anyCtrl => Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

    internal static bool GetScrollwheelAxis(out float axis)
    {
        axis = Input.GetAxis("Mouse ScrollWheel");
        return axis != 0f;
    }
    
    internal static bool GetGamepadAxis(GamepadAxis input, out float axis)
    {
        axis = GamepadInput.GetAxis(input);
        // Only a positive deflection of at least 0.05 counts. A negative value is still written to
        // axis, but the method returns false.
        return axis >= 0.05;
    }

    internal static KeyCode _zoomIn = KeyCode.PageUp;
    internal static KeyCode _zoomOut = KeyCode.PageDown;
}
