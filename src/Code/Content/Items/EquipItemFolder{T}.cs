/*
 * Base for equipment folders: it turns serialized folder settings into a ScriptableEquipment item
 * and manages that item's mesh and armor-render slots. ScriptableEquipmentProperties fills in
 * rarity, level, stats and enchant cost from the shared lookups in EquipItemFolder, then hands the
 * item to every mesh and armor-render holder. Both holder maps are built on first access from the
 * folder's ItemClass, so ItemClass must be correct before any mesh or render member is used.
 */
using Homebrewery.Code.Config;
using Homebrewery.Code.Objects.Holders;
using Mirror;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content.Items;

internal abstract class EquipItemFolder<T> : ItemFolder<T> where T : ScriptableEquipment
{
    /// <summary>
    /// Rarity is kept as text and resolved through the rarity map; numeric strings and names both
    /// work, and unknown text becomes Common.
    /// </summary>
    [SerializeField] internal string _itemRarity = "0";
    [SerializeField] internal int _vendorCost = 1;
    [SerializeField] internal int _level = 1;
    [SerializeField] internal string _classRequirement = string.Empty;
    [SerializeField] internal string _statTable = string.Empty;
    [SerializeField] internal float _statBonusPercent = 0f;
    [SerializeField] internal string _enchantCostItem = string.Empty;
    [SerializeField] internal int _enchantCostAmount = 1;

    [SerializeField] internal StatStruct _bonusStatArray;

    protected EquipItemFolder() { }

    protected static void ScriptableEquipmentProperties(EquipItemFolder<T> folder, ScriptableEquipment item)
    {
        item._itemRarity = EquipItemFolder._itemRarities.TryGetValue(folder._itemRarity, out var itemRarity) ? itemRarity : ItemRarity.Common;
        item._itemType = ItemType.Equipment;

        // Example: a level of 0 becomes 1, and a level of 40 becomes 32.
        item._equipmentLevel = Math.Clamp(folder._level, 1, 32);

        // The placeholder is assigned first, so an empty or unmatched _statTable name, or disabled
        // equip stats, leaves the empty table in place.
        item._statTable = EquipItemFolder.NothingStatTable;
        item._statBonusPercent = Mathf.Clamp(folder._statBonusPercent, -2.5f, 2.5f); // breaks Stycrates if < -2.5 

        if (!MainConfig._current._noEquipStats.Value)
        {
            if (folder._statTable.Length > 0)
            {
                if (EquipItemFolder.TryGetStatTable(folder, out var statTable))
                {
                    item._statTable = statTable;
                }
            }

            item._bonusStatArray = EquipItemFolder.StatClamps(folder._bonusStatArray);
        }
        else
        {
            item._statBonusPercent = 0f;
            // percentage bonus set to 0, stat table missing it doesn't matter
        }

        // null avoiders, makes it easier to inspect the item
        // skills and weapon skills don't actually need a default assigned, they check for null and length
        item._equipEnchantCost ??= new();

        // Rewrites _enchantCostItem in place through ref, so the folder field holds the adjusted
        // name after this call.
        HBFolder.LocalModName(folder._contentPack.Name, ref folder._enchantCostItem);

        // Only Common items with a named cost item get an enchant cost; every other rarity gets a
        // quantity of zero and no trade item.
        if ((folder._enchantCostItem.Length == 0) || (item._itemRarity != ItemRarity.Common))
        {
            item._equipEnchantCost._setQuantity = 0;
            item._equipEnchantCost._scriptTradeItem = null; // ForgeJob cares about this
        }
        else if ((!EquipItemFolder.ItemMatcher<T>(folder, out var matchedItem)) || matchedItem is not ScriptableTradeItem tradeItem)
        {
            // An unmatched name, or a match that is not a trade item, falls back to the rock. The
            // quantity is at least 1, so amounts of 0 or below become 1.
            item._equipEnchantCost._setQuantity = Math.Max(folder._enchantCostAmount, 1);
            item._equipEnchantCost._scriptTradeItem = EquipItemFolder.Rock;
        }
        else
        {
            item._equipEnchantCost._setQuantity = Math.Max(folder._enchantCostAmount, 1);
            item._equipEnchantCost._scriptTradeItem = tradeItem;
        }

        item._equipSkillBonuses ??= [];
        item._equipWeaponTypeBonuses ??= [];
        item._equipConditionActivation ??= EquipItemFolder._nothingEquipCondition_Activation;

        // Holders are prepared only after all of the item's fields above have been set.
        foreach (var m in folder.Meshes.Values)
        {
            m.Prepare(item, folder);
        }

        foreach (var m in folder.ArmorRenders.Values)
        {
            m.Prepare(item, folder);
        }
    }

    private System.Collections.Generic.Dictionary<MeshTarg, MeshHolder> Meshes
    {
        get
        {
            if (_meshes == null)
            {
                _meshes = [];
                // Filled once from ItemClass and cached, so a later change to ItemClass does not
                // rebuild the slots.
                MeshHolder.SetMeshTargs(ItemClass, _meshes);
            }
            return _meshes;
        }
    }
    private System.Collections.Generic.Dictionary<MeshTarg, MeshHolder> _meshes = null;

    internal bool TryGetMesh(MeshTarg meshTarg, [NotNullWhen(true)] out Mesh mesh)
    {
        mesh = null;

        // A slot that does not exist for this item class returns false, with mesh left null.
        if (Meshes.TryGetValue(meshTarg, out var meshHolder))
        {
            return meshHolder.TryGetMesh(out mesh);
        }

        return false;
    }

    internal void AssignCustomMesh(MeshTarg meshTarg, Mesh mesh)
    {
        // A slot that does not exist for this item class is ignored without any message.
        if (Meshes.TryGetValue(meshTarg, out var meshHolder))
        {
            meshHolder.AssignCustomMesh(mesh);
        }
    }

    protected override void ReloadModelParts()
    {
        foreach (var meshHolder in Meshes.Values)
        {
            meshHolder.Reload();
        }

        foreach (var armorRender in ArmorRenders.Values)
        {
            armorRender.Reload();
        }
    }

    protected bool NoShoulderpads() => MeshHolder.NoShoulderpads(Meshes);

    private System.Collections.Generic.Dictionary<ArmorRenderTarg, ArmorRenderHolder> ArmorRenders
    {
        get
        {
            if (_armorRenders == null)
            {
                _armorRenders = [];
                // Built once from ItemClass like the mesh map, and likewise not rebuilt
                // afterwards.
                ArmorRenderHolder.SetArmorRenderTargs(ItemClass, _armorRenders);
            }
            return _armorRenders;
        }
    }
    private System.Collections.Generic.Dictionary<ArmorRenderTarg, ArmorRenderHolder> _armorRenders = null;

    internal bool TryGetArmorRender(ArmorRenderTarg armorRenderTarg, [NotNullWhen(true)] out ScriptableArmorRender armorRender)
    {
        armorRender = null;

        if (ArmorRenders.TryGetValue(armorRenderTarg, out var armorRenderHolder))
        {
            return armorRenderHolder.TryGetArmorRender(out armorRender);
        }

        return false;
    }

    /// <summary>
    /// Hands the current Item to every mesh holder, then to every armor-render holder, so each one
    /// can try its own assignment.
    /// </summary>
    internal override void AttemptModelAssign()
    {
        foreach (var meshHolder in Meshes.Values)
        {
            meshHolder.AttemptModelAssign(Item);
        }

        foreach (var armorRender in ArmorRenders.Values)
        {
            armorRender.AttemptModelAssign(Item);
        }
    }
}
