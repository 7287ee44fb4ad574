/*
 * Gathers skin part folders from the race directories of the container's content pack, then
 * initialises them through the shared base routine.
 */
using System.Collections.Generic;

namespace Homebrewery.Code.Content.Parts
{
    internal sealed class SkinPartsContainer : PartsContainer
    {
        /// <summary>
        /// Keys are folder names compared without regard to case.
        /// </summary>
        private readonly Dictionary<string, SkinPartFolder> _partFolders =
            new Dictionary<string, SkinPartFolder>(System.StringComparer.OrdinalIgnoreCase);

        internal override void GetPartFolders()
        {
            GetRaceDirectoryInfos(RaceTypes);
            GetPartFolders<SkinPartFolder>(_partFolders, RaceDirectoryInfos, ContentPack);
        }

        internal override int Count => _partFolders.Count;
        
        internal override void InitParts() => InitParts<SkinPartFolder>(_partFolders);
    }
}
