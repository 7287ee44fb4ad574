/*
 * Keeps a list of timed condition effects for one player, drives them each frame, and gives that
 * player its own set of sound sources. Effects start in CreateEffect, which either passes them to
 * CT.CondEffectOut in networked play or builds them locally through GetEffect. GetEffect copies
 * the registered template from Cond._condDict and hands the copy to AddEffect, which filters it
 * and runs its start callback. Update counts down durations, fires tick callbacks for each elapsed
 * interval and fires end callbacks on expiry. RemoveThese, RemoveEvery and the death patch end
 * effects early, and a second patch plays custom weapon hit sounds through this component.
 */
using HarmonyLib;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Objects;
using Homebrewery.Code.Objects.Holders;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using LogType = UnityEngine.LogType;

namespace Homebrewery.Code.Component
{
    [RequireComponent(typeof(Player))]
    internal sealed class CondEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake to the main player's instance and not reset by OnDestroy.
        /// </summary>
        internal static CondEffectManager _local = null;
        /// <summary>
        /// Active timed effects, each a private copy of a template; AddEffect caps the main
        /// player's list at 20 entries.
        /// </summary>
        private readonly List<ConditionEffect> _conditions = new List<ConditionEffect>();
        /// <summary>
        /// One source per SFXTarg value, filled by Awake; GetHitSoundSource may replace the
        /// hit-sound entry after its object is destroyed.
        /// </summary>
        internal readonly Dictionary<SFXTarg, AudioSource> _audioSources = new Dictionary<SFXTarg, AudioSource>();
        /// <summary>
        /// Cached once so that every loop over the SFXTarg values avoids calling Enum.GetValues
        /// again.
        /// </summary>
        private static readonly Array _sfxTargs = Enum.GetValues(typeof(SFXTarg));

        #region Unity functions

        internal CharDisplayManager _charMan;
        internal Player _player;
        internal bool _isMainPlayer;
        internal float _drunkness;
        internal bool _hunger;
        /// <summary>
        /// Seconds left before another custom hit sound may play; BumpHitSoundBuffer sets it to 0.1
        /// and Update counts it down.
        /// </summary>
        private float _hitSoundBuffer;

        /// <summary>
        /// If either lookup fails, the component destroys itself and skips the rest of setup, so
        /// the audio dictionary stays empty.
        /// </summary>
        private void Awake()
        {
            _player = GetComponent<Player>();
            if (_player == null)
            {
                HB.Log("Failed to grab the Player this CondEffectManager is on!", LogType.Error);
                Destroy(this);
                return;
            }
            _charMan = _player._pVisual._playerRaceModel.GetComponent<CharDisplayManager>();
            if (_charMan == null)
            {
                HB.Log("Failed to grab a CharDisplayManager!", LogType.Error);
                Destroy(this);
                return;
            }
            _isMainPlayer = _charMan._isMainPlayer;

            if (_isMainPlayer)
            {
                _local = this;
            }

            // Sound sources live on a child object that follows the player, so positional sounds
            // move with it.
            GameObject holder = new GameObject("HB AudioSources");
            holder.transform.SetPositionAndRotation(gameObject.transform.position, gameObject.transform.rotation);
            holder.transform.parent = gameObject.transform;

            // The player's combat source is the template for the falloff, mixer group and spatial
            // settings of each new source.
            AudioSource combatAudioSource = _player._pSound._aSrcCombat;

            foreach (SFXTarg target in _sfxTargs)
            {
                _audioSources[target] = CloneCombatAudioSource(holder, $"HB{target}AudioSource", combatAudioSource);
            }
            // Idle and charging sounds repeat until stopped; the other targets play once.
            _audioSources[SFXTarg._idleSound].loop = true;
            _audioSources[SFXTarg._chargingSound].loop = true;

            // The hit-sound source is detached and parked at the world origin, because
            // HitSoundEvent moves it to each impact point instead of letting it follow the player.
            _audioSources[SFXTarg._hitSound].transform.parent = null;
            _audioSources[SFXTarg._hitSound].transform.SetPositionAndRotation(Vector3.zeroVector, Quaternion.identityQuaternion);
        }

