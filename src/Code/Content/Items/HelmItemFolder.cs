/*
 * Turns item folders from content packs into game item assets. Setup ties a folder to its pack and
 * a file watcher. LoadJsonProperties reads the param file. Init then queues a placeholder icon on
 * the main thread, runs the subclass ItemSetup, which copies folder fields onto the ScriptableItem
 * and registers it in the game's item cache, and then adds the folder to the pack. A static map
 * from item instance ID back to the folder serves later name, sprite and asset lookups.
 * HelmItemFolder adds helm fields and an extra mesh texture, and VanillaItemFolder wraps an
 * existing game item with no param file.
 */
using System.Diagnostics.CodeAnalysis;
using Homebrewery.Code.Component;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using UnityEngine;
using LogType = UnityEngine.LogType;
using static UnityEngine.Object;
using static UnityEngine.ScriptableObject;

namespace Homebrewery.Code.Content.Items;

internal sealed class HelmItemFolder : ArmorItemFolder<ScriptableHelm>
{
    /// <summary>
    /// Static, so every helm folder starts its _meshExtraScale from the same value.
    /// </summary>
    private static readonly Vector3 _defaultMeshExtraScale = new(0.008f, 0.01f, 0.008f);
    /// <summary>
    /// Both spin vectors are clamped to -120..120 per axis in ItemProperties, and the clamped
    /// result is written back here.
    /// </summary>
    [SerializeField] internal Vector3 _spin = Vector3.zeroVector;
    [SerializeField] internal Vector3 _spinExtra = Vector3.zeroVector;
    /// <summary>
    /// SetTexture2Ds empties this and _helmOverrideMesh when no armor texture loads.
    /// </summary>
    [SerializeField] internal string _helmRender = string.Empty;
    [SerializeField] internal string _helmOverrideMesh = string.Empty;
    /// <summary>
    /// SetTexture2Ds empties this and _meshExtraArmorRender when no MeshExtra texture loads.
    /// </summary>
    [SerializeField] internal string _meshExtra = string.Empty;
    [SerializeField] internal string _meshExtraArmorRender = string.Empty;
    [SerializeField] internal Vector3 _meshExtraPosition = Vector3.zeroVector;
    [SerializeField] internal Vector3 _meshExtraRotation = Vector3.zeroVector;
    [SerializeField] internal Vector3 _meshExtraScale = _defaultMeshExtraScale;
    [SerializeField] internal string _textureExtra = string.Empty;
    [SerializeField] internal bool _useHelmHairDisplay;
    [SerializeField] internal bool _isFullHelm;
    [SerializeField] internal bool _hideEars;
    [SerializeField] internal bool _hideMisc;
    /// <summary>
    /// Clamped to 0..100 when copied onto the item; the folder keeps the raw value.
    /// </summary>
    [SerializeField] internal float _blendHelmValue;
    [SerializeField] internal bool _noFlip;
    [SerializeField] internal bool _hideHair;
    /// <summary>
    /// GetTextureString maps each of these three targets to its texture-name field.
    /// </summary>
    protected override TexTarg[] _texTargs { get; } = { TexTarg.Icon, TexTarg.Armor, TexTarg.MeshExtra };
    
    /// <summary>
    /// Set by SetTexture2Ds from the MeshExtra texture file, and null when that file is missing or
    /// fails to yield a texture.
    /// </summary>
    private Texture2D? _texture2DExtra;
    /// <summary>
    /// Applies the configured extra-mesh placement. Rotation is in Euler degrees, so (0, 90, 0)
    /// turns the mesh a quarter turn about y.
    /// </summary>
    internal void FilterTransforms(Transform transform)
    {
        transform.SetLocalPositionAndRotation(_meshExtraPosition, Quaternion.Euler(_meshExtraRotation));
        transform.localScale = _meshExtraScale;
    }

    /// <summary>
    /// The null pattern gives the compiler its not-null flow, and Unity's bool conversion also
    /// rejects a texture that was destroyed. So true means a live texture.
    /// </summary>
    internal bool TryGetTexture([NotNullWhen(true)] out Texture2D? texture2D)
    {
        texture2D = _texture2DExtra;
        return texture2D is not null && texture2D;
    }

