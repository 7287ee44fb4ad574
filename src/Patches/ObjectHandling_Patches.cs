/*
 * Patches the character select screen and NPC dialog triggers. Before equipment displays are
 * handled, vanity tags in the current character file that name no cached item are cleared. On the
 * create and select screens, the scroll wheel or right trigger zooms the camera by changing the z
 * scale of its base transform, and C resets the rotation. Other menu states and every rotation
 * reset put the scale back to one. When a dialog trigger starts, capsule colliders near it are
 * disabled by name, depending on two config options.
 */
using System;
using BepInEx;
using HarmonyLib;
using Homebrewery.Code;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Enums;
using UnityEngine;
using LogType = Homebrewery.Code.Enums.LogType;

namespace Homebrewery.Patches
{
    [HarmonyPatch(typeof(CharacterSelectManager))]
    internal static class CharacterSelectManager_Patches
    {

        [HarmonyPatch(nameof(CharacterSelectManager.Handle_EquipDisplays))]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static void CleanVanitySlots()
        {
            // Nothing is cleaned when there is no profile manager, no character file, or an empty
            // slot; the ?? true treats a missing file as an empty slot.
            if (!ProfileDataManager._current || 
                (ProfileDataManager._current._characterFile?._isEmptySlot ?? true))
            {
                return;
            }

            // Tags are cleared on this local and assigned back at the end. If the vanity type is a
            // struct, that final assignment is what makes the edits stick.
            var vanity = ProfileDataManager._current._characterFile._vanityStruct;
            ClearIfInvalid(ref vanity._helmTag,       "Helm"      );
            ClearIfInvalid(ref vanity._chestTag,      "Chestpiece");
            ClearIfInvalid(ref vanity._leggingTag,    "Leggings"  );
            ClearIfInvalid(ref vanity._capeTag,       "Cape"      );
            ClearIfInvalid(ref vanity._ringTag,       "Ring"      );
            ClearIfInvalid(ref vanity._weaponTag,     "Weapon"    );
            ClearIfInvalid(ref vanity._altWeaponTag,  "AltWeapon" );
            ClearIfInvalid(ref vanity._shieldTag,     "Shield"    );
            ProfileDataManager._current._characterFile._vanityStruct = vanity;
        }

        private static void ClearIfInvalid(ref string itemTag, string itemType)
        {
            // A blank or whitespace tag means an empty slot and is kept. A tag that isn't a key of
            // the game's cached items is replaced with an empty string and logged with the slot
            // name. For example, a helm tag for an item that is no longer loaded becomes empty.
            if (!BepInEx.Utility.IsNullOrWhiteSpace(itemTag) && 
                !GameManager._current._cachedScriptableItems.ContainsKey(itemTag))
            {
                HB.Log($"[InvalidVanityItem] Removed null {itemType} Vanity: {itemTag}", (int)LogType.Warn);
                itemTag = string.Empty;
            }
        }



        // CharacterSelect extensions
        [HarmonyPatch(nameof(CharacterSelectManager.Reset_CameraRotation))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Reset_CameraRotationPostfix(CharacterSelectManager __instance)
        {
            // Unconditional.
            // Sometimes, game tries to reset the scale -after- we checked this object.
            __instance._baseCamTransform.localScale = Vector3.oneVector;
        }



        [HarmonyPatch(nameof(CharacterSelectManager.Handle_CameraControl))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Handle_CameraControlPostfix(CharacterSelectManager __instance)
        {
            // As a postfix, this runs after the game's own camera handling on each call, so the
            // scale set here wins for that call.
            switch (__instance._mainMenuManager._mainMenuCondition)
            {
                default:
                    // Eliminates the preemptive camera forward position in every mainmenu condition where it is undesired.
                    __instance._baseCamTransform.localScale = Vector3.oneVector;
                    break;
                
                case MainMenuCondition.CreateCharacter:
                case MainMenuCondition.CharacterSelect:
                    // Zoom is skipped while CharGenDX._sliderScroll is set, so scrolling over a
                    // slider doesn't also move the camera.
                    if (!CharGenDX._sliderScroll) // Major Conflict Fix
                    {
                        // Either input writes its axis into scrollWheelVectorY, and the right
                        // trigger is only read when the wheel reports no input.
                        if (Controls.GetScrollwheelAxis(out var scrollWheelVectorY) ||
                            Controls.GetGamepadAxis(GamepadAxis.RightTrigger, out scrollWheelVectorY))
                        {
                            int upscaleValue = 4;

                            if (Controls._anyCtrl)
                            {
                                upscaleValue = 1;
                            }

                            // The step multiplier is 4 by default, 1 with Ctrl and 8 with Shift;
                            // Shift is checked last, so it wins when both are held. For example, a
                            // wheel axis of 1 with Shift adds 0.1 × 1 × 8 = 0.8 to z, while x and
                            // y stay at 1.
                            if (Controls._anyShift)
                            {
                                upscaleValue = 8;
                            }

                            // base.medium-distance
                            __instance._baseCamTransform.localScale = new Vector3(1.0f, 1.0f, 
                                                        __instance._baseCamTransform.localScale.z + (0.1f * (scrollWheelVectorY * upscaleValue)));
                        }
                    }

                    // The name field's focus is checked so typing C into the character name
                    // doesn't reset the camera.
                    if (!__instance._characterCreationManager._characterNameInputField.isFocused && 
                        Input.GetKeyUp(KeyCode.C))
                    {
                        __instance.Reset_CameraRotation();
                    }
                    break;
            }
        }
    }



    [HarmonyPatch(typeof(DialogTrigger))]
    internal static class DialogTrigger_Patches
    {
        
        [HarmonyPatch(nameof(DialogTrigger.Start))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void DisableKnockbackColliders(DialogTrigger __instance)
        {
            // Returns at once when both options are off, so no colliders are searched.
            if (!MainConfig._current._disableNPCKnockback.Value && 
                !MainConfig._current._disableNPCCollision.Value)
            {
                return;
            }

            var parent = __instance.transform.parent;

            if (parent == null)
            {
                return;
            }

            // Searching from the parent reaches the trigger's siblings and their children. Only
            // active objects are included, since that is GetComponentsInChildren's default.
            var capsuleColliders = parent.GetComponentsInChildren<CapsuleCollider>();

            foreach (var item in capsuleColliders)
            {
                // Names are compared ignoring case: _jumpOffCollider must match exactly, while the
                // collision names only need a prefix, so "_colliderBody" matches. Each branch
                // continues after disabling, so a collider is handled once.
                if (MainConfig._current._disableNPCKnockback.Value && 
                    item.name.Equals("_jumpOffCollider", StringComparison.OrdinalIgnoreCase))
                {
                    item.enabled = false;
                    continue;
                }

                if (MainConfig._current._disableNPCCollision.Value &&
                    (item.name.StartsWith("_collider", StringComparison.OrdinalIgnoreCase) ||
                    item.name.StartsWith("_npc", StringComparison.OrdinalIgnoreCase)))
                {
                    item.enabled = false;
                    continue;
                }
            }
        }
    }
}