        /// <summary>
        /// Unity's overloaded truth test treats a destroyed source as false, which triggers a
        /// rebuild. The new source is detached and named after the player, and it is enabled only
        /// when the main player is not buffering and shares this player's map instance, the same
        /// rule Update applies to other players. The bool result is the source's own truth test,
        /// true for the live source returned.
        /// </summary>
        internal bool GetHitSoundSource([NotNullWhen(true)] out AudioSource? hitSoundSource)
        {
            if (_audioSources[SFXTarg._hitSound])
            {
                hitSoundSource = _audioSources[SFXTarg._hitSound];
            }
            else
            {
                hitSoundSource = CloneCombatAudioSource(null, $"HB{SFXTarg._hitSound}AudioSource({_player._nickname})", _player._pSound._aSrcCombat);

                _audioSources[SFXTarg._hitSound] = hitSoundSource;
                hitSoundSource.enabled = !Player._mainPlayer._bufferingStatus && _player.Network_playerMapInstance == Player._mainPlayer.Network_playerMapInstance;
                hitSoundSource.transform.parent = null;
                hitSoundSource.transform.SetPositionAndRotation(Vector3.zeroVector, Quaternion.identityQuaternion);
            }

            return hitSoundSource;
        }

        /// <summary>
        /// Builds a bare source on a new object, placed at and parented to parentObject when one is
        /// given and otherwise left unparented at the world origin. Only the listed settings are
        /// copied; clip and volume are not.
        /// </summary>
        private static AudioSource CloneCombatAudioSource(GameObject? parentObject, string name, AudioSource combatAudioSource)
        {
            GameObject go = new GameObject(name);
            if (parentObject)
            {
                go.transform.SetPositionAndRotation(parentObject.transform.position, parentObject.transform.rotation);
                go.transform.parent = parentObject.transform;
            }

            AudioSource source = go.AddComponent<AudioSource>();
            source.dopplerLevel = combatAudioSource.dopplerLevel;
            source.maxDistance = combatAudioSource.maxDistance;
            source.outputAudioMixerGroup = combatAudioSource.outputAudioMixerGroup;
            source.playOnAwake = combatAudioSource.playOnAwake;
            source.rolloffMode = combatAudioSource.rolloffMode;
            source.spatialBlend = combatAudioSource.spatialBlend;
            source.velocityUpdateMode = combatAudioSource.velocityUpdateMode;
            return source;
        }

        /// <summary>
        /// Acts as a rate limit. It returns true and opens a new 0.1 second window only if the last
        /// window has run out, so at most about ten custom hit sounds per second play for one
        /// player.
        /// </summary>
        internal bool BumpHitSoundBuffer()
        {
            if (_hitSoundBuffer > 0)
            {
                return false;
            }

            _hitSoundBuffer = 0.1f;
            return true;
        }

        /// <summary>
        /// Skipped when Awake found no Player. Otherwise it ends all effects through their end
        /// callbacks, silences the sounds and drops this player's entry from HB._players by network
        /// id.
        /// </summary>
        private void OnDestroy()
        {
            if (_player == null)
            {
                return;
            }

            RemoveEvery();
            StopAllSFX();

            HB._players.Remove(_player.netIdentity.netId);
        }

        /// <summary>
        /// PlayerDied calls this by name through Invoke, so renaming it breaks that delayed call.
        /// </summary>
        internal void StopAllSFX()
        {
            foreach (SFXTarg target in _sfxTargs)
            {
                _audioSources[target]?.L()?.Stop();
            }
        }
        #endregion

        #region Add Effect

