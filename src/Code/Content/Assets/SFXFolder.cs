/*
 * Builds a tree of SFX folders for a content pack, finds each folder's mp3 and ogg files and
 * creates an SFXFile for each one. GetAssetSubFolders must run before GetAssetFiles, because both
 * recurse through _folders.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Homebrewery.Code.Content.Assets;

internal sealed class SFXFolder : AssetFolder
{
    private readonly Dictionary<string, SFXFolder> _folders = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, SFXFile> _files = new(StringComparer.OrdinalIgnoreCase);

    private SFXFolder _parentFolder;
    /// <summary>
    /// Only an SFXFolder parent is stored. Any other parent leaves _parentFolder null, which makes
    /// this folder the root.
    /// </summary>
    protected override AssetFolder _parentAssetFolder { set { if (value is SFXFolder sfxParent) _parentFolder = sfxParent; } }
    internal bool _isRootFolder => _parentFolder == null;

    internal override void GetAssetSubFolders()
    {
        GetAssetSubFolders<SFXFolder>(_folders, _directoryInfo, _contentPack, this);

        foreach (SFXFolder folder in _folders.Values)
        {
            folder.GetAssetSubFolders();
        }
    }

    internal override void GetAssetFiles()
    {
        GetSFXFiles(this);

        foreach (SFXFolder folder in _folders.Values)
        {
            folder.GetAssetFiles();
        }
    }

    protected override void ReloadChangedFile(string file)
    {
        if (_files.TryGetValue(file, out SFXFile sfxFile))
        {
            // Only the load flags are cleared, so the changed file is read again the next time it
            // is played.
            SFXFile.ClearLoadState(sfxFile);
        }
    }

    private static void GetSFXFiles(SFXFolder sfxfolder)
    {

        List<FileInfo> sfxFileInfoList = [];
        
        // mp3 files are added before ogg files. "a.mp3" and "a.ogg" get separate entries here but
        // share one asset name, and the ogg one wins in SFXFile's dictionary.
        sfxFileInfoList.AddRange(sfxfolder._directoryInfo.EnumerateFiles("*.mp3",HBFolder.EnumOptInsens));
        sfxFileInfoList.AddRange(sfxfolder._directoryInfo.EnumerateFiles("*.ogg",HBFolder.EnumOptInsens));

        foreach (FileInfo fileInfo in sfxFileInfoList.ToArray())
        {
            sfxfolder._files[fileInfo.Name] = SFXFile.CreateSFXFile(fileInfo, sfxfolder);
        }
    }

    /// <summary>
    /// Counts the files in this folder plus, recursively, those in every subfolder.
    /// </summary>
    internal override int Count
    {
        get
        {
            int count = _files.Count;

            foreach (SFXFolder folder in _folders.Values)
            {
                count += folder.Count;
            }

            return count;
        }
    }
}
