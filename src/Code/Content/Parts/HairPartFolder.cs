/*
 * Defines hair parts for each race, for both content-pack hair and the game's own hair. Each part
 * claims a slot in its race's hair style mesh array and records a body mesh, an optional helm-hair
 * mesh, transform values and a hair texture. PartSetup calls HairProperties, which reserves the
 * slot, registers the part in _dictionary and leaves the slot null until AttemptMeshAssign
 * resolves a MeshObj into it. Built-in hair is made by SetupVanillaHairParts, and
 * SetVanillaHairTextures then builds textures for the folders that method stored. The static
 * lookups go through _dictionary by race and reserved index.
 */
using System;
using Mirror;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Content.Assets;
using static Homebrewery.Code.Content.HBFolder;

namespace Homebrewery.Code.Content.Parts {
    internal sealed partial class HairPartFolder : PartFolder {
        #region Mesh/Texture File Paths
        // === Mesh Constants ===
        private const string BYRDLE_HELMHAIR = "byrdle_helmHair";
        private const string CHANG_HELMHAIR  = "chang_helmHair";
        private const string IMP_HELMHAIR    = "imp_helmHair";
        private const string KUBOLD_HELMHAIR = "_koboldHelmHair";
        private const string POON_HELMHAIR   = "poon_helmHair";

        // Byrdle
        private const string BYRDLE_ON_CHANG  = "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang";
        private const string BYRDLE_ON_IMP    = "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp";
        private const string BYRDLE_ON_KUBOLD = "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold";
        private const string BYRDLE_ON_POON   = "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon";

        // Imp
        private const string IMP_ON_BYRDLE = "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle";
        private const string IMP_ON_CHANG  = "Galrenex-Homebrewery-Tex-ImpHair-OnChang";
        private const string IMP_ON_KUBOLD = "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold";
        private const string IMP_ON_POON   = "Galrenex-Homebrewery-Tex-ImpHair-OnPoon";

        // Kubold
        private const string KUBOLD_ON_BYRDLE = "Galrenex-Homebrewery-Tex-KuboldHair-OnByrdle";
        private const string KUBOLD_ON_CHANG  = "Galrenex-Homebrewery-Tex-KuboldHair-OnChang";
        private const string KUBOLD_ON_IMP    = "_graphic/_mesh/00_player/player_meshes/_hairgradient";
        private const string KUBOLD_ON_POON   = "Galrenex-Homebrewery-Tex-KuboldHair-OnPoon";

        // Poon
        private const string POON_ON_BYRDLE = "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle";
        private const string POON_ON_CHANG  = "Galrenex-Homebrewery-Tex-PoonHair-OnChang";
        private const string POON_ON_IMP    = "Galrenex-Homebrewery-Tex-PoonHair-OnImp";
        private const string POON_ON_KUBOLD = "Galrenex-Homebrewery-Tex-PoonHair-OnKubold";

