/*
 * Swaps fixed jiggle thresholds in two character display methods for config values. Harmony first
 * calls Prepare with no original, and Prepare keeps only the listed targets that resolved,
 * cancelling the whole patch if none did. TargetMethods then hands that list to Harmony, which
 * runs the Transpiler once per method. The transpiler walks forward through three sites in a fixed
 * order: butt bone 0, butt bone 1, then belly bone 0. It finds each site by locating a dynamic
 * bone array access, then the next blend shape weight read followed by the constant 45, and swaps
 * that constant for a getter call.
 */
using Homebrewery.Code.Config;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

namespace Homebrewery.Patches
{
    /// <summary>
    /// No target is given here, so Harmony takes the methods to patch from TargetMethods.
    /// </summary>
    [HarmonyPatch]
    // Hard-code patches account for breasts, but they also have to account for asses.
    internal static class JiggleThresholdOverride
    {
        // Which methods are we patching.
        private static readonly (MethodInfo method, string name)[] _methods =
        [
            // VanityMirrorManager.Apply_RaceModelDisplayParams
            (AccessTools.Method(typeof(VanityMirrorManager), nameof(VanityMirrorManager.Apply_RaceModelDisplayParams)), "VanityMirrorManager.Apply_RaceModelDisplayParams"),
            // CharacterCreationManager.Handle_CharacterCreationDisplay
            (AccessTools.Method(typeof(CharacterCreationManager), nameof(CharacterCreationManager.Handle_CharacterCreationDisplay)), "CharacterCreationManager.Handle_CharacterCreationDisplay"),
        ];

        // The actual list.
        private static IEnumerable<MethodInfo> _list = null;

        // Get bounce threshold from config
        private static float GetBellyThreshold() => MainConfig._current._bellyJiggleThreshold.Value;
        /// <summary>
        /// Both getters read Value on every call, so the patched code sees the current setting
        /// rather than one frozen at patch time. Each takes no arguments and returns a float, which
        /// lets the call stand where a float constant was pushed.
        /// </summary>
        private static float GetButtThreshold() => MainConfig._current._buttJiggleThreshold.Value;


        // Add only the methods with a valid patch target.
        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            // Harmony finds TargetMethods if original == null
            if (original is not null)
                return true;

            // A false result from this first, null-original call skips the whole patch class, so
            // nothing is patched when no target resolved.
            bool hasAnyTarget = false;
            foreach ((MethodInfo method, string name) in _methods)
            {
                // AccessTools.Method returns null when the type has no such method, so a missing
                // target is logged and skipped without stopping the other one.
                if (method is null)
                {
                    HB.Log($"[PatchFail] JiggleThresholdOverride.Transpiler target: '{name}' wasn't found!", 4);
                    continue;
                }

                // _list starts as null, so it is seeded with an empty array before the first
                // target is appended.
                _list ??= Array.Empty<MethodInfo>();
                // AddItem returns a new sequence with the method appended, so the result has to be
                // assigned back.
                _list = _list.AddItem(method);
                hasAnyTarget = true;
            }

            return hasAnyTarget;
        }

        // Return the previously checked method list.
        [HarmonyTargetMethods]
        private static IEnumerable<MethodInfo> TargetMethods() => _list;