        /// <summary>
        /// Only the main player gets error prompts; for other players a rejected effect is dropped
        /// silently, and client-only effects are never applied to them. The start callback runs
        /// before the duration is checked, so every accepted effect gets it once. Never-ending
        /// effects are given duration 1, which Update never counts down. An effect with no duration
        /// is not stored: if it has no start or end callback, its tick callback runs once now;
        /// otherwise its end callback runs now, right after the start one.
        /// </summary>
        private void AddEffect(ConditionEffect cond)
        {
            if (_player == null)
            {
                return;
            }

            if (!_isMainPlayer)
            {
                if (cond._clientOnly)
                {
                    return;
                }
                if (cond._safeZoneOnly && _player._playerZoneType != ZoneType._safeZone)
                {
                    return;
                }
            }
            else
            {
                // The 20-entry cap applies only to the main player's list.
                if (_conditions.Count >= 20)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Condition Effects list is full!");
                    return;
                }
                if (cond._safeZoneOnly && _player._playerZoneType != ZoneType._safeZone)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Condition is for Safe Zones Only!");
                    return;
                }
            }

            cond._onUse?.Invoke(this, cond._power);

            if (cond._itNeverEnds)
            {
                cond._duration = 1;
            }

            if (cond._duration > 0)
            {
                _conditions.Add(cond);
            }
            else if (cond._onUse == null && cond._onEnd == null)
            {
                cond._onTick?.Invoke(this, cond._power);
            }
            else
            {
                cond._onEnd?.Invoke(this, cond._power);
            }
        }

        /// <summary>
        /// A negative duration means a random 2 to 3.5 seconds; after that, duration and interval
        /// are clamped to at least 0. In solo mode the effect is applied locally at once; otherwise
        /// the same arguments go to CT.CondEffectOut.
        /// </summary>
        internal void CreateEffect(CondType cond, float duration = 1f, float power = 1f, float interval = 0f, bool delayed = false)
        {
            if (!Cond._condDict.ContainsKey(cond))
            {
                HB.Log("Invalid CondType given to CreateEffect()", LogType.Warning);
                return;
            }

            if (duration < 0)
            {
                duration = UnityEngine.Random.Range(2, 3.5f);
            }
            duration = Math.Max(0, duration);
            interval = Math.Max(0, interval);

            if (!AtlyssNetworkManager._current._soloMode)
            {
                CT.CondEffectOut(cond, duration, power, interval, delayed);
            }
            else
            {
                GetEffect(cond, duration, power, interval, delayed);
            }
        }

        /// <summary>
        /// Builds a fresh ConditionEffect from the registered template, so each instance has its
        /// own duration, power and tick counters and the template in Cond._condDict is never
        /// changed.
        /// </summary>
        internal void GetEffect(CondType cond, float duration, float power, float interval, bool delayed)
        {
            if (!Cond._condDict.TryGetValue(cond, out ConditionEffect _effect))
            {
                HB.Log("Invalid CondType given to GetEffect()", LogType.Warning);
                return;
            }

            // Raising the interval to at least one 60th of a second also keeps the tick loop in
            // Update from running forever on a zero interval.
            interval = Math.Max(interval, 0.016666668f);

            // For these effects the duration argument carries the power. Duration 0 then makes
            // AddEffect handle the effect as instant, unless the interval step below stretches it.
            if (_effect._durationToPower)
            {
                power = duration;
                duration = 0;
            }

            // A non-delayed effect starts with a full interval banked, so its first tick fires on
            // the first Update; a delayed effect waits one whole interval first.
            float tick = delayed ? 0 : interval;

            // Example: interval 2 with duration 0.5 becomes duration 2, so the first tick happens
            // before expiry. With only the floor interval the duration is left unchanged, so a
            // duration of 0 stays instant.
            if (interval != 0.016666668f && duration < interval)
            {
                // make sure the effect ticks at least once or ticking will never start
                duration = Mathf.Max(interval, duration);
            }
            duration = delayed ? (duration + 0.01f) : duration; // add a tiny delay so effects that start at the same time process ontick first instead of ondone

            ConditionEffect effect = new ConditionEffect()
            {
                _iD = _effect._iD,
                _onUse = _effect._onUse,
                _onTick = _effect._onTick,
                _onEnd = _effect._onEnd,
                _duration = duration,
                _power = power,
                _interval = interval,
                _clientOnly = _effect._clientOnly,
                _safeZoneOnly = _effect._safeZoneOnly,
                _itNeverEnds = _effect._itNeverEnds,
                _tick = tick
            };

            AddEffect(effect);
        }
        #endregion

        #region Update Effects

        /// <summary>
        /// Runs only while the player's game condition is 1. For other players, it first mutes
        /// every sound source while the main player is buffering or in a different map instance.
        /// </summary>
        private void Update()
        {
            if (_player == null)
            {
                return;
            }
            if (_player._currentGameCondition != (GameCondition)1)
            {
                return;
            }

            if (!_isMainPlayer)
            {
                bool shouldDisable = Player._mainPlayer._bufferingStatus || _player.Network_playerMapInstance != Player._mainPlayer.Network_playerMapInstance;
                foreach (SFXTarg target in _sfxTargs)
                {
                    if (_audioSources[target])
                    {
                        _audioSources[target].enabled = !shouldDisable;
                    }
                }
            }

            if (_hitSoundBuffer > 0)
            {
                _hitSoundBuffer -= Time.deltaTime;
            }

            if (_conditions == null)
            {
                return;
            }
            if (_conditions.Count == 0)
            {
                return;
            }

            // Each pass lowers the duration by the frame time, then fires the tick callback once
            // per whole interval accumulated, so a long frame catches up. Example: with interval
            // 0.5 and tick at 0.3, a 0.8 second frame brings tick to 1.1, fires twice and keeps
            // 0.1.
            foreach (ConditionEffect cond in _conditions)
            {
                if (!cond._itNeverEnds) // it never ends until it does
                {
                    cond._duration -= Time.deltaTime;
                }

                // Leaving the safe zone ends safe-zone-only effects on the same frame, including
                // never-ending ones.
                if (cond._safeZoneOnly && _player._playerZoneType != ZoneType._safeZone)
                {
                    cond._duration = 0;
                }

                // Expired effects get their end callback here but stay in the list until the
                // removal after the loop, since the list must not change during the foreach.
                if (cond._duration <= 0)
                {
                    cond._onEnd?.Invoke(this, cond._power);
                    continue;
                }
                else
                {
                    cond._tick += Time.deltaTime;
                    while (cond._tick >= cond._interval)
                    {
                        cond._tick -= cond._interval;
                        cond._onTick?.Invoke(this, cond._power);
                    }
                }
            }
            _conditions.RemoveAll(c => c._duration <= 0);
        }
        #endregion

        #region Remove Effects
        /// <summary>
        /// Fires the end callback of every effect with this id, then removes them all. Outside game
        /// condition 1 it does nothing, so those effects stay.
        /// </summary>
        internal void RemoveThese(CondType id)
        {
            if (_player == null)
            {
                return;
            }

            if (_player._currentGameCondition != (GameCondition)1)
            {
                return;
            }

            foreach (ConditionEffect cond in _conditions)
            {
                if (cond._iD == id)
                {
                    cond._onEnd?.Invoke(this, cond._power);
                }
            }

            _conditions.RemoveAll(c => c._iD == id);
        }

        /// <summary>
        /// Ends every effect with its end callback and clears the list, under the same
        /// game-condition guard as RemoveThese, so outside that condition nothing ends.
        /// </summary>
        internal void RemoveEvery()
        {
            if (_player == null)
            {
                return;
            }

            if (_player._currentGameCondition != (GameCondition)1)
            {
                return;
            }

            foreach (ConditionEffect cond in _conditions)
            {
                cond._onEnd?.Invoke(this, cond._power);
            }

            _conditions.Clear();
        }
        #endregion
    }
    #region Harmony functions

    /// <summary>
    /// After the game's death handling, ends the dead player's effects and turns off free camera
    /// for the local player. It stops that player's sounds 4 seconds later, so sounds already
    /// playing continue until then.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.Player_OnDeath))]
    public static class PlayerDied
    {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Player_OnDeathPatch(Player __instance)
        {
            if (__instance.TryGetComponent(out CondEffectManager effectManager))
            {
                effectManager.RemoveEvery();
                if (effectManager._isMainPlayer)
                {
                    CameraDX._current.FreecamOff();
                }
                effectManager.Invoke(nameof(CondEffectManager.StopAllSFX), 4);
            }
        }
    }

    /// <summary>
    /// After a projectile callback, plays a custom hit sound when a player's projectile hits
    /// something with a weapon whose item id is negative and whose item folder has a hit clip.
    /// </summary>
    [HarmonyPatch(typeof(CombatCollider), nameof(CombatCollider.Init_ProjectileCallback))]
    public static class HitSoundEvent
    {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Init_ProjectileCallbackPostfix(CombatCollider __instance, Transform _hitTransform)
        {
            if (_hitTransform && __instance._isParentPlayer && __instance._isParentPlayer._player.TryGetComponent(out CondEffectManager effectManager))
            {
                if (__instance._scriptWeapon)
                {
                    if (__instance._scriptWeapon.IsIDNegative(out int rawItemID))
                    {
                        if (ItemFolder.TryGetCustomItemFolder(rawItemID, out WeaponItemFolder? itemFolder))
                        {
                            if (itemFolder.TryGetAudioClip(SFXTarg._hitSound, out SFXHolder? sfxHolder))
                            {
                                // The buffer check comes first, so a hit inside the 0.1 second
                                // window never touches the source. A hit outside the window starts
                                // a new one even if the source then turns out to be disabled.
                                if (effectManager.BumpHitSoundBuffer() && effectManager.GetHitSoundSource(out AudioSource hitSound))
                                {
                                    if (hitSound.enabled)
                                    {
                                        // The source is detached, so this world position puts the
                                        // sound at the collider. Volume is the item's hit volume
                                        // times the config hit volume; for example, 0.8 times 0.5
                                        // gives 0.4.
                                        hitSound.transform.position = __instance.transform.position;
                                        sfxHolder.PlaySFX(hitSound, itemFolder._hitSoundVolume * MainConfig._current._hitSoundVolume.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion
}
