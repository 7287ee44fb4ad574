/*
 * Turns a weapon folder's serialized settings into a configured ScriptableWeapon and hands both to
 * ItemFolder.AddToCached. ItemSetup first applies the weapon texture, then ItemProperties fills
 * the base item and equipment properties. It also resolves the weapon type, projectile set, combat
 * element and on-hit condition through the static lookup tables, and clamps the configured values
 * into range. Sound holders are built lazily by AudioClips, eleven per sound target, and
 * TryGetAudioClip picks one at random among the slots that have a file. The static helpers find a
 * registered folder by item id to answer stowed-override and katar-flip questions.
 */
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Objects.Holders;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

namespace Homebrewery.Code.Content.Items {
	internal sealed class WeaponItemFolder : EquipItemFolder<ScriptableWeapon>
	{
		/// <summary>
		/// GetTextureString needs a case for each target listed here, and it throws for any other
		/// target.
		/// </summary>
		protected override TexTarg[] _texTargs { get; } = new TexTarg[]
		{
			TexTarg.Icon,
			TexTarg.Weapon,
			TexTarg.WeaponStowed
		};

		/// <summary>
		/// AudioClips builds holder arrays only for these targets, so CheckForAnyCustomSFX and
		/// TryGetAudioClip return false for any target not listed.
		/// </summary>
		private readonly SFXTarg[] _sfxTargs = new SFXTarg[]
		{
			SFXTarg._hitSound,
			SFXTarg._drawSound,
			SFXTarg._stowSound,
			SFXTarg._swingSound,
			SFXTarg._idleSound,
			SFXTarg._startChargeSound,
			SFXTarg._chargingSound,
			SFXTarg._chargeAttackSound
		};

		/// <summary>
		/// Maps a texture target to the file name configured on this folder.
		/// </summary>
		protected override string GetTextureString(TexTarg texTarg)
		{
			switch (texTarg)
			{
			case TexTarg.Icon:
				return this._iconTexture;
			case TexTarg.Weapon:
				return this._weaponTexture;
			case TexTarg.WeaponStowed:
				return this._weaponStowedTexture;
			default:
				throw new InvalidOperationException("TextureString target invalid!");
			}
		}

		/// <summary>
		/// Only the Weapon texture is applied here; if no texture can be loaded, the item gets
		/// Unity's black texture.
		/// </summary>
		private void SetTexture2Ds()
		{
			Texture2D weaponTexture = null;
			// The local starts as null because the ?. operator can skip TryGetTexture, and the out
			// value is then never assigned.
			Texture2D weaponTexture2 = (base.TextureFiles[TexTarg.Weapon]?.TryGetTexture(out weaponTexture) ?? false) ? weaponTexture : Texture2D.blackTexture;
			Item.weaponTexture = weaponTexture2;
		}

		/// <summary>
		/// Looks up the highest hold clip index allowed for a weapon type. Types missing from the
		/// table give 0, so their index is forced to 0.
		/// </summary>
		private static int GetIndexClampPoint(string weaponType)
		{
			int result;
			if (!WeaponItemFolder._indexClampPoints.TryGetValue(weaponType, out result))
			{
				return 0;
			}
			return result;
		}

		/// <summary>
		/// The item is cached only after ItemProperties has filled it.
		/// </summary>
		protected override void ItemSetup()
		{
			this.SetTexture2Ds();
			WeaponItemFolder.ItemProperties(this, this.Item);
			ItemFolder.AddToCached(this, this.Item);
		}

