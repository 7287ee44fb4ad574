/*
 * Prefix that can skip the vanity sparkle RPC entirely, depending on a config option.
 */
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using System.Reflection;

namespace Homebrewery.Code.Component {

    /// <summary> Block the Vanity Sparkle if the config option is enabled </summary>
    [HarmonyPatch]
    public static class VanitySparkleBlocker {
        /// <summary>
        /// Looked up once; Prepare checks it before patching.
        /// </summary>
        private static readonly MethodInfo _method = AccessTools.Method(typeof(PlayerVisual), nameof(PlayerVisual.UserCode_Rpc_VanitySparkleEffect));
        [HarmonyPrepare]
        private static bool Prepare() {
            // Logs the failure and returns false so the patch is skipped rather than applied to a
            // null target.
            if (_method == null) { HB.Log("[PatchFail] VanitySparkleBlocker.Prefix target: 'PlayerVisual.UserCode_Rpc_VanitySparkleEffect' wasn't found!", 3); return false; }
            return true;
        }
        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod() {
            return _method;
        }
        [HarmonyWrapSafe]
        private static bool Prefix() {
            return !MainConfig._current._disableVanitySparkle.Value; //  prevent server Rpc altogether
        }
    }
}
