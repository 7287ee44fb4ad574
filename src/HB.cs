/*
 * Declares the static state of the HB MonoBehaviour that the rest of the partial class reads: the
 * singleton, the host GameObject, the DLL file, the logger, the install folders, the race
 * scriptables, the sprite and effect lookups, and counts filled while loading. Location and
 * Internal throw if read before Awake assigns them. Most other reference fields start as null! and
 * depend on setup code filling them before use. Two members only forward to other classes' static
 * collections, so HB and those classes share one list and one dictionary. FolderCheck is a
 * standalone helper that reports whether a folder changed since it was last checked.
 */
using BepInEx;
using BepInEx.Logging;
using Homebrewery.Code;
using Homebrewery.Code.Commands;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Structs;
using HarmonyLib;
using Mirror;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
// ReSharper disable InconsistentNaming

namespace Homebrewery
{
	public partial class HB : MonoBehaviour
	{
		/// <summary>
		/// Set to this instance at the start of Awake. StopTheClock reads its stopwatch through
		/// this field, so it must be assigned before that call.
		/// </summary>
		internal static HB _self = null!;

		/// <summary>
		/// Must be assigned before Awake runs, because Awake parents the GLTF container to it and
		/// adds every manager component to it.
		/// </summary>
		internal static GameObject _homebreweryGameObject = null!;
		/// <summary>
		/// Awake takes Location from this file's directory, so this must also be set before Awake.
		/// </summary>
		internal static FileInfo _dll = null!;

		internal static ManualLogSource _logger = null!;

		private static DirectoryInfo? _location;
		/// <summary>
		/// Reading this before Awake assigns it throws at once, rather than handing out null that
		/// would fail later.
		/// </summary>
		internal static DirectoryInfo Location { get => _location ?? throw new InvalidOperationException($"{nameof(Location)} wasn't initialised!"); set => _location = value; }
		private static DirectoryInfo? _internal;
		internal static DirectoryInfo Internal { get => _internal ?? throw new InvalidOperationException($"{nameof(Internal)} wasn't initialised!"); set => _internal = value; }

		/// <summary>
		/// Forwards to TexReplacer's list, so both names refer to the same collection.
		/// </summary>
		internal static List<TexReplace> _texReplacements => TexReplacer._texReplacements;
		internal static DirectoryInfo _configHomebrewery = null!;
		internal static DirectoryInfo _limitCfgsFolder = null!;

		/// <summary>
		/// Length of the BepInEx root path. MakeSprite slices this many characters off full paths,
		/// so logged paths are relative to that root.
		/// </summary>
		internal static int _bepinPathLength;

		/// <summary>
		/// Case-insensitive ordinal comparison, used for the name and path matching throughout the
		/// class.
		/// </summary>
		public const StringComparison ORD = StringComparison.OrdinalIgnoreCase;

		/// <summary>
		/// True when a 'plugins' folder sits beside the DLL. Awake then looks for Internal and
		/// TextureReplace inside that layout instead of the BepInEx defaults.
		/// </summary>
		internal static bool _isManualInstall = false;

		internal static GameObject _glbStorage = null!;
		/// <summary>
		/// Set only at the very end of Awake. Any early return leaves it false, which makes
		/// Cache_HBScriptableAssets skip its work.
		/// </summary>
		private static bool _awakeCompleted;

		/// <summary>
		/// Byrdle hair count, captured from the vanilla race before anything appends to its arrays.
		/// </summary>
		internal static int _byrdleVanillaHairsCount;
		internal static int _byrdleVanillaBeaksCount;

		private static readonly Harmony _harmony = new Harmony("Homebrewery");
		internal static Dictionary<RaceType, RaceStruct> _raceStructs = new();
		internal static ScriptablePlayerRace _playerRace_imp = null!;
		internal static ScriptablePlayerRace _playerRace_poon = null!;
		internal static ScriptablePlayerRace _playerRace_kubold = null!;
		internal static ScriptablePlayerRace _playerRace_byrdle = null!;
		internal static ScriptablePlayerRace _playerRace_chang = null!;

		/// <summary>
		/// Forwards to CT's player table rather than holding a copy.
		/// </summary>
		internal static Dictionary<uint, Player> _players => CT._players;

		///<summary>Toggled with Left Alt + X; turns the debug hotkeys on or off.</summary>
		internal static Boolean _hotkeysOn = true;
		/// <summary>Food level that drains over time while the main player is in game, never going below 0.</summary>
		internal static float _foodLevel = 0;
		public static readonly int UpdateCount = 11;
		internal const string UPDATE_STRING = "Thank you for using Homebrewery 4.7.64!" +
		                                      "\r\n" +
		                                      "\r\nI finally got around to reimplementing this once per update message." +
		                                      "\r\n" +
		                                      "\r\nNow I can bother you with some random note about whatever this update even added... which is a lot more than I can really put here without it being a bit silly looking, so maybe not." +
		                                      "\r\n" +
		                                      "\r\nUse Ctrl+P in-game to open HB Phone!" +
		                                      "\r\n(Has shortcuts to storage, portal and Vanity Mirror UIs)" +
		                                      "\r\n" +
		                                      "\r\nFind Skrit behind Sally's shop for custom items!" +
		                                      "\r\n(Option won't show the first time you speak to him)" +
		                                      "\r\n" +
		                                      "\r\nCustom parts are added to character customisation!" +
		                                      "\r\n(You can edit your character with the Vanity Mirror UI)" +
		                                      "\r\n" +
		                                      "\r\nUse \"/hb wiki cmd\" to open the chat commands info page!" +
		                                      "\r\n(Opens the Github wiki in your web browser)" +
		                                      "\r\n" +
		                                      "\r\nCaution: Place custom items into storage at your own risk!";
		internal static bool _shownUpdateMessage = false;
		/// <summary>Internal sprites, made from the PNG files in the Internal folder.</summary>
		public static readonly Dictionary<String, Sprite> Sprites = new();
		/// <summary>
		/// Vanilla consumable and condition effect GameObjects, by name.
		///</summary>
		public static readonly Dictionary<String, GameObject> ConsumableObjects = new(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// The vanilla unlit colour adjust cutout shader that the player armors are built for.
		///</summary>
		internal static Shader _unlitColorAdjustCutout = null!;

		/// <summary>
		/// These start as empty arrays, so readers can enumerate them before they are filled.
		/// </summary>
		internal static PlayerRaceModel[] _menuRaceModels = [];
		internal static PlayerRaceModel[] _inventoryRaceModels = [];

		/// <summary>
		/// Compares the cached access and write times with fresh ones read after Refresh. It
		/// returns true only when the folder still exists and either time moved forward, for
		/// example after an entry was added since the previous check. A deleted folder returns
		/// false. Each call refreshes, so the next call compares against the present state.
		/// </summary>
		internal static bool FolderCheck(DirectoryInfo dir)
		{
			DateTime lastAccess = dir.LastAccessTime;
			DateTime lastWrite = dir.LastWriteTime;
			dir.Refresh();
			return dir.Exists && (lastAccess < dir.LastAccessTime || lastWrite < dir.LastWriteTime);
		}

	} // Mod End
} // NS End