		private static void ItemProperties(WeaponItemFolder folder, ScriptableWeapon item)
		{
			ItemFolder.ScriptableItemProperties(folder, item);
			item._itemSortTag = SortTag.EquipableWeapon;
			EquipItemFolder<ScriptableWeapon>.ScriptableEquipmentProperties(folder, item);
			item._equipType = ItemEquipType.Primary;
			item._logicCurveTable = EquipItemFolder._scriptableLogicCurveTable;
			item._textureColorAdjust = folder._textureColorAdjust;
			// The folder's damage bonus range is kept within 0 to 1.5.
			item._damageBonusRange = Math.Clamp(folder._damageBonusRange, 0f, 1.5f);
			// Set when the weapon type cannot be resolved; it triggers the Unarmed fallback below
			// and clears the projectile set.
			bool flag = false;
			if (folder.weaponType.Length != 0)
			{
				// Writes the clamped index back to the folder. For example, index 5 on
				// Strength_Melee_2H becomes 2, and any negative index becomes 0.
				if (folder._weaponHoldClipIndex != 0)
				{
					folder._weaponHoldClipIndex = Math.Clamp(folder._weaponHoldClipIndex, 0, WeaponItemFolder.GetIndexClampPoint(folder.weaponType));
				}
				ScriptableWeaponType weaponType;
				// The plain type name is tried first, so a type registered under its bare name
				// ignores the index. Only when that fails is the index appended, for example
				// Strength_Melee_2H with index 2 looks up Strength_Melee_2H2.
				if (WeaponItemFolder._weaponTypes.TryGetValue(folder.weaponType, out weaponType) || WeaponItemFolder._weaponTypes.TryGetValue(String.Format("{0}{1}", folder.weaponType, folder._weaponHoldClipIndex), out weaponType))
				{
					item.weaponType = weaponType;
				}
				else
				{
					flag = true;
					HB.Log(item.name + " weaponType invalid: " + folder.weaponType, 3);
				}
			}
			else
			{
				flag = true;
				HB.Log(item.name + " weaponType empty, setting to Unarmed.", 3);
			}
			if (flag)
			{
				// Relies on an Unarmed entry in _weaponTypes; the indexer throws
				// KeyNotFoundException without one.
				item.weaponType = WeaponItemFolder._weaponTypes["Unarmed"];
				// Clearing the name makes the projectile lookup below skip silently instead of
				// logging an invalid name.
				folder._weaponProjectileSet = string.Empty;
				item._weaponProjectileSet = null;
			}
			// Volumes are clamped on the folder before the loop, so they are in range before each
			// holder is prepared with the folder.
			folder._hitSoundVolume = Mathf.Clamp(folder._hitSoundVolume, 0f, 3f);
			folder._drawSoundVolume = Mathf.Clamp(folder._drawSoundVolume, 0f, 3f);
			folder._stowSoundVolume = Mathf.Clamp(folder._stowSoundVolume, 0f, 3f);
			folder._swingSoundVolume = Mathf.Clamp(folder._swingSoundVolume, 0f, 3f);
			folder._idleSoundVolume = Mathf.Clamp(folder._idleSoundVolume, 0f, 3f);
			folder._startChargeSoundVolume = Mathf.Clamp(folder._startChargeSoundVolume, 0f, 3f);
			folder._chargingSoundVolume = Mathf.Clamp(folder._chargingSoundVolume, 0f, 3f);
			folder._chargeAttackSoundVolume = Mathf.Clamp(folder._chargeAttackSoundVolume, 0f, 3f);
			// The first access to AudioClips builds the holders: 8 targets times 11 slots gives 88
			// holders, each prepared and offered to the item.
			foreach (SFXHolder[] array in folder.AudioClips.Values)
			{
				foreach (SFXHolder sfxholder in array)
				{
					sfxholder.Prepare(folder);
					sfxholder.AttemptSFXAssign(item);
				}
			}
			// When any draw slot has a custom file, the built-in take-out sound is replaced by
			// SFXFile.NothingAudioClip; the next line does the same for swing.
			item._uniqueWeaponTakeOutSfx = (folder.CheckForAnyCustomSFX(SFXTarg._drawSound) ? SFXFile.NothingAudioClip : null);
			item._uniqueWeaponSwingSfx = (folder.CheckForAnyCustomSFX(SFXTarg._swingSound) ? SFXFile.NothingAudioClip : null);
			// Any weapon type whose class tag contains Melee, in any case, loses its projectile
			// set, even when one was configured.
			if (item.weaponType._weaponTypeClassTag.Contains("Melee", StringComparison.OrdinalIgnoreCase))
			{
				folder._weaponProjectileSet = string.Empty;
			}
			ScriptableWeaponProjectileSet weaponProjectileSet;
			// An empty name leaves the set null without a log. A non-empty name that is not found
			// also gives null, but is logged.
			if (folder._weaponProjectileSet.Length != 0 && WeaponItemFolder._projectileSets.TryGetValue(folder._weaponProjectileSet, out weaponProjectileSet))
			{
				item._weaponProjectileSet = weaponProjectileSet;
			}
			else
			{
				item._weaponProjectileSet = null;
				if (folder._weaponProjectileSet.Length != 0)
				{
					HB.Log(item.name + " _weaponProjectileSet name invalid: " + folder._weaponProjectileSet, 3);
				}
			}
			ScriptableCombatElement combatElement;
			// A folder value of 0 to 6 picks that element. Any other value, such as the default
			// -1, gives element 0 when a projectile set is present and null otherwise. For
			// example, 9 with a projectile set gives element 0.
			item._combatElement = (WeaponItemFolder._combatElements.TryGetValue(folder._combatElement, out combatElement) ? combatElement : (item._weaponProjectileSet != null ? WeaponItemFolder._combatElements[0] : null));
			ScriptableWeapon scriptableWeapon = item;
			// Creates the slot when it is missing, so the assignments below have a target.
			if (scriptableWeapon._weaponConditionSlot == null)
			{
				scriptableWeapon._weaponConditionSlot = new ConditionSlot();
			}
			int num;
			// The condition index from the name selects matching entries in the four parallel
			// arrays. For example, Burn (index 0) with a configured chance of 0.5 is clamped to
			// 0.2, and its bonus power is always 0.
			if (!MainConfig._current._noWeaponStats.Value && folder._scriptableCondition.Length != 0 && WeaponItemFolder._weaponConditionNames.TryGetValue(folder._scriptableCondition, out num))
			{
				item._weaponConditionSlot._scriptableCondition = WeaponItemFolder._weaponConditions[num];
				item._weaponConditionSlot._chance = Math.Clamp(folder._chance, 0.001f, WeaponItemFolder._weaponConditionChances[num]);
				item._weaponConditionSlot._conditionPower = Math.Clamp(folder._bonusPower, 0, WeaponItemFolder._weaponConditionBonusPowers[num]);
				item._weaponConditionSlot._bonusDuration = Math.Clamp(folder._bonusDuration, -3f, (float)WeaponItemFolder._weaponConditionBonusDurations[num]);
			}
			else
			{
				// Otherwise every slot field is reset, overwriting any condition left from an
				// earlier setup.
				item._weaponConditionSlot._scriptableCondition = null;
				item._weaponConditionSlot._chance = 0f;
				item._weaponConditionSlot._conditionPower = 0;
				item._weaponConditionSlot._bonusDuration = 0f;
			}
			item.weaponMesh = MeshObj.NothingMesh;
			// Item value is set last, after all stats above are final.
			item.Set_ItemValue();
		}

