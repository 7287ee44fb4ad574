// Stand-in for the game's items in play (Assembly-CSharp): inventory, equipment, professions, quests, dropped items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;

public class PlayerInventory : NetworkBehaviour
{
    public Player _player;
    public readonly List<ItemData> _heldItems = new();
    public int _heldCurrency;

    private void Awake() => _player = GetComponent<Player>();

    private static ScriptableItem Find(ItemData data)
        => GameManager._current._cachedScriptableItems.TryGetValue(data._itemName, out ScriptableItem item) ? item : null;

    /// <summary>Puts an item into the inventory, stacking where it can.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Add_Item(ItemData _itemData, bool _notifyPlayer)
    {
        ScriptableItem item = Find(_itemData);
        if (!item) return;
        ItemData stack = _heldItems.Find(d => d._itemName == _itemData._itemName && d._quantity < item._maxStackAmount);
        if (stack != null) stack._quantity += _itemData._quantity;
        else _heldItems.Add(new ItemData { _itemName = _itemData._itemName, _quantity = _itemData._quantity, _maxQuantity = item._maxStackAmount });
        if (_notifyPlayer) _player._chatBehaviour.Init_GameLogicMessage(string.Format("Obtained {0} (x{1}).", item._itemName, _itemData._quantity));
    }

    /// <summary>Takes a number of an item out of the inventory; false when it isn't held.</summary>
    public bool Remove_Item(string _itemName, int _quantity)
    {
        ItemData stack = _heldItems.Find(d => d._itemName == _itemName);
        if (stack == null) return false;
        if ((stack._quantity -= _quantity) <= 0) _heldItems.Remove(stack);
        return true;
    }

    public int Count_Item(ScriptableItem _item)
    {
        int n = 0;
        foreach (ItemData d in _heldItems) if (Find(d) == _item) n += d._quantity;
        return n;
    }

