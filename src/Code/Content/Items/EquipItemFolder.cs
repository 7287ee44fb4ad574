/*
 * Holds shared lookup data and fallbacks used when equipment items are built from folder settings.
 * Stat tables are loaded per item class and found by a case-insensitive name, rarity text maps to
 * enum values, and bonus stats are clamped to fixed ranges. Placeholders are made once and handed
 * out when a lookup fails, so callers always get a usable object: an empty stat table, an empty
 * condition activation and a fallback trade item. Enchant-cost item names are resolved against the
 * game's cached item map, first as an exact key and then by name prefix.
 */
using Homebrewery.Code.Config;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Objects.Holders;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

namespace Homebrewery.Code.Content.Items;

internal static class EquipItemFolder
{
    /// <summary>
    /// Backing field for the lazily created empty stat table; it stays null until the property is
    /// first read.
    /// </summary>
    private static ScriptableItemStatTable _nothingStatTable;
    internal static ScriptableItemStatTable NothingStatTable
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed instance as missing, so a new
            // placeholder is created if the old one was destroyed.
            if (_nothingStatTable == null)
            {
                _nothingStatTable = ScriptableObject.CreateInstance<ScriptableItemStatTable>();
                _nothingStatTable.name = "HB_NothingStatTable";
                // Items get this zero-range placeholder when no named table matches or when equip
                // stats are turned off.
                _nothingStatTable._scaleRange = 0f;
            }
            return _nothingStatTable;
        }
    }

    /// <summary>
    /// Loaded once, when the static class is first initialized; Resources.Load returns null if no
    /// asset exists at that path.
    /// </summary>
    internal static ScriptableLogicCurveTable _scriptableLogicCurveTable = Resources.Load<ScriptableLogicCurveTable>("_prefab/_manager/logiccurvetable_default");

    // reference: Resources.LoadAll<ScriptableItemStatTable>("")
    private static readonly Dictionary<ItemClass, Dictionary<string, ScriptableItemStatTable>> _statTables = new()
    {
        [ItemClass.Cape] = new(StringComparer.OrdinalIgnoreCase)
        {
            ["defensive"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/01_cape/_stats_cape/cape_scriptableitemstattable_defensive"),
            ["dex"]       = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/01_cape/_stats_cape/cape_scriptableitemstattable_defensivedex"),
            ["evasion"]   = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/01_cape/_stats_cape/cape_scriptableitemstattable_defensiveevasion"),
            ["hybrid"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/01_cape/_stats_cape/cape_scriptableitemstattable_defensivehybrid"),
            ["mind"]      = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/01_cape/_stats_cape/cape_scriptableitemstattable_defensivemind"),
            ["strength"]  = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/01_cape/_stats_cape/cape_scriptableitemstattable_defensivestrength")
        },
        [ItemClass.Chestpiece] = new(StringComparer.OrdinalIgnoreCase)
        {
            ["defensive"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/02_chest/_stats_chestpiece/chestpiece_scriptableitemstattable_defensive"),
            ["dex"]       = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/02_chest/_stats_chestpiece/chestpiece_scriptableitemstattable_defensivedex"),
            ["evasion"]   = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/02_chest/_stats_chestpiece/chestpiece_scriptableitemstattable_defensiveevasion"),
            ["hybrid"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/02_chest/_stats_chestpiece/chestpiece_scriptableitemstattable_defensivehybrid"),
            ["mind"]      = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/02_chest/_stats_chestpiece/chestpiece_scriptableitemstattable_defensivemind"),
            ["strength"]  = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/02_chest/_stats_chestpiece/chestpiece_scriptableitemstattable_defensivestrength")
        },
        [ItemClass.Leggings] = new(StringComparer.OrdinalIgnoreCase)
        {
            ["defensive"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/03_legs/_stat_leggings/leggings_scriptableitemstattable_defensive"),
            ["dex"]       = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/03_legs/_stat_leggings/leggings_scriptableitemstattable_defensivedex"),
            ["evasion"]   = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/03_legs/_stat_leggings/leggings_scriptableitemstattable_defensiveevasion"),
            ["hybrid"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/03_legs/_stat_leggings/leggings_scriptableitemstattable_defensivehybrid"),
            ["mind"]      = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/03_legs/_stat_leggings/leggings_scriptableitemstattable_defensivemind"),
            ["strength"]  = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/03_legs/_stat_leggings/leggings_scriptableitemstattable_defensivestrength")
        },
        [ItemClass.Helm] = new(StringComparer.OrdinalIgnoreCase)
        {
            ["defensive"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/00_helm/_stats_helm/helm_scriptableitemstattable_defensive"),
            ["dex"]       = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/00_helm/_stats_helm/helm_scriptableitemstattable_defensivedex"),
            ["evasion"]   = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/00_helm/_stats_helm/helm_scriptableitemstattable_defensiveevasion"),
            ["hybrid"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/00_helm/_stats_helm/helm_scriptableitemstattable_defensivehybrid"),
            ["mind"]      = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/00_helm/_stats_helm/helm_scriptableitemstattable_defensivemind"),
            ["strength"]  = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/00_helm/_stats_helm/helm_scriptableitemstattable_defensivestrength")
        },
        [ItemClass.Shield] = new(StringComparer.OrdinalIgnoreCase)
        {
            ["defensive"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/04_shield/_stats_shield/shield_scriptableitemstattable_defensive"),
            ["dex"]       = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/04_shield/_stats_shield/shield_scriptableitemstattable_dex"),
            ["health"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/04_shield/_stats_shield/shield_scriptableitemstattable_health"),
            ["hybrid"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/04_shield/_stats_shield/shield_scriptableitemstattable_hybrid"),
            ["mind"]      = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/04_shield/_stats_shield/shield_scriptableitemstattable_mind"),
            ["strength"]  = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/04_shield/_stats_shield/shield_scriptableitemstattable_strength")
        },
        [ItemClass.Ring] = new(StringComparer.OrdinalIgnoreCase)
        {
            ["defensive"]  = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/05_trinket/_stat_trinket/trinket_scriptableitemstattable_defensive"),
            ["dex"]        = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/05_trinket/_stat_trinket/trinket_scriptableitemstattable_dex"),
            ["healthMana"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/05_trinket/_stat_trinket/trinket_scriptableitemstattable_healthmana"),
            ["hybrid"]     = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/05_trinket/_stat_trinket/trinket_scriptableitemstattable_hybrid"),
            ["mind"]       = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/05_trinket/_stat_trinket/trinket_scriptableitemstattable_mind"),
            ["strength"]   = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/01_armor/05_trinket/_stat_trinket/trinket_scriptableitemstattable_strength")
        },
        [ItemClass.Weapon] = new(StringComparer.OrdinalIgnoreCase)
        {
            ["dex"]         = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/01_dexterity/_stats_dexterity_weapon/weapon_scriptableitemstattable_dex"),
            ["dexMind"]     = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/01_dexterity/_stats_dexterity_weapon/weapon_scriptableitemstattable_dexmind"),
            ["dexStam"]     = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/01_dexterity/_stats_dexterity_weapon/weapon_scriptableitemstattable_dexstam"),
            ["mind"]        = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/02_mind/_stats_mind_weapon/weapon_scriptableitemstattable_mind"),
            ["mindCrit"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/02_mind/_stats_mind_weapon/weapon_scriptableitemstattable_mindcrit"),
            ["mindDex"]     = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/02_mind/_stats_mind_weapon/weapon_scriptableitemstattable_minddex"),
            ["mindStam"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/02_mind/_stats_mind_weapon/weapon_scriptableitemstattable_mindstam"),
            ["strength"]    = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/00_strength/_stats_strength_weapon/weapon_scriptableitemstattable_strength"),
            ["strengthCrit"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/00_strength/_stats_strength_weapon/weapon_scriptableitemstattable_strengthcrit"),
            ["strengthDex"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/00_strength/_stats_strength_weapon/weapon_scriptableitemstattable_strengthdex"),
            ["strengthMind"] = Resources.Load<ScriptableItemStatTable>("_item/01_equipment/02_weapon/00_strength/_stats_strength_weapon/weapon_scriptableitemstattable_strengthmind")
        },
    };

    /// <summary>
    /// The lookup has two steps: first the item class, then the folder's _statTable name, compared
    /// case-insensitively. For example, a Shield folder with "Health" finds the shield health
    /// table. A Cape folder with "health" fails because capes have no such key, so the method logs
    /// and returns false with the placeholder.
    /// </summary>
    internal static bool TryGetStatTable<T>(EquipItemFolder<T> equip, out ScriptableItemStatTable statTable) where T : ScriptableEquipment
    {
        // The out parameter must be assigned before the lookups; the inner TryGetValue can still
        // overwrite it.
        statTable = NothingStatTable;

        if (_statTables.TryGetValue(equip.ItemClass, out var classStatTables) &&
            classStatTables.TryGetValue(equip._statTable, out statTable))
        {
            return true;
        }

        // A failed inner TryGetValue sets statTable to null, so the placeholder is put back before
        // returning.
        statTable = NothingStatTable;
        HB.Log($"{equip._itemName} _statTable didn't find a match: {equip._statTable}", 3);
        return false;
    }

    /// <summary>
    /// Flattens the nested dictionary into one (class, key, table) tuple per entry, in the
    /// dictionaries' enumeration order. The six cape entries, for example, become six tuples that
    /// share ItemClass.Cape.
    /// </summary>
    internal static (ItemClass, string, ScriptableItemStatTable)[] GetAllStatTables()
    {
        var options = new List<(ItemClass, string, ScriptableItemStatTable)>();

        foreach (var (itemClass, classStatTables) in _statTables)
        {
            foreach (var (name, statTable) in classStatTables)
            {
                options.Add((itemClass, name, statTable));
            }
        }

        return options.ToArray();
    }

    /// <summary>
    /// Accepts either the numeric string or the enum name, ignoring case, so "1", "rare" and "RARE"
    /// all give Rare. Text not listed here is simply not found, and the generic folder then falls
    /// back to Common.
    /// </summary>
    internal static readonly Dictionary<string, ItemRarity> _itemRarities = new(StringComparer.OrdinalIgnoreCase)
    {
        ["0"]         = ItemRarity.Common,
        ["Common"]    = ItemRarity.Common,
        ["1"]         = ItemRarity.Rare,
        ["Rare"]      = ItemRarity.Rare,
        ["2"]         = ItemRarity.Exotic,
        ["Exotic"]    = ItemRarity.Exotic,
        ["3"]         = ItemRarity.Legendary,
        ["Legendary"] = ItemRarity.Legendary,
        ["-1"]        = ItemRarity.Cosmetic,
        ["Cosmetic"]  = ItemRarity.Cosmetic
    };

    /// <summary>
    /// Builds a new struct instead of changing the input, copying each listed stat clamped to its
    /// range; _experience is always zeroed. Example: _maxHealth 20 becomes 15, -3 becomes 0, and
    /// _criticalRate 0.05 becomes 0.02. Any stat fields not named here keep the values new() gives
    /// them and are not copied from jsonStat.
    /// </summary>
    internal static StatStruct StatClamps(StatStruct jsonStat) => new()
    {
        _maxHealth = Math.Clamp(jsonStat._maxHealth, 0, 15),
        _maxMana = Math.Clamp(jsonStat._maxMana, 0, 10),
        _maxStamina = Math.Clamp(jsonStat._maxStamina, 0, 15),

        _experience = 0,

        _attackPower = Math.Clamp(jsonStat._attackPower, 0, 3),
        _magicPower = Math.Clamp(jsonStat._magicPower, 0, 8),
        _dexPower = Math.Clamp(jsonStat._dexPower, 0, 4),
        _criticalRate = Math.Clamp(jsonStat._criticalRate, 0f, 0.02f),
        _evasion = Math.Clamp(jsonStat._evasion, 0f, 0.43f),

        _defense = Math.Clamp(jsonStat._defense, 0, 9),
        _resist = Math.Clamp(jsonStat._resist, 0f, 0.01f),

        _elementalPower = Math.Clamp(jsonStat._elementalPower, 0, 2),
        _firePower = Math.Clamp(jsonStat._firePower, 0, 5),
        _waterPower = Math.Clamp(jsonStat._waterPower, 0, 3),
        _naturePower = Math.Clamp(jsonStat._naturePower, 0, 5),
        _earthPower = Math.Clamp(jsonStat._earthPower, 0, 3),
        _holyPower = Math.Clamp(jsonStat._holyPower, 0, 3),
        _shadowPower = Math.Clamp(jsonStat._shadowPower, 0, 3)
    };

    /// <summary>
    /// Placeholder activation with an empty condition slot; the generic folder assigns it to items
    /// that have no activation.
    /// </summary>
    internal static readonly EquipCondition_Activation _nothingEquipCondition_Activation = new()
    {
        _equipConditionSlot = new ConditionSlot()
    };

    private static ScriptableTradeItem _rock;
    internal static ScriptableTradeItem Rock
    {
        get
        {
            // Once resolved, the cached item is returned without another lookup; Unity's null
            // check makes a destroyed rock count as unresolved.
            if (_rock != null)
                return _rock;

            // GameManager._current must exist on the first read. The "Rock" entry must also be a
            // trade item, or the fallback below is used.
            if (GameManager._current._cachedScriptableItems.TryGetValue("Rock", out var scriptableItem) && scriptableItem is ScriptableTradeItem scriptableTradeItem)
            {
                _rock = scriptableTradeItem;
            }
            else
            {
                // The fallback is cached like the real item, so the game cache is not searched
                // again while this instance lives, even if the real rock appears later.
                _rock = ScriptableObject.CreateInstance<ScriptableTradeItem>();
                _rock.name = "HB Backup Rock";
                _rock._itemName = "Rock?";
                _rock._itemDescription = "The real rock has gone missing, please report this!";
            }

            return _rock;
        }
    }

    /// <summary>
    /// The _enchantCostItem text is first tried as an exact key of the cached item map; only on a
    /// miss are all cached items scanned by name prefix.
    /// </summary>
    internal static bool ItemMatcher<T>(EquipItemFolder<T> equip, [NotNullWhen(true)] out ScriptableItem firstmatch) where T : ScriptableEquipment => // exact first
        GameManager._current._cachedScriptableItems.TryGetValue(equip._enchantCostItem, out firstmatch) || PartialNameItemMatcher(equip, out firstmatch); // more naive if it fails

    internal static bool PartialNameItemMatcher<T>(EquipItemFolder<T> equip, [NotNullWhen(true)] out ScriptableItem firstmatch) where T : ScriptableEquipment
    {
        // Matches against each item's display _itemName rather than the map key, ignoring case,
        // and checks every cached value. For example, "ab" matches both "Abc" and "abd", and the
        // order follows the map's value enumeration.
        var options = GameManager._current._cachedScriptableItems.Values.Where(i => i._itemName
            .StartsWith(equip._enchantCostItem, StringComparison.OrdinalIgnoreCase)).ToArray();

        // With no prefix match, the method logs, returns false and leaves the caller to choose a
        // fallback.
        if (options.Length == 0)
        {
            HB.Log($"{equip._itemName} _enchantCostItem didn't find a match: {equip._enchantCostItem}", 3);
            firstmatch = null;
            return false;
        }
        // An ambiguous prefix is not treated as a failure: the warning names the first candidate,
        // and that candidate is the one used.
        if (options.Length > 1)
        {
            // The cast to UnityEngine.Object is used to read the asset's name property for the
            // message.
            HB.Log($"{equip._itemName} _enchantCostItem found multiple matches: {equip._enchantCostItem}. Consider making it more specific. Using the first match: '{((UnityEngine.Object)options[0]).name}'", 3);
        }
        firstmatch = options[0];
        return true;
    }
}
