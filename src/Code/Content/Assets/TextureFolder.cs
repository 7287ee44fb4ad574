/*
 * Builds a tree of texture folders for a content pack and creates a TextureFile for each png file
 * in it. When a file changes, it resets that file's flags and starts LoadTexture again at once,
 * whereas SFXFolder waits for the next use.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Homebrewery.Code.Content.Assets
{
    internal sealed class TextureFolder : AssetFolder
    {
        private readonly Dictionary<string, TextureFolder> _folders = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, TextureFile> _files = new(StringComparer.OrdinalIgnoreCase);

        private TextureFolder _parentFolder;
        protected override AssetFolder _parentAssetFolder
        {
            set
            {
                if (value is TextureFolder texParent)
                {
                    _parentFolder = texParent;
                }
                else
                {
                    // A folder whose parent is not a TextureFolder is the root, and its _path
                    // becomes "Tex".
                    _path = "Tex";
                }
            }
        }
        internal bool _isRootFolder => _parentFolder == null;

        internal override void GetAssetSubFolders()
        {
            GetAssetSubFolders<TextureFolder>(_folders, _directoryInfo, _contentPack, this);

            foreach (TextureFolder folder in _folders.Values)
            {
                folder.GetAssetSubFolders();
            }
        }

        internal override void GetAssetFiles()
        {
            GetTextureFiles(this);

            foreach (TextureFolder folder in _folders.Values)
            {
                folder.GetAssetFiles();
            }
        }

        protected override void ReloadChangedFile(string file)
        {
            if (_files.TryGetValue(file, out TextureFile textureFile))
            {
                textureFile._loaded = false;
                // Clearing _notPNG lets a file that was rejected earlier be tried again after it
                // is replaced.
                textureFile._notPNG = false;
                // Refresh updates Exists and Length for the changed file, both of which
                // LoadTexture checks.
                textureFile._fileInfo.Refresh();
                // The task is not awaited; its exceptions go to ContentLoader's handler.
                textureFile.LoadTexture().ContinueWith(Homebrewery.Code.Component.ContentLoader.TaskExceptionHandler);
            }
        }

        private static void GetTextureFiles(TextureFolder texfolder)
        {
            // Only files matching *.png are taken, and each is keyed by its file name, ignoring
            // case.
            foreach (FileInfo fileInfo in texfolder._directoryInfo.EnumerateFiles("*.png",HBFolder.EnumOptInsens))
            {
                texfolder._files[fileInfo.Name] = TextureFile.CreateTextureFile(fileInfo, texfolder);
            }
        }

        /// <summary>
        /// Counts this folder's files plus, recursively, those in every subfolder.
        /// </summary>
        internal override int Count
        {
            get
            {
                int count = _files.Count;

                foreach (TextureFolder folder in _folders.Values)
                {
                    count += folder.Count;
                }

                return count;
            }
        }
    }
}
