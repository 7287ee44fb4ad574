/*
 * Serves as the base for one part folder of a single race or of HB_ALLRACES. It tracks one
 * reserved texture index for each concrete race, which stays -1 until set, along with a generated
 * name. Setup links the folder to its content pack, directory and file watcher. Init then runs a
 * fixed sequence: name, reservation, base initialisation, then the subclass's PartSetup.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Homebrewery.Code.Enums;

namespace Homebrewery.Code.Content.Parts
{
    internal abstract class PartFolder : ItemPartBaseFolder
    {
        /// <summary>
        /// The five concrete races, without HB_ALLRACES.
        /// </summary>
        internal static readonly RaceType[] _races = [
                  RaceType.Byrdle,
                RaceType.Chang,
                RaceType.Imp,
                RaceType.Kubold,
                RaceType.Poon
            ];

        protected internal RaceType Race { get; protected set; }

        /// <summary>
        /// -1 marks a race with no reservation yet, and GetReservedIndex returns it unchanged.
        /// </summary>
        private int _reservedIndex_Byrdle = -1;
        private int _reservedIndex_Chang = -1;
        private int _reservedIndex_Imp = -1;
        private int _reservedIndex_Kubold = -1;
        private int _reservedIndex_Poon = -1;

        /// <summary>
        /// Subclasses set this once their reservation is done, and it stops them from reserving
        /// twice.
        /// </summary>
        protected bool HasReservedIndex = false;

        protected internal string Name { get; protected set; } = string.Empty;

        protected PartFolder() { }

        internal static T Setup<T>(T partFolder, ContentPack contentPack, RaceType race, DirectoryInfo directoryInfo = null) where T : PartFolder
        {
            partFolder._contentPack = contentPack;
            partFolder.Race = race;
            partFolder._directoryInfo = directoryInfo;
            partFolder.FileSystemWatcher = TheWatcher(directoryInfo);

            if (partFolder.FileSystemWatcher != null)
            {
                partFolder.FileSystemWatcher.Changed += partFolder.FileChanged;
            }

            return partFolder;
        }

        protected abstract void CreateName();
        protected abstract void ReserveIndexEarly();
        protected abstract void PartSetup();


        /// <summary>
        /// Throws for HB_ALLRACES or any other non-concrete value, so callers must pass a specific
        /// race.
        /// </summary>
        internal int GetReservedIndex(RaceType race) => race switch
        {
            RaceType.Byrdle => _reservedIndex_Byrdle,
            RaceType.Chang => _reservedIndex_Chang,
            RaceType.Imp => _reservedIndex_Imp,
            RaceType.Kubold => _reservedIndex_Kubold,
            RaceType.Poon => _reservedIndex_Poon,
            _ => throw new ArgumentException("GetReservedIndex requires a specific RaceType as an arg, it cannot be HB_ALLRACES.")
        };

        protected void SetReservedIndex(RaceType race, int index)
        {
            switch (race)
            {
                case RaceType.Byrdle:
                    _reservedIndex_Byrdle = index;
                    break;
                case RaceType.Chang:
                    _reservedIndex_Chang = index;
                    break;
                case RaceType.Imp:
                    _reservedIndex_Imp = index;
                    break;
                case RaceType.Kubold:
                    _reservedIndex_Kubold = index;
                    break;
                case RaceType.Poon:
                    _reservedIndex_Poon = index;
                    break;
                default: throw new ArgumentException("SetReservedIndex requires a specific RaceType as an arg, it cannot be HB_ALLRACES.");
            }
        }

        protected override string _race => $"{Race}";

        /// <summary>
        /// For example, pack Basics, race Chang, type Mouth and folder Smile give
        /// Basics-Chang-Mouth-Smile.
        /// </summary>
        protected static string CreateName(string contentPackName, RaceType race, string type, string folderName) => $"{contentPackName}-{race}-{type}-{folderName}";

        protected override void GetParamFile() => ParamFile.GetParamFile(_directoryInfo, _contentPack, ref Param, false);

        internal override async Task Init()
        {
            // A name that is already set is kept.
            if (Name.Length == 0)
            {
                CreateName();
            }

            // Reservation needs the name, because registering a part records Name against its
            // index, and it happens before base.Init is awaited.
            ReserveIndexEarly();

            await base.Init();

            // Runs only after base initialisation has completed.
            PartSetup();
        }

        protected override void RedoSetup()
        {
            PartSetup();
            LoadTexture2Ds();
        }
    }
}
