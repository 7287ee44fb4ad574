/*
 * Defines a kind of extra body part ("Misc") for player races. Each part owns a hidden clone of
 * the race model's second misc-display child, reserves that clone's sibling index, and registers
 * itself in a per-race dictionary. Setup leaves the clone's mesh null, or sets a placeholder when
 * no mesh is named. AttemptMeshAssign later resolves the mesh by name through MeshObj and applies
 * it, with the part's scale, position and rotation, to both the clone and a target display. A
 * static table also builds parts from built-in game meshes for races that lack them, using the
 * same setup path.
 */
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using static UnityEngine.Object;

namespace Homebrewery.Code.Content.Parts;

internal sealed class MiscPartFolder : PartFolder
{
    /// <summary>
    /// A parameterless constructor is required because SetupVanillaMiscParts creates parts with
    /// `new MiscPartFolder()` before passing them to Setup.
    /// </summary>
    public MiscPartFolder() { }

    /// <summary>
    /// Misc parts expose a single texture target, so GetTextureString only has to handle
    /// TexTarg.Misc.
    /// </summary>
    protected override TexTarg[] _texTargs { get; } = [TexTarg.Misc];
    protected override string _type { get; } = "Misc";
    /// <summary>
    /// The registry of parts that have reserved a display slot, keyed by race and index.
    /// MiscProperties adds to it, and the static loaders and InsertAllPartsAgain walk it.
    /// </summary>
    internal static readonly PartDictionary<MiscPartFolder> _dictionary = new();
    /// <summary>
    /// Built-in parts keyed by their generated name. Dictionary.Add throws on a repeated name, so
    /// SetupVanillaMiscParts can only run once.
    /// </summary>
    private static readonly Dictionary<string, MiscPartFolder> _vanillaMiscPartFolders = [];
    [SerializeField]
    internal string _mesh = string.Empty;
    [SerializeField]
    internal string _texture = string.Empty;
    [SerializeField]
    internal Vector3 _position = Vector3.zeroVector;
    [SerializeField]
    internal Vector3 _scale = Vector3.oneVector;
    [SerializeField]
    internal Vector3 _rotation = Vector3.zeroVector;
    /// <summary>
    /// These components belong to this part's own cloned display. Only the components present on
    /// the template are non-null, and which one exists decides the branch taken in the mesh code.
    /// </summary>
    private MeshFilter? _meshFilter;
    private Renderer? _meshRenderer;
    private SkinnedMeshRenderer? _skinnedMeshRenderer;
    /// <summary>
    /// The MeshObj this part currently uses. SwapMeshUser replaces it, and ReloadModelParts reloads
    /// its file.
    /// </summary>
    private MeshObj? _miscMeshObj;

    #region Construction

    /// <summary>
    /// Does nothing when no part is registered at that race and index.
    /// </summary>
    internal static void LoadCustomPart(RaceType race, int index)
    {
        if (_dictionary.TryGetPart(race, index, out var part))
            part.LoadTexture2Ds();
    }

    internal static void LoadAll()
    {
        foreach (var race in _races)
            foreach (var part in _dictionary.GetPartList(race))
                part.LoadTexture2Ds();
    }

