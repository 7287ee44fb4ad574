/*
 * Gathers ear part folders from a content pack's race directories into a case-insensitive map and
 * initializes them through the base container.
 */
using System;
using System.Collections.Generic;

namespace Homebrewery.Code.Content.Parts;

internal sealed class EarsPartsContainer : PartsContainer
{
    private readonly Dictionary<string, EarsPartFolder> _partFolders =
        new(StringComparer.OrdinalIgnoreCase);

    internal override void GetPartFolders()
    {
        // Skips the first race type, unlike the eyes container.
        GetRaceDirectoryInfos(RaceTypes[1..]);
        GetPartFolders(_partFolders, RaceDirectoryInfos, ContentPack);
    }

    internal override int Count => _partFolders.Count;

    internal override void InitParts() =>
        InitParts(_partFolders);
}