        private const string MOUTH_TEXPATH       = "_graphic/_mesh/01_creep/mouth/mouthenemy_tex01";
        private const string MOUTHALT_TEXPATH    = "_graphic/_mesh/01_creep/mouth/mouthenemy_tex02";
        private const string ANGELA01_TEXPATH    = "_graphic/_mesh/02_friendlynpc/angela/angelatex_01";
        private const string RUKO_TEXPATH        = "_graphic/_mesh/02_friendlynpc/rukkah/rukotex00_00";
        private const string SALLYBASE_TEXPATH   = "_graphic/_mesh/02_friendlynpc/sally/sallytex_base";
        private const string SALLYWORKER_TEXPATH = "_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/sallyworkertex_00";
        private const string VIVIANHAIR_TEXPATH  = "_graphic/_mesh/02_friendlynpc/vivian/viktihairtex_00";
        #endregion
        #region Backend
        // === Overrides ===
        internal static void LoadCustomPart(RaceType race, int index) {
            // Does nothing when no part is registered for that race and index.
            if (_dictionary.TryGetPart(race, index, out var hairFolder)) {
                hairFolder.LoadTexture2Ds();
            }
        }
        /// <summary>
        /// Walks every race in _races and loads textures for every part registered under it.
        /// </summary>
        internal static void LoadAll() {
            foreach (RaceType race in _races) {
                foreach (HairPartFolder hairFolder in _dictionary.GetPartList(race!)) {
                    hairFolder.LoadTexture2Ds();
                }
            }
        }
        /// <summary>
        /// Either mesh object may still be unassigned, so each reload is skipped when its field is
        /// null.
        /// </summary>
        protected override void ReloadModelParts() {
            _hairMeshObj?.ReloadMeshFile();
            _hairHelmMeshObj?.ReloadMeshFile();
        }
        /// <summary>
        /// When this is empty after LocalModName, HairProperties fills the slot with
        /// MeshObj.NothingMesh instead of leaving it for lookup.
        /// </summary>
        [SerializeField] internal string _mesh = string.Empty;
        [SerializeField] internal string _meshHelm = string.Empty;
        [SerializeField] internal string _texture = string.Empty;
        /// <summary>
        /// Both mesh objects are set only through SwapMeshUser in AttemptMeshAssign.
        /// </summary>
        private MeshObj? _hairMeshObj;
        private MeshObj? _hairHelmMeshObj;
        private Texture2D? _texture2D;
        internal bool TryGetTexture([NotNullWhen(true)] out Texture2D? texture2D) {
            texture2D = _texture2D;
            // The null pattern satisfies NotNullWhen, while the implicit UnityEngine.Object bool
            // conversion also rejects a texture that has been destroyed.
            return texture2D is not null && texture2D;
        }
        internal static bool CheckForOverrideTexture(RaceType race, int index) {
            // Uses the same Unity bool conversion, so a destroyed texture counts as no override.
            return _dictionary.TryGetPart(race, index, out HairPartFolder? hairFolder) && hairFolder._texture2D;
        }
        #endregion
        /// <summary>
        /// Skin_Hair is the only texture target, so GetTextureString accepts only that value.
        /// </summary>
        protected override TexTarg[] _texTargs { get; } = [TexTarg.Skin_Hair];
        protected override string _type { get; } = "Hair";
        protected override string GetTextureString(TexTarg texTarg) {
            // Any target other than Skin_Hair throws.
            return texTarg switch {
                TexTarg.Skin_Hair => _texture,
                _ => throw new InvalidOperationException("TextureString target invalid!")
            };
        }
        protected override void CreateName() {
            // Falls back to the current Name when the directory name is null.
            Name = CreateName(_contentPack.Name, Race, _type, _directoryInfo.Name ?? Name);
        }
        #region PartFolder Setup
        [SerializeField] internal Vector3 _position = Vector3.zeroVector;
        [SerializeField] internal Vector3 _scale = Vector3.oneVector;
        [SerializeField] internal Vector3 _rotation = Vector3.zeroVector;

        [SerializeField] internal Vector3 _positionHelmHair = Vector3.zeroVector;
        [SerializeField] internal Vector3 _scaleHelmHair = Vector3.oneVector;
        [SerializeField] internal Vector3 _rotationHelmHair = Vector3.zeroVector;
        /// <summary>
        /// On the first call the part takes the next index past the end of the array and grows the
        /// array by one entry. For example, a length of 12 gives index 12 and a new length of 13.
        /// Later calls reuse the stored index and do not register the part again.
        /// </summary>
        private void HairProperties() {
            ScriptablePlayerRace race = HB._raceStructs[Race]._scriptRace;
            int index = GetReservedIndex(Race);
            // The index read above is replaced only when no index has been reserved yet.
            if (!HasReservedIndex) {
                index = race._hairStyleMeshes.Length;
                SetReservedIndex(Race, index);
                HasReservedIndex = true;
                race._hairStyleMeshes = [.. race._hairStyleMeshes, null!];
                _dictionary.AddPart(this);
            }
            LocalModName(_contentPack.Name, ref _mesh);
            // A null slot marks the mesh as unresolved, which is the condition AttemptMeshAssign
            // checks. NothingMesh is not null, so an empty _mesh is never looked up.
            race._hairStyleMeshes[index] = _mesh.Length == 0 ? MeshObj.NothingMesh : null!;
            LocalModName(_contentPack.Name, ref _meshHelm);
            // Stays null unless a Skin_Hair texture file exists and yields a texture.
            _texture2D = TextureFiles[TexTarg.Skin_Hair]?.TryGetTexture(out Texture2D texture2D) == true ? texture2D : null;
        }
        protected override void PartSetup() {
            HairProperties();
        }
        /// <summary>
        /// Left empty because the index is reserved later, in HairProperties.
        /// </summary>
        protected override void ReserveIndexEarly() {

        }
        internal void ReplaceHairMesh(Mesh mesh) {
            // Assumes the index has already been reserved; it overwrites whatever the slot holds.
            HB._raceStructs[Race]._scriptRace._hairStyleMeshes[GetReservedIndex(Race)] = mesh;
        }
        internal void AttemptMeshAssign(ScriptablePlayerRace race, MeshFilter? hairMeshFilter, bool useHelmHair) {
            var index = GetReservedIndex(Race);

            // The lookups run only while the slot is still unresolved, so a filled slot or
            // NothingMesh skips them.
            if (race._hairStyleMeshes[index] == null) {
                if (MeshObj.LookupMeshObj(_mesh, out MeshObj? meshObj)) {
                    MeshObj.RequestMeshAssignment(meshObj!, race, index);
                    MeshObj.SwapMeshUser(ref _hairMeshObj, meshObj, MeshTarg.Hair, this);
                }
                else {
                    HB.Log($"[MeshAssignFail] Hair: {Name}; Field: _mesh; Value: '{_mesh}'", Level.Warn);
                }

                // An empty _meshHelm that finds no match is expected and is not logged; only a
                // named helm mesh that is missing gives a warning.
                if (MeshObj.LookupMeshObj(_meshHelm, out MeshObj? meshObjHelmHair)) {
                    MeshObj.SwapMeshUser(ref _hairHelmMeshObj, meshObjHelmHair, MeshTarg.HelmHair, this);
                }
                else if (_meshHelm.Length > 0) {
                    HB.Log($"[MeshAssignFail] Hair: {Name}; Field: _meshHelm; Value: '{_meshHelm}'", Level.Warn);
                }
            }

            // Both timestamps are bumped on every call, whether or not a lookup just happened.
            _hairMeshObj?.BumpTimestamp();
            _hairHelmMeshObj?.BumpTimestamp();

            // Uses the Unity bool conversion, so a null or destroyed filter stops here. Vanilla
            // setup passes null to resolve only the race slot.
            if (!hairMeshFilter)
                return;

            // Either mesh object may still be null here if its lookup failed.
            if (useHelmHair)
                MeshObj.RequestMeshAssignment(_hairHelmMeshObj, hairMeshFilter);
            else
                MeshObj.RequestMeshAssignment(_hairMeshObj, hairMeshFilter);
        }
        #endregion

