// Stand-in for the Unity engine's runtime services: Application (paths and version from settings,
// Quit with wantsToQuit), Debug (to standard error), PlayerPrefs (kept in a file), Screen and the
// inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Dutch = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Russian = 30,
        Unknown = 42
    }

    public static class Application
    {
        private static readonly List<Func<bool>> QuitHandlers = new List<Func<bool>>();

        private static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        private static string Folder(string setting, string fallback)
        {
            var path = Setting(setting, fallback).TrimEnd('/');
            Directory.CreateDirectory(path);
            return path;
        }

        private static string Home => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public static string persistentDataPath => Folder("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Home, ".tiptoi-app", "data"));
        public static string temporaryCachePath => Folder("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Home, ".tiptoi-app", "cache"));
        public static string streamingAssetsPath => Setting("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets")).TrimEnd('/');
        public static string dataPath => Setting("UNITY_DATA_PATH", AppContext.BaseDirectory.TrimEnd('/'));
        public static string version => Setting("UNITY_APP_VERSION", "1.0.0");
        public static string productName => "tiptoi-app";
        /// <summary>
        /// The platform is fixed, and isEditor is always false, whatever system runs the code;
        /// Unity reports the real player or editor platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.OSXPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;

        /// <summary>
        /// The language comes from the UNITY_SYSTEM_LANGUAGE setting, German when unset and Unknown
        /// when the text names no member of this enum; Unity reads the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Setting("UNITY_SYSTEM_LANGUAGE", "German"), out SystemLanguage l) ? l : SystemLanguage.Unknown;

        /// <summary>Links are not opened: a renderer and browser are not rebuilt, so the call is logged.</summary>
        public static void OpenURL(string url) => Console.Error.WriteLine($"[OpenURL] {url}");

        public static event Func<bool> wantsToQuit
        {
            add => QuitHandlers.Add(value);
            remove => QuitHandlers.Remove(value);
        }

        public static event Action quitting;

        public static void Quit()
        {
            foreach (var handler in QuitHandlers.ToList())
            {
                if (!handler()) return;
            }
            quitting?.Invoke();
            Engine.Quit();
        }

        internal static void ResetQuitHandlers() => QuitHandlers.Clear();
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        LogType filterLogType { get; set; }
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private sealed class Logger : ILogger
        {
            public LogType filterLogType { get; set; } = LogType.Log;
            public bool logEnabled { get; set; } = true;
        }

        public static ILogger unityLogger { get; } = new Logger();
        public static bool isDebugBuild => true;

        /// <summary>Setting UNITY_LOG_ALL shows every message whatever the filter.</summary>
        private static void Write(LogType type, object message)
        {
            if (!unityLogger.logEnabled) return;
            var all = Environment.GetEnvironmentVariable("UNITY_LOG_ALL") == "1";
            var shown = type == LogType.Exception || type <= unityLogger.filterLogType || all;
            if (shown) Console.Error.WriteLine($"[{type}] {message}");
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void Assert(bool condition, object message = null) { if (!condition) Write(LogType.Assert, message); }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (_values == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        /// <summary>
        /// Every set writes the whole file at once; Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            if (_values == null) return;
            File.WriteAllText(_loadedFrom, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    /// <summary>A window of a fixed size from settings: nothing is drawn.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = int.TryParse(Environment.GetEnvironmentVariable("UNITY_SCREEN_WIDTH"), out var w) ? w : 1280;
        public static int height { get; private set; } = int.TryParse(Environment.GetEnvironmentVariable("UNITY_SCREEN_HEIGHT"), out var h) ? h : 800;
        /// <summary>
        /// The dpi is fixed at 96 and currentResolution always reports 1920 by 1080 at 60 Hz, while
        /// Unity reports the real display.
        /// </summary>
        public static float dpi => 96;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            fullScreen = mode != FullScreenMode.Windowed;
        }

        public static void SetResolution(int w, int h, bool full) => SetResolution(w, h, full ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TextAreaAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
