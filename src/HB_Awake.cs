/*
 * Runs the mod's startup and per-frame work for HB. Awake moves old config files into the
 * Homebrewery config folder and checks the install layout. It then applies the Harmony patches,
 * loads vanilla races, meshes, armor renders, weapon types, projectile sets and effect objects,
 * and adds the manager components; an install error returns early and leaves _awakeCompleted
 * false. Cache_HBScriptableAssets needs GameManager and refuses to run unless Awake finished; it
 * relies on the race data from LoadVanillaAssets to spread vanilla parts between races and
 * register vanilla shop items. Update handles the Alt+X toggle, the slash chat shortcut, food
 * drain and the character-select preview keys.
 */
using BepInEx;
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
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Local
// ReSharper disable MemberCanBeMadeStatic.Local

namespace Homebrewery;

public partial class HB
{
	/// <summary>
	/// Copied from Time.realtimeSinceStartup once per frame in LateUpdate, so readers get a value
	/// that changes only between frames and does not call into Unity's Time API.
	/// </summary>
	public static float RealtimeSinceStartup { get; private set; }
	/// <summary>
	/// Starts when the component is constructed. StopTheClock stops it and reports the elapsed
	/// time.
	/// </summary>
	private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
	private void LateUpdate()
	{
		RealtimeSinceStartup = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Throws if GameManager has not set its current instance yet, so use it only after the game
	/// has created one.
	/// </summary>
	public static GameManager GM => GameManager._current.L() ?? throw new InvalidOperationException("Tried to use GameManager._current before it was ready!");

	/// <summary>
	/// The level picks the BepInEx logger method: 0 or any unknown value is info, 1 is debug, 2 is
	/// message, 3 is warning and 4 is error. A configured log level of -1 silences everything. A
	/// configured level above 1, 2 or 3 drops calls at that level; info and errors are never
	/// filtered otherwise. With the setting at 2, a level 1 call is dropped and a level 3 call is
	/// written. Without a config instance nothing is filtered.
	/// </summary>
	public static void Log(object? thing = null, int level = 0)
	{
		// If there's no config instance it will just continue, and nothing gets logged at all if it's -1
		if (MainConfig._current)
			if (MainConfig._current._logLevel.Value == -1) return;

		// Checked after the -1 silence check, so a silenced log also ignores nulls.
		if (thing == null)
		{
			_logger.LogError("Logged a null, nice one.");

			return;
		}

		switch (level)
		{
			// Extra debug stuff that doesn't show by default
			case 1:
				{
					// If there's no config instance it will continue, and if the log level is above debug then it won't continue
					if (MainConfig._current)
						if (MainConfig._current._logLevel.Value > 1) return;

					_logger.LogDebug(thing);

					break;
				}
			// Just a message... nothing important?
			case 2:
				{
					if (MainConfig._current)
						if (MainConfig._current._logLevel.Value > 2) return;

					_logger.LogMessage(thing);

					break;
				}
			// Something surprised this mod and it wants you to know!
			case 3:
				{
					if (MainConfig._current)
						if (MainConfig._current._logLevel.Value > 3) return;

					_logger.LogWarning($"{thing}\n");

					break;
				}
			// Something went wrong, and it might even inform you of the culprit!
			case 4:
				{
					_logger.LogError($"{thing}\n");

					break;
				}
			// Info, general stuff
			case 0:
			default:
				{
					_logger.LogInfo(thing);

					break;
				}
		}
	}

	/// <summary>
	/// Level names some callers use, valued as the levels above.
	/// </summary>
	internal enum LogType { Debug = 1, Message = 2, Warning = 3, Error = 4, error = 4 }
	internal enum DebugLevel { Log = 1, Important = 4 }
	internal const int Error = 4;

	/// <summary>
	/// Unity's Log is info and Warning is warning; Error, Assert and Exception are errors.
	/// </summary>
	public static void Log(object? thing, UnityEngine.LogType type) =>
		Log(thing, type == UnityEngine.LogType.Log ? 0 : type == UnityEngine.LogType.Warning ? 3 : 4);

	/// <summary>
	/// For the own level enums, whose values are the levels above.
	/// </summary>
	internal static void Log<T>(object? thing, T level) where T : struct, Enum => Log(thing, Convert.ToInt32(level));

	/// <summary>
	/// Moves only when the source exists and the destination does not, so a file that was already
	/// moved is never overwritten. A null path fails File.Exists and nothing moves.
	/// </summary>
	private static void TryMoveFile(string? source, string? destination)
	{
		if (File.Exists(source) && !File.Exists(destination))
			File.Move(source!, destination!);
	}

	/// <summary>
	/// Creates the Homebrewery and LimitCFGs config folders, then moves older config files from the
	/// root config folder and the HBLimitCFGs folder into them, dropping the HB_ prefix from file
	/// names. For example, HBLimitCFGs/HB_Imp_YourLimits.cfg becomes
	/// Homebrewery/LimitCFGs/Imp_YourLimits.cfg. CreateDirectory does nothing when a folder already
	/// exists, so this can run on every start.
	/// </summary>
	private static void ConfigMover()
	{
		_configHomebrewery = Directory.CreateDirectory(PathUtils.LongCombine(Paths.ConfigPath, "Homebrewery"));
		_limitCfgsFolder = Directory.CreateDirectory(new DirectoryInfo(PathUtils.LongCombine(_configHomebrewery.FullName, "LimitCFGs")).FullName);

		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "Homebrewery.cfg"), PathUtils.LongCombine(_configHomebrewery.FullName, "Homebrewery.cfg"));

		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HB_JiggleSettings.cfg"), PathUtils.LongCombine(_configHomebrewery.FullName, "JiggleSettings.cfg"));

