/*
 * Replaces the fixed 20.5 nametag distance in dialog triggers and in the player nametag display
 * with the configured distance. Prepare collects the targets that resolved, and TargetMethods
 * returns them to Harmony. The Transpiler then rewrites the first 20.5 constant in each target
 * into a call that reads the config on every run.
 */
using HarmonyLib;
using Homebrewery.Code.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using UnityEngine;

namespace Homebrewery.Patches
{
    [HarmonyPatch]
    internal static class NameTagDistance
    {
        // Which methods are we patching.
        private static readonly (MethodInfo method, string name)[] _methods =
        [
            // DialogTrigger.Handle_NametagDistance
            (AccessTools.Method(typeof(DialogTrigger), nameof(DialogTrigger.Handle_NametagDistance)), "DialogTrigger.Handle_NametagDistance"),
            // Player.Handle_NameTagDisplay
            (AccessTools.FirstMethod(typeof(Player), method => method.Name.Contains("Handle_NameTagDisplay", StringComparison.OrdinalIgnoreCase)), "ItemMenuCell.Apply_RaceModelDisplayParams"),
        ];

        // The actual list.
        private static IEnumerable<MethodInfo> _list = null;

        // Get _nametagDistance from config
        private static float GetNametagDistance() => MainConfig._current._nametagDistance.Value;


        // Add only the methods with a valid patch target.
        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            // Harmony finds TargetMethods if original == null
            if (original is not null)
                return true;

            bool hasAnyTarget = false;
            foreach ((MethodInfo method, string name) in _methods)
            {
                // The Player target is found by a case-insensitive name match through FirstMethod,
                // which yields null when nothing matches. That way it drops out here just like a
                // missing exact name.
                if (method is null)
                {
                    HB.Log($"[PatchFail] ScriptableItemDisplayNames.Transpiler target: '{name}' wasn't found!", 4);
                    continue;
                }

                // _list starts as null, so it is seeded with an empty array before the first
                // resolved target is appended.
                _list ??= Array.Empty<MethodInfo>();
                _list = _list.AddItem(method);
                hasAnyTarget = true;
            }

            // If no target resolved, Harmony does not patch this class at all.
            return hasAnyTarget;
        }

        // Return the previously checked method list.
        [HarmonyTargetMethods]
        private static IEnumerable<MethodInfo> TargetMethods() => _list;


        // Actual patch.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code, MethodBase original)
        {
            CodeMatcher matcher = new CodeMatcher(code);

            // Only the first 20.5 constant in each method is replaced; any later one keeps the
            // fixed value.
            matcher = matcher.MatchForward(
                false,
                new CodeMatch(OpCodes.Ldc_R4, 20.5f)
            );

            // Check for valid
            if (matcher.IsInvalid)
            {
                HB.Log($"Didn't find patch target in {original.DeclaringType}.{original.Name}!", 4);
                // On a miss the method is returned unchanged, so the game keeps the fixed
                // distance.
                return matcher.InstructionEnumeration();
            }

            // Replace 20.5 with our config value.
            if (matcher.Instruction.opcode == OpCodes.Ldc_R4 && matcher.Instruction.OperandIs(20.5f))
            {
                CodeInstruction callHook = new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(NameTagDistance), nameof(GetNametagDistance)));
                // Branches that jumped to the constant keep their labels on the call, so they land
                // on the config read instead of on an instruction that no longer exists.
                matcher.Instruction.MoveLabelsTo(callHook);
                matcher = matcher.SetInstructionAndAdvance(callHook);
                HB.Log($"Patched '20.5f' in {original.DeclaringType}.{original.Name}", 1);
            }


            return matcher.InstructionEnumeration();
        }
    }
}