    /// <summary>
    /// Only the three targets listed in _texTargs are valid here; any other throws.
    /// </summary>
    protected override string GetTextureString(TexTarg texTarg) => texTarg switch
    {
        TexTarg.Icon => _iconTexture,
        TexTarg.Armor => _armorTexture,
        TexTarg.MeshExtra => _textureExtra,
        _ => throw new InvalidOperationException("TextureString target invalid!")
    };

    private void SetTexture2Ds()
    {
        // The null-conditional call with == true turns both a missing file and a failed
        // TryGetTexture into a null texture.
        Item._armorTexture = TextureFiles[TexTarg.Armor]?.TryGetTexture(out Texture2D texture2D) == true ? texture2D : null;
        // Unity's bool conversion is false for both null and destroyed textures, so either case
        // clears the names tied to that texture.
        if (!Item._armorTexture)
        {
            _helmRender = string.Empty;
            _helmOverrideMesh = string.Empty;
        }
        _texture2DExtra = TextureFiles[TexTarg.MeshExtra]?.TryGetTexture(out Texture2D texture2DExtra) == true ? texture2DExtra : null;
        if (!_texture2DExtra)
        {
            _meshExtra = string.Empty;
            _meshExtraArmorRender = string.Empty;
        }
    }

    /// <summary>
    /// The textures are resolved first. ItemProperties must run before AddToCached because it
    /// builds item._itemName and records the folder's instance ID, which AddToCached uses as its
    /// keys.
    /// </summary>
    protected override void ItemSetup()
    {
        SetTexture2Ds();
        ItemProperties(this, Item);
        AddToCached(this, Item);
    }

    private static void ItemProperties(HelmItemFolder folder, ScriptableHelm item)
    {
        ScriptableItemProperties(folder, item);
        item._itemSortTag = SortTag.HELM;
        ScriptableEquipmentProperties(folder, item);
        ScriptableArmorProperties(folder, item);

        // For example, 150 becomes 100 and -5 becomes 0.
        item._blendHelmValue = Mathf.Clamp(folder._blendHelmValue, 0f, 100f);
        
        item._useHelmHairDisplay = folder._useHelmHairDisplay;
        item._isFullHelm = folder._isFullHelm;
        item._hideEars = folder._hideEars;
        item._hideMisc = folder._hideMisc;
        
        // For example, (200, -300, 10) becomes (120, -120, 10).
        folder._spin = new Vector3(Mathf.Clamp(folder._spin.x, -120f, 120f), Mathf.Clamp(folder._spin.y, -120f, 120f), Mathf.Clamp(folder._spin.z, -120f, 120f));
        folder._spinExtra = new Vector3(Mathf.Clamp(folder._spinExtra.x, -120f, 120f), Mathf.Clamp(folder._spinExtra.y, -120f, 120f), Mathf.Clamp(folder._spinExtra.z, -120f, 120f));

        // Called last, after every field above has been copied.
        item.Set_ItemValue();
    }
}

/// <summary>
/// Base for all item folders. The static Dictionary and _dropItemTimers are shared by every
/// subclass and keyed by item instance ID.
/// </summary>
internal abstract class ItemFolder : ItemPartBaseFolder
{
    /// <summary>
    /// Zero until ScriptableItemProperties first runs, when it captures the item's instance ID.
    /// That ID is the key into Dictionary and _dropItemTimers.
    /// </summary>
    private int _instanceID;
    protected Sprite? IconSprite;
    [SerializeField] internal int sortindex;
    /// <summary>
    /// Recorded when JokerSprite first loads. The icon code treats a negative instance ID as a
    /// sprite it created and may destroy, except when it matches this one.
    /// </summary>
    private static int _jokerSpriteID;
    protected bool AddedToCached;
    [SerializeField] internal string _iconTexture = string.Empty;
    /// <summary>
    /// One element holding the enum's default value.
    /// </summary>
    protected override TexTarg[] _texTargs { get; } = new TexTarg[1];
    [SerializeField] internal string _itemName = "HB_ITEM";
    /// <summary>
    /// Built in ScriptableItemProperties from _itemName with markup tags removed, and used by
    /// TryGetItemCleanName.
    /// </summary>
    private string _displayName = string.Empty;
    [SerializeField] internal string _nameColor = string.Empty;
    [SerializeField] internal string _itemDescription = string.Empty;
    /// <summary>
    /// Filled only by AddToCached, after the item is accepted into the game cache.
    /// </summary>
    protected static readonly Dictionary<int, ItemFolder> Dictionary = new();
    [SerializeField] internal bool secretitem;
    /// <summary>
    /// -1 means no timer. Any other value is copied into _dropItemTimers under the item's instance
    /// ID.
    /// </summary>
    [SerializeField] internal float dropitemtime = -1f;
    [SerializeField] internal bool _destroyOnDrop;
    internal readonly ShopkeepItem _shopkeepItem = new();
    internal static readonly Dictionary<int, float> _dropItemTimers = new();

