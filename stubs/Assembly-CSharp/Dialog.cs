// Stand-in for the game's NPC dialogs and shops (Assembly-CSharp): triggers, the dialog window, NPCs and the shop window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class NetNPC : NetworkBehaviour
{
    public DialogTrigger _dialogTrigger;
    public readonly List<ShopkeepItem> _vendorItems = new();

    /// <summary>Restocks from the open shopkeep one frame after the listing was cleared.</summary>
    public IEnumerator Reset_ListingAfterClear()
    {
        yield return null;
        _vendorItems.Clear();
        foreach (ShopkeepItemTable table in ShopkeepManager._current._scriptShopkeep._shopkeepItemTables)
            if (table._shopkeepItems != null) _vendorItems.AddRange(table._shopkeepItems);
        ShopkeepManager._current.Refresh_ShopkeepListings();
    }
}

public class DialogTrigger : MonoBehaviour
{
    public ScriptableDialogData _scriptDialogData;
    public DialogBranch _localDialogBranch;
    public bool _triggerActive;
    public MeshRenderer _nameTagRenderer, _subNameTagRenderer;
    public AudioSource _voxAsrc;
    public DialogManager _dialogManager;
    public ScriptableMapData _worldPortalMapData;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() => _dialogManager = DialogManager._current;

    private void Update() => Handle_NametagDistance();

    /// <summary>Shows the NPC's name tags while the local player is near.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_NametagDistance()
    {
        bool near = Player._mainPlayer && Vector3.Distance(transform.position, Player._mainPlayer.transform.position) < 20.5f;
        if (_nameTagRenderer) _nameTagRenderer.enabled = near;
        if (_subNameTagRenderer) _subNameTagRenderer.enabled = near;
    }

    public void BeginDialog(ScriptableDialogData _dialogData)
    {
        _triggerActive = true;
        DialogManager._current._scriptableDialog = _dialogData;
        DialogBranch branch = _localDialogBranch ?? (_dialogData._introductionBranches?.Length > 0 ? _dialogData._introductionBranches[0] : _dialogData._dialogBranches[0]);
        DialogManager._current.Start_Dialog(branch, this);
    }
}

public class DialogManager : MonoBehaviour
{
    public static DialogManager _current;
    public bool _isDialogEnabled, _canSkipPress = true;
    public ScriptableDialogData _scriptableDialog;
    public Dialog _currentDialog;
    public DialogUIPrompt _currentDialogUIPrompt;
    public DialogTrigger _currentTrigger;
    public NetNPC _cachedNpc;
    public Text _dialogTextField;
    public Button[] _selectionButtons = Array.Empty<Button>();

    private void Awake() => _current = this;

    /// <summary>Opens the dialog window on a branch's first dialog.</summary>
    public void Start_Dialog(DialogBranch _dialogBranch, DialogTrigger _dialogTrigger)
    {
        _isDialogEnabled = true;
        _currentTrigger = _dialogTrigger;
        _cachedNpc = _dialogTrigger ? _dialogTrigger.GetComponentInParent<NetNPC>() : null;
        _currentDialog = _dialogBranch.dialogs[0];
        _currentDialogUIPrompt = _currentDialog._dialogUI;
        _dialogTextField.text = _currentDialog._dialogInput;
        if (Player._mainPlayer) Player._mainPlayer._inUI = true;
        switch (_currentDialogUIPrompt)
        {
            case DialogUIPrompt.Shop when _cachedNpc && _scriptableDialog._scriptableShopkeep:
                ShopkeepManager._current.Init_Shopkeep(_cachedNpc, _scriptableDialog._scriptableShopkeep);
                break;
            case DialogUIPrompt._selection when VanityMirrorManager._current:
                VanityMirrorManager._current.Open_VanityMirror();
                break;
        }
        Complete_Dialog();
    }

    /// <summary>The dialog's text is shown in full: its selections become buttons.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Complete_Dialog()
    {
        DialogSelection[] selections = _currentDialog._dialogSelections;
        for (int i = 0; i < _selectionButtons.Length; i++)
        {
            Button button = _selectionButtons[i];
            button.onClick.RemoveAllListeners();
            button.gameObject.SetActive(i < selections.Length);
            if (i >= selections.Length) continue;
            button.GetComponentInChildren<Text>().text = selections[i]._selectionCaption;
            int index = selections[i]._setDialogIndex;
            button.onClick.AddListener(() => Select_Dialog(index));
        }
    }

    private void Select_Dialog(int _branchIndex)
    {
        if (_branchIndex < 0 || _branchIndex >= _scriptableDialog._dialogBranches.Length) End_Dialog();
        else Start_Dialog(_scriptableDialog._dialogBranches[_branchIndex], _currentTrigger);
    }

