/*
 * Harmony patches that change game rules and item naming at runtime. Two safe-zone patches act
 * only while the _canDieInSanctuary config value is true. One rewrites a status-handling method so
 * the zone it reads is treated as Field, and the other restores full health on the server when a
 * player crosses into or out of a safe zone. One class lets armor dye always be used and recolors
 * the local player's displayed armor after use. Four classes turn reads of
 * ScriptableItem._itemName in listed game methods into calls to SwapToDisplayName. Each of those
 * fills its targets and expected counts in Prepare, hands them to Harmony in TargetMethods, and
 * logs replaced versus expected counts in its Transpiler.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Homebrewery.Patches
{
    [HarmonyPatch]
    internal static class SafeZoneDamagePatch
    {
        /// <summary>
        /// Resolved once when the class is initialised: the first method declared on StatusEntity
        /// whose name contains Handle_PlayerStatus, ignoring case. If several names match, only the
        /// one AccessTools returns first is patched, and null means none matched.
        /// </summary>
        private static readonly MethodInfo _method = AccessTools.FirstMethod(typeof(StatusEntity),
            method => method.Name.Contains("Handle_PlayerStatus", System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Returning false makes Harmony skip this whole patch class, so a missing target is logged
        /// at level 3 rather than reaching TargetMethod as null.
        /// </summary>
        [HarmonyPrepare]
        private static bool Prepare()
        {
            if(_method == null)
            {
                HB.Log($"[PatchFail] {nameof(SafeZoneDamagePatch)}.{nameof(Transpiler)} target: 'StatusEntity.Server_StatusParams<Handle_PlayerStatus>' wasn't found!", 3);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Supplies the method found above as the single patch target; Prepare has already returned
        /// false if it was null.
        /// </summary>
        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod()
        {
            return _method;
        }

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code, MethodBase original)
        {
            // Locates the first ldfld or ldsfld of Player._playerZoneType. LoadsField without the
            // address flag does not match ldflda, so a read through a field address is not seen.
            // Only this first read is rewritten, and any later reads of the field in the same
            // method keep the real zone.
            var matcher = new CodeMatcher(code)
                .MatchForward(false, new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(Player), "_playerZoneType"))));

            // No read found: the method's instructions are returned unchanged and the miss is
            // logged at level 4.
            if(!matcher.IsValid)
            {
                HB.Log($"Didn't find patch target in {original.DeclaringType}.{original.Name}!", 4);
                return matcher.InstructionEnumeration();
            }

            // Re-checks the matched instruction before inserting; when it holds, the call is
            // inserted and the success is logged at level 1.
            if (matcher.Instruction.LoadsField(AccessTools.Field(typeof(Player), "_playerZoneType")))
            {
                // Advance(1) steps past the field load so the call goes after it. The ZoneType
                // just pushed on the stack becomes UnSafeZone's argument and its return value
                // takes its place, so the stack shape is unchanged. Example: a Safe value read for
                // a player becomes Field while the option is on, so whatever comparison follows
                // sees a non-safe zone.
                matcher = matcher
                    .Advance(1)
                    .InsertAndAdvance(
                        new CodeInstruction(
                            OpCodes.Call, AccessTools.Method(typeof(SafeZoneDamagePatch), nameof(UnSafeZone))));

                HB.Log($"Patched {nameof(ZoneType.Safe)} check in {original.DeclaringType}.{original.Name}", 1);
            }

            return matcher.InstructionEnumeration();
        }

        /// <summary>
        /// Called from the rewritten IL with the zone just read. The config is read on every call,
        /// so toggling it at runtime takes effect on the next call of the patched method.
        /// </summary>
        private static ZoneType UnSafeZone(ZoneType zoneType)
        {
            // While the option is on, every zone, not only Safe, is turned into Field; while it is
            // off, the value passes through untouched.
            if(!Code.Config.MainConfig._current._canDieInSanctuary.Value) return zoneType;

            return ZoneType.Field;
        }
    }

    /// <summary>
    /// Prefix on the Player.Network_playerZoneType setter that refills health when a player moves
    /// across the safe-zone boundary.
    /// </summary>
    [HarmonyPatch(typeof(Player))]
    internal static class EnterOrExitSafeZoneHealsYouPatch
    {
        /// <summary>
        /// As a prefix it runs before the setter stores value, so __instance.Network_playerZoneType
        /// still returns the old zone and can be compared with the new one. HarmonyWrapSafe catches
        /// any exception thrown here, so the setter itself still runs.
        /// </summary>
        [HarmonyPatch(nameof(Player.Network_playerZoneType), MethodType.Setter)]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static void Network_playerZoneTypeSetterPrefix(Player __instance, ZoneType value)
        {
            // Matches UnSafeZone, which only alters the zone check while this same option is on.
            if(!Code.Config.MainConfig._current._canDieInSanctuary.Value) return;
            // if you're not a server or nothing changed.
            if(!__instance.isServer || __instance.Network_playerZoneType == value) return;
            // if you're not going from a normal zone to a safezone, or vice-versa.
            if(__instance.Network_playerZoneType != ZoneType.Safe && value != ZoneType.Safe) return;

            // Example: moving from Field to Safe, or from Safe to Field, sets current health to
            // _maxHealth from the player's stat struct. A change between two non-safe zones has
            // already returned above.
            __instance._statusEntity.Network_currentHealth = __instance._pStats._statStruct._maxHealth;
        }
    }

    /// <summary>
    /// Two patches on ScriptableArmorDye: one removes the use restriction, and one applies the dye
    /// to the local player's displayed armor after use.
    /// </summary>
    [HarmonyPatch(typeof(ScriptableArmorDye))]
    internal static class ScriptableArmorDye_Patches
    {
        [HarmonyPatch(nameof(ScriptableArmorDye.CanUseConsumable))]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static bool CanAlwaysUseDye(ref bool __result)
        {
            // Writing true into __result and returning false makes Harmony skip the original
            // CanUseConsumable, so the dye is reported usable whatever the game's own check would
            // say.
            __result = true;
            return false;
        }

        /// <summary>
        /// Runs after the original Use_Consumable; _statusEntity is bound by name to the original's
        /// parameter of the same name.
        /// </summary>
        [HarmonyPatch(nameof(ScriptableArmorDye.Use_Consumable))]
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Use_ConsumablePostfix(ScriptableArmorDye __instance, 
            StatusEntity _statusEntity)
        {
            // Only the client whose own player used the dye goes on, since the display updates
            // below all go through CharDisplayManager._local.
            if(!_statusEntity._isPlayer.isLocalPlayer)return;

            Code.Component.CharDisplayManager._local.SetSlotDye(Code.Enums.Folder.Helm      , __instance._dyeParams);
            Code.Component.CharDisplayManager._local.SetSlotDye(Code.Enums.Folder.Cape      , __instance._dyeParams);
            Code.Component.CharDisplayManager._local.SetSlotDye(Code.Enums.Folder.Chestpiece, __instance._dyeParams);
            Code.Component.CharDisplayManager._local.SetSlotDye(Code.Enums.Folder.Leggings  , __instance._dyeParams);
            CT.DyeColorOut(0, __instance._dyeParams);
        }
    }

    /// <summary>
    /// Rewrites every read of ScriptableItem._itemName in the listed methods into a call to
    /// SwapToDisplayName. The three classes below reuse SwapToDisplayName but each picks a single
    /// read per method.
    /// </summary>
    [HarmonyPatch]
    internal static class ScriptableItemDisplayNames
    {
        /// <summary>
        /// Maps each found target to the number of _itemName reads its Transpiler is expected to
        /// replace; filled by Prepare and used only to choose the log message and its level.
        /// </summary>
        internal static Dictionary<MethodBase, int> _methods = null;
        /// <summary>
        /// Each entry holds the target, null when not found, the expected replacement count, and a
        /// readable name used only in the failure log. EnumeratorMoveNext resolves the MoveNext of
        /// the iterator behind Init_Equip, because that is where that method's body runs.
        /// </summary>
        internal static readonly (MethodInfo, int, string)[] _methodsArray =
        {
            (AccessTools.Method(typeof(QuestTrackElement), nameof(QuestTrackElement.Update_QuestTrackElement)), 1, $"QuestTrackElement.{nameof(QuestTrackElement.Update_QuestTrackElement)}"),
            (AccessTools.Method(typeof(EnchanterManager), nameof(EnchanterManager.Init_StoneEnchant)), 1, $"EnchanterManager.{nameof(EnchanterManager.Init_StoneEnchant)}"),
            (AccessTools.Method(typeof(ShopkeepManager), nameof(ShopkeepManager.Can_AffordPurchase)), 1, $"ShopkeepManager.{nameof(ShopkeepManager.Can_AffordPurchase)}"),
            (AccessTools.Method(typeof(EquipUISlot), nameof(EquipUISlot.Init_EquipSlotTooltip)), 1, $"EquipUISlot.{nameof(EquipUISlot.Init_EquipSlotTooltip)}"),
            (AccessTools.Method(typeof(ItemListDataEntry), nameof(ItemListDataEntry.Init_VanityTooltip)), 2, $"ItemListDataEntry.{nameof(ItemListDataEntry.Init_VanityTooltip)}"),
            (AccessTools.Method(typeof(EquipToolTip), nameof(EquipToolTip.Update)), 1, $"{nameof(EquipToolTip)}.{nameof(EquipToolTip.Update)}"),
            (AccessTools.Method(typeof(EquipToolTip), nameof(EquipToolTip.Apply_EquipStats)), 1, $"{nameof(EquipToolTip)}.{nameof(EquipToolTip.Apply_EquipStats)}"),
            (AccessTools.Method(typeof(ItemToolTip), nameof(ItemToolTip.Apply_ItemStats)), 2, $"{nameof(ItemToolTip)}.{nameof(ItemToolTip.Apply_ItemStats)}"),
            (AccessTools.Method(typeof(SkillToolTip), nameof(SkillToolTip.Apply_SkillStats)), 1, $"{nameof(SkillToolTip)}.{nameof(SkillToolTip.Apply_SkillStats)}"),
            (AccessTools.FirstMethod(typeof(ItemObjectVisual), method => 
                 method.Name.Contains($"{nameof(ItemObjectVisual.Apply_ItemVisual)}", System.StringComparison.OrdinalIgnoreCase)), 1, $"{nameof(ItemObjectVisual)}.Apply_ItemObjectVisual<{nameof(ItemObjectVisual.Apply_ItemVisual)}>"),
            (AccessTools.Method(typeof(PlayerInventory), nameof(PlayerInventory.Init_PurchaseItem)), 1, $"PlayerInventory.{nameof(PlayerInventory.Init_PurchaseItem)}"),
            (AccessTools.EnumeratorMoveNext(AccessTools.Method(typeof(PlayerEquipment), nameof(PlayerEquipment.Init_Equip))), 1, $"PlayerEquipment.{nameof(PlayerEquipment.Init_Equip)}.MoveNext"),
        };
        /// <summary>
        /// Built up by Prepare with AddItem, which returns a new sequence each time, so the field
        /// is reassigned after every addition.
        /// </summary>
        private static IEnumerable<MethodInfo> _list = null;

        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            // Harmony calls Prepare once with original null before asking for targets, then again
            // for each target with original set. Only the first call builds the lists; later calls
            // just accept the target.
            if(original != null) return true;

            bool somethingToPatch = false;

            // Missing targets are logged and skipped, so one method that cannot be found does not
            // stop the others from being patched.
            foreach(var (target, am, methodName) in _methodsArray)
            {
                if(target == null)
                {
                    HB.Log($"[PatchFail] {nameof(ScriptableItemDisplayNames)}.{nameof(Transpiler)} target: '{methodName}' wasn't found!", 4);
                    continue;
                }

                // _list and _methods stay null until a target is found. If none is found they
                // remain null, and the false result keeps Harmony from calling TargetMethods or
                // the Transpiler.
                _list ??= Array.Empty<MethodInfo>();
                _list = _list.AddItem(target);

                _methods ??= new();
                _methods[target] = am;

                somethingToPatch = true;
            }

            return somethingToPatch;
        }

        [HarmonyTargetMethods]
        private static IEnumerable<MethodInfo> TargetMethods()
        {
            return _list;
        }

        /// <summary>
        /// Harmony calls this once per target; original is that target, which is also the key used
        /// in _methods.
        /// </summary>
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code,
            MethodBase original)
        {
            var matcher = new CodeMatcher(code);
            int patchesDone = 0;

            // most places just have them accessed like: this._equippedItem._itemName
            // so let's patch those...
            while (true)
            {
                // Each pass searches forward from the current position. After a replacement the
                // matcher has moved past it, so the same instruction is never matched twice and
                // the loop ends when no further read remains.
                matcher = matcher.MatchForward(false,
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName)))));

                if (!matcher.IsValid)
                    break;

                patchesDone++;

                if (matcher.Instruction.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName))))
                {
                    // Replacing the ldfld with a static call keeps the stack balanced: the field
                    // load pops the ScriptableItem reference and pushes a string, and
                    // SwapToDisplayName takes a ScriptableItem and returns a string.
                    matcher = matcher.SetInstructionAndAdvance(
                        new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScriptableItemDisplayNames), nameof(SwapToDisplayName))));
                }
            }

            // The lookup relies on Prepare having stored every target it handed to Harmony.
            int amount = _methods[original];
            // Example: a target expected to have 1 read but found with 2 ends with patchesDone 2,
            // so this summary is logged at level 4 instead of 1.
            HB.Log($"Patched {patchesDone} of {amount} occurrences of ScriptableItem.{nameof(ScriptableItem._itemName)} " +
                $"access in {original.DeclaringType}.{original.Name}", 
                patchesDone != amount ? 4 : 1);

            return matcher.InstructionEnumeration();
        }

        /// <summary>
        /// Shared by all four transpilers. Only an item for which IsIDNegative reports true, and
        /// whose id yields a clean name from ItemFolder, gets a different string; every other item
        /// keeps its stored _itemName.
        /// </summary>
        internal static string SwapToDisplayName(ScriptableItem item)
        {
            // The && means TryGetItemCleanName is only asked after IsIDNegative has succeeded and
            // produced id.
            if (ScriptableObjectExtensions.IsIDNegative(item, out int id) &&
                Code.Content.Items.ItemFolder.TryGetItemCleanName(id, out string result, false))
            {
                return result;
            }

            return item._itemName;
        }
    }

    // PlayerInventory.UserCode_Cmd_SellItem__NetworkIdentity__ItemData__Int32 <-- A place where an accidental misinterpretation can happen without issues
    [HarmonyPatch]
    internal static class ScriptableItemDisplayNames_ChatBehaviour
    {
        private static IEnumerable<MethodInfo> _list = null;
        internal static Dictionary<MethodBase, int> _methods = null;
        /// <summary>
        /// Same layout as in ScriptableItemDisplayNames: target, expected count and log name. The
        /// SellItem target is looked up by its string name, and the Iterate_QuestItemRequirement
        /// target by a case-insensitive substring match.
        /// </summary>
        internal static readonly (MethodInfo, int, string)[] _methodsArray =
        {
            (AccessTools.Method(typeof(PlayerInventory), "UserCode_Cmd_SellItem__NetworkIdentity__ItemData__Int32"), 1, $"{nameof(PlayerInventory)}.UserCode_Cmd_SellItem__NetworkIdentity__ItemData__Int32"),
            (AccessTools.Method(typeof(PlayerProfession), nameof(PlayerProfession.Init_FetchProfessionResource)), 1, $"PlayerProfession.{nameof(PlayerProfession.Init_FetchProfessionResource)}"),
            (AccessTools.Method(typeof(PlayerQuesting), nameof(PlayerQuesting.Accept_Quest)), 1, $"PlayerQuesting.{nameof(PlayerQuesting.Accept_Quest)}"),
            (AccessTools.FirstMethod(typeof(PlayerQuesting), method => 
                 method.Name.Contains($"{nameof(PlayerQuesting.Iterate_QuestItemRequirement)}", System.StringComparison.OrdinalIgnoreCase)), 1, $"PlayerQuesting.Client_CompleteQuest<{nameof(PlayerQuesting.Iterate_QuestItemRequirement)}>"),
        };

        /// <summary>
        /// Same flow as ScriptableItemDisplayNames.Prepare, but fills this class's own _list and
        /// _methods.
        /// </summary>
        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            if(original != null) return true;

            bool somethingToPatch = false;

            foreach(var (target, am, methodName) in _methodsArray)
            {
                if(target == null)
                {
                    HB.Log($"[PatchFail] {nameof(ScriptableItemDisplayNames_ChatBehaviour)}.{nameof(Transpiler)} target: '{methodName}' wasn't found!", 4);
                    continue;
                }

                _list ??= Array.Empty<MethodInfo>();
                _list = _list.AddItem(target);

                _methods ??= new();
                _methods[target] = am;

                somethingToPatch = true;
            }

            return somethingToPatch;
        }

        [HarmonyTargetMethods]
        private static IEnumerable<MethodInfo> TargetMethods()
        {
            return _list;
        }

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code,
            MethodBase original)
        {
            // This is indicative of a ChatMessage section (which uses the _itemName of item objects).
            // the key note here is ChatBehaviour.Target_GameLogicMessage(..) or ChatBehaviour.Client_RecieveTriggerMessage(..)
            // or ChatBehaviour.New_ChatMessage(..) or ChatBehaviour.Init_GameLogicMessage(..)

            var matcher = new CodeMatcher(code);

            int patchesDone = 0;

            while (true)
            {
                // Finds the next call to any of the four ChatBehaviour message methods; the
                // _itemName read to replace is then looked for before that call.
                matcher = matcher.MatchForward(false,
                    new CodeMatch(ins => 
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), nameof(ChatBehaviour.Target_GameLogicMessage))) ||
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), nameof(ChatBehaviour.Client_RecieveTriggerMessage))) ||
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), nameof(ChatBehaviour.New_ChatMessage))) ||
                        ins.Calls(AccessTools.Method(typeof(ChatBehaviour), nameof(ChatBehaviour.Init_GameLogicMessage)))));

                if(!matcher.IsValid) break;

                // MatchBack searches backward from the call and stops at the closest preceding
                // _itemName read, which need not be the one feeding the message if another read
                // lies between them.
                matcher = matcher.MatchBack(false,
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName)))));

                // No read before the call: the loop stops with nothing replaced, so later message
                // calls are not tried, patchesDone stays 0 and the log is raised to level 4.
                if(!matcher.IsValid) break;

                patchesDone++;

                if(matcher.Instruction.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName))))
                {
                    matcher = matcher.SetInstructionAndAdvance(
                        new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScriptableItemDisplayNames), nameof(ScriptableItemDisplayNames.SwapToDisplayName))));
                    // Stopping after the first replacement means at most one read per method is
                    // changed, which matches the expected count of 1 for every listed target.
                    break;
                }
            }

            int amount = _methods[original];
            HB.Log($"Patched {patchesDone} of {amount} specific occurrence of ScriptableItem.{nameof(ScriptableItem._itemName)} " +
                $"access in {original.DeclaringType}.{original.Name}",
                patchesDone != amount ? 4 : 1);

            return matcher.InstructionEnumeration();
        }
    }

    // PlayerInventory.Add_Item
    // PlayerQuesting.Iterate_ScriptableQuests
    [HarmonyPatch]
    internal static class ScriptableItemDisplayNames_StringFormat
    {
        private static IEnumerable<MethodInfo> _list = null;
        internal static Dictionary<MethodBase, int> _methods = null;
        /// <summary>
        /// Targets whose _itemName read feeds a string.Format call with two or three format
        /// arguments.
        /// </summary>
        internal static readonly (MethodInfo, int, string)[] _methodsArray =
        {
            (AccessTools.Method(typeof(PlayerInventory), nameof(PlayerInventory.Add_Item)), 1, $"PlayerInventory.{nameof(PlayerInventory.Add_Item)}"),
            (AccessTools.FirstMethod(typeof(PlayerQuesting), method => 
                 method.Name.Contains($"{nameof(PlayerQuesting.Iterate_ScriptableQuests)}", System.StringComparison.OrdinalIgnoreCase)), 1, $"PlayerQuesting.Apply_QuestItemProgress<{nameof(PlayerQuesting.Iterate_ScriptableQuests)}>"),
        };

        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            if(original != null) return true;

            bool somethingToPatch = false;

            foreach(var (target, am, methodName) in _methodsArray)
            {
                if(target == null)
                {
                    HB.Log($"[PatchFail] {nameof(ScriptableItemDisplayNames_StringFormat)}.{nameof(Transpiler)} target: '{methodName}' wasn't found!", 4);
                    continue;
                }

                _list ??= Array.Empty<MethodInfo>();
                _list = _list.AddItem(target);

                _methods ??= new();
                _methods[target] = am;

                somethingToPatch = true;
            }

            return somethingToPatch;
        }

        [HarmonyTargetMethods]
        private static IEnumerable<MethodInfo> TargetMethods()
        {
            return _list;
        }

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code,
            MethodBase original)
        {
            var matcher = new CodeMatcher(code);

            int patchesDone = 0;

            while (true)
            {
                // Only the Format(string, object, object) and Format(string, object, object,
                // object) overloads are matched; calls to other overloads, including the one
                // taking an argument array, are passed over.
                matcher = matcher.MatchForward(false,
                    new CodeMatch(ins => 
                        ins.Calls(AccessTools.Method(typeof(string), nameof(string.Format), new[] { typeof(string), typeof(object), typeof(object) })) ||
                        ins.Calls(AccessTools.Method(typeof(string), nameof(string.Format), new[] { typeof(string), typeof(object), typeof(object), typeof(object) }))));

                if(!matcher.IsValid) break;

                // Backward from that Format call to the nearest _itemName read. Because string is
                // a reference type, the call's string result can stand in for the field value as
                // an object argument without any boxing.
                matcher = matcher.MatchBack(false,
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName)))));

                if(!matcher.IsValid) break;

                patchesDone++;

                if(matcher.Instruction.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName))))
                {
                    matcher = matcher.SetInstructionAndAdvance(
                        new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScriptableItemDisplayNames), nameof(ScriptableItemDisplayNames.SwapToDisplayName))));
                    // One replacement per method, as in the ChatBehaviour class. If the first
                    // matched Format call has no earlier read, the loop ends without looking at
                    // later calls.
                    break;
                }
            }

            int amount = _methods[original];
            HB.Log($"Patched {patchesDone} of {amount} specific occurrence of ScriptableItem.{nameof(ScriptableItem._itemName)} " +
                $"access in {original.DeclaringType}.{original.Name}",
                patchesDone != amount ? 4 : 1);

            return matcher.InstructionEnumeration();
        }
    }

    // EnchanterManager.Handle_EnchanterBehavior
    [HarmonyPatch]
    internal static class ScriptableItemDisplayNames_EnchanterBehaviour
    {
        private static IEnumerable<MethodInfo> _list = null;
        internal static Dictionary<MethodBase, int> _methods = null;
        /// <summary>
        /// Handle_EnchanterBehavior is looked up by string name; a null result is logged and
        /// skipped by Prepare like the others.
        /// </summary>
        internal static readonly (MethodInfo, int, string)[] _methodsArray =
        {
            (AccessTools.Method(typeof(EnchanterManager), "Handle_EnchanterBehavior"), 1, "EnchanterManager.Handle_EnchanterBehavior"),
        };

        [HarmonyPrepare]
        private static bool Prepare(MethodBase original)
        {
            if(original != null) return true;

            bool somethingToPatch = false;

            foreach(var (target, am, methodName) in _methodsArray)
            {
                if(target == null)
                {
                    HB.Log($"[PatchFail] {nameof(ScriptableItemDisplayNames_EnchanterBehaviour)}.{nameof(Transpiler)} target: '{methodName}' wasn't found!", 4);
                    continue;
                }

                _list ??= Array.Empty<MethodInfo>();
                _list = _list.AddItem(target);

                _methods ??= new();
                _methods[target] = am;

                somethingToPatch = true;
            }

            return somethingToPatch;
        }

        [HarmonyTargetMethods]
        private static IEnumerable<MethodInfo> TargetMethods()
        {
            return _list;
        }

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> code,
            MethodBase original)
        {
            var matcher = new CodeMatcher(code);

            int patchesDone = 0;

            while (true)
            {
                // The first load of _tradeItemPriceIcon serves as an anchor for locating the name
                // read.
                matcher = matcher.MatchForward(false,
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(EnchanterManager), "_tradeItemPriceIcon"))));

                if(!matcher.IsValid) break;

                // Unlike the other single-read classes, this searches forward, so the replaced
                // read is the first _itemName load after the icon field, not one before it.
                matcher = matcher.MatchForward(false,
                    new CodeMatch(ins => ins.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName)))));

                if(!matcher.IsValid) break;

                patchesDone++;

                if(matcher.Instruction.LoadsField(AccessTools.Field(typeof(ScriptableItem), nameof(ScriptableItem._itemName))))
                {
                    matcher = matcher.SetInstructionAndAdvance(
                        new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScriptableItemDisplayNames), nameof(ScriptableItemDisplayNames.SwapToDisplayName))));
                    // Only one read is changed; a second _tradeItemPriceIcon load later in the
                    // method is not looked at.
                    break;
                }
            }

            // Level 1 when exactly the expected single read was replaced, level 4 when the anchor
            // or the read was not found.
            int amount = _methods[original];
            HB.Log($"Patched {patchesDone} of {amount} specific occurrence of ScriptableItem.{nameof(ScriptableItem._itemName)} " +
                $"access in {original.DeclaringType}.{original.Name}", patchesDone != amount ? 4 : 1);

            return matcher.InstructionEnumeration();
        }
    }
}
