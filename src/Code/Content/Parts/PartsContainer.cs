/*
 * Serves as the base for a container that finds part folders of one kind inside a content pack. A
 * subclass's GetPartFolders first maps each race it handles to a subdirectory named after that
 * race. It then creates one configured part folder per child directory. InitParts starts their
 * initialisation and keeps them for Reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Homebrewery.Code.Component;
using Homebrewery.Code.Enums;

namespace Homebrewery.Code.Content.Parts
{
    internal abstract class PartsContainer : HBFolder
    {
        protected ContentPack ContentPack;

        /// <summary>
        /// HB_ALLRACES comes first so subclasses can drop it with a [1..^0] slice.
        /// </summary>
        protected static readonly RaceType[] RaceTypes = [RaceType.HB_ALLRACES, RaceType.Byrdle, RaceType.Chang, RaceType.Imp, RaceType.Kubold, RaceType.Poon];

        protected readonly Dictionary<RaceType, DirectoryInfo> RaceDirectoryInfos = [];

        /// <summary>
        /// Stays empty until InitParts runs, so Reload does nothing before then.
        /// </summary>
        private IEnumerable<PartFolder> _parts = [];

        internal static T Setup<T>(T partsContainer, ContentPack contentPack, DirectoryInfo directoryInfo) where T : PartsContainer
        {
            partsContainer.ContentPack = contentPack;
            partsContainer._directoryInfo = directoryInfo;

            return partsContainer;
        }

        internal abstract void GetPartFolders();
        internal abstract int Count { get; }
        internal abstract void InitParts();

        internal override void Reload(bool force)
        {
            foreach (PartFolder part in _parts)
            {
                part.Reload(force);
            }
        }

        protected override void ReloadChangedFile(string file)
        {
            if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (file.EndsWith(".txthb", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
        }

        protected void GetRaceDirectoryInfos(RaceType[] raceTypes)
        {
            // The race name string in each tuple is discarded, and only the race is used.
            foreach ((RaceType raceType, string _) in raceTypes.Select(raceType => (raceType, $"{raceType}")))
            {
                RaceDirectoryInfos[raceType] = new DirectoryInfo(PathUtils.LongCombine(_directoryInfo.FullName, $"{raceType}"));
            }
        }

        protected static void GetPartFolders<T>(Dictionary<string, T> partFolders, Dictionary<RaceType, DirectoryInfo> raceDirectoryInfos, ContentPack contentPack) where T : PartFolder, new()
        {
            foreach ((RaceType raceType, DirectoryInfo raceTypeDirectory) in raceDirectoryInfos)
            {
                // A pack need not provide every race folder, and missing ones are skipped.
                if (!raceTypeDirectory.Exists)
                {
                    continue;
                }

                foreach (DirectoryInfo directoryInfo in raceTypeDirectory.EnumerateDirectories())
                {
                    // Keys combine race and folder name, such as Chang-Smile, so same-named
                    // folders under different races stay separate. The indexer replaces an
                    // existing key instead of throwing.
                    partFolders[$"{raceType}-{directoryInfo.Name}"] = PartFolder.Setup(new T(), contentPack, raceType, directoryInfo);
                }
            }
        }

        protected void InitParts<T>(Dictionary<string, T> parts) where T : PartFolder
        {
            _parts = parts.Values;
            foreach (T part in parts.Values)
            {
                // Init is not awaited, so all parts start at once, InitParts returns before they
                // finish, and faults are passed to ContentLoader.TaskExceptionHandler.
                part.Init().ContinueWith(ContentLoader.TaskExceptionHandler);
            }
        }
    }
}
