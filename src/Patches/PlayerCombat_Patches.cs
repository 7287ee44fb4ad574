using Mirror;
using UnityEngine;
using HarmonyLib;
using Homebrewery.Code.Config;
using Homebrewery.Code.Objects.Holders;
using Homebrewery.Code.Component;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Content.Items;

namespace Homebrewery.Patches
{
    /// <summary>
    /// Plays a custom stow sound for custom weapons in place of the game's own.
    /// </summary>
    [HarmonyPatch(typeof(PlayerCombat))]
    internal static class PlayerCombat_Patches
    {
        private static readonly int _holdNoneHash = Animator.StringToHash("Hold_None");

        [HarmonyPatch($"{nameof(PlayerCombat.OnWeaponSheatheChange)}")]
        [HarmonyPrefix, HarmonyWrapSafe]
        public static bool PlayWeaponStowSfx(PlayerCombat __instance, WeaponSheatheCondition _newValue)
        {
            // Only run if we're trying to stow our weapon.
            if (_newValue != WeaponSheatheCondition.Sheathed)
                return true;


            // * Check for our own effect system. *
            if (!__instance._pVisual ||                                                                         // If we don't have a PlayerVisual
                !__instance._pVisual._raceModelAnimManager ||                                                   // If we don't have a RaceModelAnimManager
                !__instance._pVisual._raceModelAnimManager.Validate_PlayerCondition() ||                        // If we're not in a state that would want to play the sfx
                !__instance._pSound._aSrcGeneral.enabled ||                                                     // if AudioSource is disabled
                !__instance._equippedWeapon ||                                                                  // Don't have a weapon equipped
                !__instance._player.TryGetComponent(out CondEffectManager effectManager) ||                     // Can't get an EffectManager
                !effectManager._audioSources.TryGetValue(SFXTarg._stowSound, out AudioSource sfxSource) ||      // Can't get the stow sfx AudioSource
                !sfxSource.enabled)                                                                             // If the sfx audiosource isn't enabled.
                return true;                                                                                    // The base game handles it.


            // These should've stopped by now, but let's do it for peace of mind.
            effectManager._audioSources[SFXTarg._swingSound].Stop();
            // Any still-playing weapon sounds are stopped so the stow sound does not overlap them.
            effectManager._audioSources[SFXTarg._drawSound].Stop();
            effectManager._audioSources[SFXTarg._startChargeSound].Stop();
            effectManager._audioSources[SFXTarg._chargeAttackSound].Stop();
            effectManager._audioSources[SFXTarg._chargingSound].Stop();
            effectManager._audioSources[SFXTarg._idleSound].Stop();
            sfxSource.Stop();


            // Try to get our item folder.
            if (__instance._equippedWeapon.IsIDNegative(out var item_id) && ItemFolder.TryGetCustomItemFolder(item_id, out WeaponItemFolder folder) && folder.TryGetAudioClip(SFXTarg._stowSound, out SFXHolder stowSFXHolder))
            {
                // A random pitch between about 0.987 and 1.038 varies repeats; _noPitchShift keeps
                // it at 1.
                sfxSource.pitch = folder._noPitchShift ? 1 : UnityEngine.Random.Range(0.98715f, 1.03847f);
                stowSFXHolder.PlaySFX(sfxSource, folder._stowSoundVolume * MainConfig._current._stowSoundVolume.Value);
                // Returning false skips the original method, so the game's stow sound does not
                // also play.
                return false;
            }
            // Else, The base game handles it.
            else
                return true;
        }


        // Bonus. Others can see it.
        [HarmonyPatch($"{nameof(PlayerCombat.UserCode_Cmd_QuickSwapWeapon)}")]
        [HarmonyPostfix, HarmonyWrapSafe]
        public static void SwapWeaponPlayTakeout(PlayerCombat __instance)
        {
            // We just finished setting our _currentSheathCondition to Unsheathed
            if (__instance._currentSheathCondition == WeaponSheatheCondition.Unsheathed && __instance.Check_CanCommandSwap() && __instance._pVisual && __instance._pVisual._raceModelAnimManager)
            {
                // The return value is ignored; here it is only used to play the sound.
                PlayWeaponStowSfx(__instance, WeaponSheatheCondition.Sheathed);
                // Cross-fading with time 0 on layer 2 switches to Hold_None at once.
                __instance._pVisual._playerRaceModel._raceAnimator.CrossFade(_holdNoneHash, 0f, 2);
            }
        }
    }
}
