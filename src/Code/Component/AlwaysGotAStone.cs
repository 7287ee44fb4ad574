/*
 * Replaces VanityMirrorManager's illusion stone count lookup so it reports one stone, skipping the
 * original method.
 */
using System.Linq;
using System.Reflection;
using HarmonyLib;
using System;

namespace Homebrewery.Code.Component;

[HarmonyPatch]
public static class AlwaysGotAStone
{
    [HarmonyTargetMethod]
    private static MethodInfo TargetMethod() => AccessTools.GetDeclaredMethods(typeof(VanityMirrorManager)).First(x => x.Name.Contains("Retrieve_IllusionStoneCount", StringComparison.OrdinalIgnoreCase));

    [HarmonyWrapSafe]
    private static bool Prefix(ref int __result)
    {
        __result = 1;
        // Returning false skips the original, so __result stays 1.
        return false;
    }
}
