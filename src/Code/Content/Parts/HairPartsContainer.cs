/*
 * Gathers hair part folders for every race type after the first into a dictionary, and initializes
 * parts from it, so GetPartFolders must run before InitParts and Count.
 */
using System.Collections.Generic;
using Homebrewery.Code.Enums;

namespace Homebrewery.Code.Content.Parts
{
    internal sealed class HairPartsContainer : PartsContainer
    {
        /// <summary>
        /// Folder keys are matched ignoring case.
        /// </summary>
        private readonly Dictionary<string, HairPartFolder> _partFolders =
            new Dictionary<string, HairPartFolder>(System.StringComparer.OrdinalIgnoreCase);

        internal override void GetPartFolders()
        {
            // The range slice drops only the first race type.
            GetRaceDirectoryInfos(RaceTypes[1..]);
            GetPartFolders(_partFolders, RaceDirectoryInfos, ContentPack);
        }

        internal override int Count => _partFolders.Count;

        internal override void InitParts()
        {
            InitParts(_partFolders);
        }
    }
}
