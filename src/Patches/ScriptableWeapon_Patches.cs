/*
 * A postfix on ScriptableWeapon.Get_TrailColors replaces the two trail colours of custom weapons
 * with HTML colour strings from their WeaponItemFolder.
 */
using HarmonyLib;
using UnityEngine;

using Content = Homebrewery.Code.Content;
using Config = Homebrewery.Code.Config.MainConfig;

namespace Homebrewery.Patches
{
    [HarmonyPatch(typeof(ScriptableWeapon))]
    internal static class ScriptableWeapon_Patches
    {
#pragma warning disable IDE0060
#pragma warning disable IDE0051
        #region Methods

        [HarmonyPatch("Get_TrailColors")]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void CustomTrailColours(ScriptableWeapon __instance, ref Color[] __result)
        {
            if (__instance.IsIDNegative(out int ID) &&
                Content.Items.ItemFolder.TryGetCustomItemFolder(ID, out Content.Items.WeaponItemFolder weaponItemFolder))
            {
                // This is the same array as __result, so it is edited in place and must hold at
                // least two entries.
                Color[] trailColors = __result;

                // An empty string keeps the game's colour. A string that can't be parsed falls
                // back to white here and to red for the second slot.
                if (weaponItemFolder._trailColor1.Length > 0)
                {
                    trailColors[0] = ColorUtility.TryParseHtmlString(weaponItemFolder._trailColor1, out Color color) ? color : Color.white;
                }

                if (weaponItemFolder._trailColor2.Length > 0)
                {
                    trailColors[1] = ColorUtility.TryParseHtmlString(weaponItemFolder._trailColor2, out Color color2) ? color2 : Color.red;
                }

                __result = trailColors;
            }
        }

        #endregion Methods
    }
}
