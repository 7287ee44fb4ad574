/*
 * Wraps one mesh .glb from a content pack and registers it by asset name, with one MeshObj created
 * under that name up front. Each load imports the file, keeps only the first mesh and hands it to
 * that MeshObj, then caches the file. Unloading asks every MeshObj to unload before uncaching the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Homebrewery.Code.Component;
using Marioalexsan.AtlyssGLTF;
using UnityEngine;

namespace Homebrewery.Code.Content.Assets;

internal sealed partial class MeshFile : HBFile
{
    /// <summary>
    /// All mesh files by asset name, ignoring case; a later file with the same name replaces the
    /// earlier one.
    /// </summary>
    internal static readonly Dictionary<string, MeshFile> _dictionary = new(StringComparer.OrdinalIgnoreCase);

    private readonly MeshFolder _parentFolder;

    private readonly Dictionary<string, MeshObj> _meshObjects = new(StringComparer.OrdinalIgnoreCase);

    private MeshFile(FileInfo fileInfo, MeshFolder parentFolder) : base(fileInfo, parentFolder._contentPack, parentFolder._directoryInfo)
    {
        _parentFolder = parentFolder;
    }

    private void Unreal()
    {
        foreach (MeshObj meshObj in _meshObjects.Values)
        {
            meshObj._real = false;
        }
    }

    internal string _assetName { get; private set; }

    internal static MeshFile CreateMeshFile(FileInfo fileInfo, MeshFolder meshfolder)
    {
        MeshFile meshFile = new(fileInfo, meshfolder);
        // Root files are named from the file, e.g. "Knights-Mesh-Hat" from "Hat.glb". Files in a
        // subfolder take the folder path, so they share one name.
        meshFile._assetName = meshFile._contentPack.Name + "-" + (!meshFile._parentFolder._isRootFolder ? meshFile._parentFolder._path ?? "" : "Mesh-" + meshFile._fileInfo.Name[..^4]);

        _dictionary[meshFile._assetName] = meshFile;
        meshFile._meshObjects[meshFile._assetName] = MeshObj.CreateMeshObj(meshFile);

        return meshFile;
    }

    internal static Task LoadMeshFile(MeshFile meshFile) => meshFile.LoadMeshesFromGLB().ContinueWith(ContentLoader.TaskExceptionHandler);

    /// <summary>
    /// Same load as LoadMeshFile, but without returning the task, so it fits a main-thread job.
    /// </summary>
    internal static void LoadMeshFileJob(MeshFile meshFile) => meshFile.LoadMeshesFromGLB().ContinueWith(ContentLoader.TaskExceptionHandler);

    internal static void BumpTimestamp(MeshFile meshFile) => meshFile.BumpTimestamp();

    internal override void Unload() => UnloadAsync();

    private async Task UnloadAsync()
    {
        await Task.CompletedTask;
        foreach (MeshObj meshObj in _meshObjects.Values)
        {
            // Stops at the first MeshObj that reports false, and the file then stays cached.
            if (!meshObj.Unload())
            {
                return;
            }
        }

        ContentLoader._current.UncacheUnloadedFile(this);
    }

    private async Task LoadMeshesFromGLB()
    {
        // With GLB import off, nothing loads and the timestamp is not bumped.
        if (!AtlyssGLTF.Enabled)
        {
            return;
        }

        BumpTimestamp();

        Mesh[] meshes = await AtlyssGLTF.ImportGLB(_contentPack.Name + " : " + _parentFolder._path + " : " + _fileInfo.Name, PathUtils.LongCombine(_fileInfo.FullName));

        if (meshes.Length == 0)
        {
            HB.Log(_contentPack.Name + " : " + _parentFolder._path + " : " + _fileInfo.Name + " - File returned no meshes!", LogType.Error);
            return;
        }

        // Every MeshObj has _real cleared before the new mesh is applied.
        Unreal();

        // Only the first imported mesh is kept. The loop below handles it once: it is renamed to
        // the asset name, then given to the existing MeshObj of that name or, if none exists, to a
        // new one.
        meshes = [meshes[0]];

        foreach (Mesh mesh in meshes)
        {
            mesh.name = _assetName;

            if (_meshObjects.TryGetValue(mesh.name, out MeshObj value))
            {
                value.ReplaceMesh(mesh);
                break;
            }

            _meshObjects[mesh.name] = new(this, mesh);
            break;
        }

        ContentLoader._current.CacheLoadedFile(this);
    }

    [DebuggerNonUserCode]
    private async Task LoadGLBFile() => await AtlyssGLTF.ImportGLBTest(_contentPack.Name + " : " + _parentFolder._path + " : " + _fileInfo.Name, PathUtils.LongCombine(_fileInfo.FullName));
}
