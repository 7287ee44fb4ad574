// Stand-in for UnityEngine.Time, Application, Debug and ScriptableObject (CoreModule).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static double timeAsDouble => time;
        public static float deltaTime { get; private set; } = EngineHost.DefaultDeltaTime;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; } = EngineHost.DefaultDeltaTime;
        /// <summary>
        /// Always equal to deltaTime here, while Unity returns a smoothed average of recent frame
        /// times.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Follows time here, while Unity gives the time at which the latest FixedUpdate started.
        /// </summary>
        public static float fixedTime => time;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Follows time and is never reset here, while Unity restarts it from zero when a scene is
        /// loaded.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        /// <summary>Game time since the start: it moves with the frames, as the engine's clock does.</summary>
        public static float realtimeSinceStartup { get; private set; }
        public static double realtimeSinceStartupAsDouble => realtimeSinceStartup;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // Not capped by maximumDeltaTime here, while Unity limits deltaTime to that value. For
            // example, Advance(1f) with timeScale 1 gives deltaTime 1 rather than 0.333.
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
            // Grows only by the dt passed to Advance, so it stands still between frames. Unity
            // reads the real clock, which also runs during long frames and while paused.
            realtimeSinceStartup += dt;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum StackTraceLogType { None, ScriptOnly, Full }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum ApplicationMemoryUsage { Unknown, Low, Medium, High, Critical }
    public readonly struct ApplicationMemoryUsageChange
    {
        public ApplicationMemoryUsage memoryUsage { get; }
        public ApplicationMemoryUsageChange(ApplicationMemoryUsage usage) { memoryUsage = usage; }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void MemoryUsageChangedCallback(in ApplicationMemoryUsageChange usage);

        private static readonly Dictionary<LogType, StackTraceLogType> _stackTraceTypes = new();
        private static string _root = Path.Combine(Path.GetTempPath(), "UnityGame");

        public static string version { get; set; } = "102026.a1";
        public static string unityVersion => "6000.0.0f1";
        public static string productName { get; set; } = "ATLYSS";
        public static string companyName { get; set; } = "";
        public static string identifier => "";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever system runs it; Unity reports the real
        /// platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>The game's folder: the host sets it; dataPath and persistentDataPath lie under it.</summary>
        public static string gameRoot { get => _root; set => _root = value; }
        public static string dataPath => Path.Combine(_root, "Game_Data");
        /// <summary>
        /// Lies under gameRoot in this stub. Unity builds the path from the OS user folder, the
        /// company name and the product name.
        /// </summary>
        public static string persistentDataPath => Path.Combine(_root, "persistent");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "UnityGameCache");

        /// <summary>The addresses OpenURL was asked to open, in order.</summary>
        public static readonly List<string> openedUrls = new();

        public static event LogCallback? logMessageReceived;
        public static event LogCallback? logMessageReceivedThreaded;
        public static event MemoryUsageChangedCallback? memoryUsageChanged;
        public static event Action? quitting;
        public static event Action<bool>? focusChanged;

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) => _stackTraceTypes[logType] = stackTraceType;
        public static StackTraceLogType GetStackTraceLogType(LogType logType)
            => _stackTraceTypes.TryGetValue(logType, out var t) ? t : StackTraceLogType.ScriptOnly;

        /// <summary>
        /// Only records and prints the address in this stub; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Console.WriteLine($"[Application] OpenURL: {url}");
        }
        public static void Quit() => Quit(0);
        /// <summary>
        /// Ignores exitCode and only raises quitting, so the process keeps running. Unity shuts the
        /// player down with that code.
        /// </summary>
        public static void Quit(int exitCode) => quitting?.Invoke();

        /// <summary>Raises memoryUsageChanged, as the device does when memory runs low.</summary>
        public static void ReportMemoryUsage(ApplicationMemoryUsage usage) => memoryUsageChanged?.Invoke(new ApplicationMemoryUsageChange(usage));

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public enum SystemLanguage { English = 10, Unknown = 42 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object? context, string format, params object[] args);
        void LogException(Exception exception, Object? context);
    }

    public static class Debug
    {
        private static readonly object _lock = new();
        public static bool isDebugBuild => false;

        private static void Write(LogType type, object? message)
        {
            string text = message?.ToString() ?? "Null";
            lock (_lock)
            {
                TextWriter w = type is LogType.Error or LogType.Exception or LogType.Assert ? Console.Error : Console.Out;
                w.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
            }
            // Passes an empty stack trace to the log callbacks, and the types set with
            // SetStackTraceLogType are never consulted. Unity fills the trace according to those
            // settings.
            Application.RaiseLog(text, "", type);
        }

        public static void Log(object? message) => Write(LogType.Log, message);
        public static void Log(object? message, Object? context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object? message) => Write(LogType.Warning, message);
        public static void LogWarning(object? message, Object? context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object? message) => Write(LogType.Error, message);
        public static void LogError(object? message, Object? context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object? context) => Write(LogType.Exception, exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object? message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    public class ScriptableObject : Object
    {
        /// <summary>Every live ScriptableObject, for FindObjectsOfType.</summary>
        internal static readonly List<ScriptableObject> _all = new();

        public ScriptableObject() { lock (_all) _all.Add(this); }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type? t = asm.GetType(className);
                if (t != null) return CreateInstance(t);
            }
            throw new ArgumentException($"Instance of {className} couldn't be created because there is no script with that name.");
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, nonPublic: true)!;
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }

        internal override Object CloneAsset()
        {
            Object copy = base.CloneAsset();
            lock (_all) _all.Add((ScriptableObject)copy);
            return copy;
        }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            lock (_all) _all.Remove(this);
        }
    }
}