    /// <summary>Uses a consumable from the inventory.</summary>
    public void Cmd_UseConsumable(ItemData _itemData)
    {
        if (Find(_itemData) is not ScriptableConsumable item || !item.CanUseConsumable(true)) return;
        item.Use_Consumable(_player._statusEntity);
        if (!item._unperishable) Init_RemoveConsumableItemData(_itemData);
        Spawn_ConsumableObject(_itemData._itemName, transform.position);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_RemoveConsumableItemData(ItemData _itemData) => Remove_Item(_itemData._itemName, 1);

    /// <summary>Shows a consumable's use effect at a place.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Spawn_ConsumableObject(string _consumableTag, Vector3 _spawnPosition)
    {
        if (GameManager._current._cachedScriptableItems.TryGetValue(_consumableTag, out ScriptableItem item)
            && item is ScriptableConsumable c && c._consumableObject)
            Instantiate(c._consumableObject, _spawnPosition, Quaternion.identity).SetActive(true);
    }

    /// <summary>Buys an item for a price.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_PurchaseItem(ItemData _itemData, ScriptableItem _scriptItem, int _price)
    {
        if (_heldCurrency < _price) return;
        _heldCurrency -= _price;
        Add_Item(_itemData, false);
        _player._chatBehaviour.Init_GameLogicMessage("Purchased " + _scriptItem._itemName + ".");
    }

    /// <summary>
    /// Runs the command body at once on this instance. A Mirror command would instead be sent to
    /// the server and run there.
    /// </summary>
    public void Cmd_DropItem(ItemData _itemData, int _quantity) => UserCode_Cmd_DropItem__ItemData__Int32(_itemData, _quantity);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UserCode_Cmd_DropItem__ItemData__Int32(ItemData _itemData, int _quantity)
    {
        ScriptableItem item = Find(_itemData);
        if (!item || !Remove_Item(_itemData._itemName, _quantity)) return;
        if (item._destroyOnDrop)
        {
            Init_VanishMessage(_itemData);
            return;
        }
        GameManager._current.Client_SpawnLocalItemObject(new ItemData { _itemName = _itemData._itemName, _quantity = _quantity }, netIdentity, transform.position, 0, null, true);
        _player._chatBehaviour.Init_GameLogicMessage(string.Format("Dropped {0} (x{1}).", _itemData._itemName, _quantity));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_VanishMessage(ItemData _itemData)
        => _player._chatBehaviour.Init_GameLogicMessage("The " + _itemData._itemName + " vanished.");

    /// <summary>
    /// Runs the command body at once on this instance. A Mirror command would instead be sent to
    /// the server and run there.
    /// </summary>
    public void Cmd_SellItem(NetworkIdentity _shopkeep, ItemData _itemData, int _quantity)
        => UserCode_Cmd_SellItem__NetworkIdentity__ItemData__Int32(_shopkeep, _itemData, _quantity);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UserCode_Cmd_SellItem__NetworkIdentity__ItemData__Int32(NetworkIdentity _shopkeep, ItemData _itemData, int _quantity)
    {
        ScriptableItem item = Find(_itemData);
        if (!item || !Remove_Item(_itemData._itemName, _quantity)) return;
        _heldCurrency += item._vendorCost * _quantity;
        _player._chatBehaviour.Target_GameLogicMessage("Sold " + item._itemName + " for " + item._vendorCost * _quantity + " Crowns.");
    }
}

public class PlayerEquipment : NetworkBehaviour
{
    public Player _player;
    public PlayerVisual _pVisual;
    public bool _setToDisplay;
    internal int _displayRequests; // display requests taken from _setToDisplay, so that every display of this equipment sees each
    public ScriptableHelm _helm;
    public ScriptableCape _cape;
    public ScriptableChestpiece _chestpiece;
    public ScriptableLeggings _leggings;
    public ScriptableRing _ring;
    public ScriptableWeapon _weapon, _altWeapon;
    public ScriptableShield _shield;
    public EquipSyncStruct _vanityStruct;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();
    }

    /// <summary>Equips an item from the inventory on the next frame.</summary>
    public void Cmd_EquipItem(ItemData _itemData)
    {
        if (GameManager._current._cachedScriptableItems.TryGetValue(_itemData._itemName, out ScriptableItem item) && item is ScriptableEquipment equip)
            StartCoroutine(Init_Equip(_itemData, equip));
    }

    public IEnumerator Init_Equip(ItemData _itemData, ScriptableEquipment _scriptEquip)
    {
        yield return null;
        if (Get_Slot(_scriptEquip) == _scriptEquip)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt(_scriptEquip._itemName + " is already equipped.");
            yield break;
        }
        Set_Slot(_scriptEquip);
        _player._pInventory.Remove_Item(GameManager.Locate_ItemKey(_scriptEquip), 1);
        _player._chatBehaviour.Init_GameLogicMessage("Equipped " + _itemData._itemName + ".");
        Init_SendEquipStruct();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_UnEquipItem(ItemData _itemData)
    {
        if (!GameManager._current._cachedScriptableItems.TryGetValue(_itemData._itemName, out ScriptableItem item)
            || item is not ScriptableEquipment equip || Get_Slot(equip) != equip) return;
        Clear_Slot(equip);
        _player._pInventory.Add_Item(new ItemData { _itemName = GameManager.Locate_ItemKey(equip) }, false);
        _player._chatBehaviour.Init_GameLogicMessage("Unequipped " + _itemData._itemName + ".");
        Init_SendEquipStruct();
    }

    private ScriptableEquipment Get_Slot(ScriptableEquipment e) => e switch
    {
        ScriptableHelm => _helm, ScriptableCape => _cape, ScriptableChestpiece => _chestpiece, ScriptableLeggings => _leggings,
        ScriptableRing => _ring, ScriptableWeapon => _weapon, ScriptableShield => _shield, _ => null,
    };

    private void Set_Slot(ScriptableEquipment e)
    {
        switch (e)
        {
            case ScriptableHelm h: _helm = h; break;
            case ScriptableCape c: _cape = c; break;
            case ScriptableChestpiece c: _chestpiece = c; break;
            case ScriptableLeggings l: _leggings = l; break;
            case ScriptableRing r: _ring = r; break;
            case ScriptableWeapon w: _weapon = w; _player._pCombat._equippedWeapon = w; break;
            case ScriptableShield s: _shield = s; break;
        }
    }

    private void Clear_Slot(ScriptableEquipment e)
    {
        switch (e)
        {
            case ScriptableHelm: _helm = null; break;
            case ScriptableCape: _cape = null; break;
            case ScriptableChestpiece: _chestpiece = null; break;
            case ScriptableLeggings: _leggings = null; break;
            case ScriptableRing: _ring = null; break;
            case ScriptableWeapon: _weapon = null; _player._pCombat._equippedWeapon = null; break;
            case ScriptableShield: _shield = null; break;
        }
    }

    /// <summary>Sends the worn gear to everyone.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_SendEquipStruct()
    {
        EquipSyncStruct s = new()
        {
            _helmTag = _helm ? GameManager.Locate_ItemKey(_helm) : "", _capeTag = _cape ? GameManager.Locate_ItemKey(_cape) : "", _chestTag = _chestpiece ? GameManager.Locate_ItemKey(_chestpiece) : "",
            _leggingTag = _leggings ? GameManager.Locate_ItemKey(_leggings) : "", _ringTag = _ring ? GameManager.Locate_ItemKey(_ring) : "", _weaponTag = _weapon ? GameManager.Locate_ItemKey(_weapon) : "",
            _shieldTag = _shield ? GameManager.Locate_ItemKey(_shield) : "",
        };
        // Applies the struct here by calling the command body directly, so nothing goes over the
        // network. A Mirror command would be sent to the server instead.
        UserCode_Cmd_SyncEquipStruct__EquipSyncStruct__EquipSfx(s, EquipSfx.Equip);
    }

    /// <summary>Wears the gear the tags name and shows it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UserCode_Cmd_SyncEquipStruct__EquipSyncStruct__EquipSfx(EquipSyncStruct _equipStruct, EquipSfx _equipSfx)
    {
        _helm = Locate<ScriptableHelm>(_equipStruct._helmTag);
        _cape = Locate<ScriptableCape>(_equipStruct._capeTag);
        _chestpiece = Locate<ScriptableChestpiece>(_equipStruct._chestTag);
        _leggings = Locate<ScriptableLeggings>(_equipStruct._leggingTag);
        _ring = Locate<ScriptableRing>(_equipStruct._ringTag);
        _weapon = _player._pCombat._equippedWeapon = Locate<ScriptableWeapon>(_equipStruct._weaponTag);
        _shield = Locate<ScriptableShield>(_equipStruct._shieldTag);
        _setToDisplay = true;
    }

    public static T Locate<T>(string tag) where T : ScriptableItem
        => !string.IsNullOrEmpty(tag) && GameManager._current._cachedScriptableItems.TryGetValue(tag, out ScriptableItem item) ? item as T : null;

    /// <summary>Sends the character file's vanity gear to everyone.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_SendVanityStruct()
    {
        ItemVanityStruct v = ProfileDataManager._current._characterFile._vanityStruct;
        // Applies the struct here by calling the command body directly, so nothing goes over the
        // network. A Mirror command would be sent to the server instead.
        UserCode_Cmd_SyncVanityStruct__EquipSyncStruct(new EquipSyncStruct
        {
            _helmTag = v._helmTag, _capeTag = v._capeTag, _chestTag = v._chestTag, _leggingTag = v._leggingTag,
            _ringTag = v._ringTag, _weaponTag = v._weaponTag, _shieldTag = v._shieldTag,
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UserCode_Cmd_SyncVanityStruct__EquipSyncStruct(EquipSyncStruct _vanityStruct)
    {
        this._vanityStruct = _vanityStruct;
        _setToDisplay = true;
    }
}

public class PlayerProfession : NetworkBehaviour
{
    public Player _player;

    private void Awake() => _player = GetComponent<Player>();

    /// <summary>Gives the resource a gathering node yielded.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_FetchProfessionResource(ScriptableItem _resourceItem, int _quantity)
    {
        _player._pInventory.Add_Item(new ItemData { _itemName = GameManager.Locate_ItemKey(_resourceItem), _quantity = _quantity }, false);
        _player._chatBehaviour.Init_GameLogicMessage("Gathered " + _resourceItem._itemName + " (x" + _quantity + ").");
    }
}

public class PlayerQuesting : NetworkBehaviour
{
    public Player _player;
    public readonly List<ScriptableQuest> _questProgressData = new();

    private void Awake() => _player = GetComponent<Player>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Accept_Quest(ScriptableQuest _scriptQuest)
    {
        _questProgressData.Add(_scriptQuest);
        _player._chatBehaviour.Init_GameLogicMessage("Quest accepted: bring " + _scriptQuest._questItemAmount + " " + _scriptQuest._questItem._itemName + ".");
    }

    /// <summary>Reports each accepted quest's item count.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Iterate_ScriptableQuests()
    {
        foreach (ScriptableQuest quest in _questProgressData)
        {
            int count = Iterate_QuestItemRequirement(quest);
            _player._chatBehaviour.Init_GameLogicMessage(string.Format("{0}: {1}", quest._questItem._itemName, count + "/" + quest._questItemAmount));
        }
    }

    /// <summary>Counts a quest's items held; announces when there are enough.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Iterate_QuestItemRequirement(ScriptableQuest _scriptQuest)
    {
        int count = _player._pInventory.Count_Item(_scriptQuest._questItem);
        if (count >= _scriptQuest._questItemAmount)
            _player._chatBehaviour.Init_GameLogicMessage("Collected enough " + _scriptQuest._questItem._itemName + "!");
        return count;
    }
}

/// <summary>An item lying in the world until picked up or timed out.</summary>
public class ItemObject : MonoBehaviour
{
    public ScriptableItem _foundItem;
    public ItemData _itemData;
    public float _currentDestroyObjectTimer = 120f;

    private void Update()
    {
        if ((_currentDestroyObjectTimer -= Time.deltaTime) <= 0f) Destroy(gameObject);
    }
}

public class ItemObjectVisual : MonoBehaviour
{
    public ItemObject _itemObject;
    public string _nameTagText = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_ItemObjectVisual()
    {
        _itemObject = GetComponent<ItemObject>();
        Apply_ItemVisual();
    }

    /// <summary>Labels the dropped item with its name.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply_ItemVisual()
    {
        if (_itemObject._foundItem) _nameTagText = _itemObject._foundItem._itemName + " x" + _itemObject._itemData._quantity;
    }
}
