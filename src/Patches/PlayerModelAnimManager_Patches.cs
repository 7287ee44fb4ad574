/*
 * Harmony patches on PlayerModelAnimManager that put per-weapon sounds on top of the game's weapon
 * audio. Each sound slot is its own AudioSource, held in CondEffectManager._audioSources on the
 * player and keyed by SFXTarg. The two prefixes stop those sources before the game's swing or
 * take-out sound runs. The matching postfixes then play the swing, draw and idle clips, but only
 * for a weapon whose ID is negative and that has a WeaponItemFolder. The charge prefix works in
 * two phases: a true call pauses the idle loop and starts the charging sounds, and a false call
 * plays the charge attack and unpauses idle.
 */
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using UnityEngine;
using Homebrewery.Code.Objects.Holders;

namespace Homebrewery.Patches;

[HarmonyPatch(typeof(PlayerModelAnimManager))]
internal static class PlayerModelAnimManager_Patches
{
    [HarmonyPatch(nameof(PlayerModelAnimManager.PlayWeaponSwingSound))]
    [HarmonyPrefix]
    [HarmonyWrapSafe]
    public static void StopWeaponSwingOverlap(PlayerModelAnimManager __instance)
    {
        // The prefix returns void, so the game's PlayWeaponSwingSound still runs on every early
        // return.
        if (!__instance._pCombat)
        {
            return;
        }

        // If the weapon's unique swing clip has the same instance ID as
        // SFXFile._nothingAudioClipID, the sources are left playing. The ID is compared only when
        // both the weapon and its clip exist.
        if (__instance._pCombat._equippedWeapon
            && __instance._pCombat._equippedWeapon._uniqueWeaponSwingSfx
            && __instance._pCombat._equippedWeapon._uniqueWeaponSwingSfx.GetInstanceID() == SFXFile._nothingAudioClipID)
        {
            return;
        }

        // The slot sources live on a CondEffectManager attached to the player object; with none,
        // there is nothing to stop.
        if (!__instance._player.TryGetComponent(out CondEffectManager condEffectManager))
        {
            return;
        }

        // The indexer throws if a key is missing. HarmonyWrapSafe catches and logs the exception,
        // so the game method still runs.
        condEffectManager._audioSources[SFXTarg._swingSound].Stop();
        condEffectManager._audioSources[SFXTarg._drawSound].Stop();
        condEffectManager._audioSources[SFXTarg._chargeAttackSound].Stop();
        condEffectManager._audioSources[SFXTarg._chargingSound].Stop();
    }

    [HarmonyPatch(nameof(PlayerModelAnimManager.PlayWeaponTakeOutSound))]
    [HarmonyPrefix]
    [HarmonyWrapSafe]
    public static void StopWeaponTakeOutOverlap(PlayerModelAnimManager __instance)
    {
        if (!__instance._pCombat)
        {
            return;
        }

        // This is the same "nothing clip" exemption as the swing prefix, checked against the
        // take-out clip instead.
        if (__instance._pCombat._equippedWeapon
            && __instance._pCombat._equippedWeapon._uniqueWeaponTakeOutSfx
            && __instance._pCombat._equippedWeapon._uniqueWeaponTakeOutSfx.GetInstanceID() == SFXFile._nothingAudioClipID)
        {
            return;
        }

        if (!__instance._player.TryGetComponent(out CondEffectManager condEffectManager))
        {
            return;
        }

        // Taking out a weapon silences every slot, the idle loop included. The take-out postfix
        // restarts idle only when the new weapon has an idle clip.
        condEffectManager._audioSources[SFXTarg._swingSound].Stop();
        condEffectManager._audioSources[SFXTarg._drawSound].Stop();
        condEffectManager._audioSources[SFXTarg._startChargeSound].Stop();
        condEffectManager._audioSources[SFXTarg._chargingSound].Stop();
        condEffectManager._audioSources[SFXTarg._chargeAttackSound].Stop();
        condEffectManager._audioSources[SFXTarg._idleSound].Stop();
    }

