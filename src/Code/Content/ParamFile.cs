/*
 * Finds the parameter file of a content folder and overlays its JSON onto a folder object.
 * GetParamFile chooses the first .txthb file, or else a .txt whose name starts with "param" or
 * with the folder's name. It renames a chosen .txt to .txthb and returns the result through the
 * ref argument. LoadJsonProperties then reads that file with Unity's JsonUtility.
 */
using Homebrewery.Code.Component;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Homebrewery.Code.Content
{
    internal sealed class ParamFile : HBFile
    {
        public ParamFile(FileInfo fileInfo, ContentPack contentPack) : base(fileInfo, contentPack)
        {
        }

        internal void AddHBToTxt()
        {
            // Example: "Param.txt" becomes "Param.txthb" only when no file with that name already
            // exists; otherwise it stays .txt. MoveTo also repoints this FileInfo at the new path.
            if (_fileInfo.Extension.Equals(".txt", StringComparison.OrdinalIgnoreCase) &&
                !File.Exists(PathUtils.LongCombine(_fileInfo.FullName + "hb")))
            {
                _fileInfo.MoveTo(_fileInfo.FullName + "hb");
            }
        }

        internal static void GetParamFile(DirectoryInfo directoryInfo, ContentPack contentPack, ref ParamFile paramFile, bool mustHaveParam = true)
        {
            FileInfo fileInfo = null;
            // The .txthb matches are added first, so any .txthb file is chosen ahead of every .txt
            // file.
            List<FileInfo> files = [];
            files.AddRange(directoryInfo.EnumerateFiles("*.txthb", HBFolder.EnumOptInsens));
            files.AddRange(directoryInfo.EnumerateFiles("*.txt", HBFolder.EnumOptInsens));
            foreach (FileInfo file in files.ToArray())
            {
                if (file.Extension.Equals(".txthb", StringComparison.OrdinalIgnoreCase) ||
                    (file.Extension.Equals(".txt", StringComparison.OrdinalIgnoreCase) &&
                    (file.Name.StartsWith("param", StringComparison.OrdinalIgnoreCase) ||
                    file.Name.StartsWith(directoryInfo.Name, StringComparison.OrdinalIgnoreCase))))
                {
                    fileInfo = file;
                    break;
                }
            }

            // When nothing matches, the ref argument is left unchanged.
            if (fileInfo == null)
            {
                if (mustHaveParam)
                {
                    HB.Log("[NoParamFile] Could not find param file inside " + contentPack.Name + " / " + directoryInfo.Name, LogLevel.Error);
                }

                return;
            }

            paramFile = new ParamFile(fileInfo, contentPack);
            paramFile.AddHBToTxt();
        }

        internal static async Task<bool> LoadJsonProperties(ParamFile param, DirectoryInfo directoryInfo, object folder)
        {
            if (param == null)
            {
                return false;
            }

            try
            {
                string fileText = await File.ReadAllTextAsync(PathUtils.LongCombine(param._fileInfo.FullName));
                // FromJsonOverwrite only sets fields present in the JSON, so absent fields keep
                // their current values. Malformed JSON raises an ArgumentException, which is
                // logged and reported as false, while other exceptions propagate to the caller.
                JsonUtility.FromJsonOverwrite(fileText, folder);
            }
            catch (ArgumentException ex)
            {
                HB.Log("[JSONError] " + param._contentPack.Name + " : " + directoryInfo.Name + " => " + ex.Message, LogLevel.Error);
                return false;
            }

            return true;
        }

        internal override void Unload() { }
    }
}
