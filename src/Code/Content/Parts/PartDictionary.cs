/*
 * Keeps per-race lookups between part names and their reserved texture indices for each part kind.
 * The non-generic base stores the name and index mappings and resolves a Folder kind to the static
 * dictionary of that part type. The generic subclass also maps indices to part folder objects.
 * Parts enter it through AddPart, which reads the index the folder reserved for that race.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;

namespace Homebrewery.Code.Content.Parts
{
    internal abstract class PartDictionary
    {
        /// <summary>
        /// Each race's map holds both directions in one table, name to index string and index
        /// string to name, compared case-insensitively. Races not listed here, such as HB_ALLRACES,
        /// throw KeyNotFoundException on lookup.
        /// </summary>
        private readonly Dictionary<RaceType, Dictionary<string, string>> _names = new Dictionary<RaceType, Dictionary<string, string>>
        {
            [RaceType.Byrdle] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
            [RaceType.Chang] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
            [RaceType.Imp] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
            [RaceType.Kubold] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
            [RaceType.Poon] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        };

        internal void AddName(RaceType race, string name, int index)
        {
            // Invariant culture keeps this key identical to the one TryGetPartName builds, so
            // index 12 becomes "12" in both places.
            string indexString = index.ToString(CultureInfo.InvariantCulture);
            _names[race][name] = indexString;
            _names[race][indexString] = name;
        }

        /// <summary>
        /// Dyes are always looked up under Byrdle, whatever race is passed.
        /// </summary>
        internal static bool TryGetPartIndex(Folder type, RaceType race, string partname, out int index) => GetPartDictionary(type).TryGetPartIndex(type == Folder.Dye ? RaceType.Byrdle : race, partname, out index);

        private bool TryGetPartIndex(RaceType race, string partname, out int index)
        {
            // The index stays -1 when the name is not registered, because the parse is then
            // skipped.
            index = -1;

            return _names[race].TryGetValue(partname, out string? indexString) && int.TryParse(indexString, out index);
        }

        internal static bool TryGetPartName(Folder type, RaceType race, int index, [NotNullWhen(true)] out string? partname) => GetPartDictionary(type).TryGetPartName(type == Folder.Dye ? RaceType.Byrdle : race, index, out partname);

        private bool TryGetPartName(RaceType race, int partindex, [NotNullWhen(true)] out string? name) => _names[race].TryGetValue(partindex.ToString(CultureInfo.InvariantCulture), out name);

        internal static PartDictionary GetPartDictionary(Folder type) => type switch
        {
            Folder.Dye => DyeItemFolder._dictionary,
            Folder.Ears => EarsPartFolder._dictionary,
            Folder.Eyes => EyesPartFolder._dictionary,
            Folder.Hair => HairPartFolder._dictionary,
            Folder.Misc => MiscPartFolder._dictionary,
            Folder.Mouth => MouthPartFolder._dictionary,
            Folder.Skin => SkinPartFolder._dictionary,
            Folder.Tail => TailPartFolder._dictionary,
            _ => throw new NotImplementedException(),
        };
    }


    internal sealed class PartDictionary<T> : PartDictionary
        where T : PartFolder
    {
        private readonly Dictionary<RaceType, Dictionary<int, T>> _parts = new Dictionary<RaceType, Dictionary<int, T>>
        {
            [RaceType.Byrdle] = new Dictionary<int, T>(),
            [RaceType.Chang] = new Dictionary<int, T>(),
            [RaceType.Imp] = new Dictionary<int, T>(),
            [RaceType.Kubold] = new Dictionary<int, T>(),
            [RaceType.Poon] = new Dictionary<int, T>(),
        };

        internal void AddPart(T part)
        {
            int index = part.GetReservedIndex(part.Race);

            // Dictionary.Add throws if this race already has a part at that index, whereas AddName
            // overwrites without error.
            _parts[part.Race].Add(index, part);
            AddName(part.Race, part.Name, index);
        }

        internal void AddPart(T part, RaceType raceType)
        {
            int index = part.GetReservedIndex(raceType);

            _parts[raceType].Add(index, part);
            AddName(raceType, part.Name, index);
        }

        /// <summary>
        /// Returns a new list, so parts added later do not change it.
        /// </summary>
        internal List<T> GetPartList(RaceType race) => [.. _parts[race].Values];

        internal bool TryGetPart(RaceType race, int index, [NotNullWhen(true)] out T? part) => _parts[race].TryGetValue(index, out part);
    }

    /// <summary>
    /// Adds no members, so it offers only the name and index maps of the base.
    /// </summary>
    internal sealed class DyeDictionary : PartDictionary;
}
