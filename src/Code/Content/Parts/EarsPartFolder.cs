/*
 * Builds and manages custom ear parts for each player race: every folder clones a vanilla ear
 * template under the race model's ear display container and keeps the clone's SkinnedMeshRenderer.
 * Setup runs through PartSetup into EarsProperties, which reserves the clone's sibling index as
 * the part index, registers the folder in the static per-race dictionary and decides whether the
 * renderer keeps the template mesh, waits for a looked-up mesh or gets an empty one.
 * AttemptMeshAssign later copies the resolved mesh and the folder's position, scale and rotation
 * onto a target renderer. InsertAllPartsAgain rebuilds the clones for a fresh race model from the
 * folders already registered. SetupVanillaEarsParts turns the built-in table of vanilla ears into
 * folders for the races listed under each ear.
 */
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using Mirror;
using System;
using System.Collections.Generic;
using UnityEngine;
using Homebrewery.Code.Structs;

namespace Homebrewery.Code.Content.Parts
{
    /// <summary>
    /// Ear part folder that owns one cloned ear object on its race's model, plus the mesh, texture
    /// and transform settings applied wherever the ear is shown.
    /// </summary>
    internal sealed class EarsPartFolder : PartFolder
    {
        /// <summary>
        /// Shared per-race registry of ear folders, filled by EarsProperties and read by the static
        /// loaders, InsertAllPartsAgain and CheckForOverrideTexture.
        /// </summary>
        internal static readonly PartDictionary<EarsPartFolder> _dictionary = new();
        /// <summary>
        /// Local scale given to a Byrdle ear container when InsertAllPartsAgain strips its single
        /// original child.
        /// </summary>
        internal static readonly Vector3 _byrdleEarsScale = new(0.01f, 0.01f, 0.01f);
        /// <summary>
        /// Local position offset paired with the Byrdle container scale above.
        /// </summary>
        internal static readonly Vector3 _byrdleEarsNudge = new(0, -0.02f, 0);
        /// <summary>
        /// Key into _vanillaEars naming the template ear to clone; a key that is not found falls
        /// back to a race-dependent default.
        /// </summary>
        [SerializeField] private string _baseEars = string.Empty;
        /// <summary>
        /// Mesh name; "default" (in any letter case) keeps the template mesh, an empty string gives
        /// an empty mesh in EarsProperties, and any other value is resolved later through
        /// MeshObj.LookupMeshObj.
        /// </summary>
        [SerializeField] internal string _mesh = string.Empty;
        /// <summary>
        /// Texture string returned by GetTextureString for the Skin_Ear target.
        /// </summary>
        [SerializeField] internal string _texture = string.Empty;

        /// <summary>
        /// Skin_Ear is the only texture target, so GetTextureString handles that case alone.
        /// </summary>
        protected override TexTarg[] _texTargs { get; } = [TexTarg.Skin_Ear];
        protected override string _type { get; } = "Ears";
        /// <summary>
        /// Local position, scale and rotation applied by AttemptMeshAssign to the parent transforms
        /// of both the folder's own renderer and the target renderer.
        /// </summary>
        [SerializeField] internal Vector3 _position = Vector3.zeroVector;
        [SerializeField] internal Vector3 _scale = Vector3.oneVector;

        /// <summary>
        /// Read as Euler angles in degrees through Quaternion.Euler.
        /// </summary>
        [SerializeField] internal Vector3 _rotation = Vector3.zeroVector;
        /// <summary>
        /// Renderer inside this folder's own clone, set only when EarsProperties reserves the
        /// index; the later mesh steps assume it is set.
        /// </summary>
        private SkinnedMeshRenderer _skinnedMeshRenderer;
        /// <summary>
        /// Mesh object this folder currently uses, swapped through MeshObj.SwapMeshUser once a
        /// lookup succeeds.
        /// </summary>
        private MeshObj _earsMeshObj;
        /// <summary>
        /// Ear texture taken from the Skin_Ear texture file during EarsProperties; TryGetTexture
        /// and CheckForOverrideTexture treat a destroyed texture as absent.
        /// </summary>
        private Texture2D _texture2D;
        /// <summary>
        /// True when _mesh is "default", which makes AttemptMeshAssign skip the lookup and keep the
        /// template mesh.
        /// </summary>
        private bool _isVanillaEars;

        #region ---[Race Registration]---

        /// <summary>
        /// Loads textures for the single folder registered at this race and index, and does nothing
        /// if there is none.
        /// </summary>
        internal static void LoadCustomPart(RaceType race, int index)
        {
            if (_dictionary.TryGetPart(race, index, out var earsPartFolder))
            {
                earsPartFolder.LoadTexture2Ds();
            }
        }

