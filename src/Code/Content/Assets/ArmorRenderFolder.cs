/*
 * Maps a folder of armor render .glb files, with its subfolders, to ArmorRenderFile objects keyed
 * by file name, ignoring case. The subfolder tree is built first through GetAssetSubFolders. Then
 * GetAssetFiles creates a file object for each .glb in every folder, and each object builds and
 * registers its render as it is made. A changed file is reloaded through the main-thread job
 * queue.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Homebrewery.Code.Content.Assets;

internal sealed class ArmorRenderFolder : AssetFolder
{
    private readonly Dictionary<string, ArmorRenderFolder> _folders = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ArmorRenderFile> _files = new(StringComparer.OrdinalIgnoreCase);

    private ArmorRenderFolder _parentFolder;

    /// <summary>
    /// Setup passes null for the root folder, which leaves _parentFolder null and so marks the
    /// root.
    /// </summary>
    protected override AssetFolder _parentAssetFolder
    {
        set
        {
            if (value is ArmorRenderFolder armorRenderFolder)
            {
                _parentFolder = armorRenderFolder;
            }
        }
    }

    internal bool _isRootFolder => _parentFolder is null;

    internal override void GetAssetSubFolders()
    {
        GetAssetSubFolders(_folders, _directoryInfo, _contentPack, this);
        foreach (ArmorRenderFolder armorRenderFolder in _folders.Values)
        {
            armorRenderFolder.GetAssetSubFolders();
        }
    }

    internal override void GetAssetFiles()
    {
        GetArmorRenderFiles(this);
        foreach (ArmorRenderFolder armorRenderFolder in _folders.Values)
        {
            armorRenderFolder.GetAssetFiles();
        }
    }

    protected override void ReloadChangedFile(string file)
    {
        if (_files.TryGetValue(file, out ArmorRenderFile armorRenderFile))
        {
            // The reload, which clears the load state first, is queued to the main thread, since
            // the watcher event can fire on another thread.
            Homebrewery.Code.Component.MainThreadJobber.AddJob(() => ArmorRenderFile.ReloadArmorRenderFile(armorRenderFile));
        }
    }

    /// <summary>
    /// The file constructor reads the pack, directory and _path from this folder, so Setup must
    /// have run on it first.
    /// </summary>
    private static void GetArmorRenderFiles(ArmorRenderFolder armorRenderFolder)
    {
        foreach (FileInfo fileInfo in armorRenderFolder._directoryInfo.EnumerateFiles("*.glb", EnumOptInsens))
        {
            armorRenderFolder._files[fileInfo.Name] = new ArmorRenderFile(fileInfo, armorRenderFolder);
        }
    }

    /// <summary>
    /// Counts .glb files in this folder and in all folders below it.
    /// </summary>
    internal override int Count
    {
        get
        {
            int count = _files.Count;
            foreach (ArmorRenderFolder armorRenderFolder in _folders.Values)
            {
                count += armorRenderFolder.Count;
            }

            return count;
        }
    }
}
