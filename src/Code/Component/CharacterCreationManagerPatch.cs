/*
 * Two Harmony patches on character creation. One skips the game's slider-parameter setup while the
 * slider range override setting is on. The other sets the height slider to the top of the current
 * race's height range each time a male body preset is chosen.
 */
using HarmonyLib;
using Homebrewery.Code.Config;
using System;
using System.Linq;
using System.Reflection;

namespace Homebrewery.Code.Component
{
    using static MainConfig;

    [HarmonyPatch]
    public static class SupressCharGenSliderParams
    {
        [HarmonyTargetMethod]
        static MethodInfo TargetMethod()
        {
            // The first declared method whose name contains this text, ignoring case, is patched,
            // and First throws if none matches.
            return AccessTools.GetDeclaredMethods(typeof(CharacterCreationManager))
                .First(x => x.Name.Contains("Init_SliderParams", StringComparison.OrdinalIgnoreCase));
        }

        [HarmonyPrefix]
        [HarmonyWrapSafe]
        static bool Prefix()
        {
            // Returning false from a Harmony prefix stops the original method from running.
            return !_current._sliderRangeOverride.Value;
        }
    }
    
    [HarmonyPatch(typeof(CharacterCreationManager), nameof(CharacterCreationManager.SelectBodyPreset_Male))]
    public static class ClampMalePresetHeight
    {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        static void SelectBodyPreset_MalePostfix(CharacterCreationManager __instance)
        {
            __instance._bodySlider_height.value = __instance._currentRaceModel
                ._scriptablePlayerRace
                ._raceDisplayParams
                ._heightRange
                .y;
        }
    }
}
