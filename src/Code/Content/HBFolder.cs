using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Homebrewery.Code.Content;


internal abstract class HBFolder
{
  /// <summary>
  /// Returns null when the config disables watching or no folder is given, so callers must
  /// null-check. Only direct children are watched, and only for write changes.
  /// </summary>
  protected static FileSystemWatcher? TheWatcher(DirectoryInfo? folder)
  {
    if (!Config.MainConfig._current._noFileSystemWatcher.Value && folder != null)
    {
      return new(folder.FullName)
      {
        NotifyFilter = NotifyFilters.LastWrite,
        EnableRaisingEvents = true,
        InternalBufferSize = 4096,
        IncludeSubdirectories = false
      };
    }

    return null;
  }

  private static readonly string[] _fileTypes = [".png", ".txthb", ".glb", ".mp3", ".ogg"];

  internal DirectoryInfo _directoryInfo = null!;

  protected FileSystemWatcher FileSystemWatcher = null!;

  protected void FileChanged(object sender, FileSystemEventArgs eventArgs)
  {
    // Create, delete and rename events are ignored. Only content changes to the listed asset file
    // types trigger a reload.
    if (eventArgs.ChangeType != WatcherChangeTypes.Changed) { return; }
    if (!_fileTypes.Any(ext => eventArgs.Name.EndsWith(ext, StringComparison.OrdinalIgnoreCase))) { return; }

    HB.Log("[FSW] Reloading: '" + eventArgs.Name + "'", 1);
    ReloadChangedFile(eventArgs.Name);
    HB.Log("[FSW] Changed: '" + eventArgs.FullPath + "'", 0);
  }

  protected abstract void ReloadChangedFile(string file);

  /// <summary>
  /// Hands each file of this folder to ReloadChangedFile, as the watcher would, when the folder
  /// changed since it was last looked at, or always when forced.
  /// </summary>
  internal virtual void Reload(bool force)
  {
    if (!force && !HB.FolderCheck(_directoryInfo)) { return; }
    foreach (FileInfo file in _directoryInfo.EnumerateFiles()) { ReloadChangedFile(file.Name); }
  }

  public static readonly EnumerationOptions EnumOptInsens = new()
  {
    MatchCasing = MatchCasing.CaseInsensitive
  };
  /// <summary>
  /// Replaces the "#local#" placeholder with the pack's mod name, ignoring case, so assets can
  /// point at their own pack.
  /// </summary>
  protected static void LocalModName(string modname, ref string assetstring) =>
    assetstring = assetstring.Replace("#local#", modname, StringComparison.OrdinalIgnoreCase);
  protected static string LocalModName(string modname, string assetstring) =>
    assetstring.Replace("#local#", modname, StringComparison.OrdinalIgnoreCase);

  [System.Diagnostics.DebuggerNonUserCode]
  private void OpenFolderInExplorer()
  {
    if (_directoryInfo?.Exists == true)
    {
      Application.OpenURL(_directoryInfo.FullName);
    }
  }
}
