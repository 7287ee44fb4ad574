// Stand-in for UnityEngine.Resources (CoreModule): Load, LoadAll and UnloadAsset answer from assets registered by path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly List<(string path, Object asset)> _assets = new();

        /// <summary>Registers an asset under a path, as if it were built into the game's Resources.</summary>
        public static void Register(string path, Object asset)
        {
            asset.MarkAsAsset();
            _assets.Add((Normalise(path), asset));
        }

        private static string Normalise(string path) => path.Replace('\\', '/').Trim('/').ToLowerInvariant();

        public static T? Load<T>(string path) where T : Object => (T?)Load(path, typeof(T));
        public static Object? Load(string path) => Load(path, typeof(Object));
        public static Object? Load(string path, Type systemTypeInstance)
        {
            string key = Normalise(path);
            foreach ((string p, Object a) in _assets)
                if (p == key && systemTypeInstance.IsInstanceOfType(a) && a) return a;
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        /// <summary>Every asset of the type at the path or in the folder it names, and in its sub-folders.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string key = Normalise(path);
            return _assets
                .Where(e => (key.Length == 0 || e.path == key || e.path.StartsWith(key + "/")) && systemTypeInstance.IsInstanceOfType(e.asset) && e.asset)
                .Select(e => e.asset).ToArray();
        }

        public static T? GetBuiltinResource<T>(string path) where T : Object => Load<T>(path);

        /// <summary>Unloads an asset's data; the registry keeps it, so the next Load gives it again.</summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
