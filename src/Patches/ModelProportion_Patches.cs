/*
 * Redirects the game's call to ScriptablePlayerRace.Init_ParamsCheck, which takes a race and an
 * appearance profile and returns a profile, inside five game methods. In the three targets of
 * Init_ParamsCheckPatches and in PlayerVisual.Apply_NetworkedCharacterDisplay, the call goes to a
 * helper that clamps through ConfigManager.ClampLimits when _clampPlayerProportions is on and
 * otherwise falls back to Init_ParamsCheck. In ProfileDataSender.Assign_PlayerVisual it becomes a
 * pass-through that returns the profile unchanged. Each class resolves its targets in a prepare
 * step and is skipped, with a logged failure, when a target is missing; each transpiler returns
 * the method unchanged if it finds no call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using Homebrewery.Code;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Enums;

namespace Homebrewery.Patches
{
    [HarmonyPatch]
    internal static class Init_ParamsCheckPatches
    {
        /// <summary>
        /// Each target is paired with a name used in the failure log, and AccessTools yields null
        /// for a method it can't find. Init_Display is taken as the first method whose name
        /// contains that text, ignoring case.
        /// </summary>
        private static readonly (MethodInfo method, string logMessage)[] _methods =
        [
            (AccessTools.Method(typeof(VanityMirrorManager), nameof(VanityMirrorManager.Send_NewCharacterAppearance)), "VanityMirrorManager.Send_NewCharacterAppearance"),
            (AccessTools.Method(typeof(ItemMenuCell), nameof(ItemMenuCell.Apply_RaceModelDisplayParams)), "ItemMenuCell.Apply_RaceModelDisplayParams"),
            (AccessTools.FirstMethod(typeof(CharacterSelectManager), method => method.Name.Contains(nameof(CharacterSelectManager.Init_Display), StringComparison.OrdinalIgnoreCase)), "CharacterSelectManager.Init_Display")
        ];
        /// <summary>
        /// Filled by Prepare with the targets that resolved; it stays null when none did, and then
        /// Prepare returns false so the patch is skipped.
        /// </summary>
        private static IEnumerable<MethodInfo> _list = null;
        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            // Harmony calls Prepare once with no original before asking for targets, then again
            // for each target. Only the first call builds the list, and the later calls just
            // accept.
            if (original != null)
            {
                return true;
            }

            bool success = false;

            foreach ((var method, var logMessage) in _methods)
            {
                if (method == null)
                {
                    HB.Log($"[PatchFail] {nameof(Init_ParamsCheckPatches)}.Transpiler target: '" + logMessage + "' wasn't found!", (int)LogType.Failed);
                    continue;
                }

                if (_list == null)
                    _list = [];

                // AddItem returns a new sequence and leaves the old one unchanged, so the result
                // is reassigned; starting from an empty collection keeps null out of the call.
                _list = _list.AddItem(method);
                success = true;
            }

            return success;
        }

        [HarmonyTargetMethods]
        private static IEnumerable<MethodInfo> TargetMethods() => _list;

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code, MethodBase original)
        {
            var matcher = new CodeMatcher(code);
            // Only the first call to Init_ParamsCheck is matched, so any later call in the same
            // method is left as it is.
            matcher = matcher.MatchForward(false, [new(ins => ins.Calls(AccessTools.Method(typeof(ScriptablePlayerRace), nameof(ScriptablePlayerRace.Init_ParamsCheck)))) ]);
            if (matcher.IsInvalid)
            {
                HB.Log($"Did not manage to CodeMatch {nameof(ScriptablePlayerRace.Init_ParamsCheck)} call in {original.DeclaringType}.{original.Name}", (int)LogType.Failed);
                return matcher.InstructionEnumeration();
            }

            // Replacing only the call instruction is enough: the race and profile are already on
            // the stack, and the static helper takes them in that order and returns the same type.
            matcher = matcher.SetInstruction(new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(Init_ParamsCheckPatches), nameof(ClampWithYourLimits))));

            HB.Log($"Patched {nameof(ScriptablePlayerRace.Init_ParamsCheck)} call in {original.DeclaringType}.{original.Name}", (int)LogType.Success);

            return matcher.InstructionEnumeration();
        }

        private static PlayerAppearance_Profile ClampWithYourLimits(ScriptablePlayerRace playerRace, PlayerAppearance_Profile profile)
        {
            // Clamps only when the option is on and the race's name maps to a race type in
            // Lookup._raceTypes. True is passed where the networked patch passes the display's
            // _isMainPlayer. Any other race gets the game's own check.
            if (MainConfig._current._clampPlayerProportions.Value && Lookup._raceTypes.TryGetValue(playerRace._raceName, out var raceType))
            {
                return ConfigManager.ClampLimits(true, raceType, profile);
            }

            // Fallback
            return playerRace.Init_ParamsCheck(profile);
        }
    }
    
    
    [HarmonyPatch]
    internal static class Apply_NetworkedCharacterDisplayPatch
    {
        internal static readonly MethodInfo _method = AccessTools.Method(typeof(PlayerVisual), nameof(PlayerVisual.Apply_NetworkedCharacterDisplay));

        [HarmonyPrepare]
        private static bool Prepare()
        {
            if (_method == null)
            {
                HB.Log($"[PatchFail] {nameof(Apply_NetworkedCharacterDisplayPatch)}.Transpiler target: 'PlayerVisual.Apply_NetworkedCharacterDisplay' wasn't found!", (int)LogType.Failed);
                return false;
            }

            return true;
        }


        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod() => _method;

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            var matcher = new CodeMatcher(instructions);
            matcher = matcher.MatchForward(false, [new(ins => ins.Calls(AccessTools.Method(typeof(ScriptablePlayerRace), nameof(ScriptablePlayerRace.Init_ParamsCheck))))]);
            if (matcher.IsInvalid)
            {
                HB.Log($"Did not manage to CodeMatch {nameof(ScriptablePlayerRace.Init_ParamsCheck)} call in PlayerVisual.Apply_NetworkedCharacterDisplay", (int)LogType.Failed);
                return matcher.InstructionEnumeration();
            }

            // This helper needs the PlayerRaceModel, not its race. After replacing the call, the
            // matcher steps back to the nearest earlier load of _scriptablePlayerRace and removes
            // it, so the model that load would have read from stays on the stack as the first
            // argument.
            matcher = matcher.SetInstruction(new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(Apply_NetworkedCharacterDisplayPatch), nameof(ClampLimits))));
            matcher = matcher.MatchBack(false, [new(ins => ins.LoadsField(AccessTools.Field(typeof(PlayerRaceModel), nameof(PlayerRaceModel._scriptablePlayerRace))))]);
            matcher = matcher.RemoveInstruction();

            HB.Log($"Patched {nameof(ScriptablePlayerRace.Init_ParamsCheck)} call in PlayerVisual.Apply_NetworkedCharacterDisplay", (int)LogType.Success);

            return matcher.InstructionEnumeration();
        }

        private static PlayerAppearance_Profile ClampLimits(PlayerRaceModel raceModel, PlayerAppearance_Profile profile)
        {
            // The main-player flag and race come from the model's CharDisplayManager. A model
            // without that component, or the option being off, gets the original check through its
            // race.
            if (MainConfig._current._clampPlayerProportions.Value && raceModel.TryGetComponent<CharDisplayManager>(out var c))
            {
                return ConfigManager.ClampLimits(c._isMainPlayer, c._race, profile);
            }

            return raceModel._scriptablePlayerRace.Init_ParamsCheck(profile);
        }
    }


    [HarmonyPatch]
    internal static class ProfileDataSenderPatch
    {
        internal static readonly MethodInfo _method = AccessTools.Method(typeof(ProfileDataSender), nameof(ProfileDataSender.Assign_PlayerVisual));

        [HarmonyPrepare]
        private static bool Prepare()
        {
            if (_method == null)
            {
                HB.Log($"[PatchFail] {nameof(ProfileDataSenderPatch)}.Transpiler target: 'ProfileDataSender.Assign_PlayerVisual' wasn't found!", (int)LogType.Failed);
                return false;
            }

            return true;
        }


        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod() => _method;

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            var matcher = new CodeMatcher(instructions);
            matcher = matcher.MatchForward(false, [new(ins => ins.Calls(AccessTools.Method(typeof(ScriptablePlayerRace), nameof(ScriptablePlayerRace.Init_ParamsCheck))))]);
            if (matcher.IsInvalid)
            {
                HB.Log($"Did not manage to CodeMatch {nameof(ScriptablePlayerRace.Init_ParamsCheck)} call in ProfileDataSender.Assign_PlayerVisual", (int)LogType.Failed);
                return matcher.InstructionEnumeration();
            }
            // Here the call becomes a pass-through, so Assign_PlayerVisual keeps the profile it
            // was given with neither the race's check nor a clamp.
            matcher = matcher.SetInstruction(new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ProfileDataSenderPatch), nameof(NoAlteringIt))));

            HB.Log($"Patched {nameof(ScriptablePlayerRace.Init_ParamsCheck)} call in ProfileDataSender.Assign_PlayerVisual", (int)LogType.Success);

            return matcher.InstructionEnumeration();
        }

        /// <summary>
        /// The unused race parameter keeps the signature matching the two values the replaced call
        /// left on the stack.
        /// </summary>
        private static PlayerAppearance_Profile NoAlteringIt(ScriptablePlayerRace _, PlayerAppearance_Profile profile) => profile;
    }
}
