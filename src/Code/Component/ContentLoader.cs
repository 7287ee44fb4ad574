/*
 * Finds Homebrewery content packs on disk, builds the shop lists that group their items, and later
 * unloads asset files that have gone unused. Awake locates or creates the ContentPacks folder,
 * registers the All Items pack, scans for packs and initialises them, then adds the base game's
 * pack. InitAllItems loads each pack's items, and SetupItemLists prunes, sorts and optionally
 * condenses the shop list. Update runs a throttled unload cycle fed by CacheLoadedFile and
 * UncacheUnloadedFile, and _current points at the last instance to wake.
 */
using BepInEx;
using HarmonyLib;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using LogType = Homebrewery.HB.LogType;

namespace Homebrewery.Code.Component
{
    internal sealed class ContentLoader : MonoBehaviour
    {
        internal static ContentLoader _current = null;

        /// <summary>
        /// Keyed by folder name, ignoring case; the first pack registered under a name wins,
        /// because later scans skip existing keys.
        /// </summary>
        internal readonly Dictionary<string, ContentPack> _modFolders = new Dictionary<string, ContentPack>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Awake adds All Items first and the base game's pack after the scan, and
        /// SetupSmallModsShop appends Small Mods at the end.
        /// </summary>
        internal readonly List<ContentPack> _modsWithItems = new List<ContentPack>();
        internal readonly ContentPack _allItemsPack = ContentPack.Setup(new ContentPack(), "All Items");

        private static readonly DirectoryInfo _pluginsFolder = new DirectoryInfo(Paths.PluginPath);
        private static DirectoryInfo _contentPacksFolder = null;

        private const string HBFILES = "HomebreweryFiles";
        /// <summary>
        /// Both are in seconds: unused-file checks run every 300 seconds and unload files last
        /// stamped at least 300 seconds earlier.
        /// </summary>
        private const int CHECKINTERVAL = 300;
        private const int STALETHRESHOLD = 300;
        private static readonly string _plugins_hbfiles = Path.Combine("plugins", HBFILES);
        private static readonly string _bepinex_plugins_hbfiles = Path.Combine("BepInEx", _plugins_hbfiles);

        /// <summary>
        /// Static and starting full, so the first check comes one full interval after Update first
        /// gets past its guards.
        /// </summary>
        private static float _timer = CHECKINTERVAL;

        internal void AddModWithItems(ContentPack contentPack)
        {
            _modsWithItems.Add(contentPack);
        }

        internal void AddToAllItemsList(ItemFolder itemFolder)
        {
            _allItemsPack.AddToItemFolderList(itemFolder);
        }

        /// <summary>
        /// Packs with no items are copied to an array before removal, so the list is not changed
        /// while it is enumerated. Each remaining pack is then sorted, and a positive
        /// CondenseSmallMods value merges the small packs into one shop.
        /// </summary>
        internal void SetupItemLists()
        {
            ContentPack[] emptyMods = _modsWithItems.Where(c => c.GetItemCount() == 0).ToArray();
            foreach (ContentPack mod in emptyMods)
            {
                _modsWithItems.Remove(mod);
            }
            foreach (ContentPack item in _modsWithItems)
            {
                item.SortItems(SortType.ByModThenSortIndexThenName);
            }

            if (MainConfig._current._condenseSmallMods.Value > 0)
            {
                HB.Log("CondenseSmallMods config setting is active!", LogType.Message);
                SetupSmallModsShop();
            }
        }

        /// <summary>
        /// Every listed pack with at most the configured number of items, which can include All
        /// Items or Atlyss, has its items copied into a new Small Mods pack and is taken off the
        /// list. Example: with the setting at 3, a pack with 2 items moves in and a pack with 4
        /// keeps its own shop. The new pack replaces any earlier Small Mods entry in _modFolders
        /// and is appended to the list.
        /// </summary>
        internal void SetupSmallModsShop()
        {
            ContentPack tempPack = ContentPack.Setup(new ContentPack(), "Small Mods");

            tempPack.ShopName = "Small Mods";
            foreach (ContentPack mod in _modsWithItems.Where(c => c.GetItemCount() <= MainConfig._current._condenseSmallMods.Value).ToArray())
            {
                foreach (ItemFolder itemFolder in mod.GetItems())
                {
                    tempPack.AddToItemFolderList(itemFolder);
                }
                _modsWithItems.Remove(mod);
            }

            tempPack.SortItems(SortType.ByModThenSortIndexThenName);

            _modFolders["Small Mods"] = tempPack;
            AddModWithItems(tempPack);
        }