        /// <summary>
        /// Loads textures for every registered folder of every race in _races.
        /// </summary>
        internal static void LoadAll()
        {
            foreach (var race in _races)
            {
                var earsPartFolders = _dictionary.GetPartList(race);
                foreach (var earsPartFolder in earsPartFolders)
                {
                    earsPartFolder.LoadTexture2Ds();
                }
            }
        }

        /// <summary>
        /// Gives a race model its own set of the registered clones, for example after the model is
        /// rebuilt, and appends their renderers to the model's cached ear displays. It returns
        /// early if the model's race name is not a known race.
        /// </summary>
        internal static void InsertAllPartsAgain(PlayerRaceModel raceModel)
        {
            if (!Lookup._raceTypes.TryGetValue(raceModel._scriptablePlayerRace._raceName, out var race)) return;
            List<SkinnedMeshRenderer> earMeshRenderersList = [];
            var byrdle = (race == RaceType.Byrdle);
            // A Byrdle container with exactly one child is reset once: the child is destroyed
            // right away, so childCount drops to 0, and the container takes the Byrdle scale and
            // offset. A second call finds a different child count and skips this step.
            if (byrdle && raceModel._earDisplayContainer.childCount == 1)
            {
                UnityEngine.Object.DestroyImmediate(raceModel._earDisplayContainer.GetChild(0).gameObject);
                raceModel._earDisplayContainer.transform.localScale = _byrdleEarsScale;
                raceModel._earDisplayContainer.transform.localPosition = _byrdleEarsNudge;
            }
            foreach (EarsPartFolder earsPartFolder in _dictionary.GetPartList(race))
            {
                // Template choice matches EarsProperties; Byrdle falls back to the stubby Chang
                // ears because its container may have no child at index 1, while other races use
                // the container's second child.
                if (!_vanillaEars.TryGetValue(earsPartFolder._baseEars, out var ears))
                {
                    ears = byrdle ? _vanillaEars["_changEars_stubby"] : raceModel._earDisplayContainer.GetChild(1);
                }
                // The clone is parented to the container and gets the container's layer on every
                // descendant, including inactive ones, so it renders with the model.
                var earsTransform = UnityEngine.Object.Instantiate(ears);
                earsTransform.parent = raceModel._earDisplayContainer;
                earsTransform.gameObject.layer = raceModel._earDisplayContainer.gameObject.layer;
                foreach (var tranny in earsTransform.GetComponentsInChildren<Transform>(true))
                {
                    tranny.gameObject.layer = raceModel._earDisplayContainer.gameObject.layer;
                }
                // The clone starts at the container origin and stays inactive, and the renderer is
                // named after the folder.
                earsTransform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
                earsTransform.gameObject.SetActive(false);
                earsTransform.name = earsPartFolder.Name + "-GameObject";
                var smRenderer = earsTransform.gameObject.GetComponentInChildren<SkinnedMeshRenderer>(true);
                // Keeps the template mesh only for "default" and clears it otherwise, so the mesh
                // has to be assigned later.
                smRenderer.sharedMesh = !string.Equals(earsPartFolder._mesh, "default", StringComparison.OrdinalIgnoreCase) ? null : smRenderer.sharedMesh;
                smRenderer.name = earsPartFolder.Name + "-Renderer";
                earMeshRenderersList.Add(smRenderer);
            }
            // Builds a new collection with the old cached displays first and this call's renderers
            // after them, in registry order.
            raceModel._cachedEarDisplays = [.. raceModel._cachedEarDisplays, .. earMeshRenderersList];
        }

        /// <summary>
        /// Maps the single supported target to _texture; any other target throws
        /// InvalidOperationException.
        /// </summary>
        protected override string GetTextureString(TexTarg texTarg)
        {
            return texTarg == TexTarg.Skin_Ear
                ? _texture
                : throw new InvalidOperationException("TextureString target invalid!");
        }

        #endregion


        #region ---[Part Registration]---