		/// <summary>
		/// Built once per instance: the Count check skips rebuilding after the first call. Each
		/// holder gets its target and slot index, 0 through 10.
		/// </summary>
		private Dictionary<SFXTarg, SFXHolder[]> AudioClips
		{
			get
			{
				if (this._audioClips.Count == 0)
				{
					foreach (SFXTarg sfxTarg in this._sfxTargs)
					{
						SFXHolder[] holders = new SFXHolder[11];
						for (int i = 0; i < holders.Length; i++)
						{
							holders[i] = new SFXHolder(sfxTarg, i);
						}
						this._audioClips[sfxTarg] = holders;
					}
				}
				return this._audioClips;
			}
		}

		/// <summary>
		/// True when at least one slot for the target has a file.
		/// </summary>
		internal bool CheckForAnyCustomSFX(SFXTarg targ)
		{
			SFXHolder[] holders;
			if (this.AudioClips.TryGetValue(targ, out holders))
			{
				return holders.Any((SFXHolder h) => h._hasSFXFile);
			}
			return false;
		}

		/// <summary>
		/// Chooses uniformly among the slots with files. It first counts them, then draws pick in
		/// [0, count), since Unity's int Range excludes its maximum, and walks to that slot. For
		/// example, with files in slots 2 and 7, count is 2 and a pick of 1 returns slot 7.
		/// </summary>
		internal bool TryGetAudioClip(SFXTarg targ, [NotNullWhen(true)] out SFXHolder holder)
		{
			holder = null;
			SFXHolder[] holders;
			if (!this.AudioClips.TryGetValue(targ, out holders))
			{
				return false;
			}
			int count = 0;
			foreach (SFXHolder sfxholder in holders)
			{
				if (sfxholder._hasSFXFile)
				{
					count++;
				}
			}
			if (count == 0)
			{
				return false;
			}
			int pick = UnityEngine.Random.Range(0, count);
			foreach (SFXHolder sfxholder in holders)
			{
				if (sfxholder._hasSFXFile)
				{
					if (pick == 0)
					{
						holder = sfxholder;
						return true;
					}
					pick--;
				}
			}
			return false;
		}

		internal static bool TryGetStowedOverrides(int id, out Mesh mesh, out Texture2D texture2D)
		{
			mesh = null;
			texture2D = null;
			WeaponItemFolder folder;
			// The non-short-circuit | runs both lookups so both out values can be filled; the
			// result is true if either one succeeded.
			return ItemFolder.TryGetCustomItemFolder<WeaponItemFolder>(id, out folder) && (folder.TryGetTexture(TexTarg.WeaponStowed, out texture2D) | folder.TryGetMesh(MeshTarg._weaponStowedMesh, out mesh));
		}

