/*
 * Tracks one mesh slot of a custom item: the text that names its mesh, whether that text is empty
 * or has failed, and the MeshObj currently bound to it. SetMeshTargs builds one holder per slot
 * for an item class. Prepare reads the slot's string from the item folder and clears the mesh.
 * AttemptModelAssign then resolves the string through MeshObj and writes the result. GetRef
 * decides where the mesh lives: five slots write straight into a field of the matching
 * ScriptableItem subtype, and every other slot, or a mismatched item type, falls back to the
 * holder's private _mesh.
 */
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Homebrewery.Code.Objects.Holders;

internal sealed class MeshHolder : AssetHolder {
    /// <summary>
    /// Fixed per holder; it picks both the folder field read in Prepare and the item field targeted
    /// by GetRef.
    /// </summary>
    private readonly MeshTarg _meshTarg;

    /// <summary>
    /// The shared mesh record this holder is registered with as a user; it is null until a lookup
    /// succeeds and is set back to null once the slot turns empty.
    /// </summary>
    private MeshObj? _meshObj;

    /// <summary>
    /// Storage for slots that have no field on the item, reached through GetRef's fallback or set
    /// by AssignCustomMesh.
    /// </summary>
    private Mesh? _mesh;

    internal MeshHolder ( MeshTarg meshTarg ) {
        _meshTarg = meshTarg;
    }

    internal bool TryGetMesh ( [NotNullWhen( true )] out Mesh? mesh ) {
        mesh = _mesh;
        // The second check uses Unity's object truth test, so a destroyed mesh reports false even
        // though the reference is not null.
        return mesh != null && mesh;
    }

    internal void AssignCustomMesh ( Mesh mesh ) {
        _mesh = mesh;
    }

    internal void Reload () {
        // Does nothing when no MeshObj is bound, such as for an empty or failed slot.
        _meshObj?.ReloadMeshFile();
    }

    internal void Prepare ( ScriptableItem item, ItemFolder itemFolder ) {
        // Clearing through the ref makes the next AttemptModelAssign see null and do a fresh
        // lookup instead of keeping the old mesh.
        ref Mesh? mesh = ref GetRef( item );
        mesh = null;
        // LOCAL in the string is replaced with the content pack name, ignoring case.
        AssetString = GetMeshString ( _meshTarg, itemFolder )
            .Replace ( LOCAL, itemFolder._contentPack.Name, StringComparison.OrdinalIgnoreCase );
        Empty = AssetString.Length == 0;
        // Resetting Error lets a failure after this Prepare append its description warning again.
        Error = false;
    }

    private ref Mesh? GetRef ( ScriptableItem item ) {
        // Example: _helmOverrideMesh on a ScriptableHelm returns the helm's own field, while
        // _meshExtra, or _helmOverrideMesh on a non-helm item, returns _mesh.
        switch (_meshTarg) {
            case MeshTarg._helmOverrideMesh:
                if (item is ScriptableHelm helm)
                    return ref helm._helmOverrideMesh;
                break;
            case MeshTarg._neckCollarMesh:
                if (item is ScriptableChestpiece chest1)
                    return ref chest1._neckCollarMesh;
                break;
            case MeshTarg._shoulderpadMesh:
                if (item is ScriptableChestpiece chest2)
                    return ref chest2._shoulderpadMesh;
                break;
            case MeshTarg.weaponMesh:
                if (item is ScriptableWeapon weapon1)
                    return ref weapon1.weaponMesh;
                break;
            case MeshTarg._shieldMesh:
                if (item is ScriptableShield shield)
                    return ref shield._shieldMesh;
                break;
        }

        return ref _mesh;
    }

    private static string GetMeshString ( MeshTarg meshTarg, ItemFolder item ) {
        // Cape folders are accepted here, but no overload below takes a CapeItemFolder, so this
        // arm treats every MeshTarg as invalid for a cape.
        return item switch {
            CapeItemFolder => throw new InvalidOperationException ( "MeshTarg invalid!" ),
            HelmItemFolder helm => GetMeshString ( meshTarg, helm ),
            ChestpieceItemFolder chest => GetMeshString ( meshTarg, chest ),
            LeggingsItemFolder legs => GetMeshString ( meshTarg, legs ),
            WeaponItemFolder weapon => GetMeshString ( meshTarg, weapon ),
            ShieldItemFolder shield => GetMeshString ( meshTarg, shield ),
            _ => throw new InvalidOperationException ( "Unexpected item type sent into MeshHolder.GetMeshString()!" )
        };
    }

    private static string GetMeshString ( MeshTarg meshTarg, HelmItemFolder helm ) {
        return meshTarg switch {
            MeshTarg._helmOverrideMesh => helm._helmOverrideMesh,
            MeshTarg._meshExtra => helm._meshExtra,
            _ => throw new InvalidOperationException ( "MeshTarg invalid!" )
        };
    }

    private static string GetMeshString ( MeshTarg meshTarg, ChestpieceItemFolder chest ) {
        return meshTarg switch {
            MeshTarg._neckCollarMesh => chest._neckCollarMesh,
            MeshTarg._armCuffMesh => chest._armCuffMesh,
            MeshTarg._armCuffMesh_LEFT => chest._armCuffMesh_LEFT,
            MeshTarg._armCuffMesh_RIGHT => chest._armCuffMesh_RIGHT,
            MeshTarg._shoulderpadMesh => chest._shoulderpadMesh,
            MeshTarg._shoulderpadMesh_LEFT => chest._shoulderpadMesh_LEFT,
            MeshTarg._shoulderpadMesh_RIGHT => chest._shoulderpadMesh_RIGHT,
            _ => throw new InvalidOperationException ( "MeshTarg invalid!" )
        };
    }

