using Homebrewery.Code.Component;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using static Homebrewery.Code.Component.MeshObjManager;
using LogType = UnityEngine.LogType;

namespace Homebrewery.Code.Content.Assets;

internal sealed class MeshObj
{
	private static MeshObj _nothingMeshObj = null;
	private static readonly Dictionary<string, MeshObj> _dictionary = new(StringComparer.OrdinalIgnoreCase); // Meshes are case-insensitive (searched from JSON)

	private static uint _generateID;
	private readonly uint _id = GenerateID();
	private static uint GenerateID() => _generateID++;

	private static Mesh _nothingMesh;
	/// <summary>
	/// Invisible <see cref="Mesh"/> used to negate vanilla meshes or use as a
	/// place holder until <see cref="Mesh"/> loads. Use only for meshes not assigned to
	/// <see cref="Renderer"/> or <see cref="MeshCollider"/> Components or to negate 
	/// <see cref="NavMeshSourceTag"/> <see cref="Component"/>s <see cref="NavMeshSurface.collectObjects"/> = <see cref="CollectObjects.All"/>
	/// </summary>
	internal static Mesh NothingMesh
	{
		get
		{
			if (_nothingMesh == null)
			{
				_nothingMesh = new()
				{
					name = nameof(NothingMesh)
				};
				// The mesh persists across scene loads. Uploading with markNoLongerReadable frees
				// its CPU copy, so it can only be used where no mesh data is read back.
				UnityEngine.Object.DontDestroyOnLoad(_nothingMesh);
				// We assume it is only assigned to Renderer/Filter components, so we release memory of the mesh
				_nothingMesh.UploadMeshData(true);
			}

			return _nothingMesh;
		}
	}

	internal static void CreateNothingMeshObj()
	{
		// Allow MeshObj to be fetchable from Dictionary
		// We still need it even though AtlyssGLTF handles, since TryFetchMesh will call TryGetValue on Dictionary
		_nothingMeshObj = new(NothingMesh) { _isNothingMesh = true };
		// The indexer overwrites instead of throwing, so calling this again replaces the entry
		// under "Nothing".
		_dictionary["Nothing"] = _nothingMeshObj; // We do not need to add alternative name, since a MeshObj can be fetched multiple ways with one key
	}

	private bool _isNothingMesh;

	// true -> is an asset that is pertinent to the game (default value, as MeshObj is only used in-game anyway)
	// false -> is a custom asset added on by a content pack
	internal readonly bool _isVanillaAsset;
	internal static MeshObj CreateMeshObj(MeshFile meshFile) => new(meshFile);

	private readonly MeshFile _meshFile;
	private Mesh _mesh; // Mesh to be assigned to any asset owners
	internal bool _loaded; // True if mesh has been loaded
	internal bool _real; // True if mesh exists in atlyss
	// Added to users initially
	private readonly Dictionary<MeshTarg, List<ScriptableItem>> _meshUsers = new();
	private readonly Dictionary<MeshTarg, List<HairPartFolder>> _meshHairs = new()
	{
		{ MeshTarg.Hair, null },
		{ MeshTarg.HelmHair, null }
	};
	private List<MiscPartFolder> _meshMiscs;
	private List<TailPartFolder> _meshTails;

	// Assigned to at load
	internal Queue<Action> _assignments;
	private List<(MeshTarg meshTarg, ScriptableItem scriptableItem)> _itemsWaiting;
	private List<(ScriptablePlayerRace playerRace, int index)> _hairsWaiting;
	private List<MeshFilter> _meshFiltersWaiting;
	private List<SkinnedMeshRenderer> _skinnedMeshRenderersWaiting;

	// Mesh holder (no unity component available to hold, so we hold here)
	private MeshObj(MeshFile meshFile)
	{
		_mesh = null;
		_meshFile = meshFile;
		// Keys are the asset name and ignore case, so two pack meshes differing only in case
		// collide and the second is not registered.
		if (!_dictionary.TryAdd(meshFile._assetName, this))
		{
			HB.Log($"Failed to add custom Mesh to MeshObj Dictionary: {meshFile._assetName}", LogType.Error); // This is quite bad, log to user
		}
	}

