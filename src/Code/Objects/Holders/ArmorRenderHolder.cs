/*
 * Tracks one armor render slot of an item: the asset string read from its item folder, the
 * ArmorRenderFile currently serving it, and the ScriptableArmorRender written into the matching
 * field of a ScriptableItem. SetArmorRenderTargs creates one holder for each target that fits an
 * item class. For each item, Prepare clears the slot and rebuilds the asset string.
 * AttemptModelAssign then looks the string up and writes the render into the slot by reference, or
 * logs and flags the failure. Empty and Error, inherited from AssetHolder, carry the outcome
 * between these calls.
 */
using System.Diagnostics.CodeAnalysis;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;

namespace Homebrewery.Code.Objects.Holders;

internal sealed class ArmorRenderHolder : AssetHolder
{
	/// <summary>
	/// Fixed at construction; it selects both the item field written through GetRef and the folder
	/// string read by GetArmorRenderString.
	/// </summary>
	private readonly ArmorRenderTarg _armorRenderTarg;

	private ArmorRenderFile? _armorRenderFile;
	/// <summary>
	/// Serves as the slot for targets that have no dedicated field on the item, such as a helm's
	/// _meshExtraArmorRender, because GetRef falls back to it.
	/// </summary>
	private ScriptableArmorRender? _scriptableArmorRender;

	internal ArmorRenderHolder(ArmorRenderTarg armorRenderTarg)
	{
		_armorRenderTarg = armorRenderTarg;
	}

	internal bool TryGetArmorRender([NotNullWhen(true)] out ScriptableArmorRender? armorRender)
	{
		armorRender = _scriptableArmorRender;
		// Besides the null check, the value goes through the type's implicit bool conversion; both
		// must be true to report success.
		return armorRender != null && armorRender;
	}

	internal void Reload()
	{
		ArmorRenderFile.ReloadArmorRenderFile(_armorRenderFile);
	}

	internal void Prepare(ScriptableItem item, ItemFolder itemFolder)
	{
		// Clears the slot first so that AttemptModelAssign finds null and performs a fresh lookup.
		GetRef(item) = null;

		// Throws InvalidOperationException if the target does not belong to the folder's type. The
		// placeholder match ignores case, so '#LOCAL#/helm' in a pack named MyPack becomes
		// 'MyPack/helm'.
		AssetString = GetArmorRenderString(_armorRenderTarg, itemFolder).Replace(LOCAL, itemFolder._contentPack.Name,
			StringComparison.OrdinalIgnoreCase);

		// An empty string marks the slot as having nothing to assign. Error is reset so that a new
		// failure can be reported again.
		Empty = AssetString.Length == 0;
		Error = false;
	}

	private ref ScriptableArmorRender? GetRef(ScriptableItem item)
	{
		// Returns a reference, so callers read and write the item's own field directly. Any
		// combination not listed here, such as a helm with _meshExtraArmorRender, falls through to
		// the holder's own field.
		switch (item)
		{
			case ScriptableHelm scriptableHelm:
				switch (_armorRenderTarg)
				{
					case ArmorRenderTarg._helmRender:
						return ref scriptableHelm._helmRender;
				}

				break;
			case ScriptableChestpiece scriptableChestpiece:
				switch (_armorRenderTarg)
				{
					case ArmorRenderTarg._chestRenderDisplay:
						return ref scriptableChestpiece._chestRenderDisplay;
					case ArmorRenderTarg._robeSkirtRender:
						return ref scriptableChestpiece._robeSkirtRender;
					case ArmorRenderTarg._armCuffRender:
						return ref scriptableChestpiece._armCuffRender;
					case ArmorRenderTarg._hipMeshDisplay:
						return ref scriptableChestpiece._hipMeshDisplay;
				}

				break;
			case ScriptableLeggings scriptableLeggings:
				switch (_armorRenderTarg)
				{
					case ArmorRenderTarg._legPieceRender_01:
						return ref scriptableLeggings._legPieceRender_01;
					case ArmorRenderTarg._legPieceRender_02:
						return ref scriptableLeggings._legPieceRender_02;
					case ArmorRenderTarg._legPieceRender_03:
						return ref scriptableLeggings._legPieceRender_03;
					case ArmorRenderTarg._legPieceRender_04:
						return ref scriptableLeggings._legPieceRender_04;
				}

				break;
		}

		return ref _scriptableArmorRender;
	}

