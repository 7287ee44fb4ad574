/*
 * Loads an item-part folder's PNG textures and JSON parameters and keeps them current as files
 * change. Init collects the folder's PNGs into a case-insensitive name map, finds the param file
 * and overlays its JSON onto the subclass, then resolves one TextureFile per texture target and
 * creates their textures. A target is matched first against the folder's PNGs through an alias
 * table; if no PNG matches and the target is not the icon, it falls back to a texture string from
 * the subclass, and then to a shared blank texture. A forced reload, a changed PNG or a changed
 * param file reruns parts of this chain. Subclasses supply the targets, the param lookup, the
 * texture strings and the setup step.
 */
using Homebrewery.Code.Component;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Homebrewery.Code.Content
{
    internal abstract class ItemPartBaseFolder : HBFolder
    {
        /// <summary>
        /// Holds one entry per texture target; the TextureFiles getter seeds it with null values,
        /// and null means the target has not been resolved yet.
        /// </summary>
        private readonly Dictionary<TexTarg, TextureFile> _textureFiles = new();
        internal ContentPack _contentPack;
        protected ParamFile Param;
        /// <summary>
        /// Keys are PNG file names with ".png" and any leading underscores removed, compared
        /// case-insensitively, so "_Icon.png" and "icon.png" share a key and the one enumerated
        /// later wins.
        /// </summary>
        protected Dictionary<string, FileInfo> PNGs;

        /// <summary>
        /// Maps the alias that matched a folder PNG back to its target, so ReloadChangedFile can
        /// tell which texture a changed PNG feeds; it is created on the first match.
        /// </summary>
        private Dictionary<string, TexTarg> _foundPNGs;
        protected bool NoParam;

        private void CreateTexture2Ds()
        {
            foreach (TexTarg k in TextureFiles.Keys)
            {
                // Only the icon target passes true; null entries are skipped.
                TextureFiles[k]?.CreateTexture(k == TexTarg.Icon);
            }
        }

        protected void LoadTexture2Ds()
        {
            foreach (TextureFile textureFile in TextureFiles.Values)
            {
                // Loads are started without being awaited, and any fault is routed to the shared
                // task exception handler.
                textureFile?.LoadTexture().ContinueWith(ContentLoader.TaskExceptionHandler);
            }
        }

        /// <summary>
        /// Properties are loaded before the texture files are made, so MakeTextureFiles and
        /// RedoSetup see the updated field values. MarkTexture2DsForReload then clears the loaded
        /// flag on every texture file.
        /// </summary>
        protected virtual async Task TotalReload()
        {
            await LoadJsonProperties().ContinueWith(ContentLoader.TaskExceptionHandler);
            MakeTextureFiles();
            CreateTexture2Ds();
            MarkTexture2DsForReload();
            RedoSetup();
            ReloadModelParts();
        }

        /// <summary>
        /// A forced reload redoes the whole folder, meshes included.
        /// </summary>
        internal override void Reload(bool force)
        {
            // A non-forced reload defers entirely to the base folder logic.
            if (force) TotalReload().ContinueWith(ContentLoader.TaskExceptionHandler);
            else base.Reload(force);
        }

        /// <summary>
        /// Does nothing by default; subclasses that own meshes override it so a forced reload also
        /// rebuilds them.
        /// </summary>
        protected virtual void ReloadModelParts()
        {
        }

        protected void MarkTexture2DsForReload()
        {
            foreach (TextureFile textureFile in TextureFiles.Values)
            {
                if (textureFile == null)
                {
                    continue;
                }

                // Clearing the flag makes the texture file count as not loaded.
                textureFile._loaded = false;
            }
        }

        internal virtual async Task Init()
        {
            // The map must exist before GetPNGs fills it, and before MakeTextureFile reads it.
            CreatePNGsDictionary();
            GetPNGs(_directoryInfo, PNGs);
            GetParamFile();
            if (Param != null)
            {
                await LoadJsonProperties().ContinueWith(ContentLoader.TaskExceptionHandler);
            }
            else
            {
                // Without a param file the fields keep their defaults, and NoParam records that
                // case for subclasses.
                NoParam = true;
            }

            MakeTextureFiles();
            CreateTexture2Ds();
        }

        internal virtual async Task LoadJsonProperties()
        {
            await ParamFile.LoadJsonProperties(Param, _directoryInfo, this);
        }

        protected void CreatePNGsDictionary()
        {
            // The map is built only once, so later calls keep the entries already gathered.
            StringComparer strComp = StringComparer.OrdinalIgnoreCase;
            if (PNGs == null)
            {
                PNGs = new Dictionary<string, FileInfo>(strComp);
            }
        }

        protected static void GetPNGs(DirectoryInfo directoryInfo, Dictionary<string, FileInfo> pngs)
        {
            foreach (FileInfo fileInfo in directoryInfo.EnumerateFiles("*.png", EnumOptInsens))
            {
                // Example: "__ArmorTex.png" loses its last four characters and its leading
                // underscores, leaving "ArmorTex", which matches the alias "armortex" under the
                // case-insensitive comparer.
                pngs[fileInfo.Name.Remove(fileInfo.Name.Length - 4).TrimStart('_')] = fileInfo;
            }
        }

        protected override void ReloadChangedFile(string file)
        {
            // The changed name is normalised the same way as in GetPNGs. It only counts if that
            // alias was matched earlier and its target still holds a texture file.
            if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) &&
                _foundPNGs != null &&
                _foundPNGs.TryGetValue(file.Remove(file.Length - 4).TrimStart('_'), out TexTarg targ) &&
                TextureFiles.TryGetValue(targ, out TextureFile texFile) && texFile != null)
            {
                // Both flags are reset, and Refresh drops the FileInfo's cached metadata, before
                // the texture is read again.
                texFile._loaded = false;
                texFile._notPNG = false;
                texFile._fileInfo.Refresh();
                texFile.LoadTexture().ContinueWith(ContentLoader.TaskExceptionHandler);
            }
            else if (file.EndsWith(".txthb", StringComparison.OrdinalIgnoreCase))
            {
                // Any changed .txthb file triggers a full reread of the parameters.
                ReloadParamFile();
            }
        }

        private async Task ReloadParamFile()
        {
            await LoadJsonProperties().ContinueWith(ContentLoader.TaskExceptionHandler);
            // The file read may resume off the main thread, so execution returns to Unity's main
            // thread before textures are made and setup runs.
            await Awaitable.MainThreadAsync();
            MakeTextureFiles();
            CreateTexture2Ds();
            RedoSetup();
        }

        protected Dictionary<TexTarg, TextureFile> TextureFiles
        {
            get
            {
                // Keys are seeded lazily from the subclass's targets. If _texTargs is null, the
                // dictionary stays empty and every lookup fails.
                if (_textureFiles.Count == 0 && _texTargs != null)
                {
                    foreach (TexTarg targ in _texTargs)
                    {
                        _textureFiles[targ] = null;
                    }
                }

                return _textureFiles;
            }
        }

        internal bool TryGetTexture(TexTarg texTarg, [NotNullWhen(true)] out Texture2D tex)
        {
            tex = null;
            // Returns false, with tex null, when the target is absent, still unresolved, or its
            // texture file cannot provide a texture.
            return TextureFiles.TryGetValue(texTarg, out TextureFile texFile) && texFile != null && texFile.TryGetTexture(out tex);
        }

        protected void MakeTextureFiles()
        {
            // The loop iterates over a copy of the keys because it writes values back into the
            // same dictionary.
            foreach (TexTarg texTarg in TextureFiles.Keys.ToList())
            {
                // A folder PNG takes precedence. For the icon, nothing is assigned when no PNG
                // matches, so it keeps its current value.
                if (!MakeTextureFile(texTarg) && texTarg != TexTarg.Icon)
                {
                    string texString = LocalModName(_contentPack.Name, GetTextureString(texTarg));
                    // The current entry is passed along, so a target previously resolved from a
                    // texture string can be resolved again on each call.
                    if (texString.Length != 0 && TextureFile.TryGetTextureFile(texString, TextureFiles[texTarg], out TextureFile loadedTexFile))
                    {
                        TextureFiles[texTarg] = loadedTexFile;
                    }
                    else
                    {
                        // An empty texture string means no texture was requested, so the target
                        // becomes blank without a warning.
                        if (texString.Length != 0)
                        {
                            HB.Log(_contentPack.Name + " : " + (_directoryInfo?.Name ?? "null") + " : Failed to find match for Texture String: " + texString, LogLevel.Warning);
                        }

                        TextureFiles[texTarg] = TextureFile._blankTextureFile;
                    }
                }
            }
        }

        protected abstract void GetParamFile();
        protected abstract void RedoSetup();

        protected abstract string GetTextureString(TexTarg texTarg);
        protected abstract TexTarg[] _texTargs { get; }
        protected abstract string _type { get; }
        protected virtual string _race => null;

        /// <summary>
        /// Lists the accepted base names for each target; the first alias in array order that
        /// exists among the PNGs wins. Some aliases are shared, such as "cuff" for ankle and arm
        /// cuffs or "closed" for eyes and mouth, and which target they serve depends on the
        /// folder's targets. Every target a subclass lists must have an entry here, or the lookup
        /// in MakeTextureFile throws.
        /// </summary>
        private static readonly Dictionary<TexTarg, string[]> _targets = new()
        {
            { TexTarg.Icon, new[] { "icon", "itemicon" } },
            { TexTarg.Armor, new[] { "armor", "armour", "armortex", "armourtex", "armortexture", "armourtexture" } },
            { TexTarg.Leggings_LegPiece1, new[] { "legpiece1", "legpiece_1", "legpiece01", "legpiece_01", "legpiecetex1", "legpiecetex_1", "legpiecetex01", "legpiecetex_01", "legpiecetexture1", "legpiecetexture_1", "legpiecetexture01", "legpiecetexture_01" } },
            { TexTarg.Leggings_LegPiece2, new[] { "legpiece2", "legpiece_2", "legpiece02", "legpiece_02", "legpiecetex2", "legpiecetex_2", "legpiecetex02", "legpiecetex_02", "legpiecetexture2", "legpiecetexture_2", "legpiecetexture02", "legpiecetexture_02" } },
            { TexTarg.Leggings_LegPiece3, new[] { "legpiece3", "legpiece_3", "legpiece03", "legpiece_03", "legpiecetex3", "legpiecetex_3", "legpiecetex03", "legpiecetex_03", "legpiecetexture3", "legpiecetexture_3", "legpiecetexture03", "legpiecetexture_03" } },
            { TexTarg.Leggings_LegPiece4, new[] { "legpiece4", "legpiece_4", "legpiece04", "legpiece_04", "legpiecetex4", "legpiecetex_4", "legpiecetex04", "legpiecetex_04", "legpiecetexture4", "legpiecetexture_4", "legpiecetexture04", "legpiecetexture_04" } },
            { TexTarg.Leggings_AnkleCuff, new[] { "cuff", "cufftex", "cufftexture", "anklecuff", "anklecufftex", "anklecufftexture" } },
            { TexTarg.Leggings_AnkleCuff_LEFT, new[] { "cuffleft", "cufflefttex", "cufflefttexture", "anklecuffleft", "anklecufflefttex", "anklecufflefttexture" } },
            { TexTarg.Leggings_AnkleCuff_RIGHT, new[] { "cuffright", "cuffrighttex", "cuffrighttexture", "anklecuffright", "anklecuffrighttex", "anklecuffrighttexture" } },
            { TexTarg.Chestpiece_LegOverlay, new[] { "legoverlay", "legoverlaytex", "legoverlaytexture" } },
            { TexTarg.Chestpiece_BoobOverride, new[] { "booboverride", "booboverridetex", "booboverridetexture" } },
            { TexTarg.Chestpiece_NeckCollar, new[] { "collar", "collartex", "collartexture", "neckcollar", "neckcollartex", "neckcollartexture" } },
            { TexTarg.Chestpiece_ChestRender, new[] { "chestrender", "chestrendertex", "chestrendertexture" } },
            { TexTarg.Chestpiece_ChestRenderBoob, new[] { "chestrenderboob", "chestrenderboobtex", "chestrenderboobtexture" } },
            { TexTarg.Chestpiece_RobeSkirt, new[] { "robeskirt", "robeskirttex", "robeskirttexture" } },
            { TexTarg.Chestpiece_ShoulderPad, new[] { "shoulderpad", "shoulderpadtex", "shoulderpadtexture" } },
            { TexTarg.Chestpiece_ShoulderPad_LEFT, new[] { "shoulderpadleft", "shoulderpadlefttex", "shoulderpadlefttexture" } },
            { TexTarg.Chestpiece_ShoulderPad_RIGHT, new[] { "shoulderpadright", "shoulderpadrighttex", "shoulderpadrighttexture" } },
            { TexTarg.Chestpiece_ArmCuff, new[] { "cuff", "cufftex", "cufftexture", "armcuff", "armcufftex", "armcufftexture" } },
            { TexTarg.Chestpiece_ArmCuff_LEFT, new[] { "cuffleft", "cufflefttex", "cufflefttexture", "armcuffleft", "armcufflefttex", "armcufflefttexture" } },
            { TexTarg.Chestpiece_ArmCuff_RIGHT, new[] { "cuffright", "cuffrighttex", "cuffrighttexture", "armcuffright", "armcuffrighttex", "armcuffrighttexture" } },
            { TexTarg.Chestpiece_HipMesh, new[] { "hip", "hiptex", "hiptexture", "hipmesh", "hipmeshtex", "hipmeshtexture" } },
            { TexTarg.Shield, new[] { "shield", "shieldtex", "shieldtexture" } },
            { TexTarg.ShieldStowed, new[] { "shieldstowed", "shieldstowedtex", "shieldstowedtexture" } },
            { TexTarg.Weapon, new[] { "weapon", "weapontex", "weapontexture" } },
            { TexTarg.WeaponStowed, new[] { "weaponstowed", "weaponstowedtex", "weaponstowedtexture" } },
            { TexTarg.MeshExtra, new[] { "extra", "meshExtra", "extraMesh" } },
            { TexTarg.Eyes_Up, new[] { "up" } },
            { TexTarg.Eyes_Pissed, new[] { "pissed", "angry", "mad" } },
            { TexTarg.Eyes_Closed, new[] { "shut", "closed" } },
            { TexTarg.Eyes_Center, new[] { "center", "centre", "open", "opened" } },
            { TexTarg.Eyes_Right, new[] { "right" } },
            { TexTarg.Eyes_Left, new[] { "left" } },
            { TexTarg.Eyes_Down, new[] { "down" } },
            { TexTarg.Eyes_Hurt, new[] { "hurt", "oof", "damage", "damaged" } },
            { TexTarg.Skin_Body, new[] { "body", "chest", "torso" } },
            { TexTarg.Skin_Leg, new[] { "leg", "legs" } },
            { TexTarg.Skin_Head, new[] { "head" } },
            { TexTarg.Skin_Hair, new[] { "hair" } },
            { TexTarg.Skin_Tail, new[] { "tail" } },
            { TexTarg.Skin_Ear, new[] { "ears", "ear" } },
            { TexTarg.Mouth_Closed, new[] { "closed", "shut", "beak" } },
            { TexTarg.Mouth_Open, new[] { "open", "opened" } },
            { TexTarg.Misc, new[] { "misc", "horns" } },
        };

        private bool MakeTextureFile(TexTarg texTarg)
        {
            // Returns false when no PNG map exists, so the caller falls back to the texture
            // string.
            if (PNGs == null)
            {
                return false;
            }

            // An entry that is already resolved is never replaced. The return value reports
            // whether that entry came from the folder, so entries resolved from texture strings go
            // through the fallback again.
            if (TextureFiles.TryGetValue(texTarg, out TextureFile texFile) && texFile != null)
            {
                return texFile._fromItemPartFolder;
            }

            foreach (string str in _targets[texTarg])
            {
                if (PNGs.TryGetValue(str, out FileInfo fileInfo))
                {
                    TextureFiles[texTarg] ??= TextureFile.CreateTextureFile(fileInfo, _contentPack, _directoryInfo, _type, _race);
                    _foundPNGs ??= new Dictionary<string, TexTarg>(StringComparer.OrdinalIgnoreCase);
                    // Records which alias fed this target, so changes to that PNG can be routed
                    // back to it.
                    _foundPNGs[str] = texTarg;
                    return true;
                }
            }

            return false;
        }
    }
}