	// Called from Asset thread, for mod support, add the asset stash to the Dictionary
	internal MeshObj(MeshFile meshFile, Mesh mesh)
	{
		_meshFile = meshFile;
		_mesh = mesh;
		_loaded = true;
		_real = true;

		// This constructor keys by the mesh name, not the file's asset name.
		if (!_dictionary.TryAdd(mesh.name, this))
		{
			HB.Log($"Failed to add custom Mesh to MeshObj Dictionary: {mesh.name}", LogType.Error);
		}
	}

	// Stashes Vanilla Mesh in the Dictionary
	internal static bool StashVanillaMesh(Mesh mesh, out string meshname)
	{
		MeshObj meshObj = new(mesh);
		meshname = mesh.name;
		try
		{
			// Add throws on a duplicate name. The vanilla mesh is then retried once under the name
			// with "HB" appended, and the out name tells the caller which key was used.
			_dictionary.Add(meshname, meshObj);
		}
		catch
		{
			meshname = mesh.name + "HB"; // Avoid collisions
			if (!_dictionary.TryAdd(meshname, meshObj))
			{
				HB.Log($"Failed to add vanilla Mesh to MeshObj Dictionary: {mesh.name}", LogType.Error);
				// Clearing both flags leaves this unregistered holder reporting no usable mesh to
				// anything that still holds it.
				meshObj._loaded = false;
				meshObj._real = false;
				return false;
			}
		}

		return true;
	}

	// Vanilla mesh holder
	private MeshObj(Mesh mesh)
	{
		_mesh = mesh;
		_loaded = true;
		_real = true;
		_isVanillaAsset = true;
	}

	// Create alias for name, allowing users to type multiple names to fetch the same mesh
	// Useful for things like "NothingMesh" and files that do not exist
	internal static void CreateAlias(string target, string alias)
	{
		// An unknown target never fails: the alias then points at the Nothing MeshObj.
		// CreateNothingMeshObj must therefore run first, or the alias maps to null.
		if (!_dictionary.TryGetValue(target, out var meshObj))
		{
			meshObj = _nothingMeshObj;
		}

		_dictionary[alias] = meshObj;
	}

	// Called when asset is loaded
	internal void ReplaceMesh(Mesh mesh)
	{
		// The previous mesh is destroyed before the swap, so anything still holding the old
		// reference sees a destroyed object until AssignToAllUsers runs.
		if (_mesh != null)
		{
			UnityEngine.Object.Destroy(_mesh);
		}

		_mesh = mesh;
		_loaded = true;
		_real = true;
		// This must come after _mesh is set, because every user gets the current _mesh.
		AssignToAllUsers();
	}

	// Assigns the loaded mesh to every registered user
	private void AssignToAllUsers()
	{
		foreach (var (meshTarg, items) in _meshUsers)
		{
			if (items != null)
			{
				foreach (var item in items)
				{
					AssignMeshToItemField(meshTarg, item);
				}
			}
		}

		// Only the Hair slot is pushed here; users registered under HelmHair are recorded but
		// receive nothing on reload.
		if (_meshHairs.TryGetValue(MeshTarg.Hair, out var hairUsers) && hairUsers != null)
		{
			foreach (var hair in hairUsers)
			{
				hair.ReplaceHairMesh(_mesh);
			}
		}

		if (_meshMiscs != null)
		{
			foreach (var misc in _meshMiscs)
			{
				misc.ReplaceMiscMesh(_mesh);
			}
		}

		if (_meshTails != null)
		{
			foreach (var tail in _meshTails)
			{
				tail.ReplaceTailMesh(_mesh);
			}
		}

		// This will nuke any blendshapes, a vanilla mesh with blendshapes will not reload from disk since its already in the Dictionary
		// Possible not an issue, but avoid for cape mesh in any case
		if (_mesh)
		{
			// Releasing CPU-side data makes the mesh non-readable and drops data later readers
			// would need. It is kept for cape meshes and any mesh with blendshapes; isReadable
			// guards against calling it twice.
			if (_mesh.isReadable && !_meshUsers.ContainsKey(MeshTarg._capeMesh) && _mesh.blendShapeCount == 0)
			{
				_mesh.UploadMeshData(true);
			}
		}
	}

