using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;

namespace Homebrewery.Patches
{
    using _MethodCodeInstructionTuple = ValueTuple<MethodInfo, int, string>;

    [HarmonyPatch]
    internal static class ItemDataNames
    {
        #region Methods
        /// <summary>
        /// Returns the display name for an item whose _itemName is a key in the game's cached
        /// scriptable items; any other name passes through unchanged, so unknown or vanilla-only
        /// names still print as before.
        /// </summary>
        internal static string GetItemFromItemDataFirst(ItemData itemData)
        {
            if (!GameManager._current._cachedScriptableItems.TryGetValue(itemData._itemName, out ScriptableItem scriptableItem))
            {
                return itemData._itemName; 
            }
            return ScriptableItemDisplayNames.SwapToDisplayName(scriptableItem);
        }

        #endregion Methods

        #region Patch Targets

        internal static Dictionary<MethodBase, int> _methods = null;

        // Add target methods here. Format of each entry is <Target,Patch amount,Failure warning message>
        internal static readonly _MethodCodeInstructionTuple[] _methodsArray =
        [
            // PlayerInventory.Init_VanishMessage
            new
            (
                AccessTools.FirstMethod(typeof(PlayerInventory), method => method.Name.Contains("Init_VanishMessage", StringComparison.OrdinalIgnoreCase)),
                1,
                "PlayerInventory.UserCode_Cmd_DropItem__ItemData__Int32<Init_VanishMessage>"
            ),
            // PlayerEquipment.Init_Equip
            new
            (
                AccessTools.EnumeratorMoveNext(AccessTools.Method(typeof(PlayerEquipment),"Init_Equip")),
                1,
                "PlayerEquipment.Init_Equip.MoveNext"
            )
        ];

        /// <summary>
        /// Harmony calls this once with a null original to decide whether the class patches at all,
        /// then once per target method; only the null pass builds the target list and expected
        /// counts.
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

                // A null target means the game method was renamed or removed; it is logged and
                // skipped so the other targets can still be patched.
                if (className == null)
                {
                    HB.Log("[PatchFail] ItemDataNames.Transpiler target: '" + warningMessage + "' wasn't found!", HB.DebugLevel.Important);
                    continue;
                }

                // Saving the target method for targeted patch amount checks later
                _list ??= [];
                _list = _list.AddItem(className);

                _methods ??= new Dictionary<MethodBase, int>();
                _methods[className] = expectedAmount;

                anyMethodFound = true;
            }
            // Returning false when no target resolved stops Harmony from calling TargetMethods
            // with a null list.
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
            // Filled by Prepare; TargetMethods runs after Prepare's null pass.
            return _list;
        }

#pragma warning disable CS0109 // The new keyword is not required
        [HarmonyTranspiler]
        private static new IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code, MethodBase original)
#pragma warning restore CS0109
        {
            // Replaces every ItemData._itemName field load in the target with a call taking the
            // same ItemData on the stack, so the stack shape stays the same: one ItemData in, one
            // string out.
            CodeMatcher codeMatcher = new(code);
            int patchedAmount = 0;
            while (true)
            {
                codeMatcher = codeMatcher.MatchForward(false,
                    // For consistency's sake, we're not handling those runtime datatype templates
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(ItemData), "_itemName")))
                );

                if (!codeMatcher.IsValid)
                {
                    break;  // No matches found
                }

                // Every match is counted, so the logged total is the number of field loads found
                // in the method body.
                patchedAmount++;

                if (!codeMatcher.Instruction.LoadsField(AccessTools.Field(typeof(ItemData), "_itemName")))
                {
                    continue;  // This is for safeguard purposes
                }

                // We don't want to replace the method with text while it's being used in one of the edit equip functions.
                //
                // I noticed that the game pretty much only reads the _itemName variable for font checks on first pass.
                // Second pass is the setup pass where the game is inputting display names for everything.
                codeMatcher = codeMatcher.SetInstructionAndAdvance(
                    new CodeInstruction(OpCodes.Call,
                        AccessTools.Method(typeof(ItemDataNames), nameof(GetItemFromItemDataFirst))
                    )
                );
            }

            // Checking specific handled amount stuff
            int expectedPatchAmount = _methods[original];
            // A count other than the expected one is logged at Important level so game updates
            // that add or drop a name access show up in the log.
            HB.Log($"Patched {patchedAmount} of {expectedPatchAmount} specific occurrence of ItemData._itemName access in {original.DeclaringType}.{original.Name}",
                patchedAmount != expectedPatchAmount ? HB.DebugLevel.Important : HB.DebugLevel.Log
            );

            return codeMatcher.InstructionEnumeration();
        }

        #endregion Overrides

        #endregion Methods
    }
}
