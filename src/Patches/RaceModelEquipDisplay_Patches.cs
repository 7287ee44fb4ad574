/*
 * Harmony patches on RaceModelEquipDisplay that load assets for items with negative IDs and keep
 * CharDisplayManager in step with armor changes. The armor prefix decides whether the game's
 * Apply_ArmorDisplay runs, and passes that choice through __state to the postfix, which then
 * refreshes the matching slot. Removal postfixes clear slots with null. Two nested patches swap
 * the stowed weapon and shield meshes and textures for overrides when they exist.
 */
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Content.Items;
using UnityEngine;

namespace Homebrewery.Patches;

[HarmonyPatch(typeof(RaceModelEquipDisplay))]
internal static class RaceModelEquipDisplay_Patches
{
    [HarmonyPatch(nameof(RaceModelEquipDisplay.Apply_ArmorDisplay))]
    [HarmonyPrefix]
    [HarmonyWrapSafe]
    private static bool Apply_ArmorDisplayPrefix(RaceModelEquipDisplay __instance, ScriptableArmor _scriptArmor, out bool __state)
    {
        // The prefix's return value and __state are the same flag: the original runs, and the
        // postfix refreshes, only when it ends up true.
        __state = false;

        // Player TryOn
        if (MainMenuManager._current._mainMenuCondition == MainMenuCondition.TRYON && !HB.CheckMainPlayer())
        {
            // During try-on for a player other than the main one, both the original and the
            // refresh are skipped.
            return __state;
        }

        // When Check_DisplayBuffering returns false, the original is also skipped.
        if (__instance.Check_DisplayBuffering())
        {
            if (!__instance.TryGetComponent(out CharDisplayManager charDisplayManager))
            {
                return false;
            }

            switch (_scriptArmor)
            {
                // Armor that matches the cached piece for its slot type is already shown, so the
                // original and the refresh are both skipped.
                case ScriptableHelm when _scriptArmor == charDisplayManager._cachedHelm:
                case ScriptableCape when _scriptArmor == charDisplayManager._cachedCape:
                case ScriptableChestpiece when _scriptArmor == charDisplayManager._cachedChest:
                case ScriptableLeggings when _scriptArmor == charDisplayManager._cachedLegs:
                    return false;
            }

            if (_scriptArmor.IsIDNegative(out int key))
            {
                // Assets for a negative key are loaded before the original applies the armor.
                ItemFolder.LookupForAssetLoadAndAssign(key);
            }

            __state = true;
        }

        return __state;
    }

