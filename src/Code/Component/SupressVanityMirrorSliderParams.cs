/*
 * Skips VanityMirrorManager's slider parameter setup while the slider range override option is on.
 */
using System.Linq;
using System.Reflection;
using HarmonyLib;
using System;

namespace Homebrewery.Code.Component;

[HarmonyPatch]
public static class SupressVanityMirrorSliderParams
{
    [HarmonyTargetMethod]
    private static MethodInfo TargetMethod() => AccessTools.GetDeclaredMethods(typeof(VanityMirrorManager)).First(x => x.Name.Contains("Init_SliderParams", StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Returning false cancels the original, so setup runs only with the override off.
    /// </summary>
    [HarmonyWrapSafe]
    private static bool Prefix() => !Config.MainConfig._current._sliderRangeOverride.Value;
}
