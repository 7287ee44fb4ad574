/*
 * Hooks ShopkeepManager and DialogManager into the mod's Component.Shop. Tab changes are passed on
 * to it. For dialogs keyed "#HB", the tab counters are set from the shop's flags. Once the
 * listings refresh, the shop's tab is restored. When the shop's dialog completes, its name, text
 * and five buttons are rewired to paging, shop switching and sorting. A per-entry Update postfix
 * hides prices in that shop. Most patches first test Component.Shop._current and return early when
 * no mod shop is active.
 */
using HarmonyLib;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using Component = Homebrewery.Code.Component;

namespace Homebrewery.Patches
{
    [HarmonyPatch]
    internal static class Shop_Patches
    {
        #region Fields

        /// <summary>
        /// Once set after a NullReferenceException, the price-hiding postfix stops, so the error is
        /// logged once per run.
        /// </summary>
        private static bool _hidePriceFailed = false;

        #endregion Fields
#pragma warning disable IDE0060
#pragma warning disable IDE0051
        #region Methods

        [HarmonyPatch(typeof(ShopkeepManager), nameof(ShopkeepManager.Apply_Tab))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Apply_TabPostfix(ShopTab _setTab)
        {
            // Forwarded on every tab change, with no check for an active mod shop.
            Component.Shop.TabChange(_setTab);
        }

        [HarmonyPatch(typeof(ShopkeepManager), nameof(ShopkeepManager.Handle_TabDisplay))]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static void AlwaysShowAllTabs(ShopkeepManager __instance)
        {
            // Both an active mod shop and an open dialog are needed before the tab counters are
            // touched.
            if (!Component.Shop._current || DialogManager._current._currentDialog == null)
            {
                return;
            }

            if (DialogManager._current._currentDialog._dialogKey.Equals("#HB", StringComparison.OrdinalIgnoreCase))
            {
                // The counters become 1 or 0 from the mod shop's flags, so a tab's visibility
                // follows whether the mod shop has items of that kind.
                __instance._foundGearItems = Component.Shop._current._someGear ? 1 : 0;
                __instance._foundConsumableItems = Component.Shop._current._someCons ? 1 : 0;
                __instance._foundTradeItems = Component.Shop._current._someTrad ? 1 : 0;
            }
        }

        [HarmonyPatch(typeof(ShopkeepManager), nameof(ShopkeepManager.Refresh_ShopkeepListings))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void RestoreActiveTab()
        {
            if (!Component.Shop._current)
            {
                return;
            }

            // Runs after each listing refresh so the mod shop's stored tab is applied again.
            Component.Shop._current.ActiveTabRestore();
        }

        [HarmonyPatch(typeof(DialogManager), nameof(DialogManager.Complete_Dialog))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Complete_DialogPatch()
        {
            if (!Component.Shop._current)
            {
                return;
            }

            DialogManager _dM = DialogManager._current;
            // Other dialogs are left alone while a mod shop exists.
            if (_dM._currentDialog != Component.Shop._current._shopDialog)
            {
                return;
            }

            // A completed shop dialog always shows the GEAR tab.
            if (!(Component.Shop._current._tab == ShopTab.GEAR))
            {
                Component.Shop.TabChange(ShopTab.GEAR);
            }
            // Name
            _dM._scriptableDialog._scriptableShopkeep._shopName = Component.Shop._current.ModShopNow.ShopName;
            // Flags
            _dM._canSkipPress = false;
            // Text
            DialogManager._current._dialogTextField.text = Component.Shop._current.ShopText();
            // Buttons
            _dM._selectionButtons[1].onClick.RemoveAllListeners();
            // Listeners are cleared before adding, so the game's handlers are dropped and repeat
            // completions don't stack callbacks. Buttons 1 to 5 are next page, previous page, next
            // shop, previous shop and sort; button 0 is untouched.
            _dM._selectionButtons[1].onClick.AddListener(Component.Shop._current.NextPage);
            _dM._selectionButtons[2].onClick.RemoveAllListeners();
            _dM._selectionButtons[2].onClick.AddListener(Component.Shop._current.PrevPage);
            _dM._selectionButtons[3].onClick.RemoveAllListeners();
            _dM._selectionButtons[3].onClick.AddListener(Component.Shop._current.NextModShop);
            _dM._selectionButtons[4].onClick.RemoveAllListeners();
            _dM._selectionButtons[4].onClick.AddListener(Component.Shop._current.PrevModShop);
            _dM._selectionButtons[5].onClick.RemoveAllListeners();
            _dM._selectionButtons[5].onClick.AddListener(Component.Shop._current.ChangeSort);
            // Keeps the sort button's label in step with the current sort.
            Component.Shop._current.ChangeSortButtonText();
        }

        [HarmonyPatch(typeof(ShopListDataEntry), "Update")]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void HidePriceIconText(ShopListDataEntry __instance)
        {
            // Prices are hidden only for entries with both a shopkeeper and an item, and only
            // while the open shopkeeper is the mod shop's.
            if (_hidePriceFailed ||
                !__instance._shopkeepNPC || !__instance._scriptableItem ||
                !ShopkeepManager._current._isOpen ||
                !Component.Shop._current ||
                ShopkeepManager._current._scriptShopkeep != Component.Shop._current._shopkeep)
            {
                return;
            }

            try
            {
                // The icon's parent is hidden, so anything else under that parent goes with it.
                __instance._priceIcon.transform.parent.gameObject.SetActive(false);
            }
            catch (NullReferenceException)
            {
                HB.Log("NullReferenceException occurred in Shop_Patches.HidePriceIconText() !", HB.DebugLevel.Important);
                _hidePriceFailed = true;
            }
        }

        #endregion Methods
    }
}
