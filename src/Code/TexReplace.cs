/*
 * Replaces a built-in texture, found through Resources.Load by the PNG's path under the
 * replacement folder, with that PNG's contents. Construction first copies the original's pixels
 * into a GPU-side backup. TryLoad then reads the file asynchronously and loads it into the same
 * Texture2D, so every user of that texture sees the change. Unless disabled in config, a
 * FileSystemWatcher on the file queues TryLoad again through MainThreadJobber whenever the file is
 * written.
 */
using System;
using System.IO;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Threading.Tasks;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;

namespace Homebrewery.Code;

internal sealed class TexReplace
{
    private readonly FileInfo _file;
    private readonly Texture2D _tex;
    private readonly Texture2D _tex2DBackup;
    private readonly FileSystemWatcher _watcher;

    internal static bool NewTexReplacement(FileInfo file, [NotNullWhen(true)] out TexReplace texReplace)
    {
        texReplace = null;
        // The range strips the folder prefix and the '.png' suffix. For example, with folder '/tr'
        // giving _folderNameLength 4, '/tr/ui/icon.png' becomes 'ui/icon'. TexReplacer.Go must set
        // that length before this runs.
        Texture2D texture = Resources.Load<Texture2D>(file.FullName[TexReplacer._folderNameLength..^4]);
        if (!texture)
            return false;

        texReplace = new(file, texture);
        return true;
    }

    internal static string GetTexName(TexReplace texReplace) => texReplace._tex.name;

    private TexReplace(FileInfo file, Texture2D original)
    {
        _file = file;
        _tex = original;
        Texture2D backup = new(_tex.width, _tex.height, _tex.format, false, false, true)
        {
            name = _tex.name + "_orig",
            anisoLevel = _tex.anisoLevel,
            filterMode = FilterMode.Point,
            mipMapBias = 0
        };
        _tex2DBackup = backup;
        // Making the backup non-readable drops its CPU copy, so it is filled only through
        // Graphics.CopyTexture, which works on GPU data.
        _tex2DBackup.Apply(false, true);
        Backup();

        if (!MainConfig._current._noFileSystemWatcher.Value)
            _watcher = TheWatcher();
    }

    private FileSystemWatcher TheWatcher()
    {
        FileSystemWatcher watcher = new(_file.DirectoryName, _file.Name)
        {
            NotifyFilter = NotifyFilters.LastWrite,
            EnableRaisingEvents = true
        };

        watcher.Changed += TexChanged;

        return watcher;
    }

    private void TexChanged(object sender, FileSystemEventArgs e)
    {
        // The watcher raises this event on a worker thread, so the reload is queued rather than
        // run here.
        if (e.ChangeType != WatcherChangeTypes.Changed) return;
        MainThreadJobber.AddJob(TryLoad);
        HB.Log($"[FSW] Changed: '{e.FullPath}'", 0);
    }

    private void Backup()
    {
        if (!_tex || !_tex2DBackup) return;
        _tex.filterMode = FilterMode.Point;
        Graphics.CopyTexture(_tex, _tex2DBackup);
        _tex.filterMode = (FilterMode)MainConfig._current._filterMode.Value;
    }

    [DebuggerNonUserCode]
    private void RevertTexture()
    {
        RenderTexture prevRenderTexture = RenderTexture.active;
        // The backup has no readable pixels, so it is blitted into a temporary render target and
        // read back into a readable texture. That texture is PNG-encoded and loaded into the
        // original, and the previously active render target is restored afterwards.
        RenderTexture renderTexture = RenderTexture.GetTemporary(_tex2DBackup.width, _tex2DBackup.height, 0, RenderTextureFormat.ARGB32);
        renderTexture.filterMode = FilterMode.Point;
        RenderTexture.active = renderTexture;
        Graphics.Blit(_tex2DBackup, renderTexture);
        Texture2D tmp_tex = new(_tex2DBackup.width, _tex2DBackup.height);
        tmp_tex.ReadPixels(new Rect(0, 0, _tex2DBackup.width, _tex2DBackup.height), 0, 0);
        tmp_tex.Apply(false, false);
        RenderTexture.active = prevRenderTexture;
        RenderTexture.ReleaseTemporary(renderTexture);
        try
        {
            _ = _tex.LoadImage(tmp_tex.EncodeToPNG(), true);
        }
        catch (Exception) { throw; }
        UnityEngine.Object.Destroy(tmp_tex);
    }

    internal void TryLoad() => TryLoadAsync().ContinueWith(ContentLoader.TaskExceptionHandler);

    private async Task TryLoadAsync()
    {
        byte[] imageData;
        try
        {
            imageData = await File.ReadAllBytesAsync(PathUtils.LongCombine(_file.FullName));
        }
        catch (Exception) { throw; }
        try
        {
            _ = _tex.LoadImage(imageData, true);
        }
        catch (Exception) { throw; }
    }
}