		/// <summary>
		/// True only when the id has a registered custom weapon folder and that folder has
		/// _unflipLeftKatar set.
		/// </summary>
		internal static bool CheckUnflipLeftKatar(int id)
		{
			WeaponItemFolder folder;
			return ItemFolder.TryGetCustomItemFolder<WeaponItemFolder>(id, out folder) && folder._unflipLeftKatar;
		}

		/// <summary>
		/// Starts with saturation and contrast at 1.
		/// </summary>
		[SerializeField]
		internal ColorAdjustShader_Profile _textureColorAdjust = new ColorAdjustShader_Profile
		{
			_saturation = 1f,
			_contrast = 1f
		};

		/// <summary>
		/// Clamped by ItemProperties, then appended to the weapon type name when the bare name is
		/// not found.
		/// </summary>
		[SerializeField]
		internal int _weaponHoldClipIndex;

		[SerializeField]
		internal string weaponMesh = string.Empty;

		/// <summary>
		/// Defaults to Unarmed; an empty value is logged and also falls back to Unarmed.
		/// </summary>
		[SerializeField]
		internal string weaponType = "Unarmed";

		[SerializeField]
		internal string _weaponStowedMesh = string.Empty;

		/// <summary>
		/// ItemProperties may clear this for melee or unresolved weapon types.
		/// </summary>
		[SerializeField]
		internal string _weaponProjectileSet = string.Empty;

		[SerializeField]
		internal string _hitSound = string.Empty;

		[SerializeField]
		internal string[] _hitSoundArray;

		/// <summary>
		/// Each sound volume defaults to 1 and is clamped to 0 to 3 during setup.
		/// </summary>
		[SerializeField]
		internal float _hitSoundVolume = 1f;

		[SerializeField]
		internal string _drawSound = string.Empty;

		[SerializeField]
		internal string[] _drawSoundArray;

		[SerializeField]
		internal float _drawSoundVolume = 1f;

		[SerializeField]
		internal string _stowSound = string.Empty;

		[SerializeField]
		internal string[] _stowSoundArray;

		[SerializeField]
		internal float _stowSoundVolume = 1f;

		[SerializeField]
		internal string _swingSound = string.Empty;

		[SerializeField]
		internal string[] _swingSoundArray;

		[SerializeField]
		internal float _swingSoundVolume = 1f;

		[SerializeField]
		internal string _idleSound = string.Empty;

		[SerializeField]
		internal string[] _idleSoundArray;

		[SerializeField]
		internal float _idleSoundVolume = 1f;

		[SerializeField]
		internal string _startChargeSound = string.Empty;

		[SerializeField]
		internal string[] _startChargeSoundArray;

		[SerializeField]
		internal float _startChargeSoundVolume = 1f;

		[SerializeField]
		internal string _chargingSound = string.Empty;

		[SerializeField]
		internal string[] _chargingSoundArray;

		[SerializeField]
		internal float _chargingSoundVolume = 1f;

		[SerializeField]
		internal string _chargeAttackSound = string.Empty;

		[SerializeField]
		internal string[] _chargeAttackSoundArray;

		[SerializeField]
		internal float _chargeAttackSoundVolume = 1f;

		[SerializeField]
		internal bool _noPitchShift;

		[SerializeField]
		internal float _damageBonusRange = 1f;

		/// <summary>
		/// The default of -1 matches no element, so the projectile-set fallback applies.
		/// </summary>
		[SerializeField]
		internal int _combatElement = -1;

		[SerializeField]
		internal string _scriptableCondition = string.Empty;

		/// <summary>
		/// Chance, bonus power and bonus duration are capped by the per-condition tables below.
		/// </summary>
		[SerializeField]
		internal float _chance;

		[SerializeField]
		internal int _bonusPower;

		[SerializeField]
		internal float _bonusDuration;

		[SerializeField]
		internal string _trailColor1 = string.Empty;

		[SerializeField]
		internal string _trailColor2 = string.Empty;

		[SerializeField]
		internal bool _applyConditionOnCrit;

		[SerializeField]
		internal bool _unflipLeftKatar;

		[SerializeField]
		internal string _weaponTexture = string.Empty;

		[SerializeField]
		internal string _weaponStowedTexture = string.Empty;

