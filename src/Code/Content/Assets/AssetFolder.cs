/*
 * Base class for asset folder trees. Setup fills a folder's pack, directory and dash-joined path,
 * hands the parent to the subclass and hooks the folder's file watcher. GetAssetSubFolders creates
 * and records each child, so Reload can reach the whole tree.
 */
using System.Collections.Generic;
using System.IO;

namespace Homebrewery.Code.Content.Assets;

internal abstract class AssetFolder : HBFolder
{
    internal string _path = string.Empty;

    internal ContentPack _contentPack;

    protected abstract AssetFolder _parentAssetFolder { set; }

    private readonly List<AssetFolder> _subFolders = [];

    internal static T Setup<T>(T assetFolder, ContentPack contentPack, DirectoryInfo directoryInfo, T parentFolder = null) where T : AssetFolder
    {
        assetFolder._contentPack = contentPack;
        assetFolder._directoryInfo = directoryInfo;
        // Joins folder names with '-': root "Meshes" with child "Hats" gives "Meshes-Hats". This
        // path becomes the asset name of files in non-root folders.
        assetFolder._path = (parentFolder is null ? string.Empty : parentFolder._path + "-") + directoryInfo.Name;
        assetFolder._parentAssetFolder = parentFolder;
        assetFolder.FileSystemWatcher = TheWatcher(directoryInfo);
        // TheWatcher may give null, and then no change events are hooked.
        if (assetFolder.FileSystemWatcher is not null)
        {
            assetFolder.FileSystemWatcher.Changed += assetFolder.FileChanged;
        }

        return assetFolder;
    }

    internal abstract void GetAssetSubFolders();

    internal abstract void GetAssetFiles();

    protected static void GetAssetSubFolders<T>(Dictionary<string, T> folders, DirectoryInfo directoryInfo, ContentPack contentPack, T parentFolder) where T : AssetFolder, new()
    {
        foreach (DirectoryInfo subDirectoryInfo in directoryInfo.EnumerateDirectories())
        {
            folders[subDirectoryInfo.Name] = Setup(new T(), contentPack, subDirectoryInfo, parentFolder);
            // The same child goes into the subclass's typed table and into _subFolders, which
            // Reload walks.
            parentFolder._subFolders.Add(folders[subDirectoryInfo.Name]);
        }
    }

    internal override void Reload(bool force)
    {
        base.Reload(force);
        foreach (AssetFolder folder in _subFolders)
        {
            folder.Reload(force);
        }
    }

    internal abstract int Count { get; }
}
