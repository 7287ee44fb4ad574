using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Logging;
using Homebrewery.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Homebrewery.Tests;

/// <summary>The program, started once for all tests the way the example starts it, in a fresh game folder.</summary>
public sealed class GameFixture : ILogListener
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), $"homebrewery-tests-{Environment.ProcessId}");
    public readonly List<LogEventArgs> Log = new();
    /// <summary>How many log lines the start wrote.</summary>
    public readonly int StartLogCount;

    public GameFixture()
    {
        if (Directory.Exists(Root)) Directory.Delete(Root, true);
        TestPacks.WriteAll(Root);
        BepInEx.Logging.Logger.Listeners.Add(this);
        GameLauncher.Start(Root);
        lock (Log) StartLogCount = Log.Count;
    }

    public void LogEvent(object sender, LogEventArgs eventArgs) { lock (Log) Log.Add(eventArgs); }

    /// <summary>The plugin's log lines of at least the given severity (of the start only, when asked).</summary>
    public string[] Lines(LogLevel atLeast = LogLevel.All, bool startOnly = false)
    {
        lock (Log) return Log.Take(startOnly ? StartLogCount : Log.Count).Where(e => e.Source.SourceName == "Homebrewery" && (e.Level & atLeast) != 0).Select(e => e.Data?.ToString() ?? "").ToArray();
    }

    /// <summary>Types a chat line and gives back what the chat and the log gained meanwhile.</summary>
    public string Type(string line)
    {
        int chat = ChatBehaviour._messageLog.Count, log = Log.Count;
        GameLauncher.Type(line);
        string[] logged;
        lock (Log) logged = Log.Skip(log).Select(e => e.Data?.ToString() ?? "").ToArray();
        return string.Join("\n", ChatBehaviour._messageLog.Skip(chat).Concat(logged));
    }
}

[CollectionDefinition("Game")]
public sealed class GameCollection : ICollectionFixture<GameFixture> { }