		// BYRDLE
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Byrdle}_YourLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Byrdle}_YourLimits.cfg"));
		// CHANG
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Chang}_YourLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Chang}_YourLimits.cfg"));
		// IMP
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Imp}_YourLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Imp}_YourLimits.cfg"));
		// KUBOLD
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Kubold}_YourLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Kubold}_YourLimits.cfg"));
		// POON
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Poon}_YourLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Poon}_YourLimits.cfg"));

		// BYRDLE OTHERS
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Byrdle}_OthersLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Byrdle}_OthersLimits.cfg"));
		// CHANG OTHERS
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Chang}_OthersLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Chang}_OthersLimits.cfg"));
		// IMP OTHERS
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Imp}_OthersLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Imp}_OthersLimits.cfg"));
		// KUBOLD OTHERS
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Kubold}_OthersLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Kubold}_OthersLimits.cfg"));
		// POON OTHERS
		TryMoveFile(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs", $"{nameof(HB)}_{RaceType.Poon}_OthersLimits.cfg"), PathUtils.LongCombine(_limitCfgsFolder.FullName, $"{RaceType.Poon}_OthersLimits.cfg"));

		// The old HBLimitCFGs folder is removed only when nothing is left in it. Files that were
		// not moved, because their target already existed, keep the folder in place.
		if (Directory.Exists(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs"))
		 && !Directory.EnumerateFileSystemEntries(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs")).Any())
			Directory.Delete(PathUtils.LongCombine(Paths.ConfigPath, "HBLimitCFGs"));
	}
	private void Awake()
	{
		// Exceptions get full stack traces while starting up. Every exit path below sets this back
		// to ScriptOnly.
		Application.SetStackTraceLogType(UnityEngine.LogType.Exception, StackTraceLogType.Full);

		_self = this;

		// The memory usage enum's numeric value is passed as the log level, so any value outside 1
		// to 4 is logged as info.
		Application.memoryUsageChanged += (in ApplicationMemoryUsageChange newUsage) => Log($"ApplicationMemoryUsage.{newUsage.memoryUsage} reported! " +
		                                                  $"IF YOU SAW THIS LOG MESSAGE, PLEASE LET ME KNOW!", (int)newUsage.memoryUsage);

		// An inactive holder under the HB GameObject. Children parented here stay inactive because
		// their parent is inactive.
		_glbStorage = new GameObject("GLTFContainer");
		_glbStorage.transform.parent = _homebreweryGameObject.transform;

		_glbStorage.SetActive(false);

		// Runs before ConfigManager is added, so moved config files are already in the Homebrewery
		// folder when that component starts.
		ConfigMover();

		ConfigManager._current = _homebreweryGameObject.AddComponent<ConfigManager>();

		// Invariant culture keeps number and date formatting and parsing the same on every system
		// locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		Log($"Waking up at {DateTime.UtcNow:yyyy-MM-dd h:mm:ss tt} UTC... Game Version is: {Application.version}");

		// Stored so logged file paths can drop this prefix.
		_bepinPathLength = PathUtils.LongCombine(Paths.BepInExRootPath).Length;

		if (!Application.version.Equals("102026.a1", ORD))
			Log("This version of Homebrewery was made for game version '102026.a1', so be wary of issues arising due to game changes!", 3);

		FunStuff.Bumpscosity();

		Log($"AtlyssGLTF available: {AtlyssGLTF.Available}.", 0);

		// MainConfig._current is dereferenced from here on without a check, so it must be set by
		// this point.
		if (MainConfig._current._ignoreAtlyssGLTF.Value)
			Log("'Ignore AtylssGLTF' debug setting is on! - Homebrewery will not import any GLB files!", 4);

		Location = _dll.Directory;

		// Almost never...
		if (Location.Name.Equals("plugins", ORD))
		{
			Log("[InstallError] Homebrewery is not installed correctly! The DLL should not be directly in the BepInEx/plugins folder - Leave it inside its 'Galrenex232-Homebrewery' folder!", 4);

			Application.SetStackTraceLogType(UnityEngine.LogType.Exception, StackTraceLogType.ScriptOnly);

			return;
		}

		// Yes, almost never...
		if (Directory.Exists(PathUtils.LongCombine(Location.FullName, "plugins")))
			_isManualInstall = true;

		Internal = _isManualInstall
			? new(PathUtils.LongCombine(Location.FullName, "plugins", "Internal"))
			: new(PathUtils.LongCombine(Location.FullName, "Internal"));

		TexReplacer._folder = _isManualInstall
			? new(PathUtils.LongCombine(Location.FullName, "config", "TextureReplace"))
			: new(PathUtils.LongCombine(Paths.ConfigPath, "TextureReplace"));

		// Sprites and other internal files load from this folder, so startup stops when it is
		// missing and _awakeCompleted stays false.
		if (!Internal.Exists)
		{
			Log($"[InstallError] {nameof(Internal)} folder could not be found! Something is wrong with your mod installation!", 4);

			Application.SetStackTraceLogType(UnityEngine.LogType.Exception, StackTraceLogType.ScriptOnly);

			return;
		}

		TextureFile.BlitBleedSetup();

		HarmonyPatching();

		TexReplacer.Go();

		Log("Loading Vanilla assets!", 2);

		// Fills _raceStructs with Dictionary.Add, so it must run only once.
		// Cache_HBScriptableAssets later reads those entries by race key.
		LoadVanillaAssets();

		if (MainConfig._current._spreadVanillaParts.Value)
		{
			HairPartFolder.SetupVanillaHairParts();
			MiscPartFolder.SetupVanillaMiscParts();
			TailPartFolder.SetupVanillaTailParts();
			EarsPartFolder.SetupVanillaEarsParts();
		}

		TextureFile.CreateNothingTextureFile();
		MeshObj.CreateNothingMeshObj();

		Cond.IDSet();

		Log("Making Internal Sprites!", 2);
		// Each name maps to NAME.png in the Internal folder. Dictionary.Add throws on a repeated
		// key, so every name in this list must be distinct.
		var sprites = new[] { "based", "Nokia_3310", "BrokenDye", "joker", "VanityIco", "PortalIco", "ExitIco", "ForwardIco", "BackIco", "NextIco", "PreviousIco", "StorageIco", "DungeonIco", "SortIco", "FlipTogBG", "FlipTogOn"};

		foreach (var spr in sprites) Sprites.Add(spr, MakeSprite(Internal.FullName, spr));

		MainThreadJobber._current = _homebreweryGameObject.AddComponent<MainThreadJobber>();
		MeshObjManager._current = _homebreweryGameObject.AddComponent<MeshObjManager>();
		SpriteManager._current = _homebreweryGameObject.AddComponent<SpriteManager>();

		if (MainConfig._current._noFileSystemWatcher.Value)
			Log("FileSystemWatchers disabled: Automatic file reloading will not work! (This is fine if you don't need this feature)", 3);
		else
			Log("FileSystemWatchers enabled! This may add a dozen seconds to the load time, but automatic file reloading should be functional!", 3);

		ContentLoader._current = _homebreweryGameObject.AddComponent<ContentLoader>();

		Log("Registering chat commands!", 0);
		Cmd.RegisterCommands();

		if (CT.Enabled) CT.RegisterListeners();

		// Reached only when every install check passed.
		_awakeCompleted = true;

		Application.SetStackTraceLogType(UnityEngine.LogType.Exception, StackTraceLogType.ScriptOnly);
	}
	/// <summary>
	/// Hooray! Patching!
	/// </summary>
	private static void HarmonyPatching()
	{
		Log("Attempting Harmony Patching...", 0);

		// Applies every Harmony patch class in this assembly under the 'Homebrewery' id.
		_harmony.PatchAll(Assembly.GetExecutingAssembly());
	}

	/// <summary>
	/// Needs Awake to have completed and GameManager to be ready, since GM throws otherwise. It
	/// picks the four status conditions from the game's cache and lets ContentLoader load all items
	/// before fixing Byrdle beaks and vanilla hair textures. It then spreads parts between races,
	/// builds the vanilla shop items, and adds Phone last.
	/// </summary>
	internal static async Task Cache_HBScriptableAssets()
	{
		if (!_awakeCompleted)
		{
			Log($"{nameof(HB)}.{nameof(Awake)}() did not complete, skipping {nameof(Cache_HBScriptableAssets)}()!", 4);

			return;
		}

		Log($"{nameof(Cache_HBScriptableAssets)}()", 1);

		// Each lookup is kept only if the cached condition is a ScriptableStatusCondition. A
		// missing or different condition leaves the matching Cond field unchanged.
		if (GM._cachedScriptableConditions.TryGetValue((int)ConditionType.Bleed, out ScriptableCondition? condition))
			if (condition is ScriptableStatusCondition bleed)
				Cond._bleed = bleed;

		if (GM._cachedScriptableConditions.TryGetValue((int)ConditionType.Cold, out condition))
			if (condition is ScriptableStatusCondition cold)
				Cond._cold = cold;

		if (GM._cachedScriptableConditions.TryGetValue((int)ConditionType.Hot, out condition))
			if (condition is ScriptableStatusCondition burn)
				Cond._burn = burn;

		if (GM._cachedScriptableConditions.TryGetValue((int)ConditionType.Poison, out condition))
			if (condition is ScriptableStatusCondition poison)
				Cond._poison = poison;

		if (ContentLoader._current)
		{
			// Registered before InitAllItems, so the alias names are already in place while items
			// load.
			ModelAliases();
			// Awake for all contentloaders done first, otherwise this will break
			await ContentLoader._current.InitAllItems();

			MouthPartFolder.ByrdleBeaksAndMouths();
			HairPartFolder.SetVanillaHairTextures();
		}

		// Reads all five races by key. LoadVanillaAssets must have added them, or the indexer
		// throws.
		if (MainConfig._current._spreadVanillaParts.Value)
		{
			Log("Sharing Vanilla parts around!", 0);

			Log($"Sharing Vanilla parts to {RaceType.Byrdle}!", 1);
			PartSpreader(_raceStructs[RaceType.Byrdle]);
			Log($"Sharing Vanilla parts to {RaceType.Chang}!", 1);
			PartSpreader(_raceStructs[RaceType.Chang]);
			Log($"Sharing Vanilla parts to {RaceType.Imp}!", 1);
			PartSpreader(_raceStructs[RaceType.Imp]);
			Log($"Sharing Vanilla parts to {RaceType.Kubold}!", 1);
			PartSpreader(_raceStructs[RaceType.Kubold]);
			Log($"Sharing Vanilla parts to {RaceType.Poon}!", 1);
			PartSpreader(_raceStructs[RaceType.Poon]);
		}

		Log($"Generating a shop source for some vanilla items!", 2);
		GetVanillaItems();

		Phone._current = _homebreweryGameObject.AddComponent<Phone>();
	}

	/// <summary>
	/// Each inner array is one pair, passed to CreateAlias in order as (first, second). The second
	/// list does the same for meshes through MeshObj.
	/// </summary>
	internal static void ModelAliases()
	{
#pragma warning disable S3926
		{
			string[][] aliasModels =
			{
				["hood", "hood01"],
				["robeSkirt", "robeSkirt01"],
				["armCuffs_00", "armCuff01"],
				["armCuffs_01", "armCuff02"],
				["armCuffs_02", "armCuff03"],
				["chestMesh_00", "chestpiece03"],
				["hipMesh_00", "legPads03"],
				["legCuffs_00", "legCuffs03"],
				["legCuffs_01", "shinPads01"],
				["chestTabard_00", "chestTabard02"],
				["chestTabard_01", "chestTabard03"],
				["belt_00", "beltSash02"],
			};

			foreach (string[] array in aliasModels)
				ArmorRenderFile.CreateAlias(array[0], array[1]);

			string[][] meshAlias =
			{
				["_collar_00", "vikingArmor_collar"],
				["Galrenex-Homebrewery-Mesh-warlockArmor_collar", "warlockArmor_collar"],
				["Galrenex-Homebrewery-Mesh-thiefArmor_collar", "thiefArmor_collar"],
				["Galrenex-Homebrewery-Mesh-mysticArmor_collar", "mysticArmor_collar"],
				["Galrenex-Homebrewery-Mesh-maidArmor_collar", "maidArmor_collar"],
			};

			foreach (string[] array in meshAlias)
				MeshObj.CreateAlias(array[0], array[1]);
		}
#pragma warning restore S3926
	}

	internal static void WeaponTypeAliases()
	{
		// For each pair, when the first name is a known weapon type, the second name is made to
		// point at the same type. An unknown first name is skipped. 'Sword' is both a target and a
		// source: once the Blade entry maps 'Sword' to the Blade type, the later Sword entry
		// copies whatever 'Sword' then holds to Strength_Melee_1H0.
		Dictionary<String, String> aliasTypes = new()
		{
			{ "Katars", "Dexterity_Melee_2H" },
			{ "Scepter", "Mind_Ranged_1H" },
			{ "Bell", "Mind_Ranged_2H" },
			{ "Blade", "Sword" },
			{ "Sword", "Strength_Melee_1H0" },
			{ "Mace", "Strength_Melee_1H1" },
			{ "Bow", "Dexterity_Ranged_2H0" },
			{ "Shotgun", "Dexterity_Ranged_2H1" },
			{ "Hammer", "Strength_Melee_2H0" },
			{ "Greatblade", "Strength_Melee_2H1" },
			{ "Polearm", "Strength_Melee_2H2" },
			{ "Volwhip", "whip" },
		};

		foreach ((string og, string alias) in aliasTypes)
			if (WeaponItemFolder._weaponTypes.TryGetValue(og, out ScriptableWeaponType? type))
				WeaponItemFolder._weaponTypes[alias] = type;
	}

	internal static void ProjectileSetAliases()
	{
		// Follows the same scheme for projectile sets, whose keys are asset names with the
		// weaponProjectileSet_ prefix removed by LoadVanillaAssets. The indexer overwrites any
		// existing key with the alias.
		Dictionary<String, String> aliasSets = new()
		{
			{ "scepter_normal_00", "scepter(ele_normal)" },
			{ "scepter_sapphite", "scepter(sapphite)" },
			{ "scepter_wizWand", "scepter(wizscepter)" },
			{ "scepter_fire_00", "scepter(ele_fire)_00" },
			{ "scepter_fire_01", "scepter(ele_fire)_01" },
			{ "scepter_water_00", "scepter(ele_water)_00" },
			{ "scepter_water_01", "scepter(ele_water)_01" },
			{ "scepter_divaBaton", "slmDivaBaton" },
			{ "scepter_voalstark", "scepter(voalstark)" },
			{ "scepter_shadow_00", "scepter(ele_shadow)" },
			{ "scepter_shadow_01", "scepter(ele_shadow)_alt00" },
			{ "gun_standard", "gun_00" },
		};

		foreach ((string og, string alias) in aliasSets)
			if (WeaponItemFolder._projectileSets.TryGetValue(og, out ScriptableWeaponProjectileSet? set))
				WeaponItemFolder._projectileSets[alias] = set;
	}

	/// <summary>
	/// Appends every other race's vanilla eyes, mouths and skins to this race's arrays and
	/// registers a name for each new index. An index is the array length before appending plus the
	/// position in the other race's list. If this race has 5 eye textures and the other has 3, the
	/// names end in 0, 1 and 2 and map to indices 5, 6 and 7.
	/// </summary>
	private static void PartSpreader(RaceStruct struct1)
	{
		// Eyes
		foreach (var struct2 in _raceStructs.Values)
		{
			// Skipping the race itself keeps its own parts from being added twice.
			if (struct2._type == struct1._type) continue;

			int i = 0;
			int x;

			foreach (var eye in struct2._eyes)
			{
				x = struct1._scriptRace._eyeTextures.Length + i;
				string eyeName = $"Atlyss-Eyes-{struct2._scriptRace._raceName}{i}";
				i++;
				EyesPartFolder._dictionary.AddName(struct1._type, eyeName, x);
			}

			// The array is extended only after the names are registered, because the index math
			// above reads the old length.
			struct1._scriptRace._eyeTextures =
			[
				..struct1._scriptRace._eyeTextures,
				..struct2._eyes
			];

			i = 0;
			// Kubold never receives other races' mouths, so its mouth array and names stay as they
			// were.
			if (struct1._type != RaceType.Kubold)
			{
				foreach (var mouth in struct2._mouth)
				{
					x = struct1._scriptRace._mouthTextures.Length + i;
					string mouthName = $"Atlyss-Mouth-{struct2._scriptRace._raceName}{i}";
					i++;
					MouthPartFolder._dictionary.AddName(struct1._type, mouthName, x);
				}
				
				struct1._scriptRace._mouthTextures =
				[
					..struct1._scriptRace._mouthTextures,
					..struct2._mouth
				];
			}

			// Reset for the next part type so names restart at 0.
			i = 0;
			foreach (var skin in struct2._skins)
			{
				x = struct1._scriptRace._skinTextureGroups.Length + i;
				string skinName = $"Atlyss-Skin-{struct2._scriptRace._raceName}{i}";
				i++;
				SkinPartFolder._dictionary.AddName(struct1._type, skinName, x);
			}

			struct1._scriptRace._skinTextureGroups =
			[
				..struct1._scriptRace._skinTextureGroups,
				..struct2._skins
			];
		}

	}

	/// <summary>
	/// Regenerates the vanilla pack's ID, then wraps chosen vanilla items as shop entries: thirteen
	/// dyes with sort indices 1 to 13, and five tops and five bottoms at index 0. Names that are
	/// not in the game's item cache are skipped. The final sort goes by that index and then by
	/// name, so the dyes keep the listed order and the clothes, sharing index 0, fall back to name
	/// order.
	/// </summary>
	private static void GetVanillaItems()
	{
		ContentPack._atylssItself.RegenerateID();

		(string og, int newInt)[] vanillaDyes =
		[
			( "Red Dye"    , 1 ),
			( "Orange Dye" , 2 ),
			( "Lime Dye"   , 3 ),
			( "Green Dye"  , 4 ),
			( "Blue Dye"   , 5 ),
			( "Cyan Dye"   , 6 ),
			( "Yellow Dye" , 7 ),
			( "Brown Dye"  , 8 ),
			( "Pink Dye"   , 9 ),
			( "Purple Dye" , 10 ),
			( "White Dye"  , 11 ),
			( "Grey Dye"   , 12 ),
			( "Black Dye"  , 13 ),
		];
		foreach ((string og, int index) in vanillaDyes)
		{
			if (GM._cachedScriptableItems.TryGetValue(og, out ScriptableItem? scriptableItem))
			{
				// Make most vanilla dyes infinite, for fun
				if (scriptableItem is ScriptableArmorDye armorDye)
					armorDye._unperishable = true;

				ContentPack._atylssItself.AddToAllItems(new VanillaItemFolder(scriptableItem, index, ItemClass.Dye));
			}
		}

		string[] tops = ["Necro Marrow", "Leather Top", "Sagecloth Top", "Aero Top", "Nutso Top"];
		foreach (string vanillaTop in tops)
			if (GM._cachedScriptableItems.TryGetValue(vanillaTop, out ScriptableItem? scriptableItem))
				ContentPack._atylssItself.AddToAllItems(new VanillaItemFolder(scriptableItem, 0, ItemClass.Chestpiece));

		string[] bots = ["Necro Caustics", "Leather Britches", "Sagecloth Shorts", "Aero Pants", "Nutso Pants"];
		foreach (string vanillaBot in bots)
			if (GM._cachedScriptableItems.TryGetValue(vanillaBot, out ScriptableItem? scriptableItem))
				ContentPack._atylssItself.AddToAllItems(new VanillaItemFolder(scriptableItem, 0, ItemClass.Leggings));

		ContentPack._atylssItself.SortItems(SortType.BySortIndexThenName);
	}

	/// <summary>
	/// Loads NAME.png from the given folder into a texture, with the filter mode taken from config,
	/// and wraps the whole texture in a sprite centred on its middle. A missing file is logged, and
	/// an empty byte array goes to LoadImage instead, so a sprite is still returned for the name.
	/// </summary>
	private static Sprite MakeSprite(string path, string name)
	{
		string pathOfTexture = PathUtils.LongCombine(path, $"{name}.png");
		byte[] array = [];
		if (!File.Exists(pathOfTexture))
		{
			// Slices off the BepInEx root length, so the path is shown relative to that root.
			Log($"[InternalFileMissing] Could not find the file: \"{pathOfTexture[_bepinPathLength..]}\"", 4);
		}
		else
			array = File.ReadAllBytes(pathOfTexture);

		// The 1x1 size only starts the texture; LoadImage resizes it to the image it decodes.
		Texture2D texture2D = new(1, 1, TextureFormat.ARGB32, false)
		{
			name = name + "_Tex",
			anisoLevel = 16,
			filterMode = (FilterMode)MainConfig._current._filterMode.Value,
			mipMapBias = 0f
		};
		// Passing true marks the texture non-readable after upload, so its pixels cannot be read
		// back from script.
		ImageConversion.LoadImage(texture2D, array, true);
		Rect rect = new(0f, 0f, texture2D.width, texture2D.height);
		Vector2 pivot = new(0.5f, 0.5f);
		Sprite sprite = Sprite.Create(texture2D, rect, pivot);
		sprite.name = name + "_Spr";
		return sprite;
	}
}

// ! Update !
public partial class HB
{
	/// <summary>
	/// Runs every frame. It handles the Alt+X toggle, then the slash shortcut, then, while hotkeys
	/// are on, the food drain and the character-select preview keys.
	/// </summary>
	private void Update()
	{
		// You know...
		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyUp(KeyCode.X))
		{
			_hotkeysOn = !_hotkeysOn;

			Log($"Toggled hotkeysOn to {_hotkeysOn}");
		}

		// After one MissingField or NullReference exception, the shortcut stays off for the rest
		// of the session. Other exception types still propagate.
		if (!_chatIsKill)
		{
			try { SlashShortcut(); }
			catch (Exception ex) when (ex is MissingFieldException or NullReferenceException)
			{
				_chatIsKill = true;

				Log($"{nameof(SlashShortcut)} experienced a MissingField or NullRef Exception! Not trying again.", 4);
			}
		}

		if (_hotkeysOn)
		{
			// True only in game, with the main player outside chat and UI.
			bool player = CheckMainPlayer() && !Player._mainPlayer._inChat && !Player._mainPlayer._inUI;

			if (!player && Input.GetKeyDown(KeyCode.R))
				_ = Controls._anyCtrl;

			if (player)
			{
				// Food drains one unit per _foodDigestRate seconds. With a rate of 60, a 0.5 s
				// frame removes about 0.0083. A rate of 0 gives negative infinity here, which the
				// clamp turns into 0. The drain stops whenever hotkeys are off, because it sits
				// inside this block.
				_foodLevel -= Time.deltaTime / MainConfig._current._foodDigestRate.Value;
				if (_foodLevel < 0) _foodLevel = 0;
			}

			// Character model debug shortcuts
			// At character selection menu
			if (MainMenuManager._current.L()?._mainMenuCondition == MainMenuCondition.Active_Main_CharSelect
				&& MainMenuManager._current._characterSelectManager.L()?._setRaceModelED.L()?._playerRaceModel != null
				&& !Controls._anyCtrl)
			{
				if (Input.GetKeyUp(KeyCode.W))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_EyeCondition(EyeCondition.Blink, 2.0f);

				if (Input.GetKeyUp(KeyCode.S))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_EyeCondition(EyeCondition.Lookaway, 2.0f);

				if (Input.GetKeyUp(KeyCode.A))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_EyeCondition(EyeCondition.Lookleft, 2.0f);

				if (Input.GetKeyUp(KeyCode.D))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_EyeCondition(EyeCondition.Lookright, 2.0f);

				if (Input.GetKeyUp(KeyCode.E))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_EyeCondition(EyeCondition.Stunned, 2.0f);

				if (Input.GetKeyUp(KeyCode.Q))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_EyeCondition(EyeCondition.Tired, 2.0f);

				if (Input.GetKeyUp(KeyCode.R))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_EyeCondition(EyeCondition.Dead, 2.0f);

				// Mouth
				if (Input.GetKeyUp(KeyCode.F))
					MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel.Set_MouthCondition(MouthCondition.Open, 2.0f);
			}
		} // aHotkeysOn
	}
}

// ! Update !
public partial class HB
{
	/// <summary>
	/// Once true, Update stops calling SlashShortcut.
	/// </summary>
	private Boolean _chatIsKill = false;
	/// <summary>
	/// Opens chat with a leading slash when '/' is pressed. It does nothing when the option is off,
	/// there is no main player, the player is buffering, the console, a dialog or settings are
	/// open, or chat is already focused or still in its input buffer.
	/// </summary>
	private void SlashShortcut()
	{
		if (!MainConfig._current._slashShortcut.Value || !Player._mainPlayer || Player._mainPlayer._bufferingStatus ||
		    HostConsole._current._isOpen || DialogManager._current._isDialogEnabled || SettingsManager._current._isOpen)
			return;

		if (ChatBehaviour._current._focusedInChat || ChatBehaviour._current._inputBuffer != 0f)
			return;

		if (Input.GetKeyDown(KeyCode.Slash))
		{
			if (ChatBehaviour._current._focusInputSfx)
				ChatBehaviour._current.aSrc.PlayOneShot(ChatBehaviour._current._focusInputSfx, 0.55f);
			
			ChatBehaviour._current._chatAssets._chatInput.ActivateInputField();
			ChatBehaviour._current._focusedInChat = true;
			// A nonzero input buffer is one of the busy conditions checked above, so another slash
			// cannot reopen chat while it lasts.
			ChatBehaviour._current._inputBuffer = 0.12f;
			// The slash is written by a coroutine on the next frame, not now.
			StartCoroutine(AddSlash());
		}
	}

	/// <summary>
	/// Waits one frame, then replaces the input text with a single slash and moves the caret to the
	/// end without selecting.
	/// </summary>
	private static IEnumerator AddSlash()
	{
		yield return null;
		ChatBehaviour._current._chatAssets._chatInput.text = "/";
		ChatBehaviour._current._chatAssets._chatInput.MoveTextEnd(false);
	}

	[DebuggerNonUserCode]
	internal static void DropMe(string item, int n = 1)
	{
		// Resolves the name with the chat command matcher. Unknown names only log a warning.
		if (!Cmd.ItemMatcher(item, out var scriptableItem))
		{
			Log($"{item} is not a real item!", 3);

			return;
		}

		// Spawns n of the item at the main player's position, tied to the player's net identity
		// and transform.
		GameManager._current.Client_SpawnLocalItemObject(new()
		{
			_itemName = scriptableItem._itemName,
			_quantity = n
		}, Player._mainPlayer.netIdentity, Player._mainPlayer.transform.position, 0, Player._mainPlayer.transform, true);
	}
}

// ! Vanilla Content !
public partial class HB
{
	/// <summary>
	/// Loads vanilla assets through Resources, stores them in the mod's lookup tables, and writes
	/// each group's names into DataExtractor's asset list. It uses Dictionary.Add on _raceStructs,
	/// so a second call throws on the repeated race keys. Meshes found by name with FirstOrDefault
	/// may be null, which is why every group is filtered for null before storing.
	/// </summary>
	internal static void LoadVanillaAssets()
	{
		_playerRace_imp = Resources.Load<ScriptablePlayerRace>("_race/01_race_imp/playerrace_imp");
		_playerRace_poon = Resources.Load<ScriptablePlayerRace>("_race/02_race_poon/playerrace_poon");
		_playerRace_kubold = Resources.Load<ScriptablePlayerRace>("_race/03_race_kubold/playerrace_kubold");
		_playerRace_byrdle = Resources.Load<ScriptablePlayerRace>("_race/04_race_byrdle/playerrace_byrdle");
		_playerRace_chang = Resources.Load<ScriptablePlayerRace>("_race/05_race_chang/playerrace_chang");

		// Read before any hair meshes are appended, so it counts only the vanilla Byrdle
		// hairstyles.
		_byrdleVanillaHairsCount = _playerRace_byrdle._hairStyleMeshes.Length;

		_raceStructs.Add(RaceType.Imp, new(
			RaceType.Imp, _playerRace_imp, _playerRace_imp._raceModel.GetComponent<PlayerRaceModel>()));
		_raceStructs.Add(RaceType.Poon, new(
			RaceType.Poon, _playerRace_poon, _playerRace_poon._raceModel.GetComponent<PlayerRaceModel>()));
		_raceStructs.Add(RaceType.Kubold, new(
			RaceType.Kubold, _playerRace_kubold, _playerRace_kubold._raceModel.GetComponent<PlayerRaceModel>()));
		_raceStructs.Add(RaceType.Chang, new(
			RaceType.Chang, _playerRace_chang, _playerRace_chang._raceModel.GetComponent<PlayerRaceModel>()));

		// Byrdle MOUTH setup
		_playerRace_byrdle._disableEarSelector = false;
		_playerRace_byrdle._disableMouthSelector = false;

		MouthTextureGroup byrdleBeak1 = new () {
			_closed = Resources.Load<Texture>("_graphic/_mesh/00_player/player_meshes/_racemesh_byrdle/byrdlebeaktex_02"),
			_open = Resources.Load<Texture>("_graphic/_mesh/00_player/player_meshes/_racemesh_byrdle/byrdlebeaktex_02")
		};

		MouthTextureGroup byrdleBeak2 = new () {
			_closed = Resources.Load<Texture>("_graphic/_mesh/00_player/player_meshes/_racemesh_byrdle/byrdlebeaktex_01"),
			_open = Resources.Load<Texture>("_graphic/_mesh/00_player/player_meshes/_racemesh_byrdle/byrdlebeaktex_01")
		};

		MouthTextureGroup mystomystery = new () {
			_closed = Texture2D.blackTexture,
			_open = Texture2D.blackTexture
		};

		MouthTextureGroup mystomystery2 = new () {
			_closed = null!,
			_open = null!
		};

		// Byrdle's mouth array is emptied before its RaceStruct is built, so the struct starts
		// with no mouth textures; the four entries are set afterwards.
		_playerRace_byrdle._mouthTextures = [];
		_raceStructs.Add(RaceType.Byrdle, new(
			RaceType.Byrdle, _playerRace_byrdle, _playerRace_byrdle._raceModel.GetComponent<PlayerRaceModel>()));
		// Counted from the struct built just above.
		_byrdleVanillaBeaksCount = _raceStructs[RaceType.Byrdle]._miscSkinned.Length;
		// The order here fixes the indices named below: 0 has no textures, 1 and 2 are the two
		// beak textures, and 3 is plain black.
		_playerRace_byrdle._mouthTextures =
		[
			mystomystery2,
			byrdleBeak1,
			byrdleBeak2,
			mystomystery
		];

		MouthPartFolder._dictionary.AddName(RaceType.Byrdle, "UseBeak'sTextureIfAny", 0);
		MouthPartFolder._dictionary.AddName(RaceType.Byrdle, "Atlyss-Byrdle-Mouth-ByrdleBeakTex_02", 1);
		MouthPartFolder._dictionary.AddName(RaceType.Byrdle, "Atlyss-Byrdle-Mouth-ByrdleBeakTex_01", 2);
		MouthPartFolder._dictionary.AddName(RaceType.Byrdle, "Galrenex-Homebrewery-Byrdle-Mouth-hbInvisBeak", 3);

		_unlitColorAdjustCutout = Resources.Load<Shader>("_graphic/_shader/unlit_coloradjust_cutout");

		// Armor Meshes

		List<Mesh> array1 = [];
		array1.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_armormeshes/_collars"));
		array1.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_armormeshes/_shoulderpads/"));
		array1.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_armormeshes/_helms/"));
		array1.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_armormeshes/_capes/"));
		array1.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/03_item/03_shield/"));
		array1.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/03_item/01_weapon/"));
		var mehh = array1.Condense();
		foreach (var merer in Resources.LoadAll<Mesh>("_graphic/_mesh/03_item/01_weapon/weapon_models"))
			Resources.UnloadAsset(merer);

		if (!mehh.Any()) Log("No vanilla Gear Meshes loaded! Gonna have to check the container paths in the assets!", 4);
		else
		{
			DataExtractor._loadedAssetsList.AppendLine("Gear Meshes:");
			// Null meshes are skipped. A line is added to the asset list only when
			// StashVanillaMesh returns true.
			foreach (Mesh mesh in mehh.Where(m => m != null))
			{
				if (MeshObj.StashVanillaMesh(mesh, out string assetLogLine)) DataExtractor._loadedAssetsList.AppendLine(assetLogLine);
			}
		}

		// Hair

		List<Mesh> array2 = [];
		array2.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_byrdle/_hairstyles/"));
		array2.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_chang/_hairstyles/"));
		array2.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_imp/_hairstyles/"));
		array2.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairstyles/"));
		array2.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_poon/_hairstyles/"));

		// LoadAll on one model returns its submeshes. FirstOrDefault picks the named part, or adds
		// null when the name is absent.
		array2.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/mouth/mouthenemy_fbx")
			.FirstOrDefault(m => m.name.Equals("_mouthEnemy_hair", ORD)));
		array2.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/mouth/mouthenemy_alt00_fbx")
			.FirstOrDefault(m => m.name.Equals("_mouthEnemy_alt00_hair", ORD)));
		array2.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/02_friendlynpc/angela/angela_mesh")
			.FirstOrDefault(m => m.name.Equals("angela_hairTuft", ORD)));
		array2.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/02_friendlynpc/rukkah/ruko_fbx")
			.FirstOrDefault(m => m.name.Equals("_ruko_hair", ORD)));
		array2.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/02_friendlynpc/sally/sally_fbx")
			.FirstOrDefault(m => m.name.Equals("_sally_hair", ORD)));
		array2.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/_sallyworker_00")
			.FirstOrDefault(m => m.name.Equals("_sallyworker00_hair", ORD)));
		array2.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/02_friendlynpc/vivian/vivi_fbx")
			.FirstOrDefault(m => m.name.Equals("_vivi_hair", ORD)));

		var hair = array2.Condense();
		if (!hair.Any()) Log("No vanilla Hair Meshes loaded! Gonna have to check the container paths in the assets!", 4);
		else
		{
			DataExtractor._loadedAssetsList.AppendLine($"\nHair Meshes:");
			foreach (Mesh hairIG in hair.Where(m => m != null))
			{
				if (MeshObj.StashVanillaMesh(hairIG, out string assetLogLine)) DataExtractor._loadedAssetsList.AppendLine(assetLogLine);
			}
		}

		// Making the helm hair here since it's not a vanilla part
		Mesh impHelmHair = new() { name = "chang_helmHair" };
		// An empty mesh named chang_helmHair is made non-readable and stored like a vanilla mesh,
		// so lookups by that name find a mesh.
		impHelmHair.UploadMeshData(true);
		MeshObj.StashVanillaMesh(impHelmHair, out _);

		// Static Misc Meshes
		List<Mesh> array3 = [];
		array3.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_imp/_horns/"));
		array3.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_horns/"));
		array3.AddRange(Resources.LoadAll<Mesh>("_graphic/_mesh/00_player/player_meshes/_racemesh_poon/_horns/"));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/lordboar/lordboar")
			.FirstOrDefault(m => m.name.Equals("_lordBoar_horns", ORD)));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/mekboar/mekboar_fbx")
			.FirstOrDefault(m => m.name.Equals("mekboar_horn", ORD)));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/moth/mothcreep_fbx")
			.FirstOrDefault(m => m.name.Equals("_moth_horn", ORD)));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/rageboar/rageboar_fbx")
			.FirstOrDefault(m => m.name.Equals("rageBoar_horn", ORD)));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/warboar/warboar_fbx")
			.FirstOrDefault(m => m.name.Equals("warboar_horn", ORD)));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/01_creep/wizboar/wizboar")
			.FirstOrDefault(m => m.name.Equals("wizboar_scepter", ORD)));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/02_friendlynpc/angela/angela_mesh")
			.FirstOrDefault(m => m.name.Equals("angela_horns", ORD)));
		array3.Add(Resources.LoadAll<Mesh>("_graphic/_mesh/02_friendlynpc/enok/enok_fbx")
			.FirstOrDefault(m => m.name.Equals("_enok_horns", ORD)));

		var hornsIG = array3.Condense();
		if (!hornsIG.Any()) Log("No vanilla Static Misc Meshes loaded! Gonna have to check the container paths in the assets!", 4);
		else
		{
			DataExtractor._loadedAssetsList.AppendLine($"\nStatic Misc Meshes:");
			foreach (Mesh mesh in hornsIG.Where(m => m != null))
			{
				if (MeshObj.StashVanillaMesh(mesh, out string assetLogLine)) DataExtractor._loadedAssetsList.AppendLine(assetLogLine);
			}
		}

		ScriptableArmorRender[] renderArray = [..Resources.LoadAll<ScriptableArmorRender>("_graphic/_mesh/00_player/player_meshes/_armormeshes").ToArray()];
		var armRennyIG = renderArray.Condense();
		if (!armRennyIG.Any()) Log("No vanilla ScriptableArmorRenders loaded! Gonna have to check the container paths in the assets!", 4);
		else
		{
			DataExtractor._loadedAssetsList.AppendLine($"\nArmorRenders:");
			foreach (ScriptableArmorRender arender in armRennyIG.Where(m => m != null))
			{
				if (ArmorRenderFile.StashVanillaArmorRender(arender, out string assetLogLine)) DataExtractor._loadedAssetsList.AppendLine(assetLogLine);
			}
		}
		// Turns on the thigh blendshape for the vanilla robeSkirt render when the lookup finds it.
		if (ArmorRenderFile.LookupArmorRender("robeSkirt", out ArmorRenderFile file, out ScriptableArmorRender render))
		{
			render!._useThighBlendshape = true;
		}

		ScriptableWeaponType[] typeArray = [..Resources.LoadAll<ScriptableWeaponType>("_weapontype/").ToArray()];
		if (!typeArray.Any()) Log("No ScriptableWeaponTypes loaded! Gonna have to check the container paths in the assets!", 4);
		else
		{
			DataExtractor._loadedAssetsList.AppendLine($"\nWeaponTypes:");
			foreach (ScriptableWeaponType weaponType in typeArray.Where(m => m != null))
			{
				// Keyed by class tag, so a later type with the same tag replaces an earlier one.
				WeaponItemFolder._weaponTypes[weaponType!._weaponTypeClassTag] = weaponType;

				DataExtractor._loadedAssetsList.AppendLine(weaponType!._weaponTypeClassTag);
			}
			// Aliases are added only after the types are stored, and only if any types loaded.
			WeaponTypeAliases();
		}

		ScriptableWeaponProjectileSet[] projArray = [..Resources.LoadAll<ScriptableWeaponProjectileSet>("_prefab/_entity/_projectile/").ToArray()];
		if (!projArray.Any()) Log("No ScriptableWeaponProjectileSets loaded! Gonna have to check the container paths in the assets!", 4);
		else
		{
			DataExtractor._loadedAssetsList.AppendLine($"\nProjectileSets:");
			foreach (ScriptableWeaponProjectileSet projSet in projArray.Where(m => m != null))
			{
				// The prefix is removed case-insensitively, so weaponProjectileSet_gun_standard
				// becomes gun_standard.
				string name = projSet!.name.Replace($"weaponProjectileSet_", string.Empty, ORD);
				WeaponItemFolder._projectileSets[name] = projSet;

				DataExtractor._loadedAssetsList.AppendLine(name);
			}
			ProjectileSetAliases();
		}

		// Items
		// Do consumables and dye look ups
		if (ConsumableItemFolder.DefaultConsumableObject == null)
			Log("_consumableeffect_healthconsumable did not load! Gonna have to check the container paths in the assets!", 4);

		if (DyeItemFolder.DyeObject == null)
			Log("_consumableeffect_blackdye did not load! Gonna have to check the container paths in the assets!", 4);

		List<GameObject> cantLook = [];
		cantLook.AddRange(Resources.LoadAll<GameObject>("_item/02_consumable/01_dye/"));
		cantLook.AddRange(Resources.LoadAll<GameObject>("_item/02_consumable/02_skillscroll/"));
		cantLook.AddRange(Resources.LoadAll<GameObject>("_item/02_consumable/03_status/"));
		cantLook.AddRange(Resources.LoadAll<GameObject>("_generalconditions/"));
		// From the skill folder, only condition effect and condition object prefabs are kept.
		cantLook.AddRange(Resources.LoadAll<GameObject>("_skill/").Where(c =>
			c.name.StartsWith("_conditionEffect_", ORD) || c.name.StartsWith("_conditionObject_", ORD)));

		var allTheGobs = cantLook.Condense();
		foreach (GameObject consumableGAP in allTheGobs.Where(m => m != null))
		{
			// All three prefixes are removed, so effect names from different folders share one key
			// space, and the dictionary ignores case.
			string name = consumableGAP.name.Replace("_consumableEffect_", string.Empty, ORD)
				.Replace($"_conditionEffect_", string.Empty, ORD)
				.Replace($"_conditionObject_", string.Empty, ORD);
			// On a clash, the second object is stored under its name plus HB. A third clash is
			// logged and that object is dropped.
			if (!ConsumableObjects.TryAdd(name, consumableGAP))
				if (!ConsumableObjects.TryAdd($"{name}{nameof(HB)}", consumableGAP))
					Log($"ConsumableObject Name: {consumableGAP.name} is too frequent! Cannot add to {nameof(ConsumableObjects)} Dictionary!", 4);
		}
		// Set after the loop, so this entry replaces any loaded object with the same name.
		ConsumableObjects["Nothing"] = ConsumableItemFolder.NothingGameObject; // "nothing" vanilla name, not needed but explains better than the other Nothings
		ConsumableObjects.Remove("crya");

		if (ConsumableObjects.Count == 0)
			Log("No GameObjects for consumable/condition effects loaded! Gonna have to check the container paths in the assets!", 4);
		else
		{
			DataExtractor._loadedAssetsList.AppendLine($"\nConsumableObjects:");
			foreach (string o in ConsumableObjects.Keys)
			{
				DataExtractor._loadedAssetsList.AppendLine(o);
			}
		}

		OrcaTail();
	}

	/// <summary>
	/// Copies an orca NPC prefab, strips it down to its tail bones, keeps the copy inactive under
	/// the HB GameObject, and registers it in TailPartFolder._vanillaTails as _sanctumOrca.
	/// Children are destroyed by index from the highest down, because DestroyImmediate removes a
	/// child at once and shifts the later indices. If the prefab is missing, nothing happens. If
	/// its hierarchy has fewer children than expected, GetChild throws, the error is logged and no
	/// tail is registered.
	/// </summary>
	private static void OrcaTail()
	{
		GameObject? civ    = Resources.Load<GameObject>(
			"_prefab/_entity/_npc/_orcacivilian/_npc_sanctumcivilian_blu");
		try
		{
			if (civ)
			{
				GameObject cop = Instantiate(civ);
				cop.SetActive(false);
				cop.name = $"_sanctumOrca";
				DestroyImmediate(cop.GetComponent<CharacterBlink>());

				// Sound Emotes
				DestroyImmediate(cop.transform.GetChild(5).gameObject);
				DestroyImmediate(cop.transform.GetChild(4).gameObject);
				DestroyImmediate(cop.transform.GetChild(3).gameObject);
				DestroyImmediate(cop.transform.GetChild(2).gameObject);
				DestroyImmediate(cop.transform.GetChild(1).gameObject); // Audio

				Transform npc   = cop.transform.GetChild(0);
				// Captured before any destruction, so later index shifts do not change which
				// transform this is.
				Transform rScap = npc.transform.GetChild(7);
				// Moved to the copy's root before children 5 to 0 are destroyed, which keeps it
				// alive.
				npc.transform.GetChild(6).parent = cop.transform;
				DestroyImmediate(npc.transform.GetChild(5).gameObject); // Particles
				DestroyImmediate(npc.transform.GetChild(4).gameObject); // foreleg
				DestroyImmediate(npc.transform.GetChild(3).gameObject); // Name
				DestroyImmediate(npc.transform.GetChild(2).gameObject); // Ears
				DestroyImmediate(npc.transform.GetChild(1).gameObject); // Balls
				DestroyImmediate(npc.transform.GetChild(0).gameObject); // Chest

				//SexyTail
				//	Rump
				//		Root
				//			Tail_middle
				//				Tail_end
				Transform root    = rScap.GetChild(0).GetChild(0);
				DestroyImmediate(root.transform.GetChild(2).gameObject); // Tail_middle
				DestroyImmediate(root.transform.GetChild(1).gameObject); // Root

				Transform Tail_middle = root.GetChild(0);
				DestroyImmediate(Tail_middle.transform.GetChild(2).gameObject); // Tail_middle

				cop.transform.parent = _homebreweryGameObject.transform;

				TailPartFolder._vanillaTails[cop.name] = cop.transform;
			}
		}
		catch (Exception e)
		{
			Log("OrcaTail setup failed!", 4);
			Log(e, 4);
		}
	}

	/// <summary>
	/// Returns false when there is no main player. It returns true only for a player in the IN_GAME
	/// condition.
	/// </summary>
	public static bool CheckMainPlayer()
	{
		Player? player = Player._mainPlayer.L();

		if (player == null) return false;

		return player._currentGameCondition == GameCondition.IN_GAME;
	}

	/// <summary>
	/// Stops the stopwatch that started with this component. Calls after the first return the same
	/// elapsed time.
	/// </summary>
	internal static TimeSpan StopTheClock()
	{
		_self._stopwatch.Stop();
		return _self._stopwatch.Elapsed;
	}

	#region [[~~Debug Weener 5000~~]]
	[DebuggerNonUserCode]
	private static void DumpAllScriptables()
	{
		 DataExtractor.DumpAllScriptables();
	}
	[DebuggerNonUserCode]
	private static string MaximumStats()
	{
		return DataExtractor.MaximumStats();
	}

	[DebuggerNonUserCode]
	private static String WeaponDamageCurve()
	{
		return DataExtractor.CurveProbe(GameManager._current._statLogics._logicCurveTable._weaponDamageCurve, 65);
	}

	#endregion [[~~Debug Weener 5000~~]]

	/// <summary>
	/// Turns the character controller off around the move, because an enabled CharacterController
	/// can override a direct position change. The player is raised one unit and turned to face
	/// world forward. With cmd true, the on-screen prompt is skipped.
	/// </summary>
	internal static void Nudge(bool cmd = false)
	{
		if (!cmd) ErrorPromptTextManager.current.Init_ErrorPrompt("HB - Nudging you out of terrain.");

		Player._mainPlayer._pMove._playerController.enabled = false;
		Player._mainPlayer._pMove.UserCode_Target_SetRotation__Quaternion(Quaternion.LookRotation(Vector3.forward));
		Player._mainPlayer._pMove._player.transform.position += Vector3.up;
		Player._mainPlayer._pMove._playerController.enabled = true;
	}

	/// <summary>
	/// Returns true with a chance of 1 in (setting × mult), and always false when the setting is
	/// below 1. A setting of 50 with mult 2 rolls Random.Range(0, 100), an int range that excludes
	/// 100, so the chance is 1 in 100.
	/// </summary>
	internal static bool EasterEggChance(int mult = 1)
	{
		return MainConfig._current._easterEggChance.Value >= 1 &&
		       Random.Range(0, MainConfig._current._easterEggChance.Value * mult) == 0;
	}
	/// <summary>
	/// Forces every part folder to load. It then calls LookupForAssetLoadAndAssign with the
	/// instance ID of each cached item whose IsIDNegative returns true.
	/// </summary>
	[DebuggerNonUserCode]
	private static void LoadEverything()
	{
		// Loads all content files
		Log($"[LoadEverything] Invoking absolutely everything to be loaded!", 4);
		EyesPartFolder.LoadAll();
		MouthPartFolder.LoadAll();
		SkinPartFolder.LoadAll();
		HairPartFolder.LoadAll();
		MiscPartFolder.LoadAll();
		TailPartFolder.LoadAll();
		EarsPartFolder.LoadAll();
		foreach ( int ID in GameManager._current._cachedScriptableItems.Values.Where
		(i => i.IsIDNegative()).Select
			( i => i.GetInstanceID() )) ItemFolder.LookupForAssetLoadAndAssign(ID);
	}
}
