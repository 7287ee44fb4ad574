using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Homebrewery
{
    public static class PathUtils
    {
          /// <summary>
        /// Because of https://learn.microsoft.com/en-us/windows/win32/fileio/naming-a-file#maximum-path-length-limitation, and Mono not handles extra length path,
        /// we prefix it with "\\?\" to extend the character limit of path, ONLY if on Windows the environment allowed it
        /// <para/>
        /// From https://stackoverflow.com/a/5076171
        /// </summary>
        public static string LongCombine(params string[] args)
        {
            string combine = System.IO.Path.Combine(args);

            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return combine;

            // A path gets the prefix if it is relative or not yet prefixed. Example: "C:/a/b"
            // becomes @"\\?\C:\a\b". Forward slashes are converted because the prefixed form skips
            // normalisation.
            if (!System.IO.Path.IsPathFullyQualified(combine) || !combine.StartsWith(@"\\?\", StringComparison.InvariantCultureIgnoreCase))
                combine = @"\\?\" + System.IO.Path.GetFullPath(combine.Replace('/', '\\'));

            return combine;
        }

        /// <summary>
        /// Mono cannot create file when path is too long? That irritates me quite a bit.
        /// Thus, we will return a stripped version of longcombined path.
        /// </summary>
        public static string StripLongPathPrefix(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            // Removes only the four-character prefix, case-insensitively. Example: @"\\?\C:\a"
            // becomes @"C:\a". A path without the prefix is returned unchanged.
            if (path.StartsWith(@"\\?\", StringComparison.InvariantCultureIgnoreCase))
                path = path[4..];

            return path;
        }
    }
    
    
    public static class ScriptableObjectExtensions
    {
        /// <summary>
        /// Checks for <b>UObject.InstanceID</b>.
        /// </summary>
        /// <returns>
        /// Returns value indicating whether instanceID is Negative.<br/>
        ///Atlyss uses NEGATIVE IDs for dynamically generated IDs in runtime, such as LootBeams.
        /// </returns>
        public static bool IsIDNegative(this ScriptableObject scriptableObject)
        {
            // The "!= null" test catches real null references, and the implicit bool test catches
            // destroyed objects. Both return false rather than throwing.
            return scriptableObject != null && scriptableObject ? scriptableObject.GetInstanceID() < 0 : false;
        }

        public static bool IsIDNegative(this ScriptableObject scriptableObject, out int instanceID)
        {
            if (scriptableObject == null || !scriptableObject)
            {
                // Callers must not read the ID when this returns false; it is 0 both for null and
                // for destroyed objects.
                instanceID = 0;
                return false;
            }

            instanceID = scriptableObject.GetInstanceID();
            return instanceID < 0;
        }
    }
    
    
    public static class UnityEngineObjectExtensions
    {
        /// <summary>
        /// Turns a destroyed Unity object into a real null, so that ?. and ?? behave as expected on
        /// the result.
        /// </summary>
        public static T L<T>(this T obj) where T : UObject
        {
            return obj ? obj : null;
        }

        /// <summary>
        /// Drops null or destroyed entries and repeats of the same object (same-named objects are
        /// kept). The result is an array, taken when this is called.
        /// </summary>
        public static T[] Condense<T>(this IEnumerable<T> src) where T : UObject
        {
            return src.Where(obj => obj).Distinct().ToArray();
        }

        public static bool TryFindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive, 
        [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out T foundObject) where T : UObject
        {
            foundObject = UObject.FindAnyObjectByType<T>(findObjectsInactive);
            // This uses Unity's overloaded "!=", so a destroyed object also counts as not found.
            return foundObject != null;
        }
    }
}