    public void End_Dialog()
    {
        _isDialogEnabled = false;
        if (_currentTrigger) _currentTrigger._triggerActive = false;
        if (ShopkeepManager._current) ShopkeepManager._current._isOpen = false;
        if (VanityMirrorManager._current) VanityMirrorManager._current.Close_VanityMirror();
        if (Player._mainPlayer) Player._mainPlayer._inUI = false;
        foreach (Button b in _selectionButtons) b.gameObject.SetActive(false);
    }
}

/// <summary>The shop window: tabs of the NPC's vendor items.</summary>
public class ShopkeepManager : MonoBehaviour
{
    public static ShopkeepManager _current;
    public bool _isOpen;
    public NetNPC _shopKeepNPC;
    public ScriptableShopkeep _scriptShopkeep;
    public ShopTab _currentShopTab;
    public int _foundGearItems, _foundConsumableItems, _foundTradeItems;
    public readonly List<ShopListDataEntry> _listDataEntries = new();
    public Transform _listingContainer;
    public GameObject[] _tabButtons = Array.Empty<GameObject>();

    private void Awake() => _current = this;

    public void Init_Shopkeep(NetNPC _npc, ScriptableShopkeep _shopkeep)
    {
        _isOpen = true;
        _shopKeepNPC = _npc;
        _scriptShopkeep = _shopkeep;
        _npc._vendorItems.Clear();
        StartCoroutine(_npc.Reset_ListingAfterClear());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_Tab(ShopTab _setTab)
    {
        _currentShopTab = _setTab;
        Refresh_ShopkeepListings();
    }

    /// <summary>Lists the vendor items of the current tab.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Refresh_ShopkeepListings()
    {
        foreach (ShopListDataEntry e in _listDataEntries) Destroy(e.gameObject);
        _listDataEntries.Clear();
        _foundGearItems = _foundConsumableItems = _foundTradeItems = 0;
        foreach (ShopkeepItem item in _shopKeepNPC._vendorItems)
        {
            if (!item._scriptItem) continue;
            ShopTab tab = item._scriptItem._itemType switch { ItemType.Gear => ShopTab.Gear, ItemType.Consumable => ShopTab.Consumables, _ => ShopTab.Trade };
            if (tab == ShopTab.Gear) _foundGearItems++; else if (tab == ShopTab.Consumables) _foundConsumableItems++; else _foundTradeItems++;
            if (tab == _currentShopTab) _listDataEntries.Add(ShopListDataEntry.Create(_listingContainer, _shopKeepNPC, item));
        }
        Handle_TabDisplay();
    }

    /// <summary>Shows only the tabs that have items.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_TabDisplay()
    {
        int[] found = { _foundGearItems, _foundConsumableItems, _foundTradeItems };
        for (int i = 0; i < _tabButtons.Length && i < found.Length; i++) _tabButtons[i].SetActive(found[i] > 0);
    }

    /// <summary>Whether the player has the coin for an item; prompts when not.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Can_AffordPurchase(ScriptableItem _scriptItem, int _price)
    {
        if (Player._mainPlayer._pInventory._heldCurrency >= _price) return true;
        ErrorPromptTextManager.current.Init_ErrorPrompt("Not enough Crowns for " + _scriptItem._itemName + ".");
        return false;
    }

    public void Purchase_Item(ShopListDataEntry _entry)
    {
        int price = _entry._scriptableItem._vendorCost;
        if (Can_AffordPurchase(_entry._scriptableItem, price))
            Player._mainPlayer._pInventory.Init_PurchaseItem(new ItemData { _itemName = _entry._itemNameTag, _quantity = 1 }, _entry._scriptableItem, price);
    }
}

public class ShopListDataEntry : MonoBehaviour
{
    public NetNPC _shopkeepNPC;
    public ScriptableItem _scriptableItem;
    public string _itemNameTag;
    public Image _priceIcon;
    public Text _priceText;

    public static ShopListDataEntry Create(Transform _container, NetNPC _npc, ShopkeepItem _item)
    {
        GameObject row = new("_shopListDataEntry");
        row.transform.SetParent(_container, false);
        ShopListDataEntry entry = row.AddComponent<ShopListDataEntry>();
        GameObject price = new("_priceDisplay");
        price.transform.SetParent(row.transform, false);
        entry._priceText = price.AddComponent<Text>();
        GameObject icon = new("_priceIcon");
        icon.transform.SetParent(price.transform, false);
        entry._priceIcon = icon.AddComponent<Image>();
        entry._shopkeepNPC = _npc;
        entry._scriptableItem = _item._scriptItem;
        entry._itemNameTag = _item._itemNameTag;
        return entry;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        if (_scriptableItem) _priceText.text = _scriptableItem._vendorCost.ToString();
    }
}
