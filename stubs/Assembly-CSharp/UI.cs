// Stand-in for the game's item UI (Assembly-CSharp): listings, item prompt, tooltips, slots, quest tracker, enchanter.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class ListDataEntry : MonoBehaviour { }

public class ItemListDataEntry : ListDataEntry
{
    public ItemData _itemData;
    public ScriptableItem _scriptableItem;
    public Image _itemIcon;
    public string _quantityText = "", _tooltipText = "";

    /// <summary>Shows an inventory item: its icon and info.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_ItemData()
    {
        GameManager._current._cachedScriptableItems.TryGetValue(_itemData._itemName, out _scriptableItem);
        if (_scriptableItem) _itemIcon.sprite = _scriptableItem._itemIcon;
        Apply_ItemDataInfo();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_ItemDataInfo() => _quantityText = _itemData._quantity > 1 ? _itemData._quantity.ToString() : "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_VanityTooltip()
        => _tooltipText = _scriptableItem._itemName + "\nWear " + _scriptableItem._itemName + " as vanity.";
}

/// <summary>The inventory cell: listings, the item prompt and the preview model.</summary>
public class ItemMenuCell : MonoBehaviour
{
    public Player _mainPlayer;
    public Button _equipButton, _useButton, _dropButton, _cancelButton;
    public GameObject _promptWindow;
    public ItemListDataEntry _selectedItemListDataEntry;
    public bool _bufferCommandRequest;
    public readonly List<ListDataEntry> _listDataEntries = new();
    public Transform _listContainer, _raceModelDisplayContainer;
    public PlayerRaceModel[] _playerRaceModelDisplays = Array.Empty<PlayerRaceModel>();
    public PlayerRaceModel _setRaceModel;

    private void Awake() => Cell_OnAwake();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Cell_OnAwake()
    {
        _equipButton.onClick.AddListener(PromptButton_EquipItem);
        _equipButton.onClick.AddListener(Cancel_ItemPromptWindow);
        _useButton.onClick.AddListener(PromptButton_UseItem);
        _useButton.onClick.AddListener(Cancel_ItemPromptWindow);
        _dropButton.onClick.AddListener(PromptButton_DropItem);
        _dropButton.onClick.AddListener(Cancel_ItemPromptWindow);
        _cancelButton.onClick.AddListener(Cancel_ItemPromptWindow);
    }

    private void Start() => _promptWindow.SetActive(false);

    /// <summary>Lists the local player's held items.</summary>
    public void Refresh_ListDataEntries()
    {
        _mainPlayer = Player._mainPlayer;
        foreach (ListDataEntry e in _listDataEntries) Destroy(e.gameObject);
        _listDataEntries.Clear();
        foreach (ItemData data in _mainPlayer._pInventory._heldItems)
        {
            GameObject row = new("_itemListDataEntry");
            row.transform.SetParent(_listContainer, false);
            GameObject icon = new("_itemIcon");
            icon.transform.SetParent(row.transform, false);
            ItemListDataEntry entry = row.AddComponent<ItemListDataEntry>();
            entry._itemIcon = icon.AddComponent<Image>();
            entry._itemData = data;
            entry.Handle_ItemData();
            _listDataEntries.Add(entry);
        }
    }

    /// <summary>Opens the prompt for an item: equip, use or drop.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_ItemPromptWindow(ItemListDataEntry _listDataEntry)
    {
        _selectedItemListDataEntry = _listDataEntry;
        _promptWindow.SetActive(true);
        bool equipment = _listDataEntry._scriptableItem is ScriptableEquipment;
        _equipButton.gameObject.SetActive(equipment);
        _useButton.gameObject.SetActive(_listDataEntry._scriptableItem is ScriptableConsumable);
        _dropButton.gameObject.SetActive(true);
    }

    public void PromptButton_EquipItem() => _mainPlayer._pEquipment.Cmd_EquipItem(_selectedItemListDataEntry._itemData);
    public void PromptButton_UseItem() => _mainPlayer._pInventory.Cmd_UseConsumable(_selectedItemListDataEntry._itemData);
    public void PromptButton_DropItem() => _mainPlayer._pInventory.Cmd_DropItem(_selectedItemListDataEntry._itemData, 1);

    public void Cancel_ItemPromptWindow()
    {
        _promptWindow.SetActive(false);
        Refresh_ListDataEntries();
    }

