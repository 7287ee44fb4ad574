/*
 * Harmony patches on ScriptableStatusConsumable that take over eating for custom consumables,
 * recognised by a negative ID that resolves to a ConsumableItemFolder. The CanUseConsumable prefix
 * decides from the food level whether the item may be eaten. The Use_Consumable prefix adds the
 * item's food, plays its use sound and applies its belly and condition effects before the game's
 * own code runs. A postfix then takes health for a negative _healthApply. HB._foodLevel is the
 * shared state: the use prefix raises it and the check compares it with the configured capacity.
 */
using HarmonyLib;
using UnityEngine;

using Component = Homebrewery.Code.Component;
using Config = Homebrewery.Code.Config.MainConfig;
using Content = Homebrewery.Code.Content;
using Enums = Homebrewery.Code.Enums;

namespace Homebrewery.Patches
{
    [HarmonyPatch(typeof(ScriptableStatusConsumable))]
    internal static class ScriptableStatusConsumable_Patches
    {
#pragma warning disable IDE0060
#pragma warning disable IDE0051
        #region Methods

        [HarmonyPatch("CanUseConsumable")]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static bool FoodStat(ScriptableStatusConsumable __instance, bool _isButtonPrompt, ref bool __result)
        {
            // Only items with a negative ID that maps to a ConsumableItemFolder are judged here.
            if (!__instance.IsIDNegative(out int ID) ||
                !Content.Items.ItemFolder.TryGetCustomItemFolder(ID, out Content.Items.ConsumableItemFolder consumableItemFolder))
            {
                // Returning true lets Harmony run the original CanUseConsumable unchanged.
                return true;
            }

            // Eating is allowed when the bypass option is set, when the local hunger flag is on,
            // or when the new level stays under capacity plus 0.1. Example with capacity 10 and
            // level 9: food 1 gives 10 < 10.1, allowed; food 2 gives 11, refused.
            if (Config._current._bypassFoodCapacity.Value ||
                Component.CondEffectManager._local._hunger ||
                HB._foodLevel + consumableItemFolder.food < Config._current._foodCapacity.Value + 0.1F)
            {
                __result = true;
            }
            else
            {
                // Only a button prompt shows the refusal message; other callers fail silently.
                if (_isButtonPrompt)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Too Full to Eat");
                }
                __result = false;
            }

            // On true the original method still runs and its return replaces __result; on false it
            // is skipped and false stands.
            return __result;
        }

        [HarmonyPatch("Use_Consumable")]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static void Use_ConsumablePatch(ScriptableStatusConsumable __instance, StatusEntity _statusEntity)
        {
            // Only the local player's use of a custom item is handled; the prefix returns void, so
            // the original Use_Consumable runs in every case.
            if (!_statusEntity._isPlayer.isLocalPlayer ||
                !__instance.IsIDNegative(out int ID) ||
                !Content.Items.ItemFolder.TryGetCustomItemFolder(ID, out Content.Items.ConsumableItemFolder consumableItemFolder))
            {
                return;
            }

            if (consumableItemFolder.food != 0)
            {
                // A negative food value lowers the shared level that CanUseConsumable checks.
                HB._foodLevel += consumableItemFolder.food;
            }

            if (consumableItemFolder.TryGetAudioClip(Enums.SFXTarg.usesound, out Code.Objects.Holders.SFXHolder holder))
            {
                // The volume is the item's own volume times the config volume, e.g. 0.8 * 0.5 =
                // 0.4.
                holder.PlaySFX(Component.CondEffectManager._local._audioSources[Enums.SFXTarg.usesound], consumableItemFolder._useSoundVolume * Config._current._consumableSoundVolume.Value);
            }

            // The food was already added above, so this item counts toward passing capacity.
            if (Config._current._fatlyss.Value && consumableItemFolder.food > 0 && HB._foodLevel > Config._current._foodCapacity.Value)
            {
                Component.CondEffectManager._local.CreateEffect(Enums.CondType.Belly, 2F, (float)consumableItemFolder.food);
            }

            // Each of the five condition slots is applied only when its ID is nonzero.
            if (consumableItemFolder._cond1ID != 0)
            {
                Component.CondEffectManager._local.CreateEffect(consumableItemFolder._cond1ID, consumableItemFolder.cond1duration, consumableItemFolder.cond1power, consumableItemFolder.cond1interval, consumableItemFolder.cond1delayed);
            }

            if (consumableItemFolder._cond2ID != 0)
            {
                Component.CondEffectManager._local.CreateEffect(consumableItemFolder._cond2ID, consumableItemFolder.cond2duration, consumableItemFolder.cond2power, consumableItemFolder.cond2interval, consumableItemFolder.cond2delayed);
            }

            if (consumableItemFolder._cond3ID != 0)
            {
                Component.CondEffectManager._local.CreateEffect(consumableItemFolder._cond3ID, consumableItemFolder.cond3duration, consumableItemFolder.cond3power, consumableItemFolder.cond3interval, consumableItemFolder.cond3delayed);
            }

            if (consumableItemFolder._cond4ID != 0)
            {
                Component.CondEffectManager._local.CreateEffect(consumableItemFolder._cond4ID, consumableItemFolder.cond4duration, consumableItemFolder.cond4power, consumableItemFolder.cond4interval, consumableItemFolder.cond4delayed);
            }

            if (consumableItemFolder._cond5ID != 0)
            {
                Component.CondEffectManager._local.CreateEffect(consumableItemFolder._cond5ID, consumableItemFolder.cond5duration, consumableItemFolder.cond5power, consumableItemFolder.cond5interval, consumableItemFolder.cond5delayed);
            }
        }

        [HarmonyPatch("Use_Consumable")]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void FoodHurt(ScriptableStatusConsumable __instance, StatusEntity _statusEntity)
        {
            // Runs for every consumable, not only custom ones. Mathf.Abs turns a _healthApply of
            // -15 into 15 health subtracted.
            if (_statusEntity._isPlayer && __instance._healthApply < 0)
            {
                _statusEntity.Subtract_Health(Mathf.Abs(__instance._healthApply));
                _statusEntity._isPlayer._pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.EyesClosedHappy, 2.25F);
            }
        }

        #endregion Methods
    }
}