        // Actual patch.
        // Apply_RaceModelDisplayParams and Handle_CharacterCreationDisplay
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code, MethodBase original)
        {
            // Each site is found with two searches. The second search continues from where the
            // first one landed, so the matched blend shape read is the first one after that bone
            // access, not the first one in the method.
            CodeMatcher matcher = new CodeMatcher(code);

            // _assDynamicBones[0] equivelent field and getBlendShape offset
            matcher = matcher.MatchForward(
                    false,
                    new CodeMatch(OpCodes.Ldfld, AccessTools.Field(typeof(PlayerRaceModel), nameof(PlayerRaceModel._assDynamicBones))),
                    new CodeMatch(OpCodes.Ldc_I4_0),
                    new CodeMatch(OpCodes.Ldelem_Ref),
                    new CodeMatch(OpCodes.Ldarg_0)
                );

            matcher = matcher.MatchForward(
                    false,
                    new CodeMatch(OpCodes.Ldfld, AccessTools.Field(typeof(PlayerRaceModel), nameof(PlayerRaceModel._baseBodyMesh))),
                    new CodeMatch(OpCodes.Ldc_I4_1),
                    new CodeMatch(OpCodes.Callvirt, AccessTools.Method(typeof(SkinnedMeshRenderer), nameof(SkinnedMeshRenderer.GetBlendShapeWeight))),
                    new CodeMatch(OpCodes.Ldc_R4, 45f)
                );

            // The second search leaves the matcher on the ldfld of _baseBodyMesh, and the 45
            // constant is three instructions further on in that four-instruction pattern.
            matcher = matcher.Advance(3);

            // Check for last match
            if (!matcher.IsValid)
            {
                // A failed search leaves the matcher past the end, and later searches and Advance
                // keep it there, so this one check covers both searches for this site.
                HB.Log($"Didn't find _assDynamicBones[0] patch target in {original.DeclaringType}.{original.Name}!", 4);
                // Returning here drops every site from this one on but keeps the earlier ones. For
                // example, if only the belly site is missing, both butt replacements are still
                // emitted.
                return matcher.InstructionEnumeration();
            }

            // Replace 45, _assDynamicBones[0] and _baseBodyMesh with our function.
            if (matcher.Instruction.opcode == OpCodes.Ldc_R4 && matcher.Instruction.OperandIs(45f))
            {
                // The call pushes one float just as ldc.r4 did, so the stack stays the same for
                // whatever uses the value next.
                matcher = matcher.SetInstruction(new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(JiggleThresholdOverride), nameof(GetButtThreshold))));
                HB.Log($"Patched _assDynamicBones[0] >= '45f' in {original.DeclaringType}.{original.Name}", 1);
            }


            // _assDynamicBones[1] equivelent field
            matcher = matcher.MatchForward(
                    false,
                    new CodeMatch(OpCodes.Ldfld, AccessTools.Field(typeof(PlayerRaceModel), nameof(PlayerRaceModel._assDynamicBones))),
                    new CodeMatch(OpCodes.Ldc_I4_1),
                    new CodeMatch(OpCodes.Ldelem_Ref),
                    new CodeMatch(OpCodes.Ldarg_0)
                );

            // _assDynamicBones[1] and blendshape offset
            matcher = matcher.MatchForward(
                    false,
                    new CodeMatch(OpCodes.Ldfld, AccessTools.Field(typeof(PlayerRaceModel), nameof(PlayerRaceModel._baseBodyMesh))),
                    new CodeMatch(OpCodes.Ldc_I4_1),
                    new CodeMatch(OpCodes.Callvirt, AccessTools.Method(typeof(SkinnedMeshRenderer), nameof(SkinnedMeshRenderer.GetBlendShapeWeight))),
                    new CodeMatch(OpCodes.Ldc_R4, 45f)
                );

            // Searching resumes from the first site's replaced instruction, so this site is only
            // found if it comes later in the method.
            matcher = matcher.Advance(3);

            // Check for last match
            if (!matcher.IsValid)
            {
                HB.Log($"Didn't find _assDynamicBones[1] patch target in {original.DeclaringType}.{original.Name}!", 4);
                return matcher.InstructionEnumeration();
            }

            // Replace 45, _assDynamicBones[1] and _baseBodyMesh with our function.
            if (matcher.Instruction.opcode == OpCodes.Ldc_R4 && matcher.Instruction.OperandIs(45f))
            {
                matcher = matcher.SetInstruction(new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(JiggleThresholdOverride), nameof(GetButtThreshold))));
                HB.Log($"Patched _assDynamicBones[1] >= '45f' in {original.DeclaringType}.{original.Name}", 1);
            }

            // _bellyDynamicBone[0] equivelent field
            matcher = matcher.MatchForward(
                    false,
                    new CodeMatch(OpCodes.Ldfld, AccessTools.Field(typeof(PlayerRaceModel), nameof(PlayerRaceModel._bellyDynamicBone))),
                    new CodeMatch(OpCodes.Ldc_I4_0),
                    new CodeMatch(OpCodes.Ldelem_Ref),
                    new CodeMatch(OpCodes.Ldarg_0)
                );

            // _bellyDynamicBone[0] and blendshape offset
            matcher = matcher.MatchForward(
                    false,
                    new CodeMatch(OpCodes.Ldfld, AccessTools.Field(typeof(PlayerRaceModel), nameof(PlayerRaceModel._baseBodyMesh))),
                    new CodeMatch(OpCodes.Ldc_I4_0),
                    new CodeMatch(OpCodes.Callvirt, AccessTools.Method(typeof(SkinnedMeshRenderer), nameof(SkinnedMeshRenderer.GetBlendShapeWeight))),
                    new CodeMatch(OpCodes.Ldc_R4, 45f)
                );

            // This site reads blend shape 0 instead of 1 and gets the belly getter rather than the
            // butt one.
            matcher = matcher.Advance(3);

            // Check for last match
            if (!matcher.IsValid)
            {
                HB.Log($"Didn't find _bellyDynamicBone[0] patch target in {original.DeclaringType}.{original.Name}!", 4);
                return matcher.InstructionEnumeration();
            }

            // Replace 45, _bellyDynamicBone[0] and _baseBodyMesh with our function.
            if (matcher.Instruction.opcode == OpCodes.Ldc_R4 && matcher.Instruction.OperandIs(45f))
            {
                matcher = matcher.SetInstruction(new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(JiggleThresholdOverride), nameof(GetBellyThreshold))));
                HB.Log($"Patched _bellyDynamicBone[0] >= '45f' in {original.DeclaringType}.{original.Name}", 1);
            }

            // Reached only when all three sites were found. A site whose instruction is not ldc.r4
            // 45 after advancing is left unchanged and produces no log line.
            return matcher.InstructionEnumeration();
        }
    }
}
