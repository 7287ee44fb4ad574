using Homebrewery.Code.Enums;
using System;

namespace Homebrewery.Code.Commands
{
    internal static class TestDye
    {
        /// TEST Dye to temporarily affect while making a model, so you can see differences in real time.
        private static ScriptableArmorDye _item;
        /// ColorAdjustShader_Profile of TEST Dye
        private static ColorAdjustShader_Profile _props;


        /// Either returns the TEST Dye's ScriptableArmorDye object, or throws an error if it can't. May throw Exceptions.
        internal static ScriptableArmorDye Item
        {
            get
            {
                if (_item == null &&
                    GameManager._current._cachedScriptableItems.TryGetValue("TEST Dye-Galrenex-Homebrewery-Dye-Homebrewery_Dye_Test", out var test))
                {
                    // An entry under this key that is not a ScriptableArmorDye leaves _item null,
                    // so the getter falls through to the throw below.
                    if (test is ScriptableArmorDye dye)
                        _item = dye;
                }

                // The lookup is retried on every read until the dye is found; after that the
                // cached object is returned without touching _cachedScriptableItems again.
                return _item.L() ?? throw new InvalidOperationException("Could not get TEST Dye from _cachedScriptableItems!");
            }
        }

        /// Either returns the TEST Dye's ColorAdjustShader_Profile object, or throws an error if it can't. May throw Exceptions.
        internal static ColorAdjustShader_Profile Props
        {
            get
            {
                // Cached after the first read, so later changes to Item._dyeParams are not picked
                // up here.
                if (_props == null)
                {
                    _props = Item._dyeParams;
                }

                return _props ?? throw new InvalidOperationException("Could not get TEST Dye's _dyeParams object!");
            }
        }



        /// The TEST Dye's Hue. May throw Exceptions.
        internal static float Hue
        {
            get => Props._hue;
            // Values outside -360..360 are clamped, not wrapped; use SetRepeat to wrap around
            // instead.
            set => Props._hue =
                UnityEngine.Mathf.Clamp(value, -360f, 360f);
        }

        /// The TEST Dye's Saturation. May throw Exceptions.
        internal static float Saturation
        {
            get => Props._saturation;
            // Values outside 0..2 are clamped; 0 is the lower limit and 2 the upper.
            set => Props._saturation =
                UnityEngine.Mathf.Clamp(value, 0, 2);
        }

        /// The TEST Dye's Brightness. May throw Exceptions.
        internal static float Brightness
        {
            get => Props._brightness;
            // Values outside -1..1 are clamped.
            set => Props._brightness =
                UnityEngine.Mathf.Clamp(value, -1, 1);
        }

        /// The TEST Dye's Contrast. May throw Exceptions.
        internal static float Contrast
        {
            get => Props._contrast;
            // Values outside 0..2 are clamped, the same range as Saturation.
            set => Props._contrast =
                UnityEngine.Mathf.Clamp(value, 0, 2);
        }

        /// Returns the value of the property <paramref name="prop"/>. May throw Exceptions.
        internal static float GetValue(DyeProp prop)
        {
            return prop switch
            {
                DyeProp.Hue => Hue,
                DyeProp.Saturation => Saturation,
                DyeProp.Brightness => Brightness,
                DyeProp.Contrast => Contrast,
                _ => throw new InvalidOperationException("TestDye.GetValue() - Invalid property!"),
            };
        }

        /// Sets the value of the property <paramref name="prop"/> to <paramref name="value"/>. May throw Exceptions.
        private static float SetValue(DyeProp prop, float value)
        {
            // Each arm assigns through the clamping setter, so the value returned is the one
            // passed in, not the clamped one.
            return prop switch
            {
                DyeProp.Hue => Hue = value,
                DyeProp.Saturation => Saturation = value,
                DyeProp.Brightness => Brightness = value,
                DyeProp.Contrast => Contrast = value,
                _ => throw new InvalidOperationException("TestDye.SetValue() - Invalid property!"),
            };
        }

        /// Sets <paramref name="prop"/> to <paramref name="value"/> directly, with no changes. May throw Exceptions.
        internal static void SetDirectly(DyeProp prop, float value)
        {
            // The setter still clamps, so "directly" means no wrapping rather than no limits.
            SetValue(prop, value);
        }

        /// Adds <paramref name="value"/> to a property, and makes it do maths if it exceeds its limits in order to continue wrapping back around that many times until it can stop. May throw Exceptions.
        internal static void SetRepeat(DyeProp prop, float value)
        {
            // This caps the added amount so each wrap loop below runs only a few times, even for
            // huge or infinite input.
            value = UnityEngine.Mathf.Clamp(value, -1080f, 1080f);

            switch (prop)
            {
                case DyeProp.Hue:
                    // The delta is relative to the current hue. The span from -360 to 360 is 720
                    // wide, so wrapping steps by 720. For example, 300 + 100 = 400 becomes -320.
                    value += Hue;
                    while (value > 360f) value -= 720f;
                    while (value < -360f) value += 720f;
                    Hue = value;
                    break;

                case DyeProp.Saturation:
                    // The span is 0..2, so wrapping steps by 2. For example, 1.5 + 0.8 = 2.3
                    // becomes 0.3.
                    value += Saturation;
                    while (value > 2f) value -= 2f;
                    while (value < 0f) value += 2f;
                    Saturation = value;
                    break;

                case DyeProp.Brightness:
                    // The span is -1..1, so wrapping steps by 2. For example, 0.5 + 0.7 = 1.2
                    // becomes -0.8.
                    value += Brightness;
                    while (value > 1f) value -= 2f;
                    while (value < -1f) value += 2f;
                    Brightness = value;
                    break;

                case DyeProp.Contrast:
                    // Wraps over 0..2 in the same way as Saturation.
                    value += Contrast;
                    while (value > 2f) value -= 2f;
                    while (value < 0f) value += 2f;
                    Contrast = value;
                    break;

                // This is reached by any value cast to DyeProp that is not one of the four named
                // members.
                default:
                    throw new InvalidOperationException("TestDye.SetRepeat() - Invalid property!");
            }
        }
    }
}