        /// <summary>
        /// Returns the cached ear texture and reports success only if it is set.
        /// </summary>
        internal bool TryGetTexture([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Texture2D texture2D)
        {
            texture2D = _texture2D;
            // The first test checks the managed reference; the double negation goes through
            // UnityEngine.Object's bool conversion, which is false for a destroyed object.
            return texture2D != null && !!texture2D;
        }

        /// <summary>
        /// True only if a folder is registered at the race and index and its texture converts to
        /// true through Unity's object check.
        /// </summary>
        internal static bool CheckForOverrideTexture(RaceType race, int index)
        {
            return _dictionary.TryGetPart(race, index, out var eyesPartFolder) && !!eyesPartFolder._texture2D;
        }

        /// <summary>
        /// Name is built from the content pack name, race, the "Ears" type and the folder directory
        /// name, using the current Name when the directory name is null.
        /// </summary>
        protected override void CreateName()
        {
            Name = PartFolder.CreateName
            (
                _contentPack.Name,
                Race,
                _type,
                _directoryInfo.Name ?? Name
            );
        }

        /// <summary>
        /// Sets up one folder: on the first call it clones the template and reserves an index, and
        /// on every call it resolves the mesh mode and texture.
        /// </summary>
        private void EarsProperties()
        {
            RaceStruct hbRace = HB._raceStructs[Race];
            PlayerRaceModel raceModel = hbRace._raceModel;
            // Runs only while no index is reserved, so a repeated call does not make a second
            // clone or add a duplicate dictionary entry.
            if (!HasReservedIndex)
            {
                // Same template fallback as InsertAllPartsAgain.
                if (!_vanillaEars.TryGetValue(_baseEars, out var ears))
                {
                    ears = Race == RaceType.Byrdle ? _vanillaEars["_changEars_stubby"] : raceModel._earDisplayContainer.GetChild(1);
                }
                var earsTransform = UnityEngine.Object.Instantiate(ears);
                earsTransform.parent = raceModel._earDisplayContainer;
                earsTransform.gameObject.layer = raceModel._earDisplayContainer.gameObject.layer;
                foreach (var tranny in earsTransform.GetComponentsInChildren<Transform>(true))
                {
                    tranny.gameObject.layer = raceModel._earDisplayContainer.gameObject.layer;
                }
                earsTransform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
                earsTransform.gameObject.SetActive(false);
                earsTransform.name = this.Name + "-GameObject";
                _skinnedMeshRenderer = earsTransform.gameObject.GetComponentInChildren<SkinnedMeshRenderer>(true);
                _skinnedMeshRenderer.name = this.Name + "-Renderer";
                // The clone's position among the container's children becomes the part index; with
                // three children already present, the new clone sits at index 3.
                SetReservedIndex(Race, earsTransform.GetSiblingIndex());
                HasReservedIndex = true;
                _dictionary.AddPart(this);
            }
            // _mesh is passed by reference, so this call can rewrite the name before it is
            // compared with "default".
            HBFolder.LocalModName(this._contentPack.Name, ref this._mesh);
            if (!string.Equals(_mesh, "default", StringComparison.OrdinalIgnoreCase))
            {
                // A non-empty name clears the mesh so that AttemptMeshAssign does the lookup
                // later; an empty name sets MeshObj.NothingMesh, which is not null, so no lookup
                // happens.
                _skinnedMeshRenderer.sharedMesh = _mesh.Length != 0 ? null : MeshObj.NothingMesh;
            }
            else
            {
                // The template mesh stays in place and AttemptMeshAssign will skip its lookup.
                _isVanillaEars = true;
            }
            // The texture is kept only when the Skin_Ear texture file exists and yields a texture;
            // otherwise the field is null.
            this._texture2D = TextureFiles[TexTarg.Skin_Ear]?.TryGetTexture(out var earTex) == true ? earTex : null;
        }

        /// <summary>
        /// The base setup hook runs all ear setup through EarsProperties.
        /// </summary>
        protected override void PartSetup()
        {
            EarsProperties();
        }

        /// <summary>
        /// Left empty because the ear index is reserved during EarsProperties, after the clone
        /// exists to give its sibling index.
        /// </summary>
        protected override void ReserveIndexEarly()
        {
        }

        #endregion

        /// <summary>
        /// Replaces the mesh on this folder's own renderer only; target renderers change only when
        /// AttemptMeshAssign runs again.
        /// </summary>
        internal void ReplaceEarsMesh(Mesh mesh)
        {
            _skinnedMeshRenderer.sharedMesh = mesh;
        }

        /// <summary>
        /// Copies this folder's mesh and transform onto the given renderer, first resolving its own
        /// mesh if needed.
        /// </summary>
        internal void AttemptMeshAssign(SkinnedMeshRenderer renderer)
        {
            // The lookup runs only for non-vanilla ears whose renderer still has no mesh, so after
            // the first success later calls reuse _earsMeshObj.
            if (!_isVanillaEars && _skinnedMeshRenderer.sharedMesh == null)
            {
                // On success the mesh object is assigned to the folder's own renderer and replaces
                // the previous _earsMeshObj through SwapMeshUser.
                if (MeshObj.LookupMeshObj(_mesh, out MeshObj meshObj))
                {
                    MeshObj.RequestMeshAssignment(meshObj, _skinnedMeshRenderer);
                    MeshObj.SwapMeshUser(ref _earsMeshObj, meshObj, this);
                }
                else
                {
                    // A failed lookup logs a warning and returns before the target renderer or any
                    // transform is changed.
                    HB.Log(
                        "[MeshAssignFail] Ears: " + Name + "; " +
                        "Field: _mesh; Value: '" + _mesh + "'",
                        LogLevel.Warning);
                    return;
                }
            }
            // Marks the current mesh object as used, if there is one, before it is assigned to the
            // target renderer.
            _earsMeshObj?.BumpTimestamp();
            MeshObj.RequestMeshAssignment(_earsMeshObj, renderer);
            // The settings go on the renderer's parent, which for the folder's own renderer is the
            // cloned ear object or a child of it, so position, scale and rotation move the whole
            // ear.
            renderer.transform.parent.localScale = _scale;
            renderer.transform.parent.SetLocalPositionAndRotation(_position, Quaternion.Euler(_rotation));
            // The folder's own clone gets the same transform, keeping both copies in line.
            _skinnedMeshRenderer.transform.parent.localScale = _scale;
            _skinnedMeshRenderer.transform.parent.SetLocalPositionAndRotation(_position, Quaternion.Euler(_rotation));
        }

        #region ---[Vanilla Ears]---

        /// <summary>
        /// Vanilla ear templates keyed by name, ignoring letter case, and used by _baseEars lookups
        /// and the Byrdle fallback key.
        /// </summary>
        internal static readonly Dictionary<string, Transform> _vanillaEars = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Folders made by SetupVanillaEarsParts, keyed by their generated names.
        /// </summary>
        private static readonly Dictionary<string, EarsPartFolder> _vanillaEarsPartFolders = [];
        /// <summary>
        /// Vanilla ear name mapped to a per-race tuple of position, scale and texture string; each
        /// name lists four races. Two-argument vectors such as new(0, 0.9f) leave z at 0. The Chang
        /// ears have no Chang row, the imp ears no Imp row, the kobold ears no Kubold row and the
        /// poon ears no Poon row.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<RaceType, (Vector3, Vector3, string)>> _vanillaEarsParts = new(StringComparer.OrdinalIgnoreCase)
        {
            ["_ears_empty"] = new()
            {
                [RaceType.Byrdle] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (Vector3.zeroVector, Vector3.oneVector, string.Empty)
            },
            ["_changEars_stubby"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.2f, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, new(0.88f, 0.88f, 0.88f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, 0.7f), new(0.9f, 0.9f, 0.9f), string.Empty)
            },
            ["_changEars_mick"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, new(0.88f, 0.88f, 0.88f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, 0.7f), new(0.9f, 0.9f, 0.9f), string.Empty)
            },
            ["_changEars_chin"] = new()
            {
                [RaceType.Byrdle] = (new(0, 0, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, 0.1f, 0), new(0.88f, 0.88f, 0.88f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, 0.7f), new(0.9f, 0.9f, 0.9f), string.Empty)
            },
            ["_changEars_bigMouse"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.3f, 0), new(0.83f, 1, 1), string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, new(0.88f, 0.88f, 0.88f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.85f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, 0.7f), new(0.9f, 0.9f, 0.9f), string.Empty)
            },
            ["_changEars_juboba"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, new(0.88f, 0.88f, 0.88f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, 0.7f), new(0.9f, 0.9f, 0.9f), string.Empty)
            },
            ["_changEars_wong"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.2f, -0.15f), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, 0, -0.05f), new(0.88f, 0.88f, 0.88f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, 0.7f), new(0.9f, 0.9f, 0.9f), string.Empty)
            },
            ["_changEars_snug"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, new(0.88f, 0.88f, 0.88f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, 0.7f), new(0.9f, 0.9f, 0.9f), string.Empty)
            },
            ["_impEar_DoppleEars"] = new()
            {
                [RaceType.Byrdle] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.3f, 0), new(1.2f, 1.2f, 1.2f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f, 0.15f), new(1.1f, 1.1f, 1.1f), string.Empty),
                [RaceType.Poon] = (new(0, 0.6f, 0), new(1.05f, 1.05f, 1.05f), string.Empty)
            },
            ["_impEar_SpearEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.1f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.3f, 0), new(1.2f, 1.2f, 1.2f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f, 0.15f), new(1.1f, 1.1f, 1.1f), string.Empty),
                [RaceType.Poon] = (new(0, 0.6f, 0), new(1.05f, 1.05f, 1.05f), string.Empty)
            },
            ["_impEar_StubEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, 0, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.3f, 0), new(1.2f, 1.2f, 1.2f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f, 0.15f), new(1.1f, 1.1f, 1.1f), string.Empty),
                [RaceType.Poon] = (new(0, 0.6f, 0), new(1.05f, 1.05f, 1.05f), string.Empty)
            },
            ["_impEar_ApeEars"] = new()
            {
                [RaceType.Byrdle] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.3f, 0), new(1.2f, 1.2f, 1.2f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f, 0.15f), new(1.1f, 1.1f, 1.1f), string.Empty),
                [RaceType.Poon] = (new(0, 0.6f, 0), new(1.05f, 1.05f, 1.05f), string.Empty)
            },
            ["_impEar_finEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, 0, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.3f, 0), new(1.2f, 1.2f, 1.2f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.9f, 0.15f), new(1.1f, 1.1f, 1.1f), string.Empty),
                [RaceType.Poon] = (new(0, 0.6f, 0), new(1.05f, 1.05f, 1.05f), string.Empty)
            },
            ["_koboldEars_crescentEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, -1.2f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.9f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -1.23f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, -0.45f, 0), Vector3.oneVector, string.Empty)
            },
            ["_koboldEars_longEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, -1.2f, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.9f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -1.23f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, -0.45f, 0), Vector3.oneVector, string.Empty)
            },
            ["_koboldEars_bunnishEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, -1.2f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.9f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -1.23f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, -0.45f, 0), Vector3.oneVector, string.Empty)
            },
            ["_koboldEars_bunnishEars02"] = new()
            {
                [RaceType.Byrdle] = (new(0, -1.1f, 0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.9f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -1.23f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, -0.45f, 0), Vector3.oneVector, string.Empty)
            },
            ["_koboldEars_NeedlerEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, -1.2f, 0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.9f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -1.1f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, -0.45f, 0), Vector3.oneVector, string.Empty)
            },
            ["_koboldEars_frillEars"] = new()
            {
                [RaceType.Byrdle] = (new(0, -1.15f, 0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.9f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -1.23f, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Poon] = (new(0, -0.45f, 0), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_PokkaEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.6f, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_BunwickEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.5f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_BunwickEarLow"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.8f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_FloppyEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.65f, -0.1f), new(1.1f, 1, 1), string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_NabbitEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.5f, -0.1f), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_LoppedEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.55f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_GloatEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.7f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_NekoEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.7f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_VanillaEar"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.7f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            },
            ["_poonEar_NekoEar2"] = new()
            {
                [RaceType.Byrdle] = (new(0, -0.75f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Chang] = (new(0, -0.4f, 0), Vector3.oneVector, string.Empty),
                [RaceType.Imp] = (new(0, -0.5f, 0), new(0.95f, 0.95f, 0.95f), string.Empty),
                [RaceType.Kubold] = (new(0, 0.45f, 0.1f), Vector3.oneVector, string.Empty)
            }
        };

        /// <summary>
        /// Creates one folder for each vanilla ear name and each race listed under it, then
        /// registers both in the part dictionary and the vanilla folder map.
        /// </summary>
        internal static void SetupVanillaEarsParts()
        {
            foreach ((string name, var raceInfo) in _vanillaEarsParts)
            {
                foreach ((RaceType race, var raceInfo2) in raceInfo)
                {
                    // Folders belong to the built-in content pack and get null as the last Setup
                    // argument.
                    var folder = PartFolder.Setup<EarsPartFolder>(new EarsPartFolder(), ContentPack._atylssItself, race, null);
                    folder._baseEars = name;
                    folder._mesh = "default";
                    (folder._position, folder._scale, folder._texture) = raceInfo2;
                    // The name is set directly instead of through CreateName; for example, Imp
                    // with the stubby Chang ears gives "Atlyss-Imp-Ears-_changEars_stubby".
                    folder.Name = $"Atlyss-{race}-Ears-{name}";
                    folder.MakeTextureFiles();
                    // Texture files are made first so that EarsProperties can read the Skin_Ear
                    // entry; since _mesh is "default", the folder is marked as vanilla ears and
                    // keeps the template mesh.
                    folder.EarsProperties();
                    // Dictionary.Add throws on a repeated name, so a second run of this method
                    // throws here.
                    _vanillaEarsPartFolders.Add(folder.Name, folder);
                }
            }
        }

        #endregion
    }
}