    /// <summary>
    /// Rebuilds display slots for every registered part of a race, for example after the race model
    /// is recreated. Each clone is set as a child of the container, which makes it the last child,
    /// and it is appended to the cached display arrays in GetPartList order.
    /// </summary>
    internal static void InsertAllPartsAgain(PlayerRaceModel raceModel)
    {
        if (!Lookup._raceTypes.TryGetValue(raceModel._scriptablePlayerRace._raceName, out var race))
            return;

        // Byrdle and Chang are handled as skinned races, so their clones are collected as
        // SkinnedMeshRenderers rather than MeshRenderers.
        bool skinned = race is RaceType.Byrdle or RaceType.Chang;
        List<MeshRenderer>? regmodels = skinned ? null : [];
        List<SkinnedMeshRenderer>? skinmodels = skinned ? [] : null;

        foreach (var part in _dictionary.GetPartList(race))
        {
            var cts = Instantiate(raceModel._miscDisplayContainer.GetChild(1));
            cts.parent = raceModel._miscDisplayContainer;
            cts.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
            cts.gameObject.SetActive(false);
            cts.name = part.Name;
            if (cts.TryGetComponent<MeshFilter>(out var filter))
            {
                filter.sharedMesh = null;
                regmodels!.Add(cts.GetComponent<MeshRenderer>());
            }
            else if (cts.TryGetComponent<SkinnedMeshRenderer>(out var renderer))
            {
                // Byrdle clones keep the template's skinned mesh, which carries the blend shapes.
                // Other races start with no mesh until AttemptMeshAssign fills it.
                renderer.sharedMesh = race is RaceType.Byrdle ? renderer.sharedMesh : null;
                skinmodels!.Add(renderer);
            }
        }

        if (regmodels != null)
            raceModel._cachedMiscDisplays = [.. raceModel._cachedMiscDisplays, .. regmodels];
        else if (skinmodels != null)
            raceModel._cachedSkinnedMiscDisplays = [.. raceModel._cachedSkinnedMiscDisplays, .. skinmodels];
    }

    protected override void ReloadModelParts() => _miscMeshObj?.ReloadMeshFile();

    internal bool TryGetTexture([NotNullWhen(true)] out Texture2D? texture2D)
    {
        texture2D = _texture2D;
        // The bool cast uses Unity's object check, so a texture that has been destroyed but is
        // still referenced also returns false.
        return texture2D != null && (bool)texture2D;
    }

    protected override string GetTextureString(TexTarg texTarg) => texTarg switch
    {
        TexTarg.Misc => _texture,
        _ => throw new InvalidOperationException("TextureString target invalid!")
    };


    /// <summary>
    /// The part is named after its directory. If the directory name is null, the current Name is
    /// used instead.
    /// </summary>
    protected override void CreateName() => Name = CreateName
    (
        _contentPack.Name,
        Race,
        _type,
        _directoryInfo.Name ?? Name
    );
    #endregion

    #region Part Setup

    /// <summary>
    /// Call order: the first call creates and registers the slot, and later calls only refresh mesh
    /// and texture state. TextureFiles must already exist, as SetupVanillaMiscParts ensures by
    /// calling MakeTextureFiles first.
    /// </summary>
    private void MiscProperties()
    {
        var raceModel = HB._raceStructs[Race]._raceModel;
        Texture2D? tex = default!;
        // HasReservedIndex guards the cloning, so a repeated setup reuses the same display slot
        // instead of adding another child.
        if (!HasReservedIndex)
        {
            var cts = Instantiate(raceModel._miscDisplayContainer.GetChild(1));
            cts.parent = raceModel._miscDisplayContainer;
            cts.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
            cts.gameObject.SetActive(false);
            cts.name = Name;
            _meshFilter = cts.GetComponent<MeshFilter>();
            _meshRenderer = cts.GetComponent<MeshRenderer>();
            _skinnedMeshRenderer = cts.GetComponent<SkinnedMeshRenderer>();
            // The reserved index is the clone's position among the container's children, which is
            // the last slot at this point.
            SetReservedIndex(Race, cts.GetSiblingIndex());
            HasReservedIndex = true;
            _dictionary.AddPart(this);
        }
        // `_mesh` is passed by reference, so it may be rewritten in place using the content pack
        // name before the emptiness checks below.
        HBFolder.LocalModName(_contentPack.Name, ref _mesh);
        if (_meshFilter)
        {
            // An empty mesh name gets the NothingMesh placeholder. Otherwise the mesh is set to
            // null, which signals AttemptMeshAssign to look it up.
            _meshFilter.sharedMesh = _mesh.Length == 0 ? MeshObj.NothingMesh : null;
        }
        else if (_skinnedMeshRenderer)
        {
            if (Race == RaceType.Byrdle)
            {
                // If the Byrdle mesh is missing or has no blend shapes, it is restored from the
                // template. `_needBeakMesh` then forces AttemptMeshAssign to load the real mesh
                // even though sharedMesh is not null.
                if (!_skinnedMeshRenderer.sharedMesh || _skinnedMeshRenderer.sharedMesh.blendShapeCount == 0)
                    _skinnedMeshRenderer.sharedMesh =
                        raceModel._miscDisplayContainer.GetChild(1).GetComponent<SkinnedMeshRenderer>().sharedMesh;
                _needBeakMesh = true;
            }
            else _skinnedMeshRenderer.sharedMesh = _mesh.Length == 0 ? MeshObj.NothingMesh : null;
        }
        // The cached texture is taken from the Misc texture holder, or set to null when there is
        // no holder or it has no texture.
        _texture2D = TextureFiles[TexTarg.Misc] is { } holder && holder!.TryGetTexture(out tex) ? tex : null;
    }

