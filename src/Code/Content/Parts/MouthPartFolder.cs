/*
 * Defines mouth parts, where each folder supplies a closed and an open texture bundled in one
 * MouthTextureGroup that is appended to a race's mouth texture array. During Init, Chang, Imp,
 * Kubold and Poon mouths reserve an index at once. Byrdle mouths are only queued. HB_ALLRACES
 * mouths are reserved for Chang, Imp and Poon and also queued. ByrdleBeaksAndMouths must later
 * drain that queue to give queued folders Byrdle indices, so Byrdle lookups work only after it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content.Parts
{
    internal sealed class MouthPartFolder : PartFolder
    {
        internal static readonly PartDictionary<MouthPartFolder> _dictionary = new PartDictionary<MouthPartFolder>();
        /// <summary>
        /// Holds Byrdle and HB_ALLRACES folders between ReserveIndexEarly and ByrdleBeaksAndMouths,
        /// and is cleared after each drain.
        /// </summary>
        private static readonly List<MouthPartFolder> _byrdleMouthsForSorting = new List<MouthPartFolder>();

        private const string BEAK = "Beak";

        private static int _lastBeakTextureIndex;

        private readonly MouthTextureGroup _part = new MouthTextureGroup();
        protected override string _type { get; } = "Mouth";

        [SerializeField]
        internal string _closed = string.Empty;

        [SerializeField]
        internal string _open = string.Empty;

        protected override TexTarg[] _texTargs { get; } = new[] { TexTarg.Mouth_Closed, TexTarg.Mouth_Open };

        internal static void LoadCustomPart(RaceType race, int index)
        {
            if (_dictionary.TryGetPart(race, index, out MouthPartFolder? part))
            {
                part.LoadTexture2Ds();
            }
        }

        internal static void LoadAll()
        {
            foreach (RaceType race in _races)
            {
                List<MouthPartFolder> partList = _dictionary.GetPartList(race);

                foreach (MouthPartFolder part in partList)
                {
                    part.LoadTexture2Ds();
                }
            }
        }

        protected override string GetTextureString(TexTarg texTarg) => texTarg switch
        {
            TexTarg.Mouth_Closed => _closed,
            TexTarg.Mouth_Open => _open,
            _ => throw new InvalidOperationException("TextureString target invalid!")
        };

        private void SetTexture2Ds()
        {
            // A missing texture entry or a failed load leaves the closed mouth black.
            _part._closed = TextureFiles[TexTarg.Mouth_Closed]?.TryGetTexture(out Texture2D texture) ?? false
                ? texture
                : Texture2D.blackTexture;

            // The open mouth falls back to the closed texture when it has none of its own, and to
            // black only if the closed slot is itself unset.
            _part._open = TextureFiles[TexTarg.Mouth_Open]?.TryGetTexture(out Texture2D openTexture) ?? false
                ? openTexture
                : _part._closed ? _part._closed : Texture2D.blackTexture;
        }

        /// <summary>
        /// Byrdle folders are named with Beak instead of Mouth, for example Pack-Byrdle-Beak-Smile.
        /// </summary>
        protected override void CreateName() => Name = CreateName(_contentPack.Name, Race, Race == RaceType.Byrdle ? BEAK : _type, _directoryInfo.Name);

        /// <summary>
        /// Reserves this mouth's index in each race's mouth texture array and registers it in the part dictionary.
        /// <para></para> Byrdle mouths (and ALLRACES mouths, as beaks) are queued and reserved later in ByrdleBeaksAndMouths.
        /// </summary>
        protected override void ReserveIndexEarly()
        {
            if (HasReservedIndex) return;

            // Special handling for ALLRACES directories for Byrdle Beaks only
            if (Race == RaceType.HB_ALLRACES)
            {
                _byrdleMouthsForSorting.Add(this);
            }

            if (Race == RaceType.Byrdle)
            {
                _byrdleMouthsForSorting.Add(this);
                return;
            }

            // HB_ALLRACES mouths go into Chang, Imp and Poon only, because Kubold is not in this
            // list and Byrdle gets them later. The index is the array length before appending, so
            // an array holding 6 entries gives index 6.
            foreach (var race in Race == RaceType.HB_ALLRACES ? new[] { RaceType.Chang, RaceType.Imp, RaceType.Poon } : new[] { Race })
            {
                ScriptablePlayerRace playerRace = HB._raceStructs[race]._scriptRace;

                SetReservedIndex(race, playerRace._mouthTextures.Length);
                playerRace._mouthTextures = [.. playerRace._mouthTextures, _part];
                _dictionary.AddPart(this, race);
            }

            HasReservedIndex = true;
        }


        internal static void ByrdleBeaksAndMouths()
        {
            List<MouthPartFolder> validBeaks = [];
            // Byrdle-race beaks are appended first and HB_ALLRACES ones after, so Byrdle's own
            // beaks get the lower indices whatever order they were queued in.
            validBeaks.AddRange(_byrdleMouthsForSorting.Where(m => m.Race == RaceType.Byrdle));
            validBeaks.AddRange(_byrdleMouthsForSorting.Where(m => m.Race == RaceType.HB_ALLRACES));

            foreach (MouthPartFolder mouth in validBeaks.ToArray())
            {
                mouth.SetReservedIndex(RaceType.Byrdle, HB._playerRace_byrdle._mouthTextures.Length);
                HB._playerRace_byrdle._mouthTextures = [.. HB._playerRace_byrdle._mouthTextures, mouth._part];
                _dictionary.AddPart(mouth, RaceType.Byrdle);

                mouth.HasReservedIndex = true;

                if (mouth.Race == RaceType.Byrdle)
                {
                    _lastBeakTextureIndex = mouth.GetReservedIndex(RaceType.Byrdle);
                }
            }

            _byrdleMouthsForSorting.Clear();
        }

        protected override void PartSetup() => SetTexture2Ds();
    }
}