	// Actual Asset assignment performed on main Asset thread when file has been loaded from MeshObj
	private void AssignMeshToItemField(MeshTarg fieldTarg, ScriptableItem item)
	{
		switch (item)
		{
			case ScriptableHelm scriptableHelm:
				if (fieldTarg == MeshTarg._helmOverrideMesh)
				{
					AssignMeshToField(ref scriptableHelm._helmOverrideMesh);
				}
				else if (fieldTarg == MeshTarg._meshExtra && ItemFolder.TryGetCustomItemFolder(scriptableHelm.GetInstanceID(), out HelmItemFolder helmItemFolder))
				{
					helmItemFolder.AssignCustomMesh(fieldTarg, _mesh);
				}
				break;
			case ScriptableChestpiece scriptableChestpiece:
				if (fieldTarg == MeshTarg._neckCollarMesh)
				{
					AssignMeshToField(ref scriptableChestpiece._neckCollarMesh);
				}
				else if (fieldTarg is >= MeshTarg._armCuffMesh and <= MeshTarg._armCuffMesh_RIGHT && ItemFolder.TryGetCustomItemFolder(scriptableChestpiece.GetInstanceID(), out ChestpieceItemFolder bodyItemFolder))
				{
					bodyItemFolder.AssignCustomMesh(fieldTarg, _mesh);
				}
				else if (fieldTarg == MeshTarg._shoulderpadMesh)
				{
					AssignMeshToField(ref scriptableChestpiece._shoulderpadMesh);
				}
				else if (fieldTarg is MeshTarg._shoulderpadMesh_LEFT or MeshTarg._shoulderpadMesh_RIGHT && ItemFolder.TryGetCustomItemFolder(scriptableChestpiece.GetInstanceID(), out ChestpieceItemFolder shoulderPadItemFolder))
				{
					shoulderPadItemFolder.AssignCustomMesh(fieldTarg, _mesh);
				}
				break;
			case ScriptableLeggings scriptableLeggings:
				if (fieldTarg is MeshTarg._ankleCuffMesh_LEFT or MeshTarg._ankleCuffMesh_RIGHT && ItemFolder.TryGetCustomItemFolder(scriptableLeggings.GetInstanceID(), out LeggingsItemFolder shinItemFolder))
				{
					shinItemFolder.AssignCustomMesh(fieldTarg, _mesh);
				}
				else if (fieldTarg == MeshTarg._ankleCuffMesh && ItemFolder.TryGetCustomItemFolder(scriptableLeggings.GetInstanceID(), out LeggingsItemFolder skirtItemFolder))
				{
					skirtItemFolder.AssignCustomMesh(fieldTarg, _mesh);
				}
				break;
			case ScriptableShield scriptableShield:
				if (fieldTarg is MeshTarg._shieldMesh)
				{
					AssignMeshToField(ref scriptableShield._shieldMesh);
				}
				else if (fieldTarg is MeshTarg._shieldStowedMesh && ItemFolder.TryGetCustomItemFolder(scriptableShield.GetInstanceID(), out ShieldItemFolder shieldItemFolder))
				{
					shieldItemFolder.AssignCustomMesh(fieldTarg, _mesh);
				}
				break;
			case ScriptableWeapon scriptableWeapon:
				if (fieldTarg is MeshTarg.weaponMesh)
				{
					AssignMeshToField(ref scriptableWeapon.weaponMesh);
				}
				else if (fieldTarg is MeshTarg._weaponStowedMesh && ItemFolder.TryGetCustomItemFolder(scriptableWeapon.GetInstanceID(), out WeaponItemFolder weaponItemFolder))
				{
					weaponItemFolder.AssignCustomMesh(fieldTarg, _mesh);
				}
				break;
		}
		if (item is ScriptableArmor scriptableArmor)
		{
			// Equipped armor has already copied the old mesh onto its display, so it must be
			// refreshed after the field changes.
			CharDisplayManager.CheckForArmorEquipped(scriptableArmor); // If mesh is replaced while armor already equipped, need to reassign again
		}

		// A direct assignment also reaches this line; Remove on a pair that was never queued is
		// harmless.
		_itemsWaiting?.Remove((fieldTarg, item));
		if (_itemsWaiting?.Count == 0)
		{
			_itemsWaiting = null;
		}
	}

