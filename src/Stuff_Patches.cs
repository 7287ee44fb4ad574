/*
 * Adds four postfixes to game classes. After the game caches its scriptable assets, HB caches its
 * own. When an item object's visual is applied, a runtime item with a negative ID gets its stored
 * drop timer and, for shields and weapons, an asset lookup. The local player's jump presses while
 * grounded are counted in HB._nudge, and the third one nudges the player. After map visual
 * settings are applied, fog is turned off when the option is set and HB.CheckMainPlayer passes.
 */
using HarmonyLib;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Items;
using UnityEngine;

namespace Homebrewery
{
    [HarmonyPatch(typeof(GameManager))]
    [HarmonyPatch(nameof(GameManager.Cache_ScriptableAssets))]
    public static class WaitingForGameManager
    {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static async void Cache_ScriptableAssetsPatch()
        {
            await HB.Cache_HBScriptableAssets();
        }
    }
    
    
    [HarmonyPatch(typeof(ItemObjectVisual))]
    [HarmonyPatch(nameof(ItemObjectVisual.Apply_ItemObjectVisual))]
    public static class ItemObjectLastLong
    {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Init_itemObjectPatch(ItemObjectVisual __instance)
        {
            if (!__instance._itemObject._foundItem)
            {
                return;
            }

            if (__instance._itemObject._foundItem.IsIDNegative(out var id))
            {
                // Only runtime items with an entry in _dropItemTimers get a stored timer; the
                // others keep the one the original method set.
                if (ItemFolder._dropItemTimers.TryGetValue(id, out var value))
                {
                    __instance._itemObject._currentDestroyObjectTimer = value;
                }

                if (__instance._itemObject._foundItem is ScriptableShield ||__instance._itemObject._foundItem is ScriptableWeapon)
                {
                    ItemFolder.LookupForAssetLoadAndAssign(id);
                }
            }
        }
    }
    
    
    [HarmonyPatch(typeof(PlayerMove))]
    [HarmonyPatch(nameof(PlayerMove.JumpPress))]
    public static class UnstuckFromGround
    {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void JumpPressPatch(PlayerMove __instance)
        {
            if (!__instance._player.isLocalPlayer)
            {
                return;
            }
            
            if (__instance._isJumpInput)
            {
                if (!__instance._playerController.isGrounded)
                {
                    HB._nudge = 0;
                    return;
                }

                // Worked count: three jump presses while grounded take the counter to 1, 2, 3. The
                // third calls Nudge(false) and resets it to 0, and any call while airborne resets
                // it early.
                ++HB._nudge;

                if (HB._nudge >= 3 && __instance._playerController.isGrounded)
                {
                    HB.Nudge(false);

                    HB._nudge = 0;
                }
            }
            else
            {
                if (!__instance._playerController.isGrounded)
                {
                    HB._nudge = 0;
                    return;
                }
            }
        }
    }
    
    
    [HarmonyPatch(typeof(MapInstance))]
    [HarmonyPatch(nameof(MapInstance.Handle_VisualSettings))]
    public static class NoFog
    {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Handle_VisualSettingsPatch()
        {
            if (!HB.CheckMainPlayer() || !MainConfig._current._noFog.Value)
            {
                return;
            }

            // Running after the original means this overrides whatever fog setting the map just
            // applied.
            RenderSettings.fog = false;
        }
    }
}