        private void Awake()
        {
            _current = this;

            // A manual install keeps ContentPacks under the mod's own config folder; otherwise it
            // sits in the BepInEx config folder.
            _contentPacksFolder = HB._isManualInstall ? new DirectoryInfo(PathUtils.LongCombine(new string[] { HB.Location.FullName, "config", "ContentPacks" })) : new DirectoryInfo(PathUtils.LongCombine(new string[] { Paths.ConfigPath, "ContentPacks" }));
            if (!_contentPacksFolder.Exists)
            {
                _contentPacksFolder.Create();
            }

            HB.Log($"Info:\r\nMod's folder name: {HB.Location.Name}\r\nPlugins path: {Paths.PluginPath}\r\nContentPacks path: {_contentPacksFolder.FullName}");

            _allItemsPack.ShopName = "All Items";
            _modFolders["All Items"] = _allItemsPack;
            AddModWithItems(_allItemsPack);

            HB.Log("Searching for HB content packs...");
            GetModFolders();

            HB.Log($"Discovered {_modFolders.Count} HB content packs.");
            // Initialise runs only on discovered packs and All Items; the base game's pack is
            // added after this loop and is not initialised here.
            foreach (ContentPack modFolder in _modFolders.Values)
            {
                modFolder.Initialise();
            }

            _modFolders["Atlyss"] = ContentPack._atylssItself;
            ContentPack._atylssItself.ShopName = "Atlyss";
            AddModWithItems(ContentPack._atylssItself);

            LoadInternalContent();
        }

        /// <summary>
        /// Preloads ten bundled sound effects whose names end in 00 to 09, skipping any name that
        /// is not found.
        /// </summary>
        private static void LoadInternalContent()
        {
            for (int i = 0; i < 10; i++)
            {
                if (SFXFile.TryGetSFXFile($"Galrenex-Homebrewery-SFX-Phone-0{i}", out SFXFile sfxFile))
                {
                    SFXFile.LoadAudioClip(sfxFile, null);
                }
            }
        }

        /// <summary>
        /// Registers this mod's own pack first, then other plugin folders, then content-pack
        /// folders, and skips any plugin folder holding manifest.json.old. For plugins, a manual
        /// install looks under plugins/HomebreweryFiles and falls back to
        /// BepInEx/plugins/HomebreweryFiles, while other installs look for HomebreweryFiles
        /// directly. Content packs always use plugins/HomebreweryFiles.
        /// </summary>
        private void GetModFolders()
        {
            if (!_modFolders.ContainsKey(HB.Location.Name))
            {
                _modFolders[HB.Location.Name] = ContentPack.Setup(new ContentPack(), "Ralsania-Homebrewery", new DirectoryInfo(PathUtils.LongCombine(new string[] { HB.Location.FullName, HB._isManualInstall ? _plugins_hbfiles : HBFILES })));
            }

            foreach (DirectoryInfo plugin in _pluginsFolder.EnumerateDirectories())
            {
                if (!_modFolders.ContainsKey(plugin.Name))
                {
                    if (File.Exists(PathUtils.LongCombine(new string[] { plugin.FullName, "manifest.json.old" })))
                    {
                        continue;
                    }
                    string HBFile = PathUtils.LongCombine(new string[] { plugin.FullName, HB._isManualInstall ? _plugins_hbfiles : HBFILES });
                    if (HB._isManualInstall && !Directory.Exists(HBFile))
                    {
                        HBFile = PathUtils.LongCombine(new string[] { plugin.FullName, _bepinex_plugins_hbfiles });
                    }
                    if (Directory.Exists(HBFile))
                    {
                        _modFolders[plugin.Name] = ContentPack.Setup(new ContentPack(), plugin.Name, new DirectoryInfo(HBFile));
                    }
                }
            }

            foreach (DirectoryInfo pack in _contentPacksFolder.EnumerateDirectories())
            {
                if (!_modFolders.ContainsKey(pack.Name))
                {
                    string HBFile = PathUtils.LongCombine(new string[] { pack.FullName, _plugins_hbfiles });
                    if (Directory.Exists(HBFile))
                    {
                        _modFolders[pack.Name] = ContentPack.Setup(new ContentPack(), pack.Name, new DirectoryInfo(HBFile));
                    }
                }
            }
        }

