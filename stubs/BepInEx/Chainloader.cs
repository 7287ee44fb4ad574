// Stand-in for BepInEx.Bootstrap.Chainloader: finds the plugins under BepInEx/plugins, orders them by dependency and starts them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>The plugin being constructed on this thread; BaseUnityPlugin's constructor takes it.</summary>
        [ThreadStatic] internal static PluginInfo? _constructing;

        private static readonly Dictionary<string, string> _pluginDlls = new(StringComparer.OrdinalIgnoreCase);
        private static readonly ManualLogSource _log = Logging.Logger.Internal;

        /// <summary>The started plugins, keyed by GUID.</summary>
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();

        /// <summary>The persistent GameObject the plugins are added to.</summary>
        public static GameObject? ManagerObject { get; private set; }

        static Chainloader()
        {
            // Assemblies the plugins reference are looked up among the DLLs under the plugins folder.
            AppDomain.CurrentDomain.AssemblyResolve += (_, args) =>
                _pluginDlls.TryGetValue(new AssemblyName(args.Name).Name ?? "", out string? path) ? Assembly.LoadFrom(path) : null;
        }

        /// <summary>Points Paths at the given game folder and forgets the plugins of an earlier start.</summary>
        public static void Initialize(string gameRootPath)
        {
            Paths.SetRoot(gameRootPath);
            PluginInfos.Clear();
            if (ManagerObject != null) UnityEngine.Object.DestroyImmediate(ManagerObject);
            ManagerObject = null;
        }

        /// <summary>Loads every plugin DLL under PluginPath and starts its plugins, dependencies first.</summary>
        public static void Start() => EngineHost.Invoke(StartPlugins);

        private static void StartPlugins()
        {
            var found = new Dictionary<string, PluginInfo>();
            Directory.CreateDirectory(Paths.PluginPath);
            foreach (string dll in Directory.EnumerateFiles(Paths.PluginPath, "*.dll", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
            {
                AssemblyName name;
                try { name = AssemblyName.GetAssemblyName(dll); }
                catch (BadImageFormatException) { continue; }
                _pluginDlls.TryAdd(name.Name!, dll);
                foreach (Type type in PluginTypes(LoadOnce(name, dll)))
                {
                    PluginInfo? info = PluginInfo.From(type, dll);
                    if (info == null) continue;
                    if (!found.TryAdd(info.Metadata.GUID, info))
                        _log.LogWarning($"Skipping [{info}] because a plugin with GUID {info.Metadata.GUID} was already found");
                }
            }
            _log.LogInfo($"{found.Count} plugin{(found.Count == 1 ? "" : "s")} to load");

            ManagerObject ??= new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
            foreach (PluginInfo info in Order(found))
            {
                string[] missing = info.Dependencies
                    .Where(d => d.Flags.HasFlag(BepInDependency.DependencyFlags.HardDependency) && !PluginInfos.ContainsKey(d.DependencyGUID))
                    .Select(d => d.DependencyGUID).ToArray();
                if (missing.Length > 0)
                {
                    _log.LogError($"Could not load [{info}] because it has missing dependencies: {string.Join(", ", missing)}");
                    continue;
                }
                _log.LogInfo($"Loading [{info}]");
                PluginInfos[info.Metadata.GUID] = info;
                _constructing = info;
                try { ManagerObject.AddComponent(info.Type); }
                catch (Exception e)
                {
                    PluginInfos.Remove(info.Metadata.GUID);
                    _log.LogError($"Error loading [{info}]: {(e as TargetInvocationException)?.InnerException ?? e}");
                }
                finally { _constructing = null; }
            }
            _log.LogMessage("Chainloader startup complete");
        }

        /// <summary>An assembly already loaded or resolvable by name is used as it is; a plugin assembly is loaded once per process.</summary>
        private static Assembly LoadOnce(AssemblyName name, string path)
        {
            Assembly? loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name);
            if (loaded != null) return loaded;
            try { return Assembly.Load(name); }
            catch (IOException) { return Assembly.LoadFrom(path); }
        }

        private static IEnumerable<Type> PluginTypes(Assembly assembly)
        {
            Type?[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }
            return types.Where(t => t != null && t.IsClass && !t.IsAbstract && typeof(BaseUnityPlugin).IsAssignableFrom(t))!;
        }

        /// <summary>By GUID, each plugin after the found plugins it depends on (in a cycle the hard dependency check fails).</summary>
        private static List<PluginInfo> Order(Dictionary<string, PluginInfo> found)
        {
            var ordered = new List<PluginInfo>();
            var seen = new HashSet<string>();
            void Visit(PluginInfo info)
            {
                if (!seen.Add(info.Metadata.GUID)) return;
                foreach (BepInDependency dependency in info.Dependencies)
                    if (found.TryGetValue(dependency.DependencyGUID, out PluginInfo? dep)) Visit(dep);
                ordered.Add(info);
            }
            foreach (PluginInfo info in found.Values.OrderBy(i => i.Metadata.GUID, StringComparer.Ordinal)) Visit(info);
            return ordered;
        }
    }
}