    /// <summary>
    /// The postfix runs after the game's swing sound. The `||` chain short-circuits, so
    /// condEffectManager and swingSource are read only after a successful lookup.
    /// </summary>
    [HarmonyPatch(nameof(PlayerModelAnimManager.PlayWeaponSwingSound))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    public static void PlayWeaponSwingSfx(PlayerModelAnimManager __instance)
    {
        // Cheap exits about the player's current condition
        if (!__instance.Validate_PlayerCondition()
            || !__instance._pSound._aSrcGeneral.enabled
            || !__instance._pCombat._equippedWeapon
            || !__instance._player.TryGetComponent(out CondEffectManager condEffectManager)
            || !condEffectManager._audioSources.TryGetValue(SFXTarg._swingSound, out AudioSource swingSource)
            || !swingSource.enabled)
        {
            // A disabled general source, no weapon, or a missing or disabled swing source means no
            // custom swing plays.
            return;
        }

        // Checks to see if it's a custom weapon
        if (__instance._pCombat._equippedWeapon.IsIDNegative(out int key)
            && ItemFolder.TryGetCustomItemFolder(key, out WeaponItemFolder weaponItemFolder)
            && weaponItemFolder.TryGetAudioClip(SFXTarg._swingSound, out SFXHolder swingSfxHolder))
        {
            // Stops overlapping audio
            condEffectManager._audioSources[SFXTarg._chargingSound].Stop();
            // The stow source is silenced along with charging so the swing doesn't overlap it. The
            // volume passed below is the folder's volume times the config's, e.g. 0.8 × 0.5 = 0.4.
            condEffectManager._audioSources[SFXTarg._stowSound].Stop();

            // Gets the pitch shifts
            swingSource.pitch = !weaponItemFolder._noPitchShift
                    ? Random.Range(0.98715f, 1.03847f)
                    : 1;

            // Sets up the AudioClip
            swingSfxHolder.PlaySFX(swingSource, weaponItemFolder._swingSoundVolume * MainConfig._current._swingSoundVolume.Value);
        }
    }

    /// <summary>
    /// The take-out postfix plays through the _drawSound source and may also start the weapon's
    /// idle loop.
    /// </summary>
    [HarmonyPatch(nameof(PlayerModelAnimManager.PlayWeaponTakeOutSound))]
    [HarmonyPostfix]
    [HarmonyWrapSafe]
    public static void PlayWeaponTakeOutSfx(PlayerModelAnimManager __instance)
    {
        // Cheap exits about the player's current condition
        if (!__instance.Validate_PlayerCondition()
            || !__instance._pSound._aSrcGeneral.enabled
            || !__instance._pCombat._equippedWeapon
            || !__instance._player.TryGetComponent(out CondEffectManager condEffectManager)
            || !condEffectManager._audioSources.TryGetValue(SFXTarg._drawSound, out AudioSource takeOutSource)
            || !takeOutSource.enabled)
        {
            // Any failed check here leaves only the game's own take-out sound.
            return;
        }

        // Checks to see if it's a custom weapon
        if (__instance._pCombat._equippedWeapon.IsIDNegative(out int key)
            && ItemFolder.TryGetCustomItemFolder(key, out WeaponItemFolder weaponItemFolder))
        {
            // Stops overlapping audio
            condEffectManager._audioSources[SFXTarg._swingSound].Stop();
            // These stops run before any clip lookup, so an idle loop left by an earlier custom
            // weapon ends even when this one has no draw or idle clip.
            condEffectManager._audioSources[SFXTarg._startChargeSound].Stop();
            condEffectManager._audioSources[SFXTarg._chargingSound].Stop();
            condEffectManager._audioSources[SFXTarg._chargeAttackSound].Stop();
            condEffectManager._audioSources[SFXTarg._idleSound].Stop();

            // The draw clip is optional. Its pitch is a random float from 0.98715 to 1.03847,
            // about 1.3% lower to 3.8% higher, and _noPitchShift pins it to 1.
            if (weaponItemFolder.TryGetAudioClip(SFXTarg._drawSound, out SFXHolder drawSfxHolder))
            {
                // Gets the pitch shifts
                takeOutSource.pitch = !weaponItemFolder._noPitchShift
                    ? Random.Range(0.98715f, 1.03847f)
                    : 1;

                // Sets up the AudioClip
                drawSfxHolder.PlaySFX(takeOutSource, weaponItemFolder._drawSoundVolume * MainConfig._current._drawSoundVolume.Value);
            }

            // The idle clip loops at a fixed pitch of 1 on its own source until a later take-out
            // stops it or a charge pauses it.
            if (weaponItemFolder.TryGetAudioClip(SFXTarg._idleSound, out SFXHolder idleSfxHolder))
            {
                // Gets the pitch shifts
                condEffectManager._audioSources[SFXTarg._idleSound].pitch = 1;

                // Sets up the AudioClip
                idleSfxHolder.PlaySFXLoop(condEffectManager._audioSources[SFXTarg._idleSound], weaponItemFolder._idleSoundVolume * MainConfig._current._idleWeaponSoundVolume.Value);
            }
        }
    }

    /// <summary>
    /// _isTrue selects the phase. True starts the charging loop and the start-charge sound; false
    /// plays the charge attack.
    /// </summary>
    [HarmonyPatch(nameof(PlayerModelAnimManager.Init_ChargeEffect))]
    [HarmonyPrefix]
    [HarmonyWrapSafe]
    public static void PlayWeaponChargeAttackSfx(PlayerModelAnimManager __instance, bool _isTrue)
    {
        // Cheap exits about the player's current condition
        if (!__instance.Validate_PlayerCondition()
            || !__instance._pSound._aSrcGeneral.enabled
            || !__instance._pCombat._equippedWeapon
            || !__instance._player.TryGetComponent(out CondEffectManager condEffectManager)
            || !condEffectManager._audioSources.TryGetValue(SFXTarg._chargeAttackSound, out AudioSource chargeSource)
            || !chargeSource.enabled)
        {
            // The stow stop below runs for every weapon that passes these checks, custom or not.
            return;
        }

        // Stops idle start sound from lagging weapon.
        condEffectManager._audioSources[SFXTarg._stowSound].Stop();

        // Checks to see if it's a custom weapon
        if (!__instance._pCombat._equippedWeapon.IsIDNegative(out int key)
            || !ItemFolder.TryGetCustomItemFolder(key, out WeaponItemFolder weaponItemFolder))
        {
            // For a weapon without a folder, the false phase clears the charge slot sources and
            // resumes the idle source.
            if (!_isTrue)
            {
                condEffectManager._audioSources[SFXTarg._startChargeSound].Stop();

                // Item Disambiguation - Charge Sound
                condEffectManager._audioSources[SFXTarg._chargingSound].Stop();
                condEffectManager._audioSources[SFXTarg._idleSound].UnPause();
            }
            return;
        }

        // Play charging sfx audio clip
        if (_isTrue)
        {
            // Idle is paused, not stopped, so the false phase can resume it from the same point
            // with UnPause.
            if (weaponItemFolder.TryGetAudioClip(SFXTarg._chargingSound, out SFXHolder chargingSfxHolder))
            {
                condEffectManager._audioSources[SFXTarg._idleSound].Pause();
                // Stopping before PlaySFXLoop restarts the charging loop from its beginning on
                // every new charge.
                condEffectManager._audioSources[SFXTarg._chargingSound].Stop();
                condEffectManager._audioSources[SFXTarg._chargingSound].pitch = 1;

                chargingSfxHolder.PlaySFXLoop(condEffectManager._audioSources[SFXTarg._chargingSound], weaponItemFolder._chargingSoundVolume * MainConfig._current._chargingSoundVolume.Value);
            }

            // Start Charge sound
            if (weaponItemFolder.TryGetAudioClip(SFXTarg._startChargeSound, out SFXHolder startChargeSfxHolder))
            {
                // The start-charge clip is a one-shot with the usual random pitch. Its volume
                // shares the charge-attack config multiplier.
                condEffectManager._audioSources[SFXTarg._startChargeSound].Stop();
                condEffectManager._audioSources[SFXTarg._startChargeSound].pitch = !weaponItemFolder._noPitchShift ? Random.Range(0.98715f, 1.03847f) : 1;

                startChargeSfxHolder.PlaySFX(condEffectManager._audioSources[SFXTarg._startChargeSound], weaponItemFolder._startChargeSoundVolume * MainConfig._current._chargeAttackSoundVolume.Value);
            }
            // Returning here keeps the charge-attack branch from also running on a true call.
            return;
        }

        // Ensure that the charge audio source has played while charging before triggering the sfx
        if (condEffectManager._audioSources[SFXTarg._chargingSound].isPlaying
            && weaponItemFolder.TryGetAudioClip(SFXTarg._chargeAttackSound, out SFXHolder chargeAttackSfxHolder))
        {
            // Item Disambiguation - Charge Sound
            condEffectManager._audioSources[SFXTarg._chargingSound].Stop();

            // This branch runs only when the charging loop is still playing from a true call with
            // a charging clip. The loop is stopped first so the attack clip doesn't overlap it.
            chargeSource.pitch = !weaponItemFolder._noPitchShift ? Random.Range(0.98715f, 1.03847f) : 1;
            chargeAttackSfxHolder.PlaySFX(chargeSource, weaponItemFolder._chargeAttackSoundVolume * MainConfig._current._chargeAttackSoundVolume.Value);

            // Item Disambiguation - Idle sound
            condEffectManager._audioSources[SFXTarg._idleSound].UnPause();
        }
    }
}