    protected override void PartSetup()
    {
        MiscProperties();
    }

    /// <summary>
    /// Intentionally empty, because MiscProperties reserves the index itself when it creates the
    /// clone.
    /// </summary>
    protected override void ReserveIndexEarly()
    {
    }

    #endregion

    /// <summary>
    /// The MeshFilter takes precedence; the SkinnedMeshRenderer is used only when no MeshFilter
    /// exists.
    /// </summary>
    internal void ReplaceMiscMesh(Mesh mesh)
    {
        if (_meshFilter)
            _meshFilter.sharedMesh = mesh;
        else if (_skinnedMeshRenderer)
            _skinnedMeshRenderer.sharedMesh = mesh;
    }

    private Texture2D? _texture2D = null!;
    private bool _needBeakMesh = false;
    /// <summary>
    /// Applies this part's mesh and transform to a target display, preferring the MeshFilter path
    /// when both this part and the target have one. This part's own mesh is resolved lazily on
    /// first use, and the result is then shared with the target.
    /// </summary>
    internal void AttemptMeshAssign(MeshFilter meshFilter, SkinnedMeshRenderer renderer)
    {
        // `trans` is the target display's transform and `part` is this part's own clone. Both
        // receive identical transform values.
        Transform trans = null!, part = null!; // trans is actual, part is reference

        if (_meshFilter && meshFilter)
        {
            if (_meshFilter.sharedMesh == null)
            {
                if (MeshObj.LookupMeshObj(_mesh, out var meshObj))
                {
                    MeshObj.RequestMeshAssignment(meshObj!, _meshFilter);
                    MeshObj.SwapMeshUser(ref _miscMeshObj!, meshObj, this);
                }
                else
                {
                    // A failed lookup is logged and the method returns before any transform is
                    // touched, so the target keeps its previous state.
                    HB.Log($"[MeshAssignFail] Misc: {Name}; Field: _mesh; Value: '{_mesh}'", 3);
                    return;
                }
            }
            MeshObj.RequestMeshAssignment(_miscMeshObj!, meshFilter);
            trans = meshFilter.transform;
            part = _meshFilter.transform;
        }
        else if (_skinnedMeshRenderer && renderer)
        {
            // This branch reloads the mesh when it is null, or once for Byrdle after setup has
            // flagged it. Clearing the flag only on success means a failed lookup is retried on
            // the next call.
            if (_needBeakMesh || _skinnedMeshRenderer.sharedMesh == null)
            {
                if (MeshObj.LookupMeshObj(_mesh, out var meshObj))
                {
                    // The final argument is true only for Byrdle, which is the race whose template
                    // mesh carries blend shapes.
                    MeshObj.RequestMeshAssignment(meshObj!, _skinnedMeshRenderer, Race == RaceType.Byrdle);
                    MeshObj.SwapMeshUser(ref _miscMeshObj!, meshObj, this);
                }
                else
                {
                    HB.Log($"[MeshAssignFail] Misc: {Name}; Field: _mesh; Value: '{_mesh}'", 3);
                    return;
                }
                _needBeakMesh = false;
            }
            MeshObj.RequestMeshAssignment(_miscMeshObj!, renderer, Race == RaceType.Byrdle);
            trans = renderer.transform;
            part = _skinnedMeshRenderer.transform;
        }
        // BumpTimestamp marks the MeshObj as recently used whenever any branch assigned one. The
        // transforms below run afterwards.
        _miscMeshObj?.BumpTimestamp();
        trans.localScale = _scale;
        // For example, an entry with position (0, 2.4, -0.2) and rotation zero places both
        // transforms 2.4 units up and 0.2 back, with no rotation.
        trans.SetLocalPositionAndRotation(_position, Quaternion.Euler(_rotation));
        part.localScale = _scale;
        part.SetLocalPositionAndRotation(_position, Quaternion.Euler(_rotation));
    }

