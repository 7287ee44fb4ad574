using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Homebrewery.Patches
{
    using _MethodCodeInstructionTuple = ValueTuple<MethodInfo, int, string>;

    /// <summary>
    /// Swaps the _itemName load nearest before the first ChatBehaviour message call, so unequip
    /// notices show the custom display name.
    /// </summary>
    [HarmonyPatch]
    internal static class ItemDataNames_ChatBehaviour
    {
        #region Patch Targets

        internal static Dictionary<MethodBase, int> _methods = null;

        // Add target methods here. Format of each entry is <Target,Patch amount,Failure warning message>
        internal static readonly _MethodCodeInstructionTuple[] _methodsArray =
        [
            // PlayerEquipment.Init_UnEquipItem
            new
            (
                AccessTools.Method(typeof(PlayerEquipment),nameof(PlayerEquipment.Init_UnEquipItem)),
                1,
                "PlayerEquipment.Init_UnEquipItem"
            )
        ];

        /// <summary>
        /// Null original is the class-level pass; it registers targets and their expected counts.
        /// </summary>
        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            if (original != null)
            {
                return true; // We are doing the direct patching
            }

            bool anyMethodFound = false;
            foreach (var methodCode in _methodsArray)
            {
                MethodInfo className = methodCode.Item1; // namespace.class.method.args
                int expectedAmount = methodCode.Item2;
                string warningMessage = methodCode.Item3; // Used when the method wasn't found and no actual patching happens

                // An unresolved target is logged at Important level and skipped.
                if (className == null)
                {
                    HB.Log("[PatchFail] ItemDataNames_ChatBehaviour.Transpiler target: '" + warningMessage + "' wasn't found!", HB.DebugLevel.Important);
                    continue;
                }

                // Saving the target method for targeted patch amount checks later
                _list ??= [];
                _list = _list.AddItem(className);

                _methods ??= new Dictionary<MethodBase, int>();
                _methods[className] = expectedAmount;

                anyMethodFound = true;
            }
            // False turns the class off when no target resolved.
            return anyMethodFound; // Are we patching anything?
        }

        #endregion Patch Targets

        #region Methods

        private static IEnumerable<MethodInfo> _list = null;

        #region Overrides

        // HarmonyWrapSafe is NOT applicable with enumerables - just use finalizers instead if you need exception catching
#pragma warning disable CS0109 // The new keyword is not required

        [HarmonyTargetMethods]
        private new static IEnumerable<MethodInfo> TargetMethods()
        {
#pragma warning restore CS0109
            return _list;
        }

#pragma warning disable CS0109 // The new keyword is not required
        [HarmonyTranspiler]
        private static new IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code, MethodBase original)
#pragma warning restore CS0109
        {
            CodeMatcher codeMatcher = new(code);
            int patchedAmount = 0;
            while (true)
            {
                // Any of the four chat calls counts as a match; the first one found in the method
                // is used.
                codeMatcher = codeMatcher.MatchForward(false,
                    // For consistency's sake, we're not handling those runtime datatype templates
                    //
                    // There are several functions we care about here
                    //  ChatBehaviour.Target_GameLogicMessage
                    //  ChatBehaviour.Client_RecieveTriggerMessage
                    //  ChatBehaviour.New_ChatMessage
                    //  ChatBehaviour.Init_GameLogicMessage
                    new CodeMatch(ins =>
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), "Target_GameLogicMessage")) ||
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), "Client_RecieveTriggerMessage")) ||
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), "New_ChatMessage")) ||
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), "Init_GameLogicMessage"))
                    )
                );

                if (!codeMatcher.IsValid)
                {
                    break;  // No matches found
                }

                // Walks back to the nearest earlier _itemName load, which is taken to be the name
                // passed into that message.
                codeMatcher = codeMatcher.MatchBack(false,
                    // For consistency's sake, we're not handling those runtime datatype templates
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(ItemData), "_itemName")))
                );

                if (!codeMatcher.IsValid)
                {
                    break;  // No matches found
                }

                // We will only patch when '_itemName' is relevant
                patchedAmount++;

                // After the swap the loop exits, so only one load per method is ever replaced.
                if (codeMatcher.Instruction.LoadsField(AccessTools.Field(typeof(ItemData), "_itemName")))
                {
                    // We don't want to replace the method with text while it's being used in one of the edit equip functions.
                    //
                    // I noticed that the game pretty much only reads the _itemName variable for font checks on first pass.
                    // Second pass is the setup pass where the game is inputting display names for everything.
                    codeMatcher = codeMatcher.SetInstructionAndAdvance(
                        new CodeInstruction(OpCodes.Call,
                            AccessTools.Method(typeof(ItemDataNames), nameof(ItemDataNames.GetItemFromItemDataFirst))
                        )
                    );
                    break;
                }
            }

            // Checking specific handled amount stuff
            int expectedPatchAmount = _methods[original];
            // A mismatch with the expected count of 1 is logged at Important level.
            HB.Log($"Patched {patchedAmount} of {expectedPatchAmount} specific occurrence of ItemData._itemName access in {original.DeclaringType}.{original.Name}",
                patchedAmount != expectedPatchAmount ? HB.DebugLevel.Important : HB.DebugLevel.Log
            );

            return codeMatcher.InstructionEnumeration();
        }

        #endregion Overrides

        #endregion Methods
    }
}
