/*
 * Collects mouth part folders from every race subdirectory including HB_ALLRACES, keyed
 * case-insensitively by race and folder name, and initialises them through the shared
 * PartsContainer path.
 */
using System;
using System.Collections.Generic;

namespace Homebrewery.Code.Content.Parts
{
    internal sealed class MouthPartsContainer : PartsContainer
    {
        internal override void GetPartFolders()
        {
            GetRaceDirectoryInfos(RaceTypes);
            GetPartFolders(_partFolders, RaceDirectoryInfos, ContentPack);
        }

        internal override int Count => _partFolders.Count;

        internal override void InitParts() => InitParts(_partFolders);

        private readonly Dictionary<string, MouthPartFolder> _partFolders = new Dictionary<string, MouthPartFolder>(StringComparer.OrdinalIgnoreCase);
    }
}
