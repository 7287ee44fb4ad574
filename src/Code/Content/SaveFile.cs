/*
 * Stores per-slot character customisation as JSON files named "Slot" plus a three-digit number, in
 * a Homebrewery folder under the profile data path. A static cache keyed by one-based slot number
 * holds one SaveFile per slot. GetSaveFileAsync creates or loads a slot's entry, PreloadSaves does
 * this for each slot file already on disk, SaveTheFile writes the entry back, and DeleteAFile
 * removes both the cache entry and the file. Callers pass zero-based indices, which are shifted up
 * by one internally.
 */
using Homebrewery.Code.Component;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Homebrewery.Code.Content
{
    internal sealed class SaveFile : HBFile
    {
        /// <summary>
        /// Keys are one-based slot numbers, matching the digits in the file names.
        /// </summary>
        internal static Dictionary<int, SaveFile> _saveFiles = new();
        private static DirectoryInfo _savesFolder = null;
        private readonly int _index;
        /// <summary>
        /// Stays true until an existing slot file has been read successfully.
        /// </summary>
        internal bool _newSave;

        //JSON
        [SerializeField]
        internal float _depth;
        [SerializeField]
        private string _earsPartName;
        [SerializeField]
        private string _eyesPartName;
        [SerializeField]
        private string _mouthPartName;
        [SerializeField]
        private string _skinPartName;
        [SerializeField]
        private string _hairPartName;
        [SerializeField]
        private string _miscPartName;
        [SerializeField]
        private string _tailPartName;
        [SerializeField]
        private ColorAdjustShader_Profile _eyesColor;
        [SerializeField]
        private ColorAdjustShader_Profile _mouthColor;
        [SerializeField]
        private ColorAdjustShader_Profile _helmDye;
        [SerializeField]
        private ColorAdjustShader_Profile _capeDye;
        [SerializeField]
        private ColorAdjustShader_Profile _chestDye;
        [SerializeField]
        private ColorAdjustShader_Profile _legsDye;
        [SerializeField]
        internal TailMode _tailMode;
        [SerializeField]
        internal FlipStates _flipStates;

        /// <summary>
        /// These defaults apply to any field the slot's JSON does not contain, because loading only
        /// overwrites the fields it finds. Depth starts at 1, part names start empty, and each
        /// colour profile starts with saturation and contrast at 1.
        /// </summary>
        public SaveFile(FileInfo fileInfo, int index) : base(fileInfo)
        {
            _index = index;
            _newSave = true;
            _depth = 1f;
            _earsPartName = string.Empty;
            _eyesPartName = string.Empty;
            _mouthPartName = string.Empty;
            _skinPartName = string.Empty;
            _hairPartName = string.Empty;
            _miscPartName = string.Empty;
            _tailPartName = string.Empty;
            _eyesColor = new ColorAdjustShader_Profile() { _saturation = 1, _contrast = 1};
            _mouthColor = new ColorAdjustShader_Profile() { _saturation = 1, _contrast = 1 };
            _helmDye = new ColorAdjustShader_Profile() { _saturation = 1, _contrast = 1 };
            _capeDye = new ColorAdjustShader_Profile() { _saturation = 1, _contrast = 1 };
            _chestDye = new ColorAdjustShader_Profile() { _saturation = 1, _contrast = 1 };
            _legsDye = new ColorAdjustShader_Profile() { _saturation = 1, _contrast = 1 };
        }

        internal static SaveFile GetEmptySaveFile()
        {
            // Backed by no file and index -1, and never added to the cache.
            return new SaveFile(null, -1);
        }

        internal static void PreloadSaves()
        {
            if (_savesFolder == null)
            {
                // A folder that has just been created cannot contain slots, so preloading stops
                // there.
                _savesFolder = new DirectoryInfo(PathUtils.LongCombine(ProfileDataManager._current._dataPath, "Homebrewery"));
                if (!_savesFolder.Exists)
                {
                    _savesFolder.Create();
                    return;
                }
            }

            // "Slot???" matches names with exactly three characters after "Slot".
            foreach (string path in Directory.EnumerateFiles(PathUtils.LongCombine(_savesFolder.FullName), "Slot???"))
            {
                string slotPath = path;
                // NumberStyles.None accepts digits only. Example: "Slot007" parses to 7, which is
                // passed as 6 and shifted back to slot 7. The loads are started but not awaited.
                if (int.TryParse(slotPath[^3..], NumberStyles.None, CultureInfo.InvariantCulture, out int index))
                {
                    GetSaveFileAsync(index - 1).ContinueWith(ContentLoader.TaskExceptionHandler);
                }
            }
        }

        internal static async Task<SaveFile> GetSaveFileAsync(int fileIndex)
        {
            if (_savesFolder == null)
            {
                _savesFolder = new DirectoryInfo(PathUtils.LongCombine(ProfileDataManager._current._dataPath, "Homebrewery"));
                if (!_savesFolder.Exists)
                {
                    _savesFolder.Create();
                }
            }

            // Converts the caller's zero-based index into the one-based slot number.
            fileIndex += 1;
            // A cached slot is returned as-is, without rereading the disk.
            if (_saveFiles.TryGetValue(fileIndex, out SaveFile saveFile))
            {
                return saveFile;
            }

            // Example: slot 7 is formatted as "Slot007".
            FileInfo fileInfo = new(PathUtils.LongCombine(_savesFolder.FullName, string.Format("Slot{0:D3}", fileIndex)));
            SaveFile file = new(fileInfo, fileIndex);
            // The entry is cached before the file is read, so later requests for the slot get this
            // same instance even while it is still loading.
            _saveFiles[fileIndex] = file;
            if (fileInfo.Exists)
            {
                bool success = await file.LoadJsonProperties();
                // On failure, the defaults remain and _newSave stays true.
                if (!success)
                {
                    HB.Log(string.Format("[LoadSlotFail] Failed to load HB SaveFile for slot {0}, using defaults!", fileIndex), LogLevel.Warning);
                }
                else
                {
                    file._newSave = false;
                }
            }

            return file;
        }

        private async Task<bool> LoadJsonProperties()
        {
            try
            {
                string fileText = await File.ReadAllTextAsync(PathUtils.LongCombine(_fileInfo.FullName));
                // Malformed JSON throws an ArgumentException, which is logged and reported as
                // false; fields read before the failure are not reverted.
                JsonUtility.FromJsonOverwrite(fileText, this);
            }
            catch (ArgumentException ex)
            {
                HB.Log(string.Format("[LoadSlotFail] Index: {0} => {1}", _index, ex.Message), LogLevel.Error);
                return false;
            }

            return true;
        }

        internal async Task SaveTheFile()
        {
            if (_savesFolder == null)
            {
                _savesFolder = new DirectoryInfo(PathUtils.LongCombine(ProfileDataManager._current._dataPath, "Homebrewery"));
                if (!_savesFolder.Exists)
                {
                    _savesFolder.Create();
                }
            }

            // Writes pretty-printed JSON of the serialized fields, replacing the slot file's
            // contents.
            await File.WriteAllTextAsync(PathUtils.LongCombine(_fileInfo.FullName), JsonUtility.ToJson(this, true)).ContinueWith(ContentLoader.TaskExceptionHandler);
        }

        internal static void DeleteAFile(int index)
        {
            // Only cached slots are removed, so a slot that was never loaded keeps its file on
            // disk.
            index += 1;
            if (_saveFiles.TryGetValue(index, out SaveFile saveFile))
            {
                _saveFiles.Remove(index);
                saveFile._fileInfo.Delete();
                HB.Log($"Deleted HB SaveFile : ATLYSS_Data/profileCollections/Homebrewery/Slot{index}", LogLevel.Warning);
            }
        }

        internal override void Unload() { }

        /// <summary>
        /// The setter assigns through the ref returned by GetPartFieldRef, so it writes straight
        /// into the matching field.
        /// </summary>
        internal string this[Folder type]
        {
            get
            { return GetPartFieldRef(type); }
            set
            { GetPartFieldRef(type) = value; }
        }

        /// <summary>
        /// Covers the seven part-name fields; any other Folder value throws.
        /// </summary>
        private ref string GetPartFieldRef(Folder type)
        {
            switch (type)
            {
                case Folder.Ears:
                    return ref _earsPartName;
                case Folder.Eyes:
                    return ref _eyesPartName;
                case Folder.Hair:
                    return ref _hairPartName;
                case Folder.Mouth:
                    return ref _mouthPartName;
                case Folder.Skin:
                    return ref _skinPartName;
                case Folder.Misc:
                    return ref _miscPartName;
                case Folder.Tail:
                    return ref _tailPartName;
            }
            throw new InvalidOperationException("Part type not valid!");
        }

        /// <summary>
        /// Eyes and mouth map to colour profiles, and helm, cape, chestpiece and leggings map to
        /// dye profiles; any other Folder value throws.
        /// </summary>
        internal ColorAdjustShader_Profile GetColourAdjust(Folder type)
        {
            switch (type)
            {
                case Folder.Eyes:
                    return _eyesColor;
                case Folder.Mouth:
                    return _mouthColor;
                case Folder.Helm:
                    return _helmDye;
                case Folder.Cape:
                    return _capeDye;
                case Folder.Chestpiece:
                    return _chestDye;
                case Folder.Leggings:
                    return _legsDye;
                default:
                    throw new InvalidOperationException("Part type not valid!");
            }
        }

        internal void SetColourAdjust(Folder type, ColorAdjustShader_Profile colorAdjust)
        {
            switch (type)
            {
                case Folder.Eyes:
                    _eyesColor = colorAdjust;
                    break;
                case Folder.Mouth:
                    _mouthColor = colorAdjust;
                    break;
                case Folder.Helm:
                    _helmDye = colorAdjust;
                    break;
                case Folder.Cape:
                    _capeDye = colorAdjust;
                    break;
                case Folder.Chestpiece:
                    _chestDye = colorAdjust;
                    break;
                case Folder.Leggings:
                    _legsDye = colorAdjust;
                    break;
                default:
                    throw new InvalidOperationException("Part type not valid!");
            }
        }

        internal bool FlipStateGet(FlipStates type)
        {
            // With a combined mask, the result is true only when every bit in it is set.
            return _flipStates.HasFlag(type);
        }

        internal void FlipStateSet(FlipStates type, bool onoff)
        {
            // Passing true ORs the bits in, and passing false ANDs with their complement, so other
            // flags are left untouched.
            _flipStates = onoff ? _flipStates | type : _flipStates & ~type;
        }
    }
}
