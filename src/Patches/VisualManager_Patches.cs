/*
 * Postfix that saves the chosen FilterMode as an int in the mod config, then reapplies filtering
 * to the mod's textures.
 */
using HarmonyLib;
using UnityEngine;

namespace Homebrewery.Patches
{
    [HarmonyPatch(typeof(VisualManager))]
    internal static class VisualManager_Patches
    {
#pragma warning disable IDE0060
#pragma warning disable IDE0051
        #region Methods

        [HarmonyPatch("Apply_FilteringMode")]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        public static void Apply_FilteringModePatch(FilterMode _filterMode)
        {
            Code.Config.MainConfig._current._filterMode.Value = (int)_filterMode;

            Code.Content.Assets.TextureFile.FilterMode();
        }

        #endregion Methods
    }
}
