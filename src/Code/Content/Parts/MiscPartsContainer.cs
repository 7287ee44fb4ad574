/*
 * Collects misc part folders from the race subdirectories Byrdle through Poon, skipping the
 * HB_ALLRACES entry at the front of RaceTypes, and passes them to the shared init path.
 */
using System.Runtime.CompilerServices;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;

namespace Homebrewery.Code.Content.Parts
{
    internal sealed class MiscPartsContainer : PartsContainer
    {
        internal override void GetPartFolders()
        {
            GetRaceDirectoryInfos(RaceTypes[1..^0]);
            GetPartFolders(_partFolders, RaceDirectoryInfos, ContentPack);
        }

        internal override int Count => _partFolders.Count;

        internal override void InitParts() => InitParts(_partFolders);

        private readonly Dictionary<string, MiscPartFolder> _partFolders = new Dictionary<string, MiscPartFolder>(StringComparer.OrdinalIgnoreCase);
    }
}
