using HarmonyLib;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Component {

    /// <summary> This patch sends the local player's gear data to be stored on synchronization [when gear is equipped] </summary>
    [HarmonyPatch(typeof(PlayerEquipment), nameof(PlayerEquipment.Init_SendEquipStruct))]
    public static class EquipSlotsChangedLocal {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Init_SendEquipStructPatch(PlayerEquipment __instance) {
            // This runs when the local player sends their gear.
            if (!__instance._pVisual._playerRaceModel.TryGetComponent<CharDisplayManager>(out var manager)) { return; }
            //  increase count so the display will be resent until it matches
            manager._equipDisplay._displayBuffer++;
        }
    }

    /// <summary> This patch sends the gear data to be stored on synchronization [when gear is equipped] </summary>
    [HarmonyPatch(typeof(PlayerEquipment), nameof(PlayerEquipment.UserCode_Cmd_SyncEquipStruct__EquipSyncStruct__EquipSfx))]
    public static class EquipSlotsChangedSync {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void SyncEquipStructPatch(PlayerEquipment __instance) {
            // This runs when the server receives a gear sync, so remote players' displays are also
            // flagged.
            if (!__instance._pVisual._playerRaceModel.TryGetComponent<CharDisplayManager>(out var manager)) { return; }
            //  increase count so the display will be resent until it matches
            manager._equipDisplay._displayBuffer++;
        }
    }

    /// <summary> This patch sends the local player's cosmetic data to be stored on synchronization [when cosmetics are equipped] </summary>
    [HarmonyPatch(typeof(PlayerEquipment), nameof(PlayerEquipment.Init_SendVanityStruct))]
    public static class VanitySlotsChangedLocal {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Init_SendVanityStructPatch(PlayerEquipment __instance) {
            if (!__instance._pVisual._playerRaceModel.TryGetComponent<CharDisplayManager>(out var manager)) { return; }
            // Cosmetics replace parts, so cached part data is dropped before the resend is
            // counted.
            manager.UncacheAll();
            //  increase count so the display will be resent until it matches
            manager._equipDisplay._displayBuffer++;
        }
    }

    /// <summary> This patch sends the cosmetic data to be stored on synchronization [when cosmetics are equipped] </summary>
    [HarmonyPatch(typeof(PlayerEquipment), nameof(PlayerEquipment.UserCode_Cmd_SyncVanityStruct__EquipSyncStruct))]
    public static class VanitySlotsChangedSync {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void SyncVanityStructPatch(PlayerEquipment __instance) {
            if (!__instance._pVisual._playerRaceModel.TryGetComponent<CharDisplayManager>(out var manager)) { return; }
            // This is the server-side counterpart of the local vanity send, with the same uncache
            // and buffer bump.
            manager.UncacheAll();
            //  increase count so the display will be resent until it matches
            manager._equipDisplay._displayBuffer++;
        }
    }
}