	private void AssignMeshToField(ref Mesh field) => field = _mesh;

	private void AssignMeshToHairArrayIndex(ScriptablePlayerRace playerRace, int index)
	{
		playerRace._hairStyleMeshes[index] = _mesh;
		_hairsWaiting?.Remove((playerRace, index));
		if (_hairsWaiting?.Count == 0)
		{
			_hairsWaiting = null;
		}
	}

	private void AssignMeshToFilter(MeshFilter filter)
	{
		filter.sharedMesh = _mesh;
		_meshFiltersWaiting?.Remove(filter);
		if (_meshFiltersWaiting?.Count == 0)
		{
			_meshFiltersWaiting = null;
		}
	}

	private void AssignMeshToRenderer(SkinnedMeshRenderer renderer, bool checkForBlendshape = false)
	{
		// When a blendshape is required but missing, the renderer keeps its old mesh. It is still
		// taken off the waiting list so the request does not stay pending.
		if (checkForBlendshape && _mesh.blendShapeCount == 0)
		{
			HB.Log($"[BlendShapeRequired] Mesh: '{_mesh.name}' was supposed to have a Blendshape but did not! Assignment was skipped to prevent error spam!", LogType.Error);
		}
		else
		{
			renderer.sharedMesh = _mesh;
		}
		_skinnedMeshRenderersWaiting?.Remove(renderer);
		if (_skinnedMeshRenderersWaiting?.Count == 0)
		{
			_skinnedMeshRenderersWaiting = null;
		}
	}

	[System.Diagnostics.DebuggerNonUserCode]
	private static void RestoreBindposes(SkinnedMeshRenderer renderer)
	{
		List<Matrix4x4> poses = [];
		foreach (var bone in renderer.bones)
		{
			Matrix4x4 matrix = Matrix4x4.identity;
			matrix.SetTRS(bone.localPosition, bone.localRotation, bone.localScale);
			poses.Add(matrix.inverse);
		}
		// Each bindpose is the inverse of the bone's current local TRS. This assumes bones sit at
		// their bind pose and writes into the shared mesh.
		renderer.sharedMesh.bindposes = [.. poses];
	}

	// Accessible from Asset thread, Requests mesh assignment from main UnityEngine thread
	private void AddAssignment(Action action)
	{
		// The job is registered before the action is queued.
		AddJob(this); // Mighty nice to tell the world we need to do stuff, life can be boring after all
		_assignments ??= new();
		_assignments.Enqueue(action);
	}

	private static void RequestMeshAssignment(MeshObj meshObj, MeshTarg fieldTarg, ScriptableItem item)
	{
		// A pair that is already queued returns early, so repeated requests before load never
		// stack duplicate assignments for one target.
		if (meshObj == null || (meshObj._itemsWaiting?.Contains((fieldTarg, item)) ?? false))
		{
			return;
		}

		// Both conditions are needed: _loaded alone can be true after Unload destroyed the mesh,
		// and a mesh alone can be set before loading has finished.
		if (meshObj._mesh != null && meshObj._loaded)
		{
			meshObj.AssignMeshToItemField(fieldTarg, item);
		}
		else
		{
			// The waiting entry is recorded before the action is queued, so the duplicate check
			// above sees it at once. The assign method removes the entry again and nulls the list
			// when it empties.
			meshObj._itemsWaiting ??= [];
			meshObj._itemsWaiting.Add((fieldTarg, item));
			meshObj.AddAssignment(() => meshObj.AssignMeshToItemField(fieldTarg, item));
		}
	}

	internal static void RequestMeshAssignment(MeshObj meshObj, ScriptablePlayerRace playerRace, int index)
	{
		if (meshObj == null || (meshObj._hairsWaiting?.Contains((playerRace, index)) ?? false))
		{
			return;
		}

		if (meshObj._mesh != null && meshObj._loaded)
		{
			meshObj.AssignMeshToHairArrayIndex(playerRace, index);
		}
		else
		{
			meshObj._hairsWaiting ??= [];
			meshObj._hairsWaiting.Add((playerRace, index));
			meshObj.AddAssignment(() => meshObj.AssignMeshToHairArrayIndex(playerRace, index));
		}
	}