    protected abstract void SetNewIconSprite();
    protected abstract void SetJokerIconSprite();

    /// <summary>
    /// When TheWatcher returns null, no change handler is attached. The same instance is returned
    /// so the call can be chained.
    /// </summary>
    internal static ItemFolder Setup(ItemFolder itemFolder, ContentPack contentPack, DirectoryInfo directoryInfo)
    {
        itemFolder._contentPack = contentPack;
        itemFolder._directoryInfo = directoryInfo;
        itemFolder.FileSystemWatcher = TheWatcher(directoryInfo);
        if (itemFolder.FileSystemWatcher != null)
        {
            itemFolder.FileSystemWatcher.Changed += itemFolder.FileChanged;
        }
        return itemFolder;
    }

    protected override void GetParamFile() => ParamFile.GetParamFile(_directoryInfo, _contentPack, ref Param, true);

    /// <summary>
    /// Either failure writes a red error text into the description, which is later copied onto the
    /// item, and sets NoParam. Init and AddToCached both stop early when NoParam is set.
    /// </summary>
    internal override async Task LoadJsonProperties()
    {
        if (Param?._fileInfo.Exists != true)
        {
            _itemDescription = "<color=red>Could not find param file in " + _directoryInfo.Name + "!</color>";
            NoParam = true;
            return;
        }
        if (!await ParamFile.LoadJsonProperties(Param, _directoryInfo, this))
        {
            _itemDescription = "<color=red>" + _directoryInfo.Name + " - Exception! Check BepInEx console!</color>";
            NoParam = true;
        }
    }

    protected override string GetTextureString(TexTarg texTarg) => texTarg switch
    {
        TexTarg.Icon => _iconTexture,
        _ => throw new InvalidOperationException("TextureString target invalid!")
    };

    /// <summary>
    /// Icon loading is started but not awaited, so _loaded reflects the file's state at this
    /// moment. While the file is unloaded the result is _notPNG, so an unloaded PNG gives false.
    /// Every other path assigns the sprite to the item and returns true.
    /// </summary>
    internal bool IconSpriteRoutine()
    {
        if (IconSprite)
        {
            int instanceId = IconSprite.GetInstanceID();
            // An ID of zero or more, or the joker's ID, marks a sprite this code must not destroy.
            bool validSprite = instanceId >= 0 || instanceId == _jokerSpriteID;
            if (TextureFiles.TryGetValue(TexTarg.Icon, out TextureFile? iconFile) && iconFile is not null)
            {
                iconFile.LoadTexture().ContinueWith(ContentLoader.TaskExceptionHandler);
                if (!iconFile._loaded)
                {
                    // A sprite this code created is replaced by the shared joker while the file
                    // loads.
                    if (!validSprite)
                    {
                        Destroy(IconSprite);
                        SetJokerIconSprite();
                    }
                    return iconFile._notPNG;
                }
                // A texture larger than the sprite's rect means the sprite shows only part of it,
                // such as a 64x64 rect on a 256x256 texture, so the sprite is rebuilt from the
                // loaded file.
                if (IconSprite.texture.height > IconSprite.rect.height || IconSprite.texture.width > IconSprite.rect.width)
                {
                    Destroy(IconSprite);
                    IconSprite = TextureFile.MakeSprite(iconFile, _directoryInfo.Name);
                }
            }
        }
        else
        {
            if (TextureFiles.TryGetValue(TexTarg.Icon, out TextureFile? iconFile) && iconFile is not null)
            {
                iconFile.LoadTexture().ContinueWith(ContentLoader.TaskExceptionHandler);
                if (!iconFile._loaded)
                {
                    SetJokerIconSprite();
                    return iconFile._notPNG;
                }
                IconSprite = TextureFile.MakeSprite(iconFile, _directoryInfo.Name);
            }
            else
            {
                // With no icon file entry, the sprite is built from the pack-qualified
                // _iconTexture name. The resulting TextureFile is stored even when it is null, and
                // a null entry sends the next call down this path again.
                IconSprite = TextureFile.MakeSpriteFromAssetString(HBFolder.LocalModName(_contentPack.Name, GetTextureString(TexTarg.Icon)), out TextureFile? textureFile);
                TextureFiles[TexTarg.Icon] = textureFile;
                if (!IconSprite)
                {
                    IconSprite = JokerSprite;
                    HB.Log("[ItemIconFail] No _itemIcon found or created for " + GetItemDataName(), LogType.Warning);
                }
            }
        }
        SetNewIconSprite();
        return true;
    }

