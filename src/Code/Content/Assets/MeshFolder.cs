/*
 * Maps a folder of mesh .glb files, with its subfolders, to MeshFile objects keyed by file name,
 * ignoring case. The subfolder tree is built before GetAssetFiles creates the file objects, and a
 * changed file is imported again on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Content.Assets;

internal sealed class MeshFolder : AssetFolder
{
    private readonly Dictionary<string, MeshFolder> _folders = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, MeshFile> _files = new(StringComparer.OrdinalIgnoreCase);

    private MeshFolder _parentFolder;

    protected override AssetFolder _parentAssetFolder
    {
        set
        {
            if (value is MeshFolder meshFolder)
            {
                _parentFolder = meshFolder;
            }
        }
    }

    /// <summary>
    /// True only for the folder that Setup gave no parent; files there are named after themselves
    /// instead of the folder path.
    /// </summary>
    internal bool _isRootFolder => _parentFolder is null;

    internal override void GetAssetSubFolders()
    {
        GetAssetSubFolders(_folders, _directoryInfo, _contentPack, this);
        foreach (MeshFolder meshfolder in _folders.Values)
        {
            meshfolder.GetAssetSubFolders();
        }
    }

    internal override void GetAssetFiles()
    {
        GetMeshFiles(this);
        foreach (MeshFolder meshfolder in _folders.Values)
        {
            meshfolder.GetAssetFiles();
        }
    }

    protected override void ReloadChangedFile(string file)
    {
        if (_files.TryGetValue(file, out MeshFile meshFile))
        {
            // MeshFile has no loaded flag to clear, so the queued job just imports the file again.
            MainThreadJobber.AddJob(() => MeshFile.LoadMeshFileJob(meshFile));
        }
    }

    private static void GetMeshFiles(MeshFolder meshfolder)
    {
        foreach (FileInfo fileInfo in meshfolder._directoryInfo.EnumerateFiles("*.glb", EnumOptInsens))
        {
            meshfolder._files[fileInfo.Name] = MeshFile.CreateMeshFile(fileInfo, meshfolder);
        }
    }

    /// <summary>
    /// Counts .glb files here and in all folders below.
    /// </summary>
    internal override int Count
    {
        get
        {
            int count = _files.Count;
            foreach (MeshFolder meshfolder in _folders.Values)
            {
                count += meshfolder.Count;
            }

            return count;
        }
    }
}