        #region Vanilla Hair Stuff
        internal static void SetupVanillaHairParts() {
            foreach (var (meshPath, raceDict) in _vanillaHairParts) {
                // The fifth tuple item is discarded, so _rotation keeps its zero default.
                foreach (var (race, (position, scale, hairHelmDict, texPath, _)) in raceDict) {
                    // One folder is built for each pair of mesh path and race.
                    var hairFolder = Setup(new HairPartFolder(), ContentPack._atylssItself, race);

                    hairFolder._mesh = meshPath;

                    hairFolder._position = position;
                    hairFolder._scale = scale;

                    // Helm data is copied only when a helm dictionary exists and has an entry for
                    // this race.
                    if (hairHelmDict is not null && hairHelmDict.TryGetValue(race, out var hairHelm)) {
                        hairFolder._meshHelm = hairHelm.helmPath;

                        hairFolder._positionHelmHair = hairHelm.helmPos;
                        hairFolder._scaleHelmHair = hairHelm.helmScale;
                        hairFolder._rotationHelmHair = hairHelm.helmRot;
                    }

                    hairFolder._texture = texPath;

                    // The name is set before HairProperties and AttemptMeshAssign so that their
                    // warnings and the stored key use it, e.g. race Imp with path P gives
                    // "Atlyss-Imp-Hair-P".
                    hairFolder.Name = $"Atlyss-{race}-Hair-{meshPath}";
                    // Called directly rather than through PartSetup, then the mesh is resolved at
                    // once with no filter.
                    hairFolder.HairProperties();
                    hairFolder.AttemptMeshAssign(HB._raceStructs[race]._scriptRace, null, false);

                    _vanillaHairPartFolders.Add(hairFolder.Name, hairFolder);
                }
            }
        }
        /// <summary>
        /// Reads only folders that SetupVanillaHairParts stored, so it has nothing to do until that
        /// method has run.
        /// </summary>
        internal static void SetVanillaHairTextures() {
            foreach (var hairFolder in _vanillaHairPartFolders.Values) {
                hairFolder.MakeTextureFiles();
                // Each step tolerates a missing Skin_Hair entry, which leaves _texture2D null.
                hairFolder.TextureFiles[TexTarg.Skin_Hair]?.CreateTexture(false);
                hairFolder._texture2D = hairFolder.TextureFiles[TexTarg.Skin_Hair]?.TryGetTexture(out Texture2D texture2D) == true ? texture2D : null;
            }
        }
        #endregion
    }
}
