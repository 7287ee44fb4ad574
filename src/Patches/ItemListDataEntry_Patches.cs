/*
 * Makes items with negative instance IDs show their own icons in item list entries. A prefix on
 * Apply_ItemDataInfo asks ItemFolder to load the item's sprite by ID. A postfix on Handle_ItemData
 * then copies the item's _itemIcon onto the entry's icon image. HarmonyWrapSafe makes Harmony
 * catch and log exceptions from either patch instead of passing them to the game.
 */
using HarmonyLib;
using Homebrewery.Code;
using Homebrewery.Code.Content.Items;

namespace Homebrewery.Patches
{
    [HarmonyPatch(typeof(ItemListDataEntry))]
    internal static class ItemListDataEntry_Patches
    {

        [HarmonyPatch(nameof(ItemListDataEntry.Handle_ItemData))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Handle_ItemDataPostfix(ItemListDataEntry __instance)
        {
            // This is a postfix, so the icon of a runtime-created item is set after the original
            // method runs.
            if (__instance._itemIcon && __instance._scriptableItem && __instance._scriptableItem.IsIDNegative())
            {
                // This overwrites whatever sprite the original method set; items with a
                // non-negative ID keep the original's choice.
                __instance._itemIcon.sprite = __instance._scriptableItem._itemIcon;
            }
        }


        [HarmonyPatch(nameof(ItemListDataEntry.Apply_ItemDataInfo))]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static void Apply_ItemDataInfoPrefix(ItemListDataEntry __instance)
        {
            // The out overload gives the instance ID only for a live item, and that ID is the key
            // ItemFolder loads by.
            if (__instance._itemIcon && __instance._scriptableItem && __instance._scriptableItem.IsIDNegative(out var id)) // Apply sprite where needed.
            {
                ItemFolder.RequestSpriteToLoad(id);
            }
        }
    }
}