    /// <summary>
    /// Created lazily. Unity's == null also catches a destroyed sprite, which triggers a reload.
    /// Falls back to TextureFile.NothingSprite and records the ID used by the icon checks.
    /// </summary>
    internal static Sprite JokerSprite
    {
        get
        {
            if (_jokerSprite == null)
            {
                _jokerSprite = HB.Sprites["joker"].L() ?? TextureFile.NothingSprite;
                _jokerSpriteID = _jokerSprite.GetInstanceID();
            }
            return _jokerSprite;
        }
    }
    private static Sprite? _jokerSprite;

    protected override string _type => $"{ItemClass}";

    /// <summary>
    /// Matched by runtime type. VanillaItemFolder overrides this with the class it is given.
    /// </summary>
    internal virtual ItemClass ItemClass => this switch
    {
        CapeItemFolder => ItemClass.Cape,
        ChestpieceItemFolder => ItemClass.Chestpiece,
        ConsumableItemFolder => ItemClass.Consumable,
        DyeItemFolder => ItemClass.Dye,
        HelmItemFolder => ItemClass.Helm,
        LeggingsItemFolder => ItemClass.Leggings,
        RingItemFolder => ItemClass.Ring,
        ShieldItemFolder => ItemClass.Shield,
        TradeItemFolder => ItemClass.TradeItem,
        WeaponItemFolder => ItemClass.Weapon,
        _ => ItemClass.Unknown
    };

    /// <summary>
    /// The base Init fills Param and NoParam. The placeholder icon is queued through
    /// MainThreadJobber, while ItemSetup and the pack registration run right away on the current
    /// thread.
    /// </summary>
    internal override async Task Init()
    {
        await base.Init();
        if (NoParam)
        {
            return;
        }
        MainThreadJobber.AddJob(MakeMyPlaceholderIconSprite);
        ItemSetup();
        _contentPack.AddToAllItems(this);
    }

    private void MakeMyPlaceholderIconSprite()
    {
        IconSprite = TextureFile.MakeSprite(TextureFiles[TexTarg.Icon], _directoryInfo.Name);
        SetNewIconSprite();
    }

    /// <summary>
    /// The old icon is destroyed only when this code created it and it is not the joker; a new
    /// placeholder is then queued. Armor display is refreshed only for GEAR items.
    /// </summary>
    protected override void RedoSetup()
    {
        ItemSetup();
        if (_iconTexture.Length > 0 && IconSprite)
        {
            int instanceId = IconSprite.GetInstanceID();
            if (instanceId < 0 && instanceId != _jokerSpriteID)
            {
                Destroy(IconSprite);
            }
            MainThreadJobber.AddJob(MakeMyPlaceholderIconSprite);
        }
        if (GetItemType() == ItemType.GEAR)
        {
            MainThreadJobber.AddJob(RefreshItemDisplay);
        }
    }

