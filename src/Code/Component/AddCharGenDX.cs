using HarmonyLib;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Component {

    /// <summary> This patch sets up the gui [when the selector is awakened] </summary>
    [HarmonyPatch(typeof(CharacterCreationManager), nameof(CharacterCreationManager.Awake))]
    public static class AddCharGenDX {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void AwakePatch(CharacterCreationManager __instance) {
            // This component is added once per creation manager Awake and does its own setup in
            // its Awake.
            __instance.gameObject.AddComponent<CharGenDX>();
        }
    }
}
