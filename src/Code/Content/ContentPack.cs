/*
 * Each instance stands for one content folder; Initialise, when the pack has a directory, reads
 * optional display and shop names from HB_Info.json. It then maps every Folder value to a
 * same-named subdirectory and builds asset, item and part containers for those that exist, logging
 * a summary. Non-secret items are kept in gear, consumable and trade lists that back the shop's
 * sorting and its pages of up to 32 entries. Initialise must run before InitItems and Reload,
 * which only walk what SetupDictionaries filled; a pack without a directory skips all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Homebrewery.Code.Component;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content;

using Content.Assets;
using Content.Items;
using Content.Parts;

internal sealed class ContentPack : HBFolder
{
  /// <summary>
  /// Each construction draws from the shared static counter; the built-in pack is created during
  /// static initialisation, after _generateID is set, so it takes -1 and later packs take 0, 1 and
  /// so on.
  /// </summary>
  internal int _id = GenerateID();

  public string Name { get; internal set; } = "Empty ContentPack";

  public string ShopName { get; internal set; } = string.Empty;

  /// <summary>
  /// GenerateID post-increments, so the caller gets the value from before the increment.
  /// </summary>
  private static int _generateID = -1;

  private readonly Dictionary<Folder, DirectoryInfo> _folderDirectoryInfos = [];

  /// <summary>
  /// Inner keys are item subdirectory names compared case-insensitively, so on a case-sensitive
  /// file system "Sword" and "sword" share one entry and the one enumerated last wins.
  /// </summary>
  private readonly Dictionary<Folder, Dictionary<string, ItemFolder>> _itemFolderDictionaries = [];
  private readonly List<ItemFolder> _gearItemFolders = [];
  private readonly List<ItemFolder> _consumableItemFolders = [];
  private readonly List<ItemFolder> _tradeItemFolders = [];

  private readonly Dictionary<Folder, PartsContainer> _partFolderDictionary = [];
  private readonly Dictionary<Folder, AssetFolder> _assetFolderDictionary = [];

  /// <summary>
  /// Enum.GetValues and Enum.GetNames share one order, so index i pairs a value with its name, and
  /// that name is the subdirectory looked for on disk.
  /// </summary>
  private static readonly Folder[] _folderTypes = (Folder[])Enum.GetValues(typeof(Folder));
  private static readonly string[] _folderNames = Enum.GetNames(typeof(Folder));
  /// <summary>
  /// A Folder value listed in none of the three category arrays only gets a DirectoryInfo entry,
  /// and nothing is built for it.
  /// </summary>
  private static readonly Folder[] _itemFolders =
  [
    Folder.Cape,
    Folder.Chestpiece,
    Folder.Consumable,
    Folder.Dye,
    Folder.Helm,
    Folder.Leggings,
    Folder.Ring,
    Folder.Shield,
    Folder.TradeItem,
    Folder.Weapon
  ];
  private static readonly Folder[] _partFolders =
  [
    Folder.Ears,
    Folder.Eyes,
    Folder.Hair,
    Folder.Misc,
    Folder.Mouth,
    Folder.Skin,
    Folder.Tail
  ];
  private static readonly Folder[] _assetFolders =
  [
    Folder.ArmorRender,
    Folder.Mesh,
    Folder.SFX,
    Folder.Texture
  ];

  /// <summary>
  /// With no directory, Initialise, InitItems and Reload all return at once for this pack.
  /// </summary>
  internal static readonly ContentPack _atylssItself = Setup(new(), "Atlyss", null);

  /// <summary>
  /// Sets fields on the given instance and returns that same instance; a null pack throws
  /// NullReferenceException despite the nullable signature.
  /// </summary>
  internal static ContentPack? Setup(ContentPack? contentPack, string modFolderName, DirectoryInfo? directoryInfo = null)
  {
    contentPack!.Name = modFolderName;
    contentPack!._directoryInfo = directoryInfo;

    return contentPack;
  }

  private static int GenerateID() => _generateID++;

  /// <summary>
  /// Takes the next counter value, so an earlier id is never handed out again.
  /// </summary>
  internal void RegenerateID()
  {
    _id = GenerateID();
  }

  internal void Initialise()
  {
    if (_directoryInfo == null) { return; }

    HB.Log($"Init: {Name} ...", 0);

    CheckForHB_Info();
    SetupDictionaries();
  }

  private void CheckForHB_Info()
  {
    var hbinfo = PathUtils.LongCombine(_directoryInfo!.FullName, "HB_Info.json");

    if (File.Exists(hbinfo))
    {
      HB.Log($"Getting HB_Info.json for {Name}", 1);

      var hb_Info = new HB_Info();
      try
      {
        // Only keys present in the JSON overwrite fields, so a missing key leaves that field empty
        // and the fallbacks below apply; malformed JSON surfaces as the ArgumentException caught
        // below.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(hbinfo),hb_Info);

        if (hb_Info.Name.Length > 0)
        {
          // Strips tag markup: "<color=red>Cool</color> Pack" splits on '>' into "<color=red",
          // "Cool</color", " Pack"; dropping pieces that start with '<' and cutting each at '<'
          // leaves "Cool" and " Pack", joined as "Cool Pack".
          if (hb_Info.Name.Contains('>', StringComparison.OrdinalIgnoreCase))
          {
            var split = hb_Info.Name.Split('>').Where(s => !s.StartsWith('<')).ToArray();
            for (var i = 0; i < split.Length; i++)
            {
              split[i] = split[i].Split('<')[0];
            }
            Name = string.Concat(split);
          }
          else
          {
            Name = hb_Info.Name;
          }
        }
        // Falls back to the resolved Name, so folder "My_Mod" without a shop name shows as "My
        // Mod".
        ShopName = hb_Info.ShopName.Length > 0 ? hb_Info.ShopName : Name.Replace('_', ' ');
      }
      catch (ArgumentException e)
      {
        HB.Log($"{Name} - HB_Info.json => {e.Message}", 4);
      }
      catch (Exception)
      {
        throw;
      }
    }
    // Covers a missing HB_Info.json or one that failed to parse.
    if (ShopName.Length == 0)
    {
      ShopName = Name.Replace('_', ' ');
    }
  }

  /// <summary>
  /// Counts only what AddToItemFolderList accepted, so secret items and other item types are
  /// excluded.
  /// </summary>
  internal int GetItemCount() => _gearItemFolders.Count + _consumableItemFolders.Count + _tradeItemFolders.Count;

  /// <summary>
  /// Builds a new array with gear first, then consumables, then trade, each in its list's current
  /// sort order.
  /// </summary>
  internal ItemFolder[] GetItems()
  {
    var gear = _gearItemFolders;
    var cons = _consumableItemFolders;
    var trad = _tradeItemFolders;

    var counter = 0;
    var items = new ItemFolder[gear.Count + cons.Count + trad.Count];
    foreach (var item in gear)
    {
      items[counter] = item;
      counter++;
    }
    foreach (var item in cons)
    {
      items[counter] = item;
      counter++;
    }
    foreach (var item in trad)
    {
      items[counter] = item;
      counter++;
    }

    return items;
  }

  internal void AddToItemFolderList(ItemFolder item)
  {
    // Secret items never enter the shop lists, though AddToAllItems still passes them to
    // ContentLoader.
    if (item.secretitem) { return; }

    switch ((item).GetItemType())
    {
      case ItemType.Gear:
        _gearItemFolders.Add(item);
        return;
      case ItemType.Consumable:
        _consumableItemFolders.Add(item);
        return;
      case ItemType.Trade:
        _tradeItemFolders.Add(item);
        return;
      default:
        return;
    }
  }

  internal void AddToAllItems(ItemFolder item)
  {
    AddToItemFolderList(item);
    ContentLoader._current.AddToAllItemsList(item);
  }

  /// <summary>
  /// Starts at the enum's default, so asking for that sort first is a no-op and the lists keep
  /// insertion order.
  /// </summary>
  private SortType _sortType;

  internal void SortItems(SortType sortType)
  {
    // Items added after a sort stay where they were appended until a different sort type is
    // requested.
    if (sortType == _sortType) { return; }

    _sortType = sortType;

    _gearItemFolders.Sort(Sort.GetComparison(_sortType));
    _consumableItemFolders.Sort(Sort.GetComparison(_sortType));
    _tradeItemFolders.Sort(Sort.GetComparison(_sortType));
  }

  internal ShopkeepItem[]? GetShopkeepItems(ShopTab shopTab, int startIndex)
  {
    // Dyes yields null rather than a list; any tab not matched below throws.
    if (shopTab == ShopTab.Dyes) { return null! ; }

    var itemFolders = shopTab switch
    {
      ShopTab.Gear => _gearItemFolders,
      ShopTab.Consumables => _consumableItemFolders,
      ShopTab.Trade => _tradeItemFolders,
      _ => throw new ArgumentException("Invalid ShopkeepItem Type")
    };

    // Negative indexes count back from the end: with 50 items, -32 gives 18 and -60 clamps to 0.
    if (startIndex < 0)
    {
      startIndex = Math.Max(0, itemFolders.Count + startIndex);
    }
    // Wraps a past-the-end index to the first page; an empty list also resolves to 0 and returns
    // an empty array.
    if (startIndex >= itemFolders.Count)
    {
      startIndex = 0;
    }
    // Writes the normalised index back so the shop's paging state agrees with the page returned.
    Shop._current._startIndex = startIndex;

    itemFolders = itemFolders.Skip(startIndex).Take(32).ToList();

    // Reprioritises sprite jobs for just the visible page, skipping vanilla items.
    SpriteManager.ClearJobPriority();
    foreach (var item in itemFolders)
    {
      if (item is VanillaItemFolder) { continue; }

      SpriteManager.AddJobPriority(item);
    }

    return itemFolders.Select(i => i._shopkeepItem).ToArray();
  }

  internal bool AnyGear() => _gearItemFolders.Count > 0;
  internal bool AnyCons() => _consumableItemFolders.Count > 0;
  internal bool AnyTrad() => _tradeItemFolders.Count > 0;

  private void SetupDictionaries()
  {
    var typeFolderBuilder = new StringBuilder("Type Folders found: ");
    for (int i = 0; i < _folderTypes.Length; i++)
    {
      // Creates a DirectoryInfo for every Folder value whether or not it exists, so the lookups
      // below never miss a key.
      _folderDirectoryInfos[_folderTypes[i]] = new(PathUtils.LongCombine(_directoryInfo!.FullName, _folderNames[i]));

      if (!_folderDirectoryInfos[_folderTypes[i]].Exists) { continue; }

      typeFolderBuilder.Append($"{_folderTypes[i]}, ");
    }

    // Trims the trailing ", "; when no type folder exists it trims the prefix's own ": " instead.
    typeFolderBuilder.Length -= 2;

    for (int i = 0; i < _assetFolders.Length; i++)
    {
      if (!_folderDirectoryInfos[_assetFolders[i]].Exists) { continue; }
      _assetFolderDictionary[_assetFolders[i]] = GetAssetsFolder(_assetFolders[i], this, _folderDirectoryInfos[_assetFolders[i]]);

      _assetFolderDictionary[_assetFolders[i]].GetAssetSubFolders();
      _assetFolderDictionary[_assetFolders[i]].GetAssetFiles();
    }
    if (_assetFolderDictionary.Count != 0)
    {
      typeFolderBuilder.AppendLine($"\nAssets:");

      foreach (var (type, folder) in _assetFolderDictionary)
      {
        typeFolderBuilder.AppendLine($"{type}: {folder.Count}");
      }
    }

    for (int i = 0; i < _itemFolders.Length; i++)
    {
      // Only immediate subdirectories of an existing item-type folder become ItemFolders.
      if (!_folderDirectoryInfos[_itemFolders[i]].Exists) { continue; }

      _itemFolderDictionaries[_itemFolders[i]] = new(StringComparer.OrdinalIgnoreCase);

      var directories = _folderDirectoryInfos[_itemFolders[i]].EnumerateDirectories();
      foreach (var directory in directories)
      {
        // The null-forgiving operator holds because GetItemsFolder returns null only for values
        // outside _itemFolders.
        _itemFolderDictionaries[_itemFolders[i]][directory.Name] = GetItemsFolder(_itemFolders[i], this, directory)!;
      }
    }

    // An existing but empty item-type folder still counts, so such a pack is registered with
    // AddModWithItems.
    if (_itemFolderDictionaries.Count != 0)
    {
      typeFolderBuilder.AppendLine($"\nItems:");

      foreach (var (type, folder) in _itemFolderDictionaries)
      {
        typeFolderBuilder.AppendLine($"{type}: {folder.Count}");
      }

      ContentLoader._current.AddModWithItems(this);
    }

    for (int i = 0; i < _partFolders.Length; i++)
    {
      if (!_folderDirectoryInfos[_partFolders[i]].Exists) { continue; }

      _partFolderDictionary[_partFolders[i]] = GetPartsContainer(_partFolders[i], this, _folderDirectoryInfos[_partFolders[i]]);

      _partFolderDictionary[_partFolders[i]].GetPartFolders();
      _partFolderDictionary[_partFolders[i]].InitParts();
    }

    if (_partFolderDictionary.Count != 0)
    {
      typeFolderBuilder.AppendLine($"\nParts:");

      foreach (var (type, folder) in _partFolderDictionary)
      {
        typeFolderBuilder.AppendLine($"{type}: {folder.Count}");
      }
    }

    HB.Log(typeFolderBuilder.ToString(),1);
  }

  /// <summary>
  /// Starts each item's Init without awaiting it; failures reach TaskExceptionHandler, and the
  /// flag, set once all are started, stops a second call from starting them again.
  /// </summary>
  internal void InitItems()
  {
    if (_directoryInfo == null) { return; }
    if (_initItemsDone) { return; }

    foreach (var itemFolders in _itemFolderDictionaries.Values)
    {
      foreach (var itemFolder in itemFolders.Values)
      {
        itemFolder.Init().ContinueWith(ContentLoader.TaskExceptionHandler);
      }
    }

    _initItemsDone = true;
  }

  private bool _initItemsDone;

  /// <summary>
  /// Each factory returns null for Folder values outside its category.
  /// </summary>
  private static ItemFolder? GetItemsFolder(Folder type, ContentPack contentPack, DirectoryInfo directoryInfo)
  {
    return type switch
    {
      Folder.Cape => ItemFolder.Setup(new CapeItemFolder(), contentPack, directoryInfo),
      Folder.Chestpiece => ItemFolder.Setup(new ChestpieceItemFolder(), contentPack, directoryInfo),
      Folder.Consumable => ItemFolder.Setup(new ConsumableItemFolder(), contentPack, directoryInfo),
      Folder.Dye => ItemFolder.Setup(new DyeItemFolder(), contentPack, directoryInfo),
      Folder.Helm => ItemFolder.Setup(new HelmItemFolder(), contentPack, directoryInfo),
      Folder.Leggings => ItemFolder.Setup(new LeggingsItemFolder(), contentPack, directoryInfo),
      Folder.Ring => ItemFolder.Setup(new RingItemFolder(), contentPack, directoryInfo),
      Folder.Shield => ItemFolder.Setup(new ShieldItemFolder(), contentPack, directoryInfo),
      Folder.TradeItem => ItemFolder.Setup(new TradeItemFolder(), contentPack, directoryInfo),
      Folder.Weapon => ItemFolder.Setup(new WeaponItemFolder(), contentPack, directoryInfo),
      _ => null
    };
  }

  private static PartsContainer? GetPartsContainer(Folder type, ContentPack contentPack, DirectoryInfo directoryInfo)
  {
    return type switch
    {
      Folder.Ears =>  PartsContainer.Setup(new EarsPartsContainer(), contentPack, directoryInfo),
      Folder.Eyes => PartsContainer.Setup(new EyesPartsContainer(), contentPack, directoryInfo),
      Folder.Hair => PartsContainer.Setup(new HairPartsContainer(), contentPack, directoryInfo),
      Folder.Misc => PartsContainer.Setup(new MiscPartsContainer(), contentPack, directoryInfo),
      Folder.Mouth => PartsContainer.Setup(new MouthPartsContainer(), contentPack, directoryInfo),
      Folder.Skin => PartsContainer.Setup(new SkinPartsContainer(), contentPack, directoryInfo),
      Folder.Tail => PartsContainer.Setup(new TailPartsContainer(), contentPack, directoryInfo),
      _ => null
    };
  }

  private static AssetFolder? GetAssetsFolder(Folder type, ContentPack contentPack, DirectoryInfo directoryInfo)
  {
    return type switch
    {
      Folder.ArmorRender => AssetFolder.Setup(new ArmorRenderFolder(), contentPack, directoryInfo),
      Folder.Mesh => AssetFolder.Setup(new MeshFolder(), contentPack, directoryInfo),
      Folder.SFX => AssetFolder.Setup(new SFXFolder(), contentPack, directoryInfo),
      Folder.Texture => AssetFolder.Setup(new TextureFolder(), contentPack, directoryInfo),
      _ => null
    };
  }

  /// <summary>
  /// Left empty, so watcher events for files in the pack root cause no reload.
  /// </summary>
  protected override void ReloadChangedFile(string file)
  {
  }

  /// <summary>
  /// Does not call the base method, so root files are never enumerated; reload passes to assets,
  /// then items, then parts.
  /// </summary>
  internal override void Reload(bool force)
  {
    if (_directoryInfo == null) { return; }
    foreach (var folder in _assetFolderDictionary.Values) { folder.Reload(force); }
    foreach (var folders in _itemFolderDictionaries.Values) { foreach (var folder in folders.Values) { folder.Reload(force); } }
    foreach (var folder in _partFolderDictionary.Values) { folder.Reload(force); }
  }
}

/// <summary>
/// Field names match the JSON keys; an empty string means the key was not given.
/// </summary>
internal sealed class HB_Info
{
  [SerializeField] public string Name = string.Empty;
  [SerializeField] public string ShopName = string.Empty;
}