    /// <summary>
    /// Maps a built-in mesh path, compared case-insensitively, to per-race placement and an
    /// optional texture path. A part is created only for each race listed here; Byrdle and Chang
    /// never appear. For example, "_lordBoar_horns" on Kubold becomes a part at y 2.4 with a
    /// uniform scale of 0.06 and the lordboar texture.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<RaceType, (Vector3 position, Vector3 scale, string texture)>> _vanillaMiscParts = new(StringComparer.OrdinalIgnoreCase)
    {
        ["imp_devilHorns"] = new()
        {
            [RaceType.Kubold] = (new(0f, 0.9f, -0.05f), new(1.08f, 1.08f, 1.08f), ""),
            [RaceType.Poon] = (new(0f, 0.58f, 0f), new(1.05f, 1.05f, 1.05f), "")
        },
        ["imp_satyrHorns"] = new()
        {
            [RaceType.Kubold] = (new(0f, 0.9f, -0.05f), new(1.08f, 1.08f, 1.08f), ""),
            [RaceType.Poon] = (new(0f, 0.58f, 0f), new(1.05f, 1.05f, 1.05f), "")
        },
        ["imp_stubHorns"] = new()
        {
            [RaceType.Kubold] = (new(0f, 1f, -0.03f), new(1.08f, 1.08f, 1.08f), ""),
            [RaceType.Poon] = (new(0f, 0.58f, 0f), new(1.05f, 1.05f, 1.05f), "")
        },
        ["_koboldHorns01"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.84f, 0f), new(0.92f, 0.92f, 0.92f), ""),
            [RaceType.Poon] = (new(0f, -0.5f, 0f), new(0.98f, 0.98f, 0.98f), ""),
        },
        ["_koboldHorns02"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.84f, -0.05f), new(0.92f, 0.92f, 0.92f), ""),
            [RaceType.Poon] = (new(0f, -0.5f, -0.04f), new(0.98f, 0.98f, 0.98f), ""),
        },
        ["_koboldHorns03"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.84f, 0f), new(0.92f, 0.92f, 0.92f), ""),
            [RaceType.Poon] = (new(0f, -0.5f, 0f), new(0.98f, 0.98f, 0.98f), ""),
        },
        ["_koboldHorns04"] = new()
        {
            [RaceType.Imp] = (new(0f, -1.21f, -0.03f), new(1f, 1f, 0.8f), ""),
            [RaceType.Poon] = (new(0f, -0.5f, 0f), new(0.98f, 0.98f, 0.98f), ""),
        },
        ["poon_stagHorns"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.58f, 0f), new(0.95f, 0.95f, 0.95f), ""),
            [RaceType.Kubold] = (new(0f, 0.5f, 0f), new(1.02f, 1.02f, 1.02f), ""),
        },
        ["poon_horns02"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.58f, 0f), new(0.95f, 0.95f, 0.95f), ""),
            [RaceType.Kubold] = (new(0f, 0.5f, 0f), new(1.02f, 1.02f, 1.02f), ""),
        },
        ["poon_horns03"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.58f, 0f), new(0.95f, 0.95f, 0.95f), ""),
            [RaceType.Kubold] = (new(0f, 0.5f, 0f), new(1.02f, 1.02f, 1.02f), ""),
        },
        ["poon_horns04"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.58f, 0f), new(0.95f, 0.95f, 0.95f), ""),
            [RaceType.Kubold] = (new(0f, 0.5f, 0f), new(1.02f, 1.02f, 1.02f), ""),
        },
        ["poon_horns05"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.58f, 0f), new(0.95f, 0.95f, 0.95f), ""),
            [RaceType.Kubold] = (new(0f, 0.5f, 0f), new(1.02f, 1.02f, 1.02f), ""),
        },
        ["_lordBoar_horns"] = new()
        {
            [RaceType.Imp] = (new(0f, 1.2f, -0.23f), new(0.06f, 0.06f, 0.06f), "_graphic/_mesh/01_creep/lordboar/_lordboar_tex_01"),
            [RaceType.Kubold] = (new(0f, 2.4f, -0.2f), new(0.06f, 0.06f, 0.06f), "_graphic/_mesh/01_creep/lordboar/_lordboar_tex_01"),
            [RaceType.Poon] = (new(0f, 1.9f, -0.2f), new(0.06f, 0.06f, 0.06f), "_graphic/_mesh/01_creep/lordboar/_lordboar_tex_01")
        },
        ["mekboar_horn"] = new()
        {
            [RaceType.Imp] = (new(0f, 2.34f, 0.18f), new(0.21f, 0.21f, 0.21f), "_graphic/_mesh/01_creep/mekboar/mekboartex_01"),
            [RaceType.Kubold] = (new(0f, 3.49f, 0.21f), new(0.25f, 0.25f, 0.25f), "_graphic/_mesh/01_creep/mekboar/mekboartex_01"),
            [RaceType.Poon] = (new(0f, 2.89f, 0.23f), new(0.24f, 0.24f, 0.24f), "_graphic/_mesh/01_creep/mekboar/mekboartex_01")
        },
        ["rageBoar_horn"] = new()
        {
            [RaceType.Imp] = (new(0f, 2.48f, 0.26f), new(0.16f, 0.16f, 0.16f), "_graphic/_mesh/01_creep/rageboar/rageboar_tex00"),
            [RaceType.Kubold] = (new(0f, 3.63f, 0.29f), new(0.2f, 0.2f, 0.2f), "_graphic/_mesh/01_creep/rageboar/rageboar_tex00"),
            [RaceType.Poon] = (new(0f, 3.03f, 0.31f), new(0.19f, 0.19f, 0.19f), "_graphic/_mesh/01_creep/rageboar/rageboar_tex00")
        },
        ["warboar_horn"] = new()
        {
            [RaceType.Imp] = (new(0f, 2.65f, 0.32f), new(0.11f, 0.11f, 0.11f), "_graphic/_mesh/01_creep/warboar/warboartex_axe00"),
            [RaceType.Kubold] = (new(0f, 3.8f, 0.35f), new(0.15f, 0.15f, 0.15f), "_graphic/_mesh/01_creep/warboar/warboartex_axe00"),
            [RaceType.Poon] = (new(0f, 3.2f, 0.37f), new(0.14f, 0.14f, 0.14f), "_graphic/_mesh/01_creep/warboar/warboartex_axe00")
        },
        ["wizboar_scepter"] = new()
        {
            [RaceType.Imp] = (new(0f, 2.48f, 0.26f), new(0.16f, 0.16f, 0.16f), "_graphic/_mesh/01_creep/wizboar/wizboartex_01"),
            [RaceType.Kubold] = (new(0f, 3.63f, 0.29f), new(0.2f, 0.2f, 0.2f), "_graphic/_mesh/01_creep/wizboar/wizboartex_01"),
            [RaceType.Poon] = (new(0f, 3.03f, 0.31f), new(0.19f, 0.19f, 0.19f), "_graphic/_mesh/01_creep/wizboar/wizboartex_01")
        },
        ["_moth_horn"] = new()
        {
            [RaceType.Imp] = (new(0f, 1.6f, 0f), new(0.11f, 0.11f, 0.11f), "_graphic/_mesh/01_creep/moth/mothtexbase_00"),
            [RaceType.Kubold] = (new(0f, 2.25f, 0f), new(0.15f, 0.15f, 0.15f), "_graphic/_mesh/01_creep/moth/mothtexbase_00"),
            [RaceType.Poon] = (new(0f, 1.85f, 0f), new(0.14f, 0.14f, 0.14f), "_graphic/_mesh/01_creep/moth/mothtexbase_00")
        },
        ["angela_horns"] = new()
        {
            [RaceType.Imp] = (new(0f, -1.25f, 0f), new(0.46f, 0.46f, 0.46f), "_graphic/_mesh/02_friendlynpc/angela/blue3"),
            [RaceType.Kubold] = (new(0f, -0.4f, 0f), new(0.5f, 0.5f, 0.5f), "_graphic/_mesh/02_friendlynpc/angela/blue3"),
            [RaceType.Poon] = (new(0f, -0.9f, 0f), new(0.49f, 0.49f, 0.49f), "_graphic/_mesh/02_friendlynpc/angela/blue3")
        },
        ["_enok_horns"] = new()
        {
            [RaceType.Imp] = (new(0f, -0.76f, 0.15f), new(0.29f, 0.29f, 0.29f), "_graphic/_mesh/02_friendlynpc/enok/enokredtex"),
            [RaceType.Kubold] = (new(0f, -0.05f, 0.23f), new(0.33f, 0.33f, 0.33f), "_graphic/_mesh/02_friendlynpc/enok/enokredtex"),
            [RaceType.Poon] = (new(0f, -0.55f, 0.21f), new(0.32f, 0.32f, 0.32f), "_graphic/_mesh/02_friendlynpc/enok/enokredtex")
        },
    };

    /// <summary>
    /// Builds one part per mesh and race pair. Setup runs first, and the table values then
    /// overwrite the part's fields.
    /// </summary>
    internal static void SetupVanillaMiscParts()
    {
        foreach (var (meshPath, info) in _vanillaMiscParts)
            foreach (var (race, (position, scale, texture)) in info)
            {
                var part = Setup(new MiscPartFolder(), ContentPack._atylssItself, race);
                part._mesh = meshPath;
                part._position = position;
                part._scale = scale;
                part._texture = texture;
                // The name is set before MiscProperties because MiscProperties uses it for the
                // clone's name. It must be unique for the Add below, and each mesh and race pair
                // yields a distinct name.
                part.Name = $"Atlyss-{race}-Misc-{meshPath}";
                // MakeTextureFiles must run before MiscProperties, which reads
                // TextureFiles[TexTarg.Misc] to fill the cached texture.
                part.MakeTextureFiles();
                part.MiscProperties();
                _vanillaMiscPartFolders.Add(part.Name, part);
            }
    }

    private const string LORDBOARHORNS_TEXPATH = "_graphic/_mesh/01_creep/lordboar/_lordboar_tex_01";
    private const string MEKBOAR_TEXPATH = "_graphic/_mesh/01_creep/mekboar/mekboartex_01";
    private const string RAGEBOAR_TEXPATH = "_graphic/_mesh/01_creep/rageboar/rageboar_tex00";
    private const string WARBOARAXE_TEXPATH = "_graphic/_mesh/01_creep/warboar/warboartex_axe00";
    private const string WIZBOAR_TEXPATH = "_graphic/_mesh/01_creep/wizboar/wizboartex_01";
    private const string MOTHBASE_TEXPATH = "_graphic/_mesh/01_creep/moth/mothtexbase_00";
    private const string ANGELABLUE3_TEXPATH = "_graphic/_mesh/02_friendlynpc/angela/blue3";
    private const string ENOKRED_TEXPATH = "_graphic/_mesh/02_friendlynpc/enok/enokredtex";
}
