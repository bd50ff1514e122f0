// Stand-in for UnityEngine (Unity engine core): Time, Input, Application, Screen, SystemInfo, PlayerPrefs, Debug and
// RenderSettings, written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static float _fixedTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        internal static int frameCount { get; private set; }
        internal const float fixedDeltaTime = 0.02f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Clear()
        {
            time = deltaTime = unscaledDeltaTime = _fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    // Input of the current frame comes from the Host's queue: one queued state per frame.
    public static class Input
    {
        private sealed class FrameInput
        {
            public bool MouseDown;
            public bool MouseUp;
            public KeyCode KeyDown;
            public KeyCode KeyUp;
        }

        private static readonly Queue<FrameInput> _queue = new Queue<FrameInput>();
        private static FrameInput _current = new FrameInput();

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Only button 0 is ever pressed in this stub; Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && _current.MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _current.MouseUp; }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && _current.KeyDown == key; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && _current.KeyUp == key; }

        internal static void Queue(bool tap, KeyCode key)
        {
            _queue.Enqueue(new FrameInput { MouseDown = tap, KeyDown = key });
            _queue.Enqueue(new FrameInput { MouseUp = tap, KeyUp = key });
        }

        // The stand-in's own: a device overlay (a playing ad) takes the key from this frame; true when it is released.
        internal static bool TakeKey(KeyCode key)
        {
            if (_current.KeyDown == key)
            {
                _current.KeyDown = KeyCode.None;
            }
            if (_current.KeyUp != key)
            {
                return false;
            }
            _current.KeyUp = KeyCode.None;
            return true;
        }

        internal static void NextFrame()
        {
            _current = _queue.Count > 0 ? _queue.Dequeue() : new FrameInput();
        }

        internal static void Clear()
        {
            _queue.Clear();
            _current = new FrameInput();
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        Arabic, Chinese, Czech, Danish, Dutch, English, Finnish, French, German, Greek, Hebrew, Hungarian, Indonesian,
        Italian, Japanese, Korean, Norwegian, Polish, Portuguese, Romanian, Russian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        internal static string _persistentDataPath = Path.GetFullPath("save");
        internal static string _streamingAssetsPath = Path.GetFullPath("StreamingAssets");
        internal static string _dataPath = Path.GetFullPath(".");

        public static string persistentDataPath { get { return _persistentDataPath; } }
        public static string streamingAssetsPath { get { return _streamingAssetsPath; } }
        public static string dataPath { get { return _dataPath; } }
        /// <summary>
        /// Fixed to Android in this stub, whereas Unity reports the platform the player actually
        /// runs on; systemLanguage below is likewise fixed to English.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// Only posts a notice; Unity opens the address in the device's browser, and its Quit ends
        /// the player.
        /// </summary>
        public static void OpenURL(string url) { Host.Notice("Application.OpenURL: " + url); }
        public static void Quit() { Host.Notice("Application.Quit"); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen, unlike Unity, which reports the current size of the display
        /// or window.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return "Stand-in Device"; } }
        public static string deviceModel { get { return "StandIn Phone"; } }
    }

    // Integer keys kept in a file in persistentDataPath ("key<TAB>value" lines); every change is written through.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            int tab = line.LastIndexOf('\t');
                            if (tab > 0)
                            {
                                _values[line.Substring(0, tab)] = line.Substring(tab + 1);
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            int result;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out result) ? result : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                sb.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        internal static void Unload() { _values = null; }

        /// <summary>
        /// Writes the whole file on every change, whereas Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        private static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Notice(Text(message)); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Host.Notice("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Host.Notice("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Host.Notice("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        private static string Text(object message) { return message != null ? message.ToString() : "Null"; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }
}