	internal static void RequestMeshAssignment(MeshObj meshObj, MeshFilter filter)
	{
		if (meshObj == null || (meshObj._meshFiltersWaiting?.Contains(filter) ?? false))
		{
			return;
		}

		if (meshObj._mesh != null && meshObj._loaded)
		{
			meshObj.AssignMeshToFilter(filter);
		}
		else
		{
			meshObj._meshFiltersWaiting ??= [];
			meshObj._meshFiltersWaiting.Add(filter);
			meshObj.AddAssignment(() => meshObj.AssignMeshToFilter(filter));
		}
	}

	internal static void RequestMeshAssignment(MeshObj meshObj, SkinnedMeshRenderer renderer, bool checkForBlendshape = false)
	{
		if (meshObj == null || (meshObj._skinnedMeshRenderersWaiting?.Contains(renderer) ?? false))
		{
			return;
		}

		if (meshObj._mesh != null && meshObj._loaded)
		{
			meshObj.AssignMeshToRenderer(renderer, checkForBlendshape);
		}
		else
		{
			meshObj._skinnedMeshRenderersWaiting ??= [];
			meshObj._skinnedMeshRenderersWaiting.Add(renderer);
			meshObj.AddAssignment(() => meshObj.AssignMeshToRenderer(renderer, checkForBlendshape));
		}
	}

	// Tries to fetch the mesh in MeshObj, if it's assigned and isn't loaded we don't assign
	// just wait until it's finished and replaces the mesh field position
	internal bool TryFetchMesh([NotNullWhen(true)] out Mesh mesh)
	{
		// The mesh is returned even when the result is false; callers should only use it when
		// true.
		mesh = _mesh;
		return _loaded && _mesh != null;
	}

	internal static bool LookupMeshObj(string name, [NotNullWhen(true)] out MeshObj meshObj)
	{
		// With AtlyssGLTF off, any name with a hyphen resolves to the invisible mesh and the
		// lookup still reports success, so callers always get a usable MeshObj.
		if (!AtlyssGLTF.Enabled && name.Contains('-', StringComparison.OrdinalIgnoreCase))
		{
			meshObj = _nothingMeshObj;
			return true;
		}
		else return _dictionary.TryGetValue(name, out meshObj);
	}

	internal static bool LookupMeshObj(string name) => _dictionary.ContainsKey(name);

	private bool _loading;
	private async Task LoadMeshAsync()
	{
		// _loading stops a second concurrent call from starting the same file load. A MeshObj
		// without a file, such as a vanilla or Nothing holder, never loads.
		if (!_loaded && !_loading && _meshFile != null)
		{
			_loading = true;
			HB.Log($"[ContentLoader] Loading: '{_meshFile._assetName}'");
			await MeshFile.LoadMeshFile(_meshFile);
			// _loaded is set after the await whether or not the load produced a mesh; the mesh
			// itself arrives through ReplaceMesh.
			_loaded = true;
			_loading = false;
		}
	}

	internal void ReloadMeshFile()
	{
		if (_meshFile == null) return;
		_ = MeshFile.LoadMeshFile(_meshFile);
	}

	internal bool Unload()
	{
		// Vanilla meshes, the Nothing mesh and meshes still loading are never unloaded. The return
		// value tells the caller whether anything was released.
		if (_isVanillaAsset || _isNothingMesh || _loading)
		{
			return false;
		}
		_loaded = false;
		_loading = false;
		if (_mesh != null)
		{
			// _mesh is left holding a destroyed reference; Unity's null check treats it as null,
			// so TryFetchMesh and the request paths see it as missing.
			UnityEngine.Object.Destroy(_mesh);
		}
		return true;
	}

	internal void BumpTimestamp()
	{
		if (_meshFile != null)
		{
			MeshFile.BumpTimestamp(_meshFile);
		}
	}

