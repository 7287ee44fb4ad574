/*
 * Postfix on Player.Awake adding a WakeUpCall component to each player's game object.
 */
using HarmonyLib;

namespace Homebrewery.Code.Component;

[HarmonyPatch(typeof(Player), nameof(Player.Awake))]
public static class AddWakeUpCallToPlayer
{
    [HarmonyWrapSafe]
    [HarmonyPostfix]
    private static void AwakePatch(Player __instance) => __instance.gameObject.AddComponent<WakeUpCall>();
}