    [HarmonyPatch(nameof(RaceModelEquipDisplay.Apply_ArmorDisplay))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Apply_ArmorDisplayPostfix(RaceModelEquipDisplay __instance, ScriptableArmor _scriptArmor, bool __state)
    {
        // False here means the original was skipped, so there is nothing new to mirror.
        if (!__state)
        {
            return;
        }

        if (!__instance.TryGetComponent(out CharDisplayManager charDisplayManager))
        {
            return;
        }

        // Armor types outside these four cases get no refresh.
        switch (_scriptArmor)
        {
            case ScriptableHelm:
                charDisplayManager.RefreshHelm(_scriptArmor, true);
                break;

            case ScriptableCape:
                charDisplayManager.RefreshCape(_scriptArmor, true);
                break;

            case ScriptableChestpiece:
                charDisplayManager.RefreshChest(_scriptArmor, true);
                break;

            case ScriptableLeggings:
                charDisplayManager.RefreshLegs(_scriptArmor, true);
                break;
        }
    }

    [HarmonyPatch(nameof(RaceModelEquipDisplay.Remove_CapeDisplay))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Remove_CapeDisplayPostfix(RaceModelEquipDisplay __instance)
    {
        if (!__instance.TryGetComponent(out CharDisplayManager charDisplayManager))
        {
            return;
        }

        // Passing null clears the cape slot in the display manager.
        charDisplayManager.RefreshCape(null, true);
    }

    [HarmonyPatch(nameof(RaceModelEquipDisplay.Remove_ChestPieceDisplay))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Remove_ChestPieceDisplayPostfix(RaceModelEquipDisplay __instance)
    {
        if (!__instance.TryGetComponent(out CharDisplayManager charDisplayManager))
        {
            return;
        }

        charDisplayManager.RefreshChest(null, true);
    }

    [HarmonyPatch(nameof(RaceModelEquipDisplay.Remove_HelmDisplay))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Remove_HelmDisplayPostfix(RaceModelEquipDisplay __instance)
    {
        if (!__instance.TryGetComponent(out CharDisplayManager charDisplayManager))
        {
            return;
        }

        charDisplayManager.RefreshHelm(null, true);
    }

    [HarmonyPatch(nameof(RaceModelEquipDisplay.Remove_LeggingsDisplay))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Remove_LeggingsDisplayPostfix(RaceModelEquipDisplay __instance)
    {
        if (!__instance.TryGetComponent(out CharDisplayManager charDisplayManager))
        {
            return;
        }

        charDisplayManager.RefreshLegs(null, true);
    }

    [HarmonyPatch(nameof(RaceModelEquipDisplay.Apply_WeaponDisplay))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Apply_WeaponDisplayPostfix(RaceModelEquipDisplay __instance, ScriptableWeapon _scriptWeapon)
    {
        if (_scriptWeapon
            && _scriptWeapon.IsIDNegative(out int key))
        {
            ItemFolder.LookupForAssetLoadAndAssign(key);

            // The left-hand weapon's X scale is negated when CheckUnflipLeftKatar returns true for
            // the key; otherwise the scale is a uniform 0.01.
            __instance._leftHandWeaponRender.transform.localScale = new Vector3(WeaponItemFolder.CheckUnflipLeftKatar(key) ? -0.01f : 0.01f, 0.01f, 0.01f);
        }
        else
        {
            // Reverses the left-handed katar scale fix when unequipping
            __instance._leftHandWeaponRender.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
    }

    [HarmonyPatch(nameof(RaceModelEquipDisplay.Apply_ShieldDisplay))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    private static void Apply_ShieldDisplayPostfix(ScriptableShield _scriptShield)
    {
        // Unity's bool conversion is false for a null or destroyed shield.
        if (_scriptShield
            && _scriptShield.IsIDNegative(out int key))
        {
            ItemFolder.LookupForAssetLoadAndAssign(key);
        }
    }

    [HarmonyPatch]
    internal static class OverrideStowedWeapon
    {
        /// <summary>
        /// FirstMethod returns the first method whose name matches, or null if none does; Prepare
        /// then disables the patch.
        /// </summary>
        private static readonly MethodInfo _method = AccessTools.FirstMethod(typeof(RaceModelEquipDisplay),
            method => method.Name.Contains("Display_PutAwayWeapon",
                StringComparison.OrdinalIgnoreCase)); // Using Contains instead Equals because another mod may add a suffix with its category name

        [HarmonyPrepare]
        private static bool Prepare()
        {
            if (_method == null)
            {
                HB.Log($"[PatchFail] {nameof(RaceModelEquipDisplay_Patches)}.{nameof(OverrideStowedWeapon)}.{nameof(Postfix)}" +
                          $" target: '{nameof(RaceModelEquipDisplay)}.{nameof(RaceModelEquipDisplay.Apply_WeaponDisplay)}" +
                          $" => {nameof(RaceModelEquipDisplay.Display_PutAwayWeapon)}' wasn't found!", HBLogType.Error);
                return false;
            }

            return true;
        }

        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod()
        {
            return _method;
        }

        [HarmonyWrapSafe]
        private static void Postfix(RaceModelEquipDisplay __instance,  object __0)
        {
            // __0 is the target's first argument. Index 2 picks the third field declared on its
            // runtime type, so this depends on the order in which those fields are declared.
            var displayHeldWeaponModelField = AccessTools.DeclaredField(__0.GetType(), 2); // The first is a derived type with the object

            if (displayHeldWeaponModelField == null)
            {
                return;
            }

            var displayHeldWeaponModel = displayHeldWeaponModelField.GetValue(__0);

            // Get the right weapon
            if (displayHeldWeaponModel is ScriptableWeapon weapon
                && weapon.IsIDNegative(out int key)
                && WeaponItemFolder.TryGetStowedOverrides(key, out Mesh? mesh, out Texture2D? texture))
            {
                if (mesh != null)
                {
                    // _backWeaponIndex selects the back slot, and the glow filter gets the same
                    // mesh so both stay aligned.
                    __instance._backWeaponFilters[__instance._scriptWeaponType._backWeaponIndex].mesh = mesh;
                    __instance._backWeaponGlowFilters[__instance._scriptWeaponType._backWeaponIndex].mesh = mesh;
                }

                if (texture != null)
                {
                    __instance._backWeaponRenders[__instance._scriptWeaponType._backWeaponIndex].material.mainTexture = texture;
                }
            }
        }
    }

    [HarmonyPatch]
    internal static class OverrideStowedShield
    {
        private static readonly MethodInfo _method = AccessTools.Method(typeof(RaceModelEquipDisplay), nameof(RaceModelEquipDisplay.Display_PutAwayShield));

        [HarmonyPrepare]
        private static bool Prepare()
        {
            if (_method == null)
            {
                HB.Log($"[PatchFail] {nameof(RaceModelEquipDisplay_Patches)}.{nameof(OverrideStowedShield)}.{nameof(Postfix)}" +
                          $" target: '{nameof(RaceModelEquipDisplay)}.{nameof(RaceModelEquipDisplay.Display_PutAwayShield)}' wasn't found!", HBLogType.Error);
                return false;
            }

            return true;
        }

        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod()
        {
            return _method;
        }

        [HarmonyWrapSafe]
        private static void Postfix(RaceModelEquipDisplay __instance)
        {
            // With no cached shield there is nothing to override.
            if (!__instance._cachedScriptShield)
            {
                return;
            }

            // Get the right shield
            if (__instance._cachedScriptShield.IsIDNegative(out int key)
                && ShieldItemFolder.TryGetStowedOverrides(key, out Mesh? mesh, out Texture2D? texture))
            {
                if (mesh != null && __instance._putAwayShieldRender.TryGetComponent(out MeshFilter meshFilter))
                {
                    meshFilter.mesh = mesh;

                    // The glow mesh is replaced only while the glow object is active and has a
                    // MeshFilter.
                    if (__instance._putAwayShieldGlowRender.gameObject.activeSelf
                        && __instance._putAwayShieldGlowRender.TryGetComponent(out MeshFilter glowFilter))
                    {
                        glowFilter.mesh = mesh;
                    }
                }

                if (texture != null)
                {
                    __instance._putAwayShieldRender.material.mainTexture = texture;
                }
            }
        }
    }
}
