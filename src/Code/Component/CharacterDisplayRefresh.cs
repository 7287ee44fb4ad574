using HarmonyLib;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Component {

    /// <summary> This patch refreshes the display [when the model attribute or visual is refreshed] </summary>
    [HarmonyPatch(typeof(PlayerRaceModel), nameof(PlayerRaceModel.Apply_CharacterDisplay))]
    public static class CharacterDisplayRefresh {
        [HarmonyWrapSafe]
        private static void Prefix(PlayerRaceModel __instance) {
            // Only the main player reads part markers from its own save file.
            if (!HB.CheckMainPlayer()) { return; }
            // A model with no save file has no local markers to load.
            if (!__instance.TryGetComponent<CharDisplayManager>(out var manager) || !manager._hasSaveFile) { return; }
            //  only load local data from file if not in char gen since we store it on load to allow changing before saving
            if (!__instance._isCharacterCreationDisplay) { manager.LoadPartMarkers(); }
        }
        [HarmonyWrapSafe]
        private static void Postfix(PlayerRaceModel __instance) {
            // Custom parts load before the skin, hair, misc, tail and ears refreshes run.
            if (!__instance.TryGetComponent<CharDisplayManager>(out var manager)) { return; }
            manager.LoadCustomParts();
            manager.RefreshSkinTexture();
            manager.RefreshHairstyle();
            manager.RefreshMisc();
            manager.RefreshTail();
            manager.RefreshEars();
        }
    }
}