        /// <summary>
        /// Awaiting an already completed task continues at once, so the loop runs synchronously on
        /// the caller's thread before the returned task completes.
        /// </summary>
        internal async Task InitAllItems()
        {
            await Task.CompletedTask;
            foreach (ContentPack modFolder in _modFolders.Values)
            {
                modFolder.InitItems();
            }
        }

        #region UnloadChecking
        /// <summary>
        /// Files currently tracked for staleness, judged by each file's _timestamp.
        /// </summary>
        private readonly HashSet<Content.HBFile> _loadedFiles = new HashSet<Content.HBFile>();
        /// <summary>
        /// Unload actions waiting to run, taken one per frame.
        /// </summary>
        private readonly Queue<Action> _unloadingFiles = new Queue<Action>();
        /// <summary>
        /// Additions and removals are staged here and applied only by Update, so _loadedFiles is
        /// never edited while the stale-file scan enumerates it.
        /// </summary>
        private readonly HashSet<Content.HBFile> _additions = new HashSet<Content.HBFile>();
        private readonly HashSet<Content.HBFile> _removals = new HashSet<Content.HBFile>();

        /// <summary>
        /// Does nothing without a main menu manager, while a character file selection is pending,
        /// or on the all-characters screen unless HB.CheckMainPlayer passes. The timer runs only
        /// while no removals are pending. After any timer step, each frame does at most one of
        /// these, in priority order: finish a stale scan, run one queued unload, apply pending
        /// removals, apply pending additions.
        /// </summary>
        private void Update()
        {
            if (MainMenuManager._current == null)
            {
                return;
            }
            if (MainMenuManager._current._characterSelectManager.IsInvoking(nameof(CharacterSelectManager.Select_CharacterFile)))
            {
                return;
            }
            if (MainMenuManager._current._mainMenuCondition == (MainMenuCondition)MainMenuConditions._onAllPlayerCharacterScreen && !HB.CheckMainPlayer())
            {
                return;
            }

            if (_removals.Count == 0)
            {
                if (_timer <= 0)
                {
                    HB.Log("[ContentLoader] Checking for unused assets...", LogType.Debug);
                    foreach (Content.HBFile file in _loadedFiles)
                    {
                        // Uses real time since startup, which a paused time scale does not slow.
                        if (Time.realtimeSinceStartup - file._timestamp >= STALETHRESHOLD)
                        {
                            _unloadingFiles.Enqueue(file.Unload);
                        }
                    }
                    _timer = CHECKINTERVAL;
                    return;
                }
                else
                {
                    _timer -= Time.deltaTime;
                }
            }

            if (_unloadingFiles.Count > 0)
            {
                _unloadingFiles.Dequeue()();
                return;
            }

            if (_removals.Count > 0)
            {
                foreach (var file in _removals)
                {
                    _loadedFiles.Remove(file);
                }
                _removals.Clear();
                return;
            }

            if (_additions.Count > 0)
            {
                foreach (var file in _additions)
                {
                    _loadedFiles.Add(file);
                }
                _additions.Clear();
            }
        }

        internal void CacheLoadedFile(Content.HBFile file)
        {
            _additions.Add(file);
        }

        internal void UncacheUnloadedFile(Content.HBFile file)
        {
            _removals.Add(file);
        }
        #endregion

        /// <summary>
        /// Meant as a task continuation: logs each inner exception of a faulted task separately and
        /// does nothing for a task that succeeded.
        /// </summary>
        internal static void TaskExceptionHandler(Task task)
        {
            if (task.Exception != null)
            {
                foreach (Exception ex in task.Exception.InnerExceptions)
                {
                    HB.Log(ex, LogType.Error);
                }
            }
        }
    }
}
