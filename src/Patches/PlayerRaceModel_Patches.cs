/*
 * Harmony patches on PlayerRaceModel, all gated by MainConfig values. When _blinkPatch is on, the
 * blink prefix and postfix hold or force the eye state. Expression changes are passed on to a
 * CharDisplayManager. A nested patch replaces Set_DynamicBoneParams, so body-jiggle bones are
 * switched by config thresholds instead of the game's own logic.
 */
using System.Reflection;
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using UnityEngine;

namespace Homebrewery.Patches;

[HarmonyPatch(typeof(PlayerRaceModel))]
internal static class PlayerRaceModel_Patches
{
    // Neutralizes blinking if it's disabled
    [HarmonyPatch(nameof(PlayerRaceModel.Handle_CharacterBlinkEffect))]
    [HarmonyPrefix]
    [HarmonyWrapSafe]
    public static void BlinkPrefix(PlayerRaceModel __instance)
    {
        // With _blinkPatch off, the game's blinking runs unchanged.
        if (!MainConfig._current._blinkPatch.Value)
        {
            return;
        }

        // _restBlink set means a reset is already scheduled; skipping avoids stacking more Invoke
        // calls.
        if (__instance._restBlink)
        {
            return;
        }

        // While the eyes aren't open, or their condition is infinite, ResetRestBlink is scheduled
        // one second later by MonoBehaviour.Invoke, and the flag blocks rescheduling until then.
        if (__instance._currentEyeCondition != EyeCondition.OPEN || __instance._eyeConditionIsInfinite)
        {
            __instance.Invoke(nameof(PlayerRaceModel.ResetRestBlink), 1);

            __instance._restBlink = true;
        }
    }

    [HarmonyPatch(nameof(PlayerRaceModel.Handle_CharacterBlinkEffect))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    public static void BlinkPostFix(PlayerRaceModel __instance)
    {
        if (!MainConfig._current._blinkPatch.Value)
        {
            return;
        }

        // The postfix only changes eyes that are open and not held by an infinite condition.
        if (__instance._currentEyeCondition != EyeCondition.OPEN || __instance._eyeConditionIsInfinite)
        {
            return;
        }

        // Only blend shape 0 is compared with the configured percent; once the eyes are past it,
        // they are marked closed.
        if (__instance._faceMesh.GetBlendShapeWeight(0) > MainConfig._current._blinkPercent.Value)
        {
            __instance._currentEyeCondition = EyeCondition.Blink;
        }
    }

    [HarmonyPatch(nameof(PlayerRaceModel.Handle_CharacterExpression))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Handle_CharacterExpressionPostfix(PlayerRaceModel __instance)
    {
        // The CharDisplayManager must be on the same object as the race model; without one, the
        // expression is not mirrored.
        if (__instance.TryGetComponent(out CharDisplayManager charDisplayManager))
        {
            charDisplayManager.RefreshExpression();
        }
    }

    // Force stops Batiatus' Crushdown jiggle from starting again after he stops hugging the player
    [HarmonyPatch]
    internal static class Set_DynamicBoneParams
    {
        /// <summary>
        /// Resolved once when the class loads. The field is null if the method can't be found.
        /// </summary>
        private static readonly MethodInfo _method = AccessTools.Method(typeof(PlayerRaceModel), nameof(PlayerRaceModel.Set_DynamicBoneParams));

        [HarmonyPrepare]
        private static bool Prepare()
        {
            // Returning false from a HarmonyPrepare method makes Harmony skip this patch class
            // instead of failing the whole patch run.
            if (_method == null)
            {
                HB.Log($"[PatchFail] {nameof(PlayerRaceModel_Patches)}.{nameof(Set_DynamicBoneParams)}.{nameof(Prefix)}" +
                          $" target: '{nameof(PlayerRaceModel)}.{nameof(PlayerRaceModel.Set_DynamicBoneParams)}' wasn't found!", HBLogType.Error);
                return false;
            }

            return true;
        }

        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod()
        {
            return _method;
        }

        [HarmonyWrapSafe]
        private static bool Prefix(PlayerRaceModel __instance)
        {
            // The prefix returns false, so this body fully replaces the original. While
            // _jiggleLockArmor is set, the breast bones are left as they are.
            if (!__instance._equipDisplay._jiggleLockArmor)
            {
                // The character-creation display reads the live blend weight, and other displays
                // read the stored weight. For example, threshold 30 and weight 25 disables the
                // bone. Both bones of the pair share one state.
                __instance._boobDynamicBones[0].enabled = (__instance._isCharacterCreationDisplay ? __instance._baseBoobMesh.GetBlendShapeWeight(0) : __instance._boobWeight) >= MainConfig._current._boobsJiggleThreshold.Value;
                __instance._boobDynamicBones[1].enabled = __instance._boobDynamicBones[0].enabled;
            }

            __instance._assDynamicBones[0].enabled = (__instance._isCharacterCreationDisplay ? __instance._baseBodyMesh.GetBlendShapeWeight(1) : __instance._bottomWeight) >= MainConfig._current._buttJiggleThreshold.Value;
            __instance._assDynamicBones[1].enabled = __instance._assDynamicBones[0].enabled;

            // The belly uses only bone 0 and blend shape 0 of the base body mesh; the butt above
            // uses shape 1.
            __instance._bellyDynamicBone[0].enabled = (__instance._isCharacterCreationDisplay ? __instance._baseBodyMesh.GetBlendShapeWeight(0) : __instance._bellyWeight) >= MainConfig._current._bellyJiggleThreshold.Value;

            return false;
        }
    }
}
