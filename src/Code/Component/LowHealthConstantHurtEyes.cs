/*
 * When the config option is on, it keeps the eyes in the hurt condition during the low-health
 * flash instead of letting them blink.
 */
using HarmonyLib;
using Homebrewery.Code.Config;
using Mirror;
using System.Reflection;
using UnityEngine;

namespace Homebrewery.Code.Component {
    /// <summary> This patch sets the rendered eyes on low hp to hurt and not blink </summary>
    [HarmonyPatch]
    public static class LowHealthConstantHurtEyes {
        /// <summary>
        /// Resolved once when the class initializes.
        /// </summary>
        private static readonly MethodInfo _method = AccessTools.Method(typeof(PlayerVisual), nameof(PlayerVisual.Flash_PlayerLowHealth));
        [HarmonyPrepare]
        private static bool Prepare() {
            // When the method is not found, it logs and returns false so the patch is not applied.
            if (_method == null) { HB.Log("[PatchFail] LowHealthConstantHurtEyes.Postfix target: 'PlayerVisual.Flash_PlayerLowHealth' wasn't found!", 3); return false; }
            return true;
        }
        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod() {
            return _method;
        }
        [HarmonyWrapSafe]
        private static void Postfix(PlayerVisual __instance) {
            if (!MainConfig._current._lowHealthConstantHurtEyes.Value) { return; }
            // Requires an active network client, no buffering status and render mod set. Each call
            // renews the hurt condition with 2.6f.
            if (NetworkClient.active && !__instance._player._bufferingStatus && __instance._raceModelRenderMod) {
                __instance._playerRaceModel.Set_EyeCondition(EyeCondition.hurt, 2.6f);
            }
        }
    }
}