	// Swap
	internal static void SwapMeshUser(ref MeshObj meshObjField, MeshObj meshObj, MeshTarg field, ScriptableItem item)
	{
		if (meshObjField == null)
		{
			meshObjField = meshObj;
			meshObj.AddMeshUser(field, item);
		}
		else if (meshObjField._id != meshObj._id)
		{
			meshObjField.RemoveMeshUser(field, item);
			meshObjField = meshObj;
			meshObj.AddMeshUser(field, item);
		}
		// This runs even when the MeshObj is unchanged, so a repeated swap re-assigns the mesh.
		// LoadMeshAsync does nothing once the mesh is loaded or loading.
		RequestMeshAssignment(meshObj, field, item);
		_ = meshObj.LoadMeshAsync();
	}

	private void AddMeshUser(MeshTarg field, ScriptableItem item)
	{
		if (_meshUsers.TryGetValue(field, out List<ScriptableItem> items) && items != null)
		{
			items.Add(item);
		}
		else
		{
			_meshUsers[field] = [item];
		}
	}

	internal void RemoveMeshUser(MeshTarg field, ScriptableItem item)
	{
		if (_meshUsers.TryGetValue(field, out var items) && items != null)
		{
			items.Remove(item);
			if (items.Count == 0)
			{
				// The slot is removed outright, so AddMeshUser will later make a fresh list.
				_meshUsers[field] = null;
				_ = _meshUsers.Remove(field);
			}
		}
	}

	// Hair Specific
	internal static void SwapMeshUser(ref MeshObj meshObjField, MeshObj meshObj, MeshTarg field, HairPartFolder hair)
	{
		if (meshObjField == null)
		{
			meshObjField = meshObj;
			meshObj.AddMeshUser(field, hair);
		}
		else if (meshObjField._id != meshObj._id)
		{
			meshObjField.RemoveMeshUser(field, hair);
			meshObjField = meshObj;
			meshObj.AddMeshUser(field, hair);
		}
		_ = meshObj.LoadMeshAsync();
	}

	private void AddMeshUser(MeshTarg field, HairPartFolder hair)
	{
		// Only the Hair and HelmHair keys exist, because they are seeded in the initializer. Any
		// other target is silently ignored.
		if (_meshHairs.TryGetValue(field, out List<HairPartFolder> hairs))
		{
			hairs ??= [];
			hairs.Add(hair);
			// A fresh list must be stored back, because the slot held null; an existing list is
			// already the stored instance.
			if (_meshHairs[field] == null)
				_meshHairs[field] = hairs;
		}
	}

	private void RemoveMeshUser(MeshTarg field, HairPartFolder hair)
	{
		if (_meshHairs.TryGetValue(field, out var hairs) && hairs != null)
		{
			hairs.Remove(hair);
			if (hairs.Count == 0)
				_meshHairs[field] = null;
		}
	}

	// Misc Specific
	internal static void SwapMeshUser<T>(ref MeshObj meshObjField, MeshObj meshObj, T part) where T : PartFolder
	{
		if (meshObjField == null)
		{
			meshObjField = meshObj;
			meshObj.AddMeshUser(part);
		}
		else if (meshObjField._id != meshObj._id)
		{
			meshObjField.RemoveMeshUser(part);
			meshObjField = meshObj;
			meshObj.AddMeshUser(part);
		}
		_ = meshObj.LoadMeshAsync();
	}

	internal void AddMeshUser<T>(T part) where T : PartFolder
	{
		// Only misc and tail parts are tracked. Other PartFolder types are ignored by both add and
		// remove.
		if (part is MiscPartFolder misc)
		{
			_meshMiscs ??= [];
			_meshMiscs.Add(misc);
		}
		else if (part is TailPartFolder tail)
		{
			_meshTails ??= [];
			_meshTails.Add(tail);
		}
	}

	internal void RemoveMeshUser<T>(T part) where T : PartFolder
	{
		if (part is MiscPartFolder misc)
		{
			if (_meshMiscs == null)
				return;
			_ = _meshMiscs.Remove(misc);
			if (_meshMiscs.Count == 0)
				_meshMiscs = null;
		}
		else if (part is TailPartFolder tail)
		{
			if (_meshTails == null)
				return;
			_ = _meshTails.Remove(tail);
			if (_meshTails.Count == 0)
				_meshTails = null;
		}
	}
}
