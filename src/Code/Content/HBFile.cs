/*
 * Base for one loaded file, holding its FileInfo, owning pack, parent directory and a timestamp
 * that BumpTimestamp sets to the current HB.RealtimeSinceStartup; subclasses decide how Unload
 * releases what they loaded.
 */
using System.IO;
using UnityEngine;

namespace Homebrewery.Code.Content;

internal abstract class HBFile
{
  protected internal float _timestamp { get; protected set; }

  internal readonly FileInfo _fileInfo;
  internal readonly ContentPack _contentPack;
  internal readonly DirectoryInfo? _directoryInfo;

  protected HBFile(FileInfo fileInfo, ContentPack contentPack = null, DirectoryInfo? parentFolder = null)
  {
    _fileInfo = fileInfo;
    _contentPack = contentPack;
    _directoryInfo = parentFolder;
  }

  internal void BumpTimestamp() => _timestamp = HB.RealtimeSinceStartup;

  [System.Diagnostics.DebuggerNonUserCode]
  private void OpenFolderInExplorer()
  {
    if (_directoryInfo?.Exists == true)
    {
      Application.OpenURL(_directoryInfo.FullName);
    }
  }

  internal abstract void Unload();
}