    /// <summary>
    /// The first call records the instance ID and gives the item the joker icon. The name is
    /// rebuilt only while it is still "New Item". For example, "&lt;color=red&gt;Fire&lt;/color&gt;
    /// Helm" splits on '&gt;' into "&lt;color=red", "Fire&lt;/color" and " Helm". The first part is
    /// dropped, the rest are cut at '&lt;', and they join as "Fire Helm".
    /// </summary>
    protected static void ScriptableItemProperties(ItemFolder folder, ScriptableItem item)
    {
        if (folder._instanceID == 0)
        {
            folder._instanceID = item.GetInstanceID();
            item._itemIcon = JokerSprite;
        }
        if (item._itemName.Equals("New Item", StringComparison.OrdinalIgnoreCase))
        {
            if (folder._itemName.Contains('>', StringComparison.OrdinalIgnoreCase))
            {
                string[] newItemNameFilter = folder._itemName.Split('>').Where(static s => !s.StartsWith('<')).ToArray();
                for (int i = 0; i < newItemNameFilter.Length; i++)
                {
                    newItemNameFilter[i] = newItemNameFilter[i].Split('<')[0];
                }
                folder._displayName = string.Concat(newItemNameFilter);
            }
            else
            {
                folder._displayName = folder._itemName;
            }
            // This yields the form display-pack-type-folder, for example "Fire
            // Helm-MyPack-Helm-FireHelm".
            item._itemName = folder._displayName + "-" + folder._contentPack.Name + "-" + folder._type + "-" + folder._directoryInfo.Name;
            item.name = item._itemName;
        }
        // Normalises any colour that Unity can parse, so "red" becomes "#FF0000". Unparseable text
        // is left unchanged.
        if (folder._nameColor.Length > 0 && ColorUtility.TryParseHtmlString(folder._nameColor, out Color color))
        {
            folder._nameColor = "#" + ColorUtility.ToHtmlStringRGB(color);
        }
        item._itemDescription = folder._itemDescription + "\n<color=yellow>[" + folder._contentPack.Name + "]</color>";
        item._destroyOnDrop = folder._destroyOnDrop;
        item._vendorCost = 1; //Disallow free items
        // Compared exactly against the -1 sentinel. Resetting to -1 removes any earlier timer.
        if (folder.dropitemtime != -1f)
        {
            _dropItemTimers[folder._instanceID] = folder.dropitemtime;
        }
        else
        {
            _dropItemTimers.Remove(folder._instanceID);
        }
    }

    /// <summary>
    /// Runs once per folder. If the name is already in the game cache, TryAdd fails, a warning is
    /// logged and AddedToCached stays false, so a later call tries again.
    /// </summary>
    protected static void AddToCached(ItemFolder folder, ScriptableItem item)
    {
        if (folder.NoParam)
        {
            return;
        }
        if (!folder.AddedToCached)
        {
            if (GameManager._current._cachedScriptableItems.TryAdd(item._itemName, item))
            {
                folder.AddedToCached = true;
                if (folder is DyeItemFolder folderDye && item is ScriptableArmorDye itemDye)
                {
                    DyeItemFolder.AddToArmorDyes(folderDye, itemDye);
                }
                Dictionary[folder._instanceID] = folder;
                folder._shopkeepItem._scriptItem = item;
                folder._shopkeepItem._itemNameTag = item._itemName;
            }
            else
            {
                HB.Log(item.name + " - Failed to add to cachedScriptableItems!", LogType.Warning);
            }
        }
    }

    internal static bool TryGetCustomItemFolder(int id, [NotNullWhen(true)] out ItemFolder? itemFolder)
    {
        return Dictionary.TryGetValue(id, out itemFolder);
    }
    internal static bool TryGetCustomItemFolder<T>(int id, [NotNullWhen(true)] out T? itemFolder) where T : ItemFolder
    {
        itemFolder = null;
        // The assignment inside the expression sets the out value only when the stored folder is a
        // T. The != null test is always true at that point.
        return Dictionary.TryGetValue(id, out ItemFolder? itemFolderCore) && itemFolderCore is T itemFolderT && (itemFolder = itemFolderT) != null;
    }

