// Stand-in for BepInEx.Logging: log levels, ManualLogSource and the listeners it writes to.
using System;
using System.Collections.Generic;

namespace BepInEx.Logging
{
    [Flags]
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32, All = 63 }

    public interface ILogSource
    {
        string SourceName { get; }
    }

    public interface ILogListener
    {
        void LogEvent(object sender, LogEventArgs eventArgs);
    }

    public class LogEventArgs : EventArgs
    {
        public object Data { get; }
        public LogLevel Level { get; }
        public ILogSource Source { get; }

        public LogEventArgs(object data, LogLevel level, ILogSource source) { Data = data; Level = level; Source = source; }

        /// <summary>
        /// No padding is applied here, unlike BepInEx, which pads the level to 7 characters and the
        /// source name to 10.
        /// </summary>
        public override string ToString() => $"[{Level}:{Source.SourceName}] {Data}";
    }

    /// <summary>Prints every event to the console as "[Level:Source] text".</summary>
    public class ConsoleLogListener : ILogListener
    {
        public void LogEvent(object sender, LogEventArgs eventArgs) => Console.WriteLine(eventArgs.ToString());
    }

    public static class Logger
    {
        /// <summary>Every listener receives every event; the console listener is there from the start.</summary>
        public static ICollection<ILogListener> Listeners { get; } = new List<ILogListener> { new ConsoleLogListener() };

        internal static readonly ManualLogSource Internal = new("BepInEx");

        internal static void Dispatch(object sender, LogEventArgs e)
        {
            ILogListener[] listeners;
            lock (Listeners)
            {
                listeners = new ILogListener[Listeners.Count];
                Listeners.CopyTo(listeners, 0);
            }
            foreach (ILogListener listener in listeners)
                listener.LogEvent(sender, e);
        }
    }

    public class ManualLogSource : ILogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) { SourceName = sourceName; }

        public void Log(LogLevel level, object data) => Logger.Dispatch(this, new LogEventArgs(data, level, this));
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogMessage(object data) => Log(LogLevel.Message, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
    }
}
