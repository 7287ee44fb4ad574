/*
 * Maps each condition type to a ConditionEffect with up to three callbacks (on use, on tick, on
 * end) and a few flags, and implements those callbacks. Every callback receives a
 * CondEffectManager, which supplies the player, a character manager and small pieces of
 * per-manager state such as drunkness and hunger, plus a float power. Tick callbacks either
 * recompute a value from a fixed baseline or add the power to the current value, so some effects
 * hold steady while others accumulate. Resize and colour callbacks write both the race model and
 * the appearance struct; SaveAndSyncAppearance later persists and sends that struct for the main
 * player, while the colour end callbacks read it back to restore the original colours. IDSet must
 * run once before any effect's _iD is read, so each effect carries its own key.
 */
using Homebrewery.Code.Component;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Objects;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Homebrewery.Code
{
    /// <summary>
    /// All members are static, so the table, the status assets and every callback are shared by
    /// every CondEffectManager in the process.
    /// </summary>
    internal static class Cond
    {
        /// <summary>
        /// Equals 1/60 (0.016666668).
        /// </summary>
        internal const float INTERVAL = 0.016666668f;

        /// <summary>
        /// Lookup table from condition type to its callbacks and flags. An entry sets only the
        /// callbacks it needs: Sit has only a use callback, the resize entries have only tick and
        /// end, and the Rainbow entries have all three. The flags (_clientOnly, _safeZoneOnly,
        /// _itNeverEnds, _durationToPower) are never read by this class. Every resize and chest
        /// entry shares SaveAndSyncAppearance as its end callback. The collection initializer adds
        /// entries with Dictionary.Add, so a repeated key would throw while the class is first
        /// initialized. The field is static and mutable, so any change to an entry affects every
        /// later lookup.
        /// </summary>
        internal static Dictionary<CondType, ConditionEffect> _condDict = new Dictionary<CondType, ConditionEffect>()
        {
            { CondType.Damage, new ConditionEffect()
            {
                _onUse = Damage,
                _onTick = Damage,
                _clientOnly = true
            } },
            { CondType.Gash, new ConditionEffect()
            {
                _onUse = Gash,
                _clientOnly = true
            } },
            { CondType.Cold, new ConditionEffect()
            {
                _onUse = Cold,
                _clientOnly = true
            } },
            { CondType.Spicy, new ConditionEffect()
            {
                _onUse = Spicy,
                _clientOnly = true
            } },
            { CondType.Poison, new ConditionEffect()
            {
                _onUse = Poison,
                _clientOnly = true
            } },
            { CondType.Gravity, new ConditionEffect()
            {
                _onUse = Gravity,
                _onTick = Gravity,
                _onEnd = GravityReset,
                _safeZoneOnly = true,
                _clientOnly = true
            } },
            { CondType.Jump, new ConditionEffect()
            {
                _onUse = Jump,
                _onTick = Jump,
                _onEnd = JumpReset,
                _safeZoneOnly = true,
                _clientOnly = true
            } },
            { CondType.Sit, new ConditionEffect()
            {
                _onUse = Sit,
                _clientOnly = true
            } },
            { CondType.Sit2, new ConditionEffect()
            {
                _onUse = Sit2,
                _clientOnly = true
            } },
            { CondType.Dance, new ConditionEffect()
            {
                _onUse = Dance,
                _clientOnly = true
            } },
            { CondType.Point, new ConditionEffect()
            {
                _onUse = Point,
                _clientOnly = true
            } },
            { CondType.Ponder, new ConditionEffect()
            {
                _onUse = Ponder,
                _clientOnly = true
            } },
            { CondType.Think, new ConditionEffect()
            {
                _onUse = Think,
                _clientOnly = true
            } },
            { CondType.Nod, new ConditionEffect()
            {
                _onUse = Nod,
                _clientOnly = true
            } },
            { CondType.Taunt, new ConditionEffect()
            {
                _onUse = Taunt,
                _clientOnly = true
            } },
            { CondType.Shrug, new ConditionEffect()
            {
                _onUse = Shrug,
                _clientOnly = true
            } },
            { CondType.Clap, new ConditionEffect()
            {
                _onUse = Clap,
                _clientOnly = true
            } },
            { CondType.Speed, new ConditionEffect()
            {
                _onUse = Speed,
                _onEnd = SpeedReset,
                _safeZoneOnly = true,
                _clientOnly = true
            } },
            { CondType.FallForwards, new ConditionEffect()
            {
                _onUse = FallForwards,
                _clientOnly = true
            } },
            { CondType.FallBackwards, new ConditionEffect()
            {
                _onUse = FallBackwards,
                _clientOnly = true
            } },
            { CondType.Knockback, new ConditionEffect()
            {
                _onUse = Knockback,
                _clientOnly = true
            } },
            { CondType.Drunk, new ConditionEffect()
            {
                _onUse = DrunkUse,
                _onTick = DrunkTick,
                _onEnd = DrunkEnd,
                _clientOnly = true
            } },
            { CondType.Sober, new ConditionEffect()
            {
                _onUse = Sober,
                _clientOnly = true
            } },
            { CondType.Flip, new ConditionEffect()
            {
                _onUse = Flip,
                _onTick = Flip,
                _clientOnly = true
            } },
            { CondType.Spin, new ConditionEffect()
            {
                _onUse = Spin,
                _onTick = Spin,
                _clientOnly = true
            } },
            { CondType.Roll, new ConditionEffect()
            {
                _onUse = Roll,
                _onTick = Roll,
                _clientOnly = true
            } },
            { CondType.Hunger, new ConditionEffect()
            {
                _onUse = Hunger,
                _onTick = Hunger,
                _onEnd = HungerReset,
                _clientOnly = true
            } },
            { CondType.Boobs, new ConditionEffect()
            {
                _onTick = Boobs,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Butt, new ConditionEffect()
            {
                _onTick = Butt,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Belly, new ConditionEffect()
            {
                _onTick = Belly,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Height, new ConditionEffect()
            {
                _onTick = Height,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Width, new ConditionEffect()
            {
                _onTick = Width,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Depth, new ConditionEffect()
            {
                _onTick = Depth,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Head, new ConditionEffect()
            {
                _onTick = Head,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.HeightWidth, new ConditionEffect()
            {
                _onTick = HeightWidth,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.WidthDepth, new ConditionEffect()
            {
                _onTick = WidthDepth,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.HeightDepth, new ConditionEffect()
            {
                _onTick = HeightDepth,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.HeightWidthDepth, new ConditionEffect()
            {
                _onTick = HeightWidthDepth,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Arms, new ConditionEffect()
            {
                _onTick = Arms,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Torso, new ConditionEffect()
            {
                _onTick = Torso,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Muzzle, new ConditionEffect()
            {
                _onTick = Muzzle,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.Voice, new ConditionEffect()
            {
                _onTick = Voice,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.BoobsOn, new ConditionEffect()
            {
                _onUse = BoobsOn,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.BoobsOff, new ConditionEffect()
            {
                _onUse = BoobsOff,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.ChestBinded, new ConditionEffect()
            {
                _onUse = ChestBinded,
                _onEnd = SaveAndSyncAppearance
            } },
            { CondType.HairWash, new ConditionEffect()
            {
                _onUse = HairWash
            } },
            { CondType.RainbowHair, new ConditionEffect()
            {
                _onUse = RainbowHairUse,
                _onTick = RainbowHairTick,
                _onEnd = RainbowHairEnd,
                _itNeverEnds = true
            } },
            { CondType.RainbowFur, new ConditionEffect()
            {
                _onUse = RainbowFurUse,
                _onTick = RainbowFurTick,
                _onEnd = RainbowFurEnd,
                _itNeverEnds = true
            } },
            { CondType.RainbowMisc, new ConditionEffect()
            {
                _onUse = RainbowMiscUse,
                _onTick = RainbowMiscTick,
                _onEnd = RainbowMiscEnd,
                _itNeverEnds = true
            } },
            { CondType.Invisible, new ConditionEffect()
            {
                _onUse = InvisibleStart,
                _onEnd = InvisibleEnd,
                _safeZoneOnly = true
            } },
            { CondType.EyesCenter, new ConditionEffect()
            {
                _onUse = EyesCenter,
                _durationToPower = true
            } },
            { CondType.EyesClosed, new ConditionEffect()
            {
                _onUse = EyesClosed,
                _durationToPower = true
            } },
            { CondType.EyesUp, new ConditionEffect()
            {
                _onUse = EyesUp,
                _durationToPower = true
            } },
            { CondType.EyesDown, new ConditionEffect()
            {
                _onUse = EyesDown,
                _durationToPower = true
            } },
            { CondType.EyesLeft, new ConditionEffect()
            {
                _onUse = EyesLeft,
                _durationToPower = true
            } },
            { CondType.EyesRight, new ConditionEffect()
            {
                _onUse = EyesRight,
                _durationToPower = true
            } },
            { CondType.EyesPissed, new ConditionEffect()
            {
                _onUse = EyesPissed,
                _durationToPower = true
            } },
            { CondType.EyesHurt, new ConditionEffect()
            {
                _onUse = EyesHurt,
                _durationToPower = true
            } },
            { CondType.MouthOpen, new ConditionEffect()
            {
                _onUse = MouthOpen,
                _durationToPower = true
            } },
            { CondType.MouthClosed, new ConditionEffect()
            {
                _onUse = MouthClosed,
                _durationToPower = true
            } },
            { CondType.RemoveAll, new ConditionEffect()
            {
                _onUse = RemoveAll
            } },
        };

        /// <summary>
        /// Copies each key into its effect's _iD so an effect held by reference can report which
        /// type it is. Until this runs, every _iD keeps its default value. Running it again is
        /// harmless because it writes the same keys.
        /// </summary>
        internal static void IDSet()
        {
            foreach (var kvp in _condDict)
            {
                // This assignment compiles only because ConditionEffect is a reference type, so
                // the write lands in the object stored in the dictionary and not in a copy. Only
                // the values change, not the dictionary, so the foreach enumeration stays valid.
                kvp.Value._iD = kvp.Key;
            }
        }

        #region Configurations

        /// <summary>
        /// End callback for every resize and chest entry; the power argument is ignored. It does
        /// nothing for a player other than the main one. For the main player it may save the
        /// profile, then it always sends the appearance struct, which the resize callbacks keep in
        /// step with the race model on each tick.
        /// </summary>
        private static void SaveAndSyncAppearance(CondEffectManager man, float c)
        {
            if (man._isMainPlayer)
            {
                // This is the same config check each resize and chest callback makes before
                // writing profile fields, so the profile is saved only when those fields were
                // being updated.
                if (Config.MainConfig._current._resizeEffectsGetSaved.Value)
                    ProfileDataManager._current.Save_ProfileData();

                // One send at the end carries all accumulated changes, because the resize tick
                // callbacks change local fields only and never send.
                man._player._pVisual.Cmd_SendNew_PlayerAppearanceStruct(man._player._pVisual._playerAppearanceStruct);
            }
        }

        #endregion

        #region Statuses

        /// <summary>
        /// Used as both the use and the tick callback, so the damage repeats on every tick while
        /// the effect lasts. The power is rounded to an integer amount: 7.6 gives 8, and 2.5 gives
        /// 2 because Mathf.RoundToInt rounds halves to the even number. A zero hit point and
        /// direction and no force type make it plain damage with no push.
        /// </summary>
        private static void Damage(CondEffectManager man, float pow)
        {
            ClientSide_DamageStruct damageStruct = default;
            damageStruct._setDamage = Mathf.RoundToInt(pow);
            damageStruct._damageWeight = DamageWeight.Base;
            damageStruct._setForceType = DamageForceType.None;
            damageStruct._hitPoint = Vector3.zeroVector;
            damageStruct._setDirection = Vector3.zeroVector;
            man._player._statusEntity.Cmd_TakeDamage(damageStruct);
        }

        /// <summary>
        /// Status assets used by Gash, Cold, Spicy and Poison. They start null and are dereferenced
        /// by those callbacks, so they must be assigned before any of those effects is applied.
        /// </summary>
        internal static ScriptableStatusCondition _bleed;
        internal static ScriptableStatusCondition _cold;
        internal static ScriptableStatusCondition _burn;
        internal static ScriptableStatusCondition _poison;

        /// <summary>
        /// Applies the bleed asset with the player as both target and source. The power is ignored,
        /// and the three trailing arguments are fixed values.
        /// </summary>
        private static void Gash(CondEffectManager man, float c) => _bleed.Apply_ConditionToEntity(man._player._statusEntity, man._player._statusEntity, 1, 1f, 1f);

        /// <summary>
        /// Cold, Spicy and Poison pass the same fixed argument set (0, 3f, 0f) and differ only in
        /// the asset they apply; each ignores the power.
        /// </summary>
        private static void Cold(CondEffectManager man, float c) => _cold.Apply_ConditionToEntity(man._player._statusEntity, man._player._statusEntity, 0, 3f, 0f);

        private static void Spicy(CondEffectManager man, float c) => _burn.Apply_ConditionToEntity(man._player._statusEntity, man._player._statusEntity, 0, 3f, 0f);

        private static void Poison(CondEffectManager man, float c) => _poison.Apply_ConditionToEntity(man._player._statusEntity, man._player._statusEntity, 0, 3f, 0f);

        #endregion

        #region Movement
        /// <summary>
        /// Use and tick callback. Gravity is recomputed from the default scale on every call, not
        /// from the current one, so repeated ticks hold a steady value instead of compounding: a
        /// default of 2 and power 0.5 give 1 on every tick. A power of 0 removes gravity, and a
        /// negative power flips its sign.
        /// </summary>
        private static void Gravity(CondEffectManager man, float pow)
        {
            man._player._pMove.gravityScale = man._player._pMove.defaultGravScale * pow;
        }

        /// <summary>
        /// Restores the default gravity scale, then trims the accumulated air time according to the
        /// sign of the power. With power zero or above, air time is cut to a tenth (3 becomes 0.3);
        /// with a negative power it is set to -1.
        /// </summary>
        private static void GravityReset(CondEffectManager man, float pow)
        {
            man._player._pMove.gravityScale = man._player._pMove.defaultGravScale;

            if (pow >= 0)
                man._player._pMove._airTime *= 0.1f;
            else
                man._player._pMove._airTime = -1f;
        }

        /// <summary>
        /// Sends the given text as a global chat message. Each emote callback below passes one
        /// fixed slash-prefixed string and ignores the power.
        /// </summary>
        private static void Emote(CondEffectManager man, string name) => man._player._chatBehaviour.Cmd_SendChatMessage(name, ChatBehaviour.ChatChannel.GLOBAL);

        private static void Sit(CondEffectManager man, float c) => Emote(man, "/sit");

        private static void Sit2(CondEffectManager man, float c) => Emote(man, "/sit2");

        private static void Dance(CondEffectManager man, float c) => Emote(man, "/dance");

        private static void Point(CondEffectManager man, float c) => Emote(man, "/point");

        private static void Ponder(CondEffectManager man, float c) => Emote(man, "/ponder");

        private static void Think(CondEffectManager man, float c) => Emote(man, "/think");

        private static void Nod(CondEffectManager man, float c) => Emote(man, "/nod");

        private static void Taunt(CondEffectManager man, float c) => Emote(man, "/taunt");

        private static void Shrug(CondEffectManager man, float c) => Emote(man, "/shrug");

        private static void Clap(CondEffectManager man, float c) => Emote(man, "/clap");

        /// <summary>
        /// Use and tick callback. Jump force is recomputed from the standard force on every call,
        /// so ticks do not stack: a standard force of 10 and power 1.5 give 15 on every tick.
        /// </summary>
        private static void Jump(CondEffectManager man, float pow)
        {
            man._player._pMove._jumpForce = man._player._pMove._standardJumpForce * pow;
        }

        /// <summary>
        /// Restores the standard jump force and halves the current air time; the power is ignored.
        /// </summary>
        private static void JumpReset(CondEffectManager man, float pow)
        {
            man._player._pMove._jumpForce = man._player._pMove._standardJumpForce;
            man._player._pMove._airTime *= 0.5f;
        }

        /// <summary>
        /// Use callback. The power is floored at -1, so the added term can never be below minus one
        /// base move speed: with a base of 5, a power of -3 becomes -1 and the result is _movSpeed
        /// - 5. The networked speed is always derived from _movSpeed, not from its own previous
        /// value.
        /// </summary>
        private static void Speed(CondEffectManager man, float pow)
        {
            pow = Mathf.Max(-1f, pow);
            man._player._pMove.Network_movSpeed = man._player._pMove._movSpeed + GameManager._current._statLogics._baseMoveSpeed * pow;
        }

        /// <summary>
        /// End callback. It applies the same -1 floor and then adds the base speed times the
        /// negated power to _movSpeed: with a power of 0.5 and a base of 10, the networked speed
        /// becomes _movSpeed - 5.
        /// </summary>
        private static void SpeedReset(CondEffectManager man, float pow)
        {
            pow = Mathf.Max(-1f, pow);
            man._player._pMove.Network_movSpeed = man._player._pMove._movSpeed + GameManager._current._statLogics._baseMoveSpeed * -pow;
        }

        /// <summary>
        /// Use-only callback that plays a hurt animation and a random spin, briefly locks movement,
        /// interrupts combat and any cast, then launches the player in a random upward direction.
        /// It calls the UserCode_ methods directly on the player's own components.
        /// </summary>
        private static void Knockback(CondEffectManager man, float pow)
        {
            // The animation is chosen from the unclamped power: a power of 30 plays hurt_small,
            // and 50 plays hurt_big.
            man._player._pVisual.UserCode_IncludeRpc_Crossfade__String__Single__Int32(pow < 45.65f ? "hurt_small" : "hurt_big", 0, 1);
            man._player._pVisual.UserCode_Rpc_RandomSpinPlayerModel__Single(95.9f);
            man._player._pVisual.UserCode_Rpc_PreventRotationLerp__Single(0.65f);
            man._player._currentHurtBuffer = 0.465f;
            man._player._pMove.UserCode_Target_LockMovement__MovementLockType__Single(MovementLockType.ForTime, 0.025f);
            man._player._pCombat.Server_InterruptCombat(true);
            // Casting is interrupted when either the casting flag or the current cast skill is
            // set.
            if (man._player._pCasting._isCasting || man._player._pCasting._currentCastSkill)
                man._player._pCasting.Server_InterruptCast();

            // The x and z parts fall between -1 and 1 and the y part between 0.5 and 1, so the
            // launch always has an upward part. The vector is not normalized, so its length varies
            // from throw to throw.
            Vector3 randomDirFlattened = new Vector3(UnityEngine.Random.Range(1f, -1f), UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(1f, -1f));
            // Turns the player to face the opposite of the launch direction, so the throw carries
            // them backwards relative to where they face.
            man._player._pMove.UserCode_Target_SetRotation__Quaternion(Quaternion.LookRotation(-randomDirFlattened));

            // Bounds the launch power after the animation has already been chosen: 0 becomes 0.1,
            // and 500 becomes 258.6.
            pow = Mathf.Clamp(pow, 0.1f, 258.6f);

            // The power goes in as the first argument and, plus a random 0 to 9.5, as the third;
            // the fourth is the random direction and the last is fixed at 45.5.
            man._player._pMove.UserCode_Target_InitJump__Single__Single__Single__Vector3__Single(
                pow,
                0f,
                pow + UnityEngine.Random.Range(0f, 9.5f),
                randomDirFlattened,
                45.5f);
        }

        /// <summary>
        /// Adds ten units of down to the forward vector, so the look direction tips almost straight
        /// down: a forward of (0,0,1) gives (0,-10,1), about 84 degrees below horizontal.
        /// FallBackwards mirrors this with ten units of up.
        /// </summary>
        private static void FallForwards(CondEffectManager man, float c) => man._player._pMove.UserCode_Target_SetRotation__Quaternion(Quaternion.LookRotation(man._player.transform.forward + (-Vector3.up * 10)));

        private static void FallBackwards(CondEffectManager man, float c) => man._player._pMove.UserCode_Target_SetRotation__Quaternion(Quaternion.LookRotation(man._player.transform.forward + (Vector3.up * 10)));

        /// <summary>
        /// Adds the change to the drunkness stored on the manager. When the total reaches zero or
        /// less, it is pinned to 0 and the networked speed is reset to the base move speed.
        /// Example: a drunkness of 3 ended with 5 goes to -2, so it becomes 0 and speed is reset.
        /// </summary>
        private static void SetDrunkness(CondEffectManager man, float pow)
        {
            man._drunkness += pow;

            if (man._drunkness <= 0)
            {
                man._drunkness = 0;
                man._player._pMove.Network_movSpeed = GameManager._current._statLogics._baseMoveSpeed;
            }
        }

        /// <summary>
        /// Use adds the absolute power and DrunkEnd subtracts it, so the sign of the power never
        /// matters. Two uses of 4 followed by one end of 4 leave 4, so the speed is not reset until
        /// the total reaches zero.
        /// </summary>
        private static void DrunkUse(CondEffectManager man, float pow) => SetDrunkness(man, Mathf.Abs(pow));

        /// <summary>
        /// Sways the speed each tick by sin(2·time)·power/10, a wave that repeats about every 3.14
        /// seconds. With power 10, each tick moves the speed by at most 1 in either direction. The
        /// steps add to the current value rather than to a baseline, and the result is held between
        /// 1 and 40 after every step.
        /// </summary>
        private static void DrunkTick(CondEffectManager man, float pow)
        {
            man._player._pMove.Network_movSpeed += Mathf.Sin(Time.time * 2) * (pow / 10);
            man._player._pMove.Network_movSpeed = Mathf.Clamp(man._player._pMove.Network_movSpeed, 1, 40f);
        }

        private static void DrunkEnd(CondEffectManager man, float pow) => SetDrunkness(man, -Mathf.Abs(pow));

        /// <summary>
        /// Asks the manager to remove any Drunk entries; the power is ignored.
        /// </summary>
        private static void Sober(CondEffectManager man, float c) => man.RemoveThese(CondType.Drunk);

        #endregion

        #region Spinning

        /// <summary>
        /// Reads the current Euler angles, adds deltaTime × power degrees about x, and writes the
        /// rotation back through the movement component. At 0.02 seconds per frame and power 90,
        /// that is 1.8 degrees per call. Spin and Roll do the same about y and z.
        /// </summary>
        private static void Flip(CondEffectManager man, float pow)
        {
            float x = man._player.transform.rotation.eulerAngles.x;
            float y = man._player.transform.rotation.eulerAngles.y;
            float z = man._player.transform.rotation.eulerAngles.z;

            x += Time.deltaTime * pow;

            man._player._pMove.UserCode_Target_SetRotation__Quaternion(Quaternion.Euler(x, y, z));
        }

        private static void Spin(CondEffectManager man, float pow)
        {
            float x = man._player.transform.rotation.eulerAngles.x;
            float y = man._player.transform.rotation.eulerAngles.y;
            float z = man._player.transform.rotation.eulerAngles.z;

            y += Time.deltaTime * pow;

            man._player._pMove.UserCode_Target_SetRotation__Quaternion(Quaternion.Euler(x, y, z));
        }

        private static void Roll(CondEffectManager man, float pow)
        {
            float x = man._player.transform.rotation.eulerAngles.x;
            float y = man._player.transform.rotation.eulerAngles.y;
            float z = man._player.transform.rotation.eulerAngles.z;

            z += Time.deltaTime * pow;

            man._player._pMove.UserCode_Target_SetRotation__Quaternion(Quaternion.Euler(x, y, z));
        }

        #endregion

        #region Appearance
        /// <summary>
        /// Sets the manager's hunger flag on use and on each tick; HungerReset clears it at the
        /// end. Both ignore the power.
        /// </summary>
        private static void Hunger(CondEffectManager man, float c) => man._hunger = true;

        private static void HungerReset(CondEffectManager man, float c) => man._hunger = false;

        /// <summary>
        /// Sets the flag on both the appearance struct and the race model, then writes the profile
        /// only for the main player with saving enabled. The cached chest gear slot is refreshed
        /// after the flags change, so the rebuilt piece reflects them. BoobsOff does the same with
        /// false.
        /// </summary>
        private static void BoobsOn(CondEffectManager man, float c)
        {
            man._player._pVisual._playerAppearanceStruct._displayBoobs = true;
            man._player._pVisual._playerRaceModel._displayBoobs = true;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._displayBoobs = true;

            man._charMan.SuperRefreshGearSlot(man._charMan._cachedChest);
        }

        private static void BoobsOff(CondEffectManager man, float c)
        {
            man._player._pVisual._playerAppearanceStruct._displayBoobs = false;
            man._player._pVisual._playerRaceModel._displayBoobs = false;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._displayBoobs = false;

            man._charMan.SuperRefreshGearSlot(man._charMan._cachedChest);
        }

        /// <summary>
        /// Flips the struct flag and the model flag, each from its own current value, so applying
        /// it twice restores both. The profile takes the model's new value.
        /// </summary>
        private static void ChestBinded(CondEffectManager man, float c)
        {
            man._player._pVisual._playerAppearanceStruct._displayBoobs = !man._player._pVisual._playerAppearanceStruct._displayBoobs;
            man._player._pVisual._playerRaceModel._displayBoobs = !man._player._pVisual._playerRaceModel._displayBoobs;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._displayBoobs = man._player._pVisual._playerRaceModel._displayBoobs;

            man._charMan.SuperRefreshGearSlot(man._charMan._cachedChest);
        }

        #region Resizing

        /// <summary>
        /// Tick callback that adds the power to the current weight unscaled. When ScaleLimitsCheck
        /// returns true, the step is skipped and nothing is written. Otherwise the model and struct
        /// both get the new value before the refresh, and the profile is written last. Example: a
        /// weight of 0.4 and power 0.05 give 0.45 if that is within limits.
        /// </summary>
        private static void Boobs(CondEffectManager man, float pow)
        {
            float newWeight = man._player._pVisual._playerRaceModel._boobWeight + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Boobs, newWeight))
                return;

            man._player._pVisual._playerRaceModel._boobWeight = newWeight;
            man._player._pVisual._playerAppearanceStruct._boobWeight = newWeight;
            man._charMan.RefreshBoobWeights();

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._boobWeight = newWeight;
        }

        /// <summary>
        /// Voice changes the pitch on the sound component and the appearance struct, and its
        /// profile field is written only under the same main-player and saving condition.
        /// </summary>
        private static void Voice(CondEffectManager man, float pow)
        {
            var playerSound = man._player._pSound;
            // The pitch is read from the sound component, and the power is added unscaled: a pitch
            // of 1.0 and power 0.01 give 1.01.
            float newWeight = playerSound._voicePitch + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Voice, newWeight))
                return;

            man._player._pSound._voicePitch = newWeight;
            man._player._pVisual._playerAppearanceStruct._voicePitch = newWeight;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._voicePitch = newWeight;
        }

        /// <summary>
        /// Adds the power unscaled to head width; the struct copies the model's value just written,
        /// which equals newWeight. No refresh method is called.
        /// </summary>
        private static void Head(CondEffectManager man, float pow)
        {
            float newWeight = man._player._pVisual._playerRaceModel._headWidth + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Head, newWeight))
                return;

            man._player._pVisual._playerRaceModel._headWidth = newWeight;
            man._player._pVisual._playerAppearanceStruct._headWidth = man._player._pVisual._playerRaceModel._headWidth;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._headWidth = newWeight;
        }

        /// <summary>
        /// Same pattern as Boobs, using muzzle weight and its own refresh.
        /// </summary>
        private static void Muzzle(CondEffectManager man, float pow)
        {
            float newWeight = man._player._pVisual._playerRaceModel._muzzleWeight + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Muzzle, newWeight))
                return;

            man._player._pVisual._playerRaceModel._muzzleWeight = newWeight;
            man._player._pVisual._playerAppearanceStruct._muzzleWeight = newWeight;
            man._charMan.RefreshMuzzleWeights();

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._muzzleWeight = newWeight;
        }

        /// <summary>
        /// Height changes are divided by 2000, so a power of 100 adds 0.05 per tick. The limit
        /// check uses the scaled value.
        /// </summary>
        private static void Height(CondEffectManager man, float pow)
        {
            const float diminish = 2000f;
            float newWeight = man._player._pVisual._playerRaceModel._heightWeight + (pow / diminish);
            if (man._charMan.ScaleLimitsCheck(CondType.Height, newWeight))
                return;

            man._player._pVisual._playerAppearanceStruct._heightWeight = newWeight;
            man._player._pVisual._playerRaceModel._heightWeight = newWeight;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._heightWeight = newWeight;
        }

        /// <summary>
        /// Same as Height but on width weight: a power of 40 adds 0.02 per tick.
        /// </summary>
        private static void Width(CondEffectManager man, float pow)
        {
            const float diminish = 2000f;
            float newWeight = man._player._pVisual._playerRaceModel._widthWeight + (pow / diminish);
            if (man._charMan.ScaleLimitsCheck(CondType.Width, newWeight))
                return;

            man._player._pVisual._playerAppearanceStruct._widthWeight = newWeight;
            man._player._pVisual._playerRaceModel._widthWeight = newWeight;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._widthWeight = newWeight;
        }

        /// <summary>
        /// Depth keeps its value through GetDepth, which here is assigned to, and is never written
        /// to the profile.
        /// </summary>
        private static void Depth(CondEffectManager man, float pow)
        {
            const float diminish = 2000f;
            // Uses the same 2000 divisor: a power of 40 adds 0.02 to the depth value per tick.
            float newWeight = man._charMan.GetDepth() + (pow / diminish);
            if (man._charMan.ScaleLimitsCheck(CondType.Depth, newWeight))
                return;

            man._charMan.GetDepth() = newWeight;
        }

        /// <summary>
        /// The power is scaled once and added to both axes. Both limit checks run before anything
        /// is written, so if width is out of limits, height stays unchanged too.
        /// </summary>
        private static void HeightWidth(CondEffectManager man, float pow)
        {
            const float diminish = 2000f;
            pow /= diminish;
            float newHeight = man._player._pVisual._playerRaceModel._heightWeight + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Height, newHeight))
                return;
            float newWidth = man._player._pVisual._playerRaceModel._widthWeight + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Width, newWidth))
                return;

            man._player._pVisual._playerAppearanceStruct._heightWeight = newHeight;
            man._player._pVisual._playerRaceModel._heightWeight = newHeight;
            man._player._pVisual._playerAppearanceStruct._widthWeight = newWidth;
            man._player._pVisual._playerRaceModel._widthWeight = newWidth;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
            {
                ProfileDataManager._current._characterFile._appearanceProfile._heightWeight = newHeight;
                ProfileDataManager._current._characterFile._appearanceProfile._widthWeight = newWidth;
            }
        }

        /// <summary>
        /// Width is written to both the struct and the model, while depth goes only through
        /// GetDepth. Only width reaches the profile.
        /// </summary>
        private static void WidthDepth(CondEffectManager man, float pow)
        {
            const float diminish = 2000f;
            pow /= diminish;
            float newWidth = man._player._pVisual._playerRaceModel._widthWeight + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Width, newWidth))
                return;
            float newDepth = man._charMan.GetDepth() + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Depth, newDepth))
                return;

            man._player._pVisual._playerAppearanceStruct._widthWeight = newWidth;
            man._player._pVisual._playerRaceModel._widthWeight = newWidth;
            man._charMan.GetDepth() = newDepth;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._widthWeight = newWidth;
        }

        /// <summary>
        /// Checks height and then depth, and writes neither unless both pass. Only height reaches
        /// the profile.
        /// </summary>
        private static void HeightDepth(CondEffectManager man, float pow)
        {
            const float diminish = 2000f;
            pow /= diminish;
            float newHeight = man._player._pVisual._playerRaceModel._heightWeight + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Height, newHeight))
                return;
            float newDepth = man._charMan.GetDepth() + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Depth, newDepth))
                return;

            man._player._pVisual._playerAppearanceStruct._heightWeight = newHeight;
            man._player._pVisual._playerRaceModel._heightWeight = newHeight;
            man._charMan.GetDepth() = newDepth;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._heightWeight = newHeight;
        }

        /// <summary>
        /// All three scaled values must pass their checks before any is written, so a failure on
        /// any axis leaves all three as they were. Example: a power of 20 adds 0.01 to each axis.
        /// </summary>
        private static void HeightWidthDepth(CondEffectManager man, float pow)
        {
            const float diminish = 2000f;
            pow /= diminish;
            float newHeight = man._player._pVisual._playerRaceModel._heightWeight + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Height, newHeight))
                return;
            float newWidth = man._player._pVisual._playerRaceModel._widthWeight + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Width, newWidth))
                return;
            float newDepth = man._charMan.GetDepth() + (pow);
            if (man._charMan.ScaleLimitsCheck(CondType.Depth, newDepth))
                return;

            man._player._pVisual._playerAppearanceStruct._heightWeight = newHeight;
            man._player._pVisual._playerRaceModel._heightWeight = newHeight;
            man._player._pVisual._playerAppearanceStruct._widthWeight = newWidth;
            man._player._pVisual._playerRaceModel._widthWeight = newWidth;
            man._charMan.GetDepth() = newDepth;

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
            {
                ProfileDataManager._current._characterFile._appearanceProfile._heightWeight = newHeight;
                ProfileDataManager._current._characterFile._appearanceProfile._widthWeight = newWidth;
            }
        }

        /// <summary>
        /// Same unscaled pattern as Boobs, using torso weight and RefreshTorsoWeights.
        /// </summary>
        private static void Torso(CondEffectManager man, float pow)
        {
            float newWeight = man._player._pVisual._playerRaceModel._torsoWeight + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Torso, newWeight))
                return;

            man._player._pVisual._playerRaceModel._torsoWeight = newWeight;
            man._player._pVisual._playerAppearanceStruct._torsoWeight = newWeight;
            man._charMan.RefreshTorsoWeights();

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._torsoWeight = newWeight;
        }

        /// <summary>
        /// Same unscaled pattern, using arm weight and RefreshArmWeights.
        /// </summary>
        private static void Arms(CondEffectManager man, float pow)
        {
            float newWeight = man._player._pVisual._playerRaceModel._armWeight + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Arms, newWeight))
                return;

            man._player._pVisual._playerRaceModel._armWeight = newWeight;
            man._player._pVisual._playerAppearanceStruct._armWeight = newWeight;
            man._charMan.RefreshArmWeights();

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._armWeight = newWeight;
        }

        /// <summary>
        /// Same unscaled pattern, using belly weight and RefreshBellyWeights.
        /// </summary>
        private static void Belly(CondEffectManager man, float pow)
        {
            float newWeight = man._player._pVisual._playerRaceModel._bellyWeight + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Belly, newWeight))
                return;

            man._player._pVisual._playerRaceModel._bellyWeight = newWeight;
            man._player._pVisual._playerAppearanceStruct._bellyWeight = newWeight;
            man._charMan.RefreshBellyWeights();

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._bellyWeight = newWeight;
        }

        /// <summary>
        /// Same unscaled pattern, using bottom weight and RefreshBottomWeights.
        /// </summary>
        private static void Butt(CondEffectManager man, float pow)
        {
            float newWeight = man._player._pVisual._playerRaceModel._bottomWeight + pow;
            if (man._charMan.ScaleLimitsCheck(CondType.Butt, newWeight))
                return;

            man._player._pVisual._playerRaceModel._bottomWeight = newWeight;
            man._player._pVisual._playerAppearanceStruct._bottomWeight = newWeight;
            man._charMan.RefreshBottomWeights();

            if (man._isMainPlayer && Config.MainConfig._current._resizeEffectsGetSaved.Value)
                ProfileDataManager._current._characterFile._appearanceProfile._bottomWeight = newWeight;
        }

        #endregion

        #region Groomings

        /// <summary>
        /// Use-only callback that asks the manager to remove all three rainbow types; the power is
        /// ignored.
        /// </summary>
        private static void HairWash(CondEffectManager man, float c)
        {
            man.RemoveThese(CondType.RainbowHair);
            man.RemoveThese(CondType.RainbowFur);
            man.RemoveThese(CondType.RainbowMisc);
        }

        /// <summary>
        /// Calls RemoveThese for its own type first, then sets a fully saturated hair colour
        /// starting at hue 0. It also unlinks hair from body hue so the hair colour profile is what
        /// gets used, and recolours the hair.
        /// </summary>
        private static void RainbowHairUse(CondEffectManager man, float c)
        {
            man.RemoveThese(CondType.RainbowHair);
            man._player._pVisual._playerRaceModel._hairHueIsBodyHue = false;
            man._player._pVisual._playerRaceModel._setHairColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setHairColorProfile._brightness = 0;
            man._charMan.RecolourHair();
        }

        /// <summary>
        /// Advances the hue by 1 per tick and wraps from 360 back to 0, so a full cycle takes 360
        /// ticks. Saturation, contrast, brightness and the unlink flag are rewritten on every tick,
        /// so any other change to them lasts only until the next tick.
        /// </summary>
        private static void RainbowHairTick(CondEffectManager man, float c)
        {
            man._player._pVisual._playerRaceModel._setHairColorProfile._hue += 1;
            if (man._player._pVisual._playerRaceModel._setHairColorProfile._hue > 359)
                man._player._pVisual._playerRaceModel._setHairColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setHairColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._brightness = 0;

            man._player._pVisual._playerRaceModel._hairHueIsBodyHue = false;

            man._charMan.RecolourHair();
        }

        /// <summary>
        /// Restores the hair colour fields and the hair-is-body flag from the appearance struct.
        /// The rainbow callbacks never write that struct, so it still holds the colours that were
        /// set before the effect started.
        /// </summary>
        private static void RainbowHairEnd(CondEffectManager man, float c)
        {
            man._player._pVisual._playerRaceModel._setHairColorProfile._hue = man._player._pVisual._playerAppearanceStruct._hairStyleHue;
            man._player._pVisual._playerRaceModel._setHairColorProfile._saturation = man._player._pVisual._playerAppearanceStruct._hairStyleSaturation;
            man._player._pVisual._playerRaceModel._setHairColorProfile._contrast = man._player._pVisual._playerAppearanceStruct._hairStyleContrast;
            man._player._pVisual._playerRaceModel._setHairColorProfile._brightness = man._player._pVisual._playerAppearanceStruct._hairStyleBrightness;
            man._player._pVisual._playerRaceModel._hairHueIsBodyHue = man._player._pVisual._playerAppearanceStruct._hairIsBodyColor;

            man._charMan.RecolourHair();
        }

        /// <summary>
        /// Removes both the hair and fur rainbows before starting, so only one of them drives the
        /// hair colour at a time. It sets both hair and skin to a saturated hue 0 and calls
        /// RecolourHair.
        /// </summary>
        private static void RainbowFurUse(CondEffectManager man, float c)
        {
            man.RemoveThese(CondType.RainbowHair);
            man.RemoveThese(CondType.RainbowFur);
            man._player._pVisual._playerRaceModel._hairHueIsBodyHue = false;
            man._player._pVisual._playerRaceModel._setHairColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setHairColorProfile._brightness = 0;

            man._player._pVisual._playerRaceModel._setSkinColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._brightness = 0;
            man._charMan.RecolourHair();
        }

        /// <summary>
        /// Hair and skin hues both step by 1 and wrap at 360 in the same way. Because both start at
        /// 0 from the use callback, they stay equal. The skin texture is refreshed at the end of
        /// each tick.
        /// </summary>
        private static void RainbowFurTick(CondEffectManager man, float c)
        {
            man._player._pVisual._playerRaceModel._setHairColorProfile._hue += 1;
            if (man._player._pVisual._playerRaceModel._setHairColorProfile._hue > 359)
                man._player._pVisual._playerRaceModel._setHairColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setHairColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setHairColorProfile._brightness = 0;

            man._player._pVisual._playerRaceModel._hairHueIsBodyHue = false;

            man._player._pVisual._playerRaceModel._setSkinColorProfile._hue += 1;
            if (man._player._pVisual._playerRaceModel._setSkinColorProfile._hue > 359)
                man._player._pVisual._playerRaceModel._setSkinColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._brightness = 0;

            man._charMan.RefreshSkinTexture();
        }

        /// <summary>
        /// Restores hair from the struct's hair style fields and skin from its body colour fields,
        /// re-links hair to body hue according to the struct flag, and then refreshes both.
        /// </summary>
        private static void RainbowFurEnd(CondEffectManager man, float c)
        {
            man._player._pVisual._playerRaceModel._setHairColorProfile._hue = man._player._pVisual._playerAppearanceStruct._hairStyleHue;
            man._player._pVisual._playerRaceModel._setHairColorProfile._saturation = man._player._pVisual._playerAppearanceStruct._hairStyleSaturation;
            man._player._pVisual._playerRaceModel._setHairColorProfile._contrast = man._player._pVisual._playerAppearanceStruct._hairStyleContrast;
            man._player._pVisual._playerRaceModel._setHairColorProfile._brightness = man._player._pVisual._playerAppearanceStruct._hairStyleBrightness;

            man._player._pVisual._playerRaceModel._setSkinColorProfile._hue = man._player._pVisual._playerAppearanceStruct._bodyColorHue;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._saturation = man._player._pVisual._playerAppearanceStruct._bodyColorSaturation;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._contrast = man._player._pVisual._playerAppearanceStruct._bodyColorContrast;
            man._player._pVisual._playerRaceModel._setSkinColorProfile._brightness = man._player._pVisual._playerAppearanceStruct._bodyColorBrightness;

            man._player._pVisual._playerRaceModel._hairHueIsBodyHue = man._player._pVisual._playerAppearanceStruct._hairIsBodyColor;

            man._charMan.RecolourHair();
            man._charMan.RefreshSkinTexture();
        }

        /// <summary>
        /// Calls RemoveThese for its own type, then sets the misc colour profile to a saturated hue
        /// 0 and recolours it.
        /// </summary>
        private static void RainbowMiscUse(CondEffectManager man, float c)
        {
            man.RemoveThese(CondType.RainbowMisc);
            man._player._pVisual._playerRaceModel._setMiscColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._brightness = 0;

            man._charMan.RecolourMisc();
        }

        /// <summary>
        /// Same hue cycle as the hair rainbow, applied to the misc colour profile: 1 per tick,
        /// wrapping at 360 back to 0.
        /// </summary>
        private static void RainbowMiscTick(CondEffectManager man, float c)
        {
            man._player._pVisual._playerRaceModel._setMiscColorProfile._hue += 1;
            if (man._player._pVisual._playerRaceModel._setMiscColorProfile._hue > 359)
                man._player._pVisual._playerRaceModel._setMiscColorProfile._hue = 0;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._saturation = 1;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._contrast = 1;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._brightness = 0;
            
            man._charMan.RecolourMisc();
        }

        /// <summary>
        /// Restores the misc colour fields from the appearance struct, which the misc rainbow never
        /// writes.
        /// </summary>
        private static void RainbowMiscEnd(CondEffectManager man, float c)
        {
            man._player._pVisual._playerRaceModel._setMiscColorProfile._hue = man._player._pVisual._playerAppearanceStruct._miscHue;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._saturation = man._player._pVisual._playerAppearanceStruct._miscSaturation;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._contrast = man._player._pVisual._playerAppearanceStruct._miscContrast;
            man._player._pVisual._playerRaceModel._setMiscColorProfile._brightness = man._player._pVisual._playerAppearanceStruct._miscBrightness;

            man._charMan.RecolourMisc();
        }

        #endregion

        /// <summary>
        /// Sets the networked forced-hidden flag on use; InvisibleEnd clears it. Both ignore the
        /// power.
        /// </summary>
        private static void InvisibleStart(CondEffectManager man, float c) => man._player._pVisual.Network_forceHidden = true;

        private static void InvisibleEnd(CondEffectManager man, float c) => man._player._pVisual.Network_forceHidden = false;

        /// <summary>
        /// Delegates to the manager's RemoveEvery.
        /// </summary>
        private static void RemoveAll(CondEffectManager man, float c) => man.RemoveEvery();

        /// <summary>
        /// Passes the power straight through as the second argument of Set_EyeCondition. Each eye
        /// callback below fixes one EyeCondition: Center uses Neutral, Closed uses Blink, and
        /// Pissed uses Angry.
        /// </summary>
        private static void EyesLook(CondEffectManager man, EyeCondition e, float pow) => man._player._pVisual._playerRaceModel.Set_EyeCondition(e, pow);

        private static void EyesCenter(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Neutral, pow);

        private static void EyesClosed(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Blink, pow);

        private static void EyesUp(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Up, pow);

        private static void EyesDown(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Down, pow);

        private static void EyesLeft(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Left, pow);

        private static void EyesRight(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Right, pow);

        private static void EyesPissed(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Angry, pow);

        private static void EyesHurt(CondEffectManager man, float pow) => EyesLook(man, EyeCondition.Hurt, pow);

        /// <summary>
        /// MouthOpen uses MouthCondition.Open, MouthClosed uses Neutral, and both pass the power
        /// through.
        /// </summary>
        private static void MouthOpen(CondEffectManager man, float pow) => man._player._pVisual._playerRaceModel.Set_MouthCondition(MouthCondition.Open, pow);

        private static void MouthClosed(CondEffectManager man, float pow) => man._player._pVisual._playerRaceModel.Set_MouthCondition(MouthCondition.Neutral, pow);

        #endregion
    }
}