    /// <summary>
    /// On success this also queues a lazy sprite load for the folder.
    /// </summary>
    internal static bool TryGetItemCleanName(int id, [NotNullWhen(true)] out string? name, bool _useColor = false)
    {
        name = null;
        if (TryGetCustomItemFolder(id, out ItemFolder? itemFolder))
        {
            name = _useColor && itemFolder._nameColor.Length > 0
                ? "<color=" + itemFolder._nameColor + ">" + itemFolder._displayName + "</color>"
                : itemFolder._displayName;
            RequestSpriteToLoad(itemFolder);
            return true;
        }
        return false;
    }

    internal static void RequestSpriteToLoad(int id)
    {
        if (TryGetCustomItemFolder(id, out ItemFolder? itemFolder))
        {
            RequestSpriteToLoad(itemFolder);
        }
    }

    internal static void RequestSpriteToLoad(ItemFolder itemFolder) => SpriteManager.AddJobLazy(itemFolder);

    /// <summary>
    /// Reloads textures, queues the sprite and tries the model assignment, but only for IDs
    /// registered by AddToCached.
    /// </summary>
    internal static void LookupForAssetLoadAndAssign(int id)
    {
        if (Dictionary.TryGetValue(id, out ItemFolder? itemFolder))
        {
            itemFolder.LoadTexture2Ds();
            RequestSpriteToLoad(itemFolder);
            itemFolder.AttemptModelAssign();
        }
    }

    protected abstract void ItemSetup();
    internal abstract ItemType GetItemType();
    protected abstract void RefreshItemDisplay();
    internal abstract void AttemptModelAssign();
    protected abstract string GetItemDataName();
    /// <summary>
    /// Spawns one of this item at the main player's position.
    /// </summary>
    private void DropOne() => GameManager._current.Client_SpawnLocalItemObject(new ItemData{ _itemName = GetItemDataName(), _quantity = 1 }, Player._mainPlayer.netIdentity, Player._mainPlayer.transform.position, 0, Player._mainPlayer.transform, true);
}

/// <summary>
/// Binds a folder to one ScriptableItem subclass instance.
/// </summary>
internal abstract class ItemFolder<T>: ItemFolder where T : ScriptableItem
{
    private T? _item;
    /// <summary>
    /// Keeps _item when the call on it gives a non-null result. Otherwise it creates a new instance
    /// of T with CreateInstance and caches it.
    /// </summary>
    internal T Item => _item = _item.L() ?? CreateInstance<T>();

    protected override string GetItemDataName() => Item._itemName;
    protected override void SetNewIconSprite() => Item._itemIcon = IconSprite;
    protected override void SetJokerIconSprite() => Item._itemIcon = JokerSprite;
    internal override ItemType GetItemType() => Item._itemType;
    /// <summary>
    /// Only armor items have an equipped display to refresh.
    /// </summary>
    protected override void RefreshItemDisplay()
    {
        if (Item is ScriptableArmor armor)
        {
            CharDisplayManager.CheckForArmorEquipped(armor);
        }
    }
}

/// <summary>
/// Wraps an existing game item. NoParam is true, so Init and AddToCached skip it, and its setup,
/// icon and model hooks do nothing.
/// </summary>
internal sealed class VanillaItemFolder: ItemFolder
{
    internal VanillaItemFolder(ScriptableItem item, int sortIndex, ItemClass itemClass)
    {
        _shopkeepItem._scriptItem = item;
        _shopkeepItem._itemNameTag = item._itemName;
        _itemName = item._itemName;
        sortindex = sortIndex;
        ItemClass = itemClass;
        _contentPack = ContentPack._atylssItself;
        NoParam = true;
    }
    internal override ItemClass ItemClass { get; }
    protected override string GetItemDataName() => _shopkeepItem._itemNameTag;
    protected override void ItemSetup() { }
    internal override ItemType GetItemType() => _shopkeepItem._scriptItem._itemType;
    protected override void RefreshItemDisplay() { }
    protected override void SetNewIconSprite() { }
    protected override void SetJokerIconSprite() { }
    internal override void AttemptModelAssign() { }
    protected override string GetTextureString(TexTarg texTarg) => string.Empty;
    /// <summary>
    /// No initializer, so this stays null.
    /// </summary>
    protected override TexTarg[] _texTargs { get; }
}
