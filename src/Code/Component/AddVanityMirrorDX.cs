/*
 * After each VanityMirrorManager runs Awake, attaches a VanityMirrorDX component to the same game
 * object.
 */
using HarmonyLib;

namespace Homebrewery.Code.Component;

[HarmonyPatch(typeof(VanityMirrorManager), nameof(VanityMirrorManager.Awake))]
public static class AddVanityMirrorDX
{
    [HarmonyWrapSafe]
    [HarmonyPostfix]
    private static void AwakePatch(VanityMirrorManager __instance) => __instance.gameObject.AddComponent<VanityMirrorDX>();
}
