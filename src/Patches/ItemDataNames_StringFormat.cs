using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Homebrewery.Patches
{
    using _MethodCodeInstructionTuple = ValueTuple<MethodInfo, int, string>;

    /// <summary>
    /// Same pattern as ItemDataNames, but only the _itemName load nearest before a string.Format
    /// call is swapped.
    /// </summary>
    [HarmonyPatch]
    internal static class ItemDataNames_StringFormat
    {
        #region Patch Targets

        internal static Dictionary<MethodBase, int> _methods = null;

        // Add target methods here. Format of each entry is <Target,Patch amount,Failure warning message>
        internal static readonly _MethodCodeInstructionTuple[] _methodsArray =
        [
            // PlayerInventory.UserCode_Cmd_DropItem__ItemData__Int32
            new
            (
                AccessTools.Method(typeof(PlayerInventory),"UserCode_Cmd_DropItem__ItemData__Int32"),
                1,
                "PlayerInventory.UserCode_Cmd_DropItem__ItemData__Int32"
            ),
        ];

        /// <summary>
        /// Null original is the class-level pass that fills _list and _methods; per-method passes
        /// always succeed.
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

                // A missing target is logged and skipped; the others still get patched.
                if (className == null)
                {
                    HB.Log("[PatchFail] ItemDataNames_StringFormat.Transpiler target: '" + warningMessage + "' wasn't found!", HB.DebugLevel.Important);
                    continue;
                }

                // Saving the target method for targeted patch amount checks later
                _list ??= [];
                _list = _list.AddItem(className);

                _methods ??= new Dictionary<MethodBase, int>();
                _methods[className] = expectedAmount;

                anyMethodFound = true;
            }
            // False disables the whole class when no target resolved.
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
            // Stops after the first swap, so at most one _itemName load per method is changed and
            // patchedAmount is 0 or 1 unless a Format call has no _itemName load after the
            // previous match.
            while (true)
            {
                // In this one, we only are supposed to change the first argument after ::Format calls
                // `text = string.Format("{0}{1}", ((menuArgs._currentRowText.text == "") ? scriptableItem2._itemName : (menuArgs._currentRowText.text + " "), scriptableItem2._itemName);`
                codeMatcher = codeMatcher.MatchForward(false,
                    new CodeMatch(ins =>
                        ins.Calls(AccessTools.Method(typeof(string), "Format", [typeof(string), typeof(object), typeof(object)])) ||
                        ins.Calls(AccessTools.Method(typeof(string), "Format", [typeof(string), typeof(object), typeof(object), typeof(object)]))
                    )
                );

                if (!codeMatcher.IsValid)
                {
                    break;  // No matches found
                }

                // Searching back from the Format call finds the _itemName load closest before it,
                // which the example line shows is the last argument, not the row-text one.
                codeMatcher = codeMatcher.MatchBack(false,
                    // For consistency's sake, we're not handling those runtime datatype templates
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(ItemData), "_itemName")))
                );

                // No _itemName load before the first Format call ends the search.
                if (!codeMatcher.IsValid)
                {
                    break;  // No matches found
                }

                // We will only patch when '_itemName' is relevant
                patchedAmount++;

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
            // Expected is 1 for the drop command; any other count means the method body no longer
            // matches this pattern.
            HB.Log($"Patched {patchedAmount} of {expectedPatchAmount} specific occurrence of ItemData._itemName access in {original.DeclaringType}.{original.Name}",
                patchedAmount != expectedPatchAmount ? HB.DebugLevel.Important : HB.DebugLevel.Log
            );

            return codeMatcher.InstructionEnumeration();
        }

        #endregion Overrides

        #endregion Methods
    }
}