		/// <summary>
		/// Per-instance holder store, filled lazily by AudioClips.
		/// </summary>
		private readonly Dictionary<SFXTarg, SFXHolder[]> _audioClips = new Dictionary<SFXTarg, SFXHolder[]>();

		/// <summary>
		/// Keyed case-insensitively by weapon type name, optionally followed by a hold clip index.
		/// </summary>
		internal static readonly Dictionary<string, ScriptableWeaponType> _weaponTypes = new Dictionary<string, ScriptableWeaponType>(StringComparer.OrdinalIgnoreCase);

		internal static readonly Dictionary<string, ScriptableWeaponProjectileSet> _projectileSets = new Dictionary<string, ScriptableWeaponProjectileSet>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Keys 0 to 6 are the values accepted in a folder's _combatElement; the elements are
		/// loaded during static initialization.
		/// </summary>
		internal static Dictionary<int, ScriptableCombatElement> _combatElements = new Dictionary<int, ScriptableCombatElement>
		{
			{
				0,
				Resources.Load<ScriptableCombatElement>("_combatelement/0_combatelement_normal")
			},
			{
				1,
				Resources.Load<ScriptableCombatElement>("_combatelement/1_combatelement_fire")
			},
			{
				2,
				Resources.Load<ScriptableCombatElement>("_combatelement/2_combatelement_water")
			},
			{
				3,
				Resources.Load<ScriptableCombatElement>("_combatelement/3_combatelement_nature")
			},
			{
				4,
				Resources.Load<ScriptableCombatElement>("_combatelement/4_combatelement_earth")
			},
			{
				5,
				Resources.Load<ScriptableCombatElement>("_combatelement/5_combatelement_holy")
			},
			{
				6,
				Resources.Load<ScriptableCombatElement>("_combatelement/6_combatelement_shadow")
			}
		};

		/// <summary>
		/// Maps condition names, in any case, to the index shared by the four arrays below, so all
		/// five tables must stay in the same order.
		/// </summary>
		private static readonly Dictionary<string, int> _weaponConditionNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{
				"Burn",
				0
			},
			{
				"Bleed",
				1
			},
			{
				"Cold",
				2
			},
			{
				"Enfeeble",
				3
			},
			{
				"Hex",
				4
			},
			{
				"Icebind",
				5
			},
			{
				"Mire",
				6
			}
		};

		private static readonly ScriptableCondition[] _weaponConditions = new ScriptableCondition[]
		{
			Resources.Load<ScriptableCondition>("_generalconditions/01_condition_fire/(ailment) condition_burn"),
			Resources.Load<ScriptableCondition>("_generalconditions/00_condition_normal/(ailment) condition_bleed"),
			Resources.Load<ScriptableCondition>("_generalconditions/02_condition_water/(ailment) condition_cold"),
			Resources.Load<ScriptableCondition>("_generalconditions/00_condition_normal/(ailment) condition_enfeeble"),
			Resources.Load<ScriptableCondition>("_generalconditions/06_condition_shadow/(ailment) condition_hex"),
			Resources.Load<ScriptableCondition>("_generalconditions/02_condition_water/(ailment) condition_icebind"),
			Resources.Load<ScriptableCondition>("_generalconditions/06_condition_shadow/(ailment) condition_mire")
		};

		/// <summary>
		/// Upper bound on the chance for each condition; the lower bound is 0.001.
		/// </summary>
		private static readonly float[] _weaponConditionChances = new float[]
		{
			0.2f,
			0.12f,
			0.2f,
			0.12f,
			0.062f,
			0.06f,
			0.1f
		};

		/// <summary>
		/// Upper bound on bonus power; a 0 here means that condition's bonus power is always 0.
		/// </summary>
		private static readonly int[] _weaponConditionBonusPowers = new int[]
		{
			0,
			3,
			0,
			0,
			0,
			0,
			8
		};

		/// <summary>
		/// Upper bound on bonus duration, converted to float at use; the lower bound is -3.
		/// </summary>
		private static readonly int[] _weaponConditionBonusDurations = new int[]
		{
			2,
			1,
			2,
			3,
			5,
			0,
			3
		};

		/// <summary>
		/// Highest hold clip index per weapon type; unlisted types allow only index 0.
		/// </summary>
		private static readonly Dictionary<string, int> _indexClampPoints = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{
				"Strength_Melee_1H",
				1
			},
			{
				"Dexterity_Ranged_2H",
				1
			},
			{
				"Strength_Melee_2H",
				2
			}
		};
	}
}
