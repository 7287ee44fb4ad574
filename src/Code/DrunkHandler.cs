/*
 * Two Harmony prefixes turn a player's drunkness, read from CondEffectManager, into gameplay
 * effects: a chance that a hit on a player does no damage, and a swaying camera with a pulsing
 * field of view. Each patch looks up its target method by name once into a static field. Prepare
 * returning false makes Harmony skip the patch when that lookup found nothing.
 */
using HarmonyLib;
using System.Reflection;
using Homebrewery.Code.Component;
using UnityEngine;

namespace Homebrewery.Code;

// Chance to miss when bonked
[HarmonyPatch]
public static class DrunkMissChance
{
    [HarmonyPrepare]
    private static bool Prepare()
    {
        if (_method == null)
        {
            HB.Log("[PatchFail] DrunkMissChance.Prefix target: 'CombatCollider.Server_ApplyColliderValue' wasn't found!", 3);
            return false;
        }

        return true;
    }

    [HarmonyTargetMethod]
    private static MethodInfo TargetMethod() => _method;

    [HarmonyWrapSafe]
    private static void Prefix(CombatCollider __instance, ref int _dmg)
    {
        if (!__instance._isParentPlayer)
            return;

        if (!__instance._isParentPlayer.TryGetComponent(out CondEffectManager cond))
            return;

        // The int overload of Random.Range excludes 10, so rolls run from 1 to 9. At drunkness 3,
        // one roll in three zeroes the damage, and at 10 or more the damage is always zeroed.
        // Harmony binds _dmg by matching the original method's parameter name.
        if (cond._drunkness >= 10f || Random.Range(1, 10) <= cond._drunkness)
            _dmg = 0;
    }

    private static readonly MethodInfo _method = AccessTools.Method(typeof(CombatCollider), "Server_ApplyColliderValue");
}

// Spinning Camera
[HarmonyPatch]
public static class DrunkCamera
{
    [HarmonyPrepare]
    private static bool Prepare()
    {
        if (_method == null)
        {
            HB.Log("[PatchFail] DrunkCamera.Prefix target: 'CameraFunction.Handle_CameraControl' wasn't found!", 3);
            return false;
        }

        return true;
    }

    [HarmonyTargetMethod]
    private static MethodInfo TargetMethod() => _method;

    [HarmonyWrapSafe]
    private static void Prefix(CameraFunction __instance)
    {
        if (!HB.CheckMainPlayer() || 
            !Player._mainPlayer.TryGetComponent(out CondEffectManager cond))
            return;

        // The divisors are floored at 4, so above drunkness 10 the sway speed stops changing. At
        // drunkness 0 both rotation offsets are zero.
        __instance._RotX += 0.02f * cond._drunkness * Mathf.Sin(Time.time * Mathf.Cos(Time.time / Mathf.Max(4, 14 - cond._drunkness)) / Mathf.Max(4, 14 - cond._drunkness));
        __instance._RotY += 0.05f * cond._drunkness * Mathf.Cos(Time.time * Mathf.Sin(Time.time / Mathf.Max(4, 14 - cond._drunkness)) / Mathf.Max(4, 14 - cond._drunkness));

        // At drunkness 2 the view swings 20 either side of the settings slider value, following
        // sin(Time.time / 6). The swing caps at 70 and is then clamped to 25..160.
        __instance._mainCamera.fieldOfView = SettingsManager._current._cameraFieldOfViewSlider.value + Mathf.Min(70, (10 * cond._drunkness)) * -Mathf.Sin(Time.time / Mathf.Max(1, 8 - cond._drunkness));
        __instance._mainCamera.fieldOfView = Mathf.Clamp(__instance._mainCamera.fieldOfView, 25f, 160f);

        __instance._UICamera.fieldOfView = __instance._mainCamera.fieldOfView;
    }

    private static readonly MethodInfo _method = AccessTools.Method(typeof(CameraFunction), "Handle_CameraControl");
}