    private static string GetMeshString ( MeshTarg meshTarg, LeggingsItemFolder legs ) {
        return meshTarg switch {
            MeshTarg._ankleCuffMesh => legs._ankleCuffMesh,
            MeshTarg._ankleCuffMesh_LEFT => legs._ankleCuffMesh_LEFT,
            MeshTarg._ankleCuffMesh_RIGHT => legs._ankleCuffMesh_RIGHT,
            _ => throw new InvalidOperationException ( "MeshTarg invalid!" )
        };
    }

    private static string GetMeshString ( MeshTarg meshTarg, WeaponItemFolder weapon ) {
        return meshTarg switch {
            MeshTarg.weaponMesh => weapon.weaponMesh,
            MeshTarg._weaponStowedMesh => weapon._weaponStowedMesh,
            _ => throw new InvalidOperationException ( "MeshTarg invalid!" )
        };
    }

    private static string GetMeshString ( MeshTarg meshTarg, ShieldItemFolder shield ) {
        return meshTarg switch {
            MeshTarg._shieldMesh => shield._shieldMesh,
            MeshTarg._shieldStowedMesh => shield._shieldStowedMesh,
            _ => throw new InvalidOperationException ( "MeshTarg invalid!" )
        };
    }

    /// <summary>
    /// Stores a new holder for each slot of the class, replacing any holder already under that key;
    /// classes without a list add nothing.
    /// </summary>
    internal static void SetMeshTargs ( ItemClass itemClass, Dictionary<MeshTarg, MeshHolder> meshes ) {
        var meshTargs = itemClass switch {
            ItemClass.Helm => _helmMeshTargs,
            ItemClass.Chestpiece => _chestpieceMeshTargs,
            ItemClass.Leggings => _leggingsMeshTargs,
            ItemClass.Weapon => _weaponMeshTargs,
            ItemClass.Shield => _shieldMeshTargs,
            _ => ReadOnlySpan<MeshTarg>.Empty
        };

        foreach (var meshTarg in meshTargs)
            meshes[meshTarg] = new ( meshTarg );
    }

    internal void AttemptModelAssign ( ScriptableItem item ) {
        ref var mesh = ref GetRef ( item );
        if (!Empty) {
            // A mesh that is already set, other than the NothingMesh placeholder, is kept as it
            // is, and only its timestamp is bumped below.
            if (mesh == null || mesh == MeshObj.NothingMesh) {
                // _meshObj is passed by ref so SwapMeshUser can replace the bound MeshObj with the
                // one just found.
                if (MeshObj.LookupMeshObj ( AssetString, out var newMeshObj ))
                    MeshObj.SwapMeshUser ( ref _meshObj, newMeshObj, _meshTarg, item );
                else {
                    HB.Log ( $"[ModelAssignFail] Item: '{item.name}'; Field: {_meshTarg}; Value: '{AssetString}'", 3 );
                    // Error guards the description, so repeated failures add the red line only
                    // once per Prepare.
                    if (!Error) {
                        Error = true;
                        item._itemDescription += $"\n<color=red>Could not set {_meshTarg}!</color>";
                    }

                    // Marking the slot empty sends it through the release branch below, so a
                    // failed lookup is handled like a blank string.
                    Empty = true;
                }
            }
        }

        if (Empty) {
            _meshObj?.RemoveMeshUser ( _meshTarg, item );
            _meshObj = null;
            // Only the weapon mesh is set to NothingMesh when empty; other slots keep whatever the
            // ref holds, which Prepare left as null.
            if (_meshTarg == MeshTarg.weaponMesh)
                mesh = MeshObj.NothingMesh;
        }
        else
            _meshObj?.BumpTimestamp();
    }

    /// <summary>
    /// Slot lists per item class, read by SetMeshTargs; holders are created in this order.
    /// </summary>
    private static readonly MeshTarg[] _helmMeshTargs =
    [
        MeshTarg._helmOverrideMesh,
        MeshTarg._meshExtra
    ];

    private static readonly MeshTarg[] _chestpieceMeshTargs =
    [
        MeshTarg._neckCollarMesh,
        MeshTarg._shoulderpadMesh, MeshTarg._shoulderpadMesh_LEFT, MeshTarg._shoulderpadMesh_RIGHT,
        MeshTarg._armCuffMesh, MeshTarg._armCuffMesh_LEFT, MeshTarg._armCuffMesh_RIGHT
    ];

    private static readonly MeshTarg[] _leggingsMeshTargs =
    [
        MeshTarg._ankleCuffMesh,
        MeshTarg._ankleCuffMesh_LEFT, MeshTarg._ankleCuffMesh_RIGHT
    ];

    private static readonly MeshTarg[] _weaponMeshTargs =
    [
        MeshTarg.weaponMesh, MeshTarg._weaponStowedMesh
    ];

    private static readonly MeshTarg[] _shieldMeshTargs =
    [
        MeshTarg._shieldMesh, MeshTarg._shieldStowedMesh
    ];

    /// <summary>
    /// Indexes all three shoulderpad keys directly, so the dictionary must have been filled for
    /// Chestpiece by SetMeshTargs, or the indexer throws KeyNotFoundException.
    /// </summary>
    internal static bool NoShoulderpads ( Dictionary<MeshTarg, MeshHolder> meshes ) {
        return meshes[MeshTarg._shoulderpadMesh].Empty &&
               meshes[MeshTarg._shoulderpadMesh_LEFT].Empty &&
               meshes[MeshTarg._shoulderpadMesh_RIGHT].Empty;
    }
}
