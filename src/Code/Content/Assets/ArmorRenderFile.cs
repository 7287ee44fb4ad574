/*
 * Wraps one armor render and keeps a case-insensitive name table of all of them for lookup. The
 * render is either a game render stashed by name or a .glb file from a content pack. A pack file
 * builds its ScriptableArmorRender when constructed, with one empty RaceArmorRender per race, and
 * registers it under its asset name. LoadMeshesFromGLB later imports the meshes into those same
 * per-race entries. Items that point at a render are recorded per armor slot through SwapUser, and
 * every finished load refreshes the equipped armor of those items; the _loaded and _loading flags
 * stop a load from running twice, and ClearLoadState resets them for a reload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Homebrewery.Code.Component;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Structs;
using Marioalexsan.AtlyssGLTF;
using UnityEngine;
using LogType = UnityEngine.LogType;

namespace Homebrewery.Code.Content.Assets;

internal sealed class ArmorRenderFile : HBFile
{
    /// <summary>
    /// Counter behind GenerateID; each new instance takes the current value and bumps it, giving
    /// the _id that SwapUser compares.
    /// </summary>
    private static uint _generateID;

    private readonly uint _id = GenerateID();

    /// <summary>
    /// Per-race entries for this file's meshes. The five races start null, and
    /// CreateScriptableArmorRender fills an entry for each race in HB._raceStructs.
    /// LoadMeshesFromGLB only assigns a mesh to a race whose entry is not null.
    /// </summary>
    private readonly Dictionary<RaceType, RaceArmorRender> _raceArmorRenders = new()
    {
        {
            RaceType.Byrdle,
            null
        },

        {
            RaceType.Chang,
            null
        },

        {
            RaceType.Imp,
            null
        },

        {
            RaceType.Kubold,
            null
        },

        {
            RaceType.Poon,
            null
        }
    };

    /// <summary>
    /// Built render for this file; read it through ArmorRender, which creates it when needed.
    /// </summary>
    private ScriptableArmorRender _armorRender;

    /// <summary>
    /// Name under which the built render is registered, also the prefix of each loaded mesh name.
    /// </summary>
    private string _assetName = string.Empty;
    /// <summary>
    /// _loading is true while an import is awaited. _loaded stays true after a finished import,
    /// even one that found no meshes, so later load calls return early until ClearLoadState runs.
    /// </summary>
    private bool _loaded;
    private bool _loading;

    private static ScriptableArmorRender _nothingArmorRender;

    /// <summary>
    /// Set only by the private constructor used for game renders and the nothing render; such files
    /// have no file, pack or folder, and Unload and ReloadArmorRenderFile return early for them.
    /// </summary>
    private readonly bool _isVanillaAsset;
    private readonly ArmorRenderFolder _parentFolder;

    /// <summary>
    /// Items using this render, listed per armor slot. A slot holds null until its first user is
    /// added, and again once its last user is removed. Only these nine slots can take users, since
    /// AddUser ignores any other key.
    /// </summary>
    private readonly Dictionary<ArmorRenderTarg, List<ScriptableItem>> _armorRenderUsers = new()
    {
        {
            ArmorRenderTarg._helmRender,
            null
        },

        {
            ArmorRenderTarg._chestRenderDisplay,
            null
        },

        {
            ArmorRenderTarg._robeSkirtRender,
            null
        },

        {
            ArmorRenderTarg._armCuffRender,
            null
        },

        {
            ArmorRenderTarg._hipMeshDisplay,
            null
        },

        {
            ArmorRenderTarg._legPieceRender_01,
            null
        },

        {
            ArmorRenderTarg._legPieceRender_02,
            null
        },

        {
            ArmorRenderTarg._legPieceRender_03,
            null
        },

        {
            ArmorRenderTarg._legPieceRender_04,
            null
        }
    };

    /// <summary>
    /// Fallback for aliases whose target is unknown and for pack render names while GLB import is
    /// off. It is built through the game render constructor, so it counts as loaded and is not put
    /// into _dictionary.
    /// </summary>
    internal static readonly ArmorRenderFile _nothingArmorRenderFile = new(NothingArmorRender);

    /// <summary>
    /// Every known render by name, ignoring case: stashed game renders, built pack renders and
    /// aliases.
    /// </summary>
    private static readonly Dictionary<string, ArmorRenderFile> _dictionary = new(StringComparer.OrdinalIgnoreCase);

    internal ArmorRenderFile(FileInfo fileInfo, ArmorRenderFolder parentFolder) : base(fileInfo, parentFolder._contentPack, parentFolder._directoryInfo)
    {
        _parentFolder = parentFolder;
        // Reading the property here builds the render when needed, which also registers this file
        // in _dictionary under its asset name; meshes are not imported yet.
        _ = ArmorRender;
    }

    private static uint GenerateID() => _generateID++;

    // Lazy-loading the armor render since it's quite heavy and we don't want to run it by default
    internal static ScriptableArmorRender NothingArmorRender
    {
        get
        {
            // Built once, on first read; each race in HB._raceStructs gets an entry with no mesh
            // set.
            if (_nothingArmorRender == null)
            {
                _nothingArmorRender = ScriptableObject.CreateInstance<ScriptableArmorRender>();

                List<RaceArmorRender> armorRenders = new();
                foreach (RaceStruct raceStruct in HB._raceStructs.Values)
                {
                    armorRenders.Add(new RaceArmorRender { _scriptableRace = raceStruct._scriptRace, _raceNameTag = raceStruct._scriptRace._raceName });
                }

                _nothingArmorRender._raceArmorRenders = armorRenders.ToArray();

                _nothingArmorRender.name = "NothingArmorRender";
            }

            return _nothingArmorRender;
        }
    }

    internal static void CreateAlias(string targetName, string aliasName)
    {
        // An alias takes the same file object as its target, so both names see later loads. If the
        // target is not registered yet, the alias gets the nothing render file instead and does
        // not follow a later registration.
        _dictionary[aliasName] = _dictionary.TryGetValue(targetName, out ArmorRenderFile target) ? target : _nothingArmorRenderFile;
    }

    internal static bool StashVanillaArmorRender(ScriptableArmorRender armorRender, out string name)
    {
        // Strips each of the three prefixes, ignoring case, wherever it appears:
        // "00_armorRender_Cape" becomes "Cape" and "helmRender_Hood" becomes "Hood".
        name = armorRender.name.Replace("00_armorRender_", string.Empty, StringComparison.OrdinalIgnoreCase).Replace("armorRender_", string.Empty, StringComparison.OrdinalIgnoreCase).Replace("helmRender_", string.Empty, StringComparison.OrdinalIgnoreCase);

        // A later render with the same stripped name replaces the earlier entry.
        _dictionary[name] = new ArmorRenderFile(armorRender);

        return true;
    }

    /// <summary>
    /// Wraps an existing render. The base gets no file, pack or folder, and the file is marked
    /// loaded so LoadMeshesFromGLB returns before importing.
    /// </summary>
    private ArmorRenderFile(ScriptableArmorRender armorRender) : base(null, null, null)
    {
        _armorRender = armorRender;
        _isVanillaAsset = true;
        _loaded = true;
    }

    private ScriptableArmorRender ArmorRender
    {
        get
        {
            // Builds a new render whenever L() on the cached one gives null, and caches the
            // result.
            if (_armorRender.L() is not null)
            {
                return _armorRender;
            }

            return _armorRender = CreateScriptableArmorRender(this);
        }
    }

    /// <summary>
    /// Mesh position set on every race entry of a built pack render.
    /// </summary>
    internal static readonly Vector3 _pos = new(0, 0.008f, 0);
    private static ScriptableArmorRender CreateScriptableArmorRender(ArmorRenderFile armorRenderFile)
    {
        ScriptableArmorRender scriptableArmorRender = ScriptableObject.CreateInstance<ScriptableArmorRender>();

        // Overwrites the five preset entries, and adds one for any other race in HB._raceStructs,
        // each with a fresh entry that has no mesh yet.
        foreach (RaceStruct raceStruct in HB._raceStructs.Values)
        {
            armorRenderFile._raceArmorRenders[raceStruct._type] = new RaceArmorRender { _scriptableRace = raceStruct._scriptRace, _raceNameTag = raceStruct._scriptRace._raceName, _meshPosition = _pos };
        }

        // The array holds the same entry objects as the dictionary, so meshes that
        // LoadMeshesFromGLB assigns later show up in this render without rebuilding it.
        scriptableArmorRender._raceArmorRenders = armorRenderFile._raceArmorRenders.Values.ToArray();

        // Root-folder files are named by pack and file name minus its four-character extension:
        // pack "Knights" with "Cape.glb" gives "Knights-ArmorRender-Cape". Files in a subfolder
        // take the folder path instead, e.g. "Knights-ArmorRender-Capes" for folder Capes under a
        // root named ArmorRender, so all files in one subfolder share one name.
        armorRenderFile._assetName = armorRenderFile._contentPack.Name + "-" + (!armorRenderFile._parentFolder._isRootFolder ? armorRenderFile._parentFolder._path ?? "" : "ArmorRender-" + armorRenderFile._fileInfo.Name[..^4]);
        scriptableArmorRender.name = armorRenderFile._assetName;

        // The name contains a '-', which LookupArmorRender uses to tell pack renders from game
        // renders.
        _dictionary[scriptableArmorRender.name] = armorRenderFile;

        return scriptableArmorRender;
    }

    /// <summary>
    /// The returned task completes after the exception handler has run on the import task.
    /// </summary>
    internal static Task LoadArmorRenderFile(ArmorRenderFile armorRenderFile) => armorRenderFile.LoadMeshesFromGLB().ContinueWith(ContentLoader.TaskExceptionHandler);

    internal override void Unload() => UnloadAsync();

    private async Task UnloadAsync()
    {
        await Task.CompletedTask;

        // Game renders are never unloaded, and a file in the middle of an import is left alone.
        if (_isVanillaAsset || _loading)
        {
            return;
        }

        HB.Log($"[ContentLoader] 'Unloading': {_assetName}");

        // Clearing _loaded lets the next SwapUser or reload import the meshes again.
        _loaded = false;
        _loading = false;
        foreach (RaceArmorRender raceArmorRender in _raceArmorRenders.Values)
        {
            // Entries stay in the dictionary and in the built render; only their meshes are
            // destroyed.
            UnityEngine.Object.Destroy(raceArmorRender?._raceArmorMesh);
        }

        ContentLoader._current.UncacheUnloadedFile(this);
    }

    internal static void ClearLoadState(ArmorRenderFile armorRenderFile)
    {
        armorRenderFile._loaded = false;
        armorRenderFile._loading = false;
    }

    internal static void ReloadArmorRenderFile(ArmorRenderFile armorRenderFile)
    {
        // Game renders have no file to read again.
        if (armorRenderFile is null || armorRenderFile._isVanillaAsset)
        {
            return;
        }

        // Clearing the flags first lets LoadMeshesFromGLB pass its guard; old meshes are destroyed
        // there as new ones replace them.
        ClearLoadState(armorRenderFile);
        armorRenderFile.LoadMeshesFromGLB().ContinueWith(ContentLoader.TaskExceptionHandler);
    }

    private async Task LoadMeshesFromGLB()
    {
        // The timestamp is bumped on every call, even when the guard below returns early.
        BumpTimestamp();

        if (_loaded || _loading)
        {
            return;
        }

        // Label used in logs and passed to the importer, e.g. "Knights : ArmorRender : Cape.glb".
        string fileid = _contentPack.Name + " : " + _parentFolder._path + " : " + _fileInfo.Name;

        HB.Log($"[ContentLoader] Loading: '{fileid}'");
        _loading = true;

        Mesh[] meshes = await AtlyssGLTF.ImportGLB(fileid, PathUtils.LongCombine(_fileInfo.FullName));

        // Marked loaded before the mesh check, so a file with no meshes is not imported again
        // until its state is cleared.
        _loaded = true;
        _loading = false;
        if (meshes.Length == 0)
        {
            HB.Log($"[NoMeshesFound] File: {fileid}", LogType.Error);
            return;
        }

        foreach (Mesh mesh in meshes)
        {
            // A mesh is used only if its name maps to a race in Lookup._raceTypes and this file
            // has a built entry for that race; for example, a mesh named Imp goes to the Imp
            // entry.
            if (Lookup._raceTypes.TryGetValue(mesh.name, out RaceType raceType) && _raceArmorRenders.TryGetValue(raceType, out RaceArmorRender raceArmorRender) && raceArmorRender is not null)
            {
                if (raceType != RaceType.HB_ALLRACES)
                {
                    // Renamed to the asset name plus race, e.g. "Knights-ArmorRender-Cape-Imp".
                    mesh.name = _assetName + "-" + mesh.name;

                    //cleanup existing mesh if overwriting
                    if (raceArmorRender._raceArmorMesh != null)
                    {
                        UnityEngine.Object.Destroy(raceArmorRender._raceArmorMesh);
                    }

                    raceArmorRender._raceArmorMesh = mesh;

                    // Passing true makes the mesh no longer readable from scripts once uploaded,
                    // freeing its CPU-side copy.
                    mesh.UploadMeshData(true);
                }
                else //if a mesh is AllRaces we ignore it, we are treating AllRaces meshes as if they aren't allowed at all, thus they are destroyed
                {
                    UnityEngine.Object.Destroy(mesh);
                }
            }
            else
            {
                HB.Log($"[MisnamedMesh] File: {fileid} - Incorrectly named mesh: '{mesh.name}'.\nArmorRender Meshes must be named as the Race they are for e.g. 'Byrdle', 'Chang', 'Imp', 'Kubold', 'Poon'.", LogType.Error);
                UnityEngine.Object.Destroy(mesh);
            }
        }

        _loading = false;
        // Cached only after the meshes are in place; the loop below then re-checks each armor
        // using this render for being equipped.
        ContentLoader._current.CacheLoadedFile(this);

        // Refresh all armors using this render
        foreach ((ArmorRenderTarg field, List<ScriptableItem> items) in _armorRenderUsers)
        {
            if (items is null)
            {
                continue;
            }

            foreach (ScriptableItem item in items)
            {
                // Only armor items are refreshed; other item types in the lists are skipped.
                if (item is ScriptableArmor armor)
                {
                    CharDisplayManager.CheckForArmorEquipped(armor);
                }
            }
        }
    }

    /// <summary>
    /// Resolves a name, ignoring case, to its file and built render; reading ArmorRender here
    /// builds the render if L() gives null. For an unknown name it returns false with both outputs
    /// null.
    /// </summary>
    internal static bool LookupArmorRender(
        string name,
        [NotNullWhen(true)] out ArmorRenderFile armorRenderFile,
        [NotNullWhen(true)] out ScriptableArmorRender scriptableArmorRender)
    {
        armorRenderFile = null;
        scriptableArmorRender = null;

        //"vanilla" file does not contain the renders for GLB assets, so
        //if GLB support is not enabled and we find we current render thinks its a GLB asset, revert armor to "none".
        if (!AtlyssGLTF.Enabled && name.Contains('-', StringComparison.OrdinalIgnoreCase)) //names of our assets<> "ContentPackName-ArmorName" vs vanilla "ArmorName"
        {
            armorRenderFile = _nothingArmorRenderFile;
            scriptableArmorRender = NothingArmorRender;

            return true;
        }

        if (_dictionary.TryGetValue(name, out ArmorRenderFile file))
        {
            armorRenderFile = file;
            scriptableArmorRender = file.ArmorRender;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Records item as a user of armorRender for the slot field and stores the file in the caller's
    /// field. The user lists stay unchanged when the field already holds a file with the same _id;
    /// otherwise the old file drops the item first. A load is started every time, and it returns at
    /// once if the file is loaded or loading.
    /// </summary>
    internal static void SwapUser(ref ArmorRenderFile armorRenderField, ArmorRenderFile armorRender, ArmorRenderTarg field, ScriptableItem item)
    {
        if (armorRenderField is null)
        {
            armorRenderField = armorRender;
            armorRender.AddUser(field, item);
        }
        else if (armorRenderField._id != armorRender._id)
        {
            armorRenderField.RemoveUser(field, item);
            armorRenderField = armorRender;
            armorRender.AddUser(field, item);
        }

        _ = armorRender.LoadMeshesFromGLB().ContinueWith(ContentLoader.TaskExceptionHandler);
    }

    private void AddUser(ArmorRenderTarg field, ScriptableItem item)
    {
        if (_armorRenderUsers.TryGetValue(field, out List<ScriptableItem> items))
        {
            // A slot with no users yet holds null, so a new list is made and stored back; an
            // existing list is changed in place.
            items ??= [];

            items.Add(item);
            _armorRenderUsers[field] ??= items;
        }
    }

    internal void RemoveUser(ArmorRenderTarg field, ScriptableItem item)
    {
        if (_armorRenderUsers.TryGetValue(field, out List<ScriptableItem> items) && items is not null)
        {
            _ = items.Remove(item);
            // An emptied slot goes back to null, which the refresh loop after a load skips.
            // Removing an item that was not listed changes nothing.
            if (items.Count == 0)
            {
                _armorRenderUsers[field] = null;
            }
        }
    }
}
