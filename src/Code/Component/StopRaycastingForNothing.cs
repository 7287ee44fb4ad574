/*
 * A Harmony prefix skips DialogTrigger's nametag distance handling when the trigger has neither
 * nametag renderer.
 */
using HarmonyLib;
using UnityEngine;

namespace Homebrewery.Code.Component
{
    [HarmonyPatch(typeof(DialogTrigger), "Handle_NametagDistance")]
    public static class StopRaycastingForNothing
    {
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static bool Handle_NametagDistancePatch(DialogTrigger __instance) =>
            __instance._nameTagRenderer || __instance._subNameTagRenderer;
    }
}