	private static string GetArmorRenderString(ArmorRenderTarg armorRenderTarg, ItemFolder item)
	{
		switch (item)
		{
			case HelmItemFolder helmItemFolder:
				return armorRenderTarg switch
				{
					ArmorRenderTarg._helmRender => helmItemFolder._helmRender,
					ArmorRenderTarg._meshExtraArmorRender => helmItemFolder._meshExtraArmorRender,
					_ => throw new InvalidOperationException("ArmorRenderTarg invalid!")
				};
			// The _hipMeshDisplay target reads the folder's _hipMesh string.
			case ChestpieceItemFolder chestpieceItemFolder:
				return armorRenderTarg switch
				{
					ArmorRenderTarg._chestRenderDisplay => chestpieceItemFolder._chestRenderDisplay,
					ArmorRenderTarg._robeSkirtRender => chestpieceItemFolder._robeSkirtRender,
					ArmorRenderTarg._armCuffRender => chestpieceItemFolder._armCuffRender,
					ArmorRenderTarg._hipMeshDisplay => chestpieceItemFolder._hipMesh,
					_ => throw new InvalidOperationException("ArmorRenderTarg invalid!")
				};
			case LeggingsItemFolder leggingsItemFolder:
				return armorRenderTarg switch
				{
					ArmorRenderTarg._legPieceRender_01 => leggingsItemFolder._legPieceRender_01,
					ArmorRenderTarg._legPieceRender_02 => leggingsItemFolder._legPieceRender_02,
					ArmorRenderTarg._legPieceRender_03 => leggingsItemFolder._legPieceRender_03,
					ArmorRenderTarg._legPieceRender_04 => leggingsItemFolder._legPieceRender_04,
					_ => throw new InvalidOperationException("ArmorRenderTarg invalid!")
				};
		}

		// Reached when the folder is none of the three armor folder types.
		throw new InvalidOperationException("ArmorRenderTarg invalid!");
	}

	/// <summary>
	/// Order matters because SetArmorRenderTargs slices this array at fixed offsets: helm targets
	/// sit at 0–1, chestpiece targets at 2–5 and leggings targets at 6–9.
	/// </summary>
	private static readonly ArmorRenderTarg[] _allArmorRenderTargs = [
		ArmorRenderTarg._helmRender, ArmorRenderTarg._meshExtraArmorRender, ArmorRenderTarg._chestRenderDisplay,
		ArmorRenderTarg._robeSkirtRender, ArmorRenderTarg._armCuffRender, ArmorRenderTarg._hipMeshDisplay,
		ArmorRenderTarg._legPieceRender_01, ArmorRenderTarg._legPieceRender_02, ArmorRenderTarg._legPieceRender_03,
		ArmorRenderTarg._legPieceRender_04
	];

	internal static void SetArmorRenderTargs(ItemClass itemClass,
		Dictionary<ArmorRenderTarg, ArmorRenderHolder> armorRenders)
	{
		// Any other item class yields the default empty span, so no holders are added.
		ReadOnlySpan<ArmorRenderTarg> armorRenderTargs = itemClass switch
		{
			ItemClass.Helm => _allArmorRenderTargs.AsSpan().Slice(0, 2),
			ItemClass.Chestpiece => _allArmorRenderTargs.AsSpan().Slice(2, 4),
			ItemClass.Leggings => _allArmorRenderTargs.AsSpan().Slice(6, 4),
			_ => default
		};

		// An existing entry for the same target is replaced by a new holder, which starts with an
		// empty file and slot.
		foreach (ArmorRenderTarg armorRenderTarg in armorRenderTargs)
			armorRenders[armorRenderTarg] = new ArmorRenderHolder(armorRenderTarg);
	}

	internal void AttemptModelAssign(ScriptableItem item)
	{
		ref ScriptableArmorRender? armorRender = ref GetRef(item);
		// A slot that already holds a render is left as it is; only a null slot with a non-empty
		// string triggers a lookup.
		if (armorRender == null && !Empty)
		{
			if (ArmorRenderFile.LookupArmorRender(AssetString, out ArmorRenderFile? armorRenderFile,
				    out ScriptableArmorRender? scriptableArmorRender))
			{
				// SwapUser receives _armorRenderFile by reference, so it can replace the holder's
				// current file with the one just found.
				ArmorRenderFile.SwapUser(ref _armorRenderFile, armorRenderFile, _armorRenderTarg, item);
				armorRender = scriptableArmorRender;
			}
			else
			{
				HB.Log($"[ModelAssignFail] Item: {item.name}; Field: {_armorRenderTarg}; Value: '{AssetString}'",
					Level.Warning);

				// Error stays set until the next Prepare, so the red note is added to the
				// description only once per preparation, however many attempts fail.
				if (!Error)
				{
					Error = true;
					item._itemDescription += $"\n<color=red>Could not set {_armorRenderTarg}!</color>";
				}

				// Marking the holder Empty stops later calls from retrying the lookup and sends
				// this call into the release branch below.
				Empty = true;
			}
		}

		if (Empty)
		{
			// Unregisters the item from the file it used before and drops the reference.
			_armorRenderFile?.RemoveUser(_armorRenderTarg, item);
			_armorRenderFile = null;
		}
		else if (_armorRenderFile is not null)
		{
			// The file is loaded even when the slot was already filled; the returned value is
			// discarded.
			_ = ArmorRenderFile.LoadArmorRenderFile(_armorRenderFile);
		}
	}
}

/// <summary>
/// Empty suppresses lookups once the string is blank or a lookup has failed. Error limits the
/// description note to one per Prepare. AssetString holds the resolved lookup key.
/// </summary>
internal abstract class AssetHolder
{
	protected bool Empty;

	public const string LOCAL = "#local#";

	protected string AssetString = string.Empty;
	protected bool Error;
}
