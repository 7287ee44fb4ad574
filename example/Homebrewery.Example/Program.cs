// The host's part, done here in place of BepInEx and Unity inside the game: it lays out a game
// folder with the plugin installed, runs BepInEx's chainloader, runs Unity frames and the game's
// start-up, spawns the local player, and hands each typed line to the game's chat.
using System;
using System.IO;
using System.Threading;
using BepInEx.Bootstrap;
using UnityEngine;

namespace Homebrewery.Example;

public static class GameLauncher
{
    public const string DefaultGameFolder = "game";
    /// <summary>The plugin's folder under BepInEx/plugins, as its installer names it.</summary>
    public const string PluginFolder = "Galrenex232-Homebrewery";

    /// <summary>The installed plugins: the folder under BepInEx/plugins and what goes into it.</summary>
    private static readonly (string folder, string[] files)[] _plugins =
    [
        (PluginFolder, ["Homebrewery.dll", "Internal", "HomebreweryFiles"]),
        ("CodeTalker", ["CodeTalker.dll"]),
        ("AtlyssCommandLib", ["AtlyssCommandLib.dll"]),
        ("AtlyssGLTF", ["AtlyssGLTF.dll"]),
    ];

    /// <summary>Installs the plugins into the game folder, leaving what a user put there alone.</summary>
    public static void LayOut(string root)
    {
        string plugins = Path.Combine(root, "BepInEx", "plugins");
        Directory.CreateDirectory(Path.Combine(root, "BepInEx", "config"));
        foreach ((string folder, string[] files) in _plugins)
            foreach (string file in files)
                Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(plugins, folder, file));
    }

    private static void Copy(string from, string to)
    {
        if (File.Exists(from))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(to)!);
            File.Copy(from, to, true);
            return;
        }
        if (!Directory.Exists(from)) return;
        foreach (string file in Directory.EnumerateFiles(from, "*", SearchOption.AllDirectories))
            Copy(file, Path.Combine(to, Path.GetRelativePath(from, file)));
    }

    /// <summary>Starts the game with the plugin: BepInEx loads it, the game starts, the local player spawns.</summary>
    public static void Start(string gameFolder)
    {
        string root = Path.GetFullPath(gameFolder);
        LayOut(root);
        Application.gameRoot = root;
        Chainloader.Initialize(root);
        EngineHost.Invoke(GameHost.RegisterAssets);
        Chainloader.Start();
        RealTimeFrames(60);
        EngineHost.Invoke(GameHost.Boot);
        RealTimeFrames(60);
        EngineHost.Invoke(() => GameHost.EnterGame());
        RealTimeFrames(60);
    }

    /// <summary>Frames at the game's pace, 60 a second, so files read in the background meanwhile are in when the game goes on.</summary>
    private static void RealTimeFrames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.RunFrame();
            Thread.Sleep(16);
        }
    }

    /// <summary>A line typed into the chat and sent, then some frames.</summary>
    public static void Type(string line)
    {
        EngineHost.Invoke(() => GameHost.SendChat(line));
        Frames(10);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.RunFrame();
    }

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : DefaultGameFolder);
        string? line;
        while ((line = Console.ReadLine()) != null) Type(line);
    }
}
