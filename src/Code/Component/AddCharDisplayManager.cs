using HarmonyLib;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Component {

    /// <summary> This patch sets up the component [when the game objects are awakened] </summary>
    [HarmonyPatch(typeof(PlayerRaceModel), nameof(PlayerRaceModel.Awake))]
    public static class AddCharDisplayManager {
        [HarmonyWrapSafe]
        private static void Postfix(PlayerRaceModel __instance) {
            // One manager is attached per PlayerRaceModel, and the other patches look it up with
            // TryGetComponent.
            __instance.gameObject.AddComponent<CharDisplayManager>();
        }
    }
}
