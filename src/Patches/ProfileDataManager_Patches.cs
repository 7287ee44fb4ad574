/*
 * Keeps the SaveFile data in step with the game's profile slots: saves are preloaded when
 * ProfileDataManager starts, written after each game save, and deleted after a profile is deleted.
 * The game's _selectedFileIndex counts from zero, while the slot number logged and used as the
 * _saveFiles key is that index plus one.
 */
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Content;

namespace Homebrewery.Patches;

[HarmonyPatch(typeof(ProfileDataManager))]
internal static class ProfileDataManager_Patches
{
    [HarmonyPatch(nameof(ProfileDataManager.Start))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void StartPatch()
    {
        SaveFile.PreloadSaves();
    }

    [HarmonyPatch(typeof(ProfileDataManager), nameof(ProfileDataManager.Save_ProfileData))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Save_ProfileDataPatch(ProfileDataManager __instance)
    {
        // Saving needs the main player and the local display manager, whose part markers are
        // stored before the file is written.
        if (!HB.CheckMainPlayer() || CharDisplayManager._local == null)
        {
            return;
        }

        CharDisplayManager._local.StorePartMarkers();

        HB.Log($"Game just saved Slot {__instance._selectedFileIndex + 1}");

        // For example, _selectedFileIndex 0 looks up key 1. A slot with no entry writes nothing.
        if (SaveFile._saveFiles.TryGetValue(__instance._selectedFileIndex + 1, out SaveFile? save))
        {
            save.SaveTheFile();
        }
    }

    [HarmonyPatch(nameof(ProfileDataManager.Delete_ProfileData))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Delete_ProfileDataPatch(ProfileDataManager __instance)
    {
        HB.Log($"Game just deleted Slot {__instance._selectedFileIndex + 1}", HBLogType.Warning);

        // DeleteAFile receives the raw zero-based index, while the log shows index + 1.
        SaveFile.DeleteAFile(__instance._selectedFileIndex);
    }
}