    /// <summary>Shows the local player's looks and worn gear on the inventory preview model.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_RaceModelDisplayParams()
    {
        _mainPlayer = Player._mainPlayer;
        PlayerAppearanceStruct looks = Player._mainPlayer._pVisual._playerAppearanceStruct;
        _setRaceModel = Array.Find(_playerRaceModelDisplays, m => string.Equals(m._scriptablePlayerRace._raceName, looks._raceName, StringComparison.OrdinalIgnoreCase));
        foreach (PlayerRaceModel m in _playerRaceModelDisplays) m.gameObject.SetActive(m == _setRaceModel);
        if (!_setRaceModel) return;
        _setRaceModel._equipDisplay._pEquip = _mainPlayer._pEquipment;
        _setRaceModel._equipDisplay._displayBuffer++;
        PlayerAppearance_Profile profile = AppearanceConvert.ToProfile(looks);
        profile = _setRaceModel._scriptablePlayerRace.Init_ParamsCheck(profile);
        _setRaceModel.Apply_Profile(profile);
    }
}

public class ItemToolTip : MonoBehaviour
{
    public string _toolTipName = "", _toolTipSubText = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_ItemStats(ScriptableItem _scriptItem)
    {
        _toolTipName = _scriptItem._itemName;
        _toolTipSubText = _scriptItem._itemDescription + "\nSell " + _scriptItem._itemName + " for " + _scriptItem._vendorCost + " Crowns.";
    }
}

public class EquipToolTip : MonoBehaviour
{
    public ScriptableEquipment _scriptEquip;
    public string _toolTipName = "", _toolTipStats = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        if (_scriptEquip) _toolTipName = _scriptEquip._itemName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_EquipStats(ScriptableEquipment _scriptEquipment)
    {
        _scriptEquip = _scriptEquipment;
        _toolTipStats = _scriptEquipment._itemName + " (Lv " + _scriptEquipment._equipmentLevel + ", " + _scriptEquipment._itemRarity + ")";
    }
}

public class SkillToolTip : MonoBehaviour
{
    public string _toolTipSubText = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_SkillStats(ScriptableSkill _scriptSkill, ScriptableItem _skillScroll)
        => _toolTipSubText = _scriptSkill.name + (_skillScroll ? "\nLearned from " + _skillScroll._itemName + "." : "");
}

public class EquipUISlot : MonoBehaviour
{
    public ScriptableEquipment _equippedItem;
    public string _slotToolTip = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_EquipSlotTooltip()
        => _slotToolTip = _equippedItem ? _equippedItem._itemName : "Empty";
}

public class QuestTrackElement : MonoBehaviour
{
    public ScriptableQuest _scriptQuest;
    public string _questTrackText = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update_QuestTrackElement()
    {
        int count = Player._mainPlayer._pInventory.Count_Item(_scriptQuest._questItem);
        _questTrackText = _scriptQuest._questName + ": " + _scriptQuest._questItem._itemName + " " + count + "/" + _scriptQuest._questItemAmount;
    }
}

/// <summary>Rerolls an equipment's stats for its enchant cost.</summary>
public class EnchanterManager : MonoBehaviour
{
    public ScriptableEquipment _enchantItem;
    public Image _tradeItemPriceIcon;
    public string _enchantCostText = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_EnchanterBehavior()
    {
        if (!_enchantItem || _enchantItem._equipEnchantCost?._scriptTradeItem == null) return;
        ItemCost cost = _enchantItem._equipEnchantCost;
        _tradeItemPriceIcon.sprite = cost._scriptTradeItem._itemIcon;
        _enchantCostText = cost._setQuantity + " x " + cost._scriptTradeItem._itemName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_StoneEnchant(ScriptableEquipment _scriptEquip)
    {
        ItemCost cost = _scriptEquip._equipEnchantCost;
        if (cost?._scriptTradeItem && !Player._mainPlayer._pInventory.Remove_Item(GameManager.Locate_ItemKey(cost._scriptTradeItem), cost._setQuantity)) return;
        _scriptEquip._statBonusPercent = UnityEngine.Random.Range(0f, 1f);
        Player._mainPlayer._chatBehaviour.Init_GameLogicMessage("Enchanted " + _scriptEquip._itemName + ".");
    }
}
