/*
 * Scans the TextureReplace folder and its subfolders for PNG files. For each file whose path
 * matches a loadable texture, it creates a TexReplace, starts its load and keeps it in a static
 * list.
 */
using System.Collections.Generic;
using System.IO;

namespace Homebrewery.Code;

internal static class TexReplacer
{
    internal static bool _texturesReplaced = false;

    internal static int _folderNameLength = 0;

    internal static readonly List<TexReplace> _texReplacements = new();
    internal static DirectoryInfo _folder = null;

    internal static void Go() 
    {
        // A null or missing folder returns early and leaves _texturesReplaced false.
        if (_folder?.Exists != true)
            return;

        HB.Log($"[TexReplacer] Checking TextureReplace folder!\n{_folder.FullName[HB._bepinPathLength..]}", 2);
        // The extra 1 also drops the separator after the folder name from each file path.
        _folderNameLength = _folder.FullName.Length + 1;

        foreach (FileInfo pngFile in _folder.EnumerateFiles("*.png", SearchOption.AllDirectories))
        {
            if (TexReplace.NewTexReplacement(pngFile, out TexReplace texReplace))
            {
                _texReplacements.Add(texReplace);
                texReplace.TryLoad();
                HB.Log("[TexReplacer] Replaced: " + TexReplace.GetTexName(texReplace), 1);
            }
        }

        _texturesReplaced = true;
        HB.Log($"[TexReplacer] Replaced {_texReplacements.Count} Texture{(_texReplacements.Count != 1 ? "s" : "")}!", 2);
    }
}
