// Stand-in for BepInEx's plugin side: BaseUnityPlugin, PluginInfo, the plugin attributes, Paths and Utility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version? Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = System.Version.TryParse(Version, out Version? v) ? v : null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; } = null!;
        public IEnumerable<BepInDependency> Dependencies { get; internal set; } = Array.Empty<BepInDependency>();
        /// <summary>The path of the plugin's DLL.</summary>
        public string Location { get; internal set; } = "";
        public BaseUnityPlugin? Instance { get; internal set; }
        internal Type Type = null!;

        internal static PluginInfo? From(Type type, string location)
        {
            BepInPlugin? metadata = type.GetCustomAttribute<BepInPlugin>();
            if (metadata == null) return null;
            return new PluginInfo
            {
                Metadata = metadata,
                Dependencies = type.GetCustomAttributes<BepInDependency>().ToArray(),
                Location = location,
                Type = type,
            };
        }

        public override string ToString() => $"{Metadata.Name} {Metadata.Version}";
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        /// <summary>Info, Logger and Config are set here, so a derived constructor can already read them.</summary>
        protected BaseUnityPlugin()
        {
            PluginInfo? info = Chainloader._constructing;
            Chainloader._constructing = null;
            Info = info ?? PluginInfo.From(GetType(), GetType().Assembly.Location)
                ?? throw new InvalidOperationException($"{GetType()} has no BepInPlugin attribute");
            Info.Instance = this;
            // This log source is only created here. In BepInEx, Logger.CreateLogSource builds it
            // and also adds it to Logger.Sources.
            Logger = new ManualLogSource(Info.Metadata.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, Info.Metadata.GUID + ".cfg"), false, Info.Metadata);
        }
    }

    /// <summary>The folders BepInEx works in, all under the game folder the host chooses.</summary>
    public static class Paths
    {
        public static string GameRootPath { get; private set; } = "";
        public static string BepInExRootPath { get; private set; } = "";
        public static string ConfigPath { get; private set; } = "";
        public static string PluginPath { get; private set; } = "";

        static Paths() => SetRoot(Application.gameRoot);

        internal static void SetRoot(string gameRootPath)
        {
            GameRootPath = Path.GetFullPath(gameRootPath);
            BepInExRootPath = Path.Combine(GameRootPath, "BepInEx");
            ConfigPath = Path.Combine(BepInExRootPath, "config");
            PluginPath = Path.Combine(BepInExRootPath, "plugins");
        }
    }

    public static class Utility
    {
        public static bool IsNullOrWhiteSpace(this string? self) => string.IsNullOrWhiteSpace(self);
    }
}
