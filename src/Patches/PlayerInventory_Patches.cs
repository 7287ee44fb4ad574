/*
 * Extends consumable use for custom items, recognised by a negative item ID with a matching
 * consumable folder. One postfix plays the item's own use sound when another player spawns a
 * consumable. The other postfix gives the player a different custom item after a consumable is
 * removed, if the folder names one.
 */
using System.Runtime.CompilerServices;
using Homebrewery.Code.Component;
using Homebrewery.Code.Content.Items;
using HarmonyLib;
using Mirror;
using UnityEngine;
using Homebrewery.Code.Objects.Holders;

namespace Homebrewery.Patches
{
    [HarmonyPatch(typeof(PlayerInventory))]
    internal static class PlayerInventory_Patches
    {
        [HarmonyPatch(nameof(PlayerInventory.Spawn_ConsumableObject))]
        [HarmonyPostfix, HarmonyWrapSafe]
        private static void OnUseSoundEffect(PlayerInventory __instance, string _consumableTag)
        {
            // The local player returns early, so the custom sound here plays only on other
            // players' instances.
            if (__instance._player.isLocalPlayer)
                return;

            // Couldn't get itemRef
            if (!GameManager._current._cachedScriptableItems.TryGetValue(_consumableTag, out ScriptableItem ConsumableRef))
                return;

            // Couldn't get EffectManager or UseSound AudioSource.
            if (!__instance._player.TryGetComponent(out CondEffectManager effectManager) || !effectManager._audioSources.TryGetValue(Code.Enums.SFXTarg.usesound, out var sfxSource) || !sfxSource.enabled)
                return;

            // Play custom useSound if it's a custom consumable that has one.
            if (ConsumableRef.IsIDNegative(out int item_id) && ItemFolder.TryGetCustomItemFolder(item_id, out ConsumableItemFolder folder) && folder.TryGetAudioClip(Code.Enums.SFXTarg.usesound, out SFXHolder UseSFXHolder))
                UseSFXHolder.PlaySFX(sfxSource, folder._useSoundVolume * Code.Config.MainConfig._current._consumableSoundVolume.Value);
        }

        /// <summary>
        /// After a consumable is removed, one unit of the item named by _onUseTurnsInto is added in
        /// its place; an empty name means no replacement.
        /// </summary>
        [HarmonyPatch(nameof(PlayerInventory.Init_RemoveConsumableItemData))]
        [HarmonyPostfix, HarmonyWrapSafe]
        private static void ConsumablePolymorph(PlayerInventory __instance, ItemData _itemData)
        {
            // Does nothing unless a network client is active.
            if (!NetworkClient.active)
                return;

            // FOUND ITEM
            if (!GameManager._current._cachedScriptableItems.TryGetValue(_itemData._itemName, out ScriptableItem item) ||
                !item.IsIDNegative(out int item_id) ||
                !ItemFolder.TryGetCustomItemFolder(item_id, out ConsumableItemFolder folder) ||
                folder._onUseTurnsInto.Length == 0)
                return;


            // COULDN'T LOCATE _onUseTurnsInto
            if (!GameManager._current._cachedScriptableItems.TryGetValue(folder._onUseTurnsInto, out ScriptableItem turnsInto))
            {
                // The replacement is looked up by item name in the same cache. A missing name
                // shows an in-game error prompt and nothing is added.
                ErrorPromptTextManager.current.Init_ErrorPrompt($"Couldn't locate _onUseTurnsInto item '{folder._onUseTurnsInto}'!");
                return;
            }


            // NOT A CUSTOM ITEM
            if (!turnsInto.IsIDNegative())
            {
                // A replacement without a negative ID is refused with a prompt, so only custom
                // items can be produced this way.
                ErrorPromptTextManager.current.Init_ErrorPrompt("_onUseTurnsInto item must be a custom item!");
                return;
            }


            // CUSTOM ITEM, POLYMORPH.
            ItemData itemData = new ItemData
            {
                _itemName = turnsInto._itemName,
                _quantity = 1,
                _maxQuantity = turnsInto._maxStackAmount
            };
            // Exactly one unit is added per call, with its stack limit copied from the replacement
            // item's _maxStackAmount.
            __instance.Add_Item(itemData, true);
        }
    }
}
