// Stand-in for Unity's input, time, screen, application, preferences and log (Unity is not
// rebuilt): they read what the host (Host) sets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Tab, Return, Escape, Space, W, KeypadEnter, UpArrow, DownArrow, Home, End, PageUp, PageDown,
        RightShift, LeftShift, LeftAlt
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => !Host.inputReset && Host.keys.Contains(key);
        public static bool GetKey(string name) => GetKey(Host.Key(name));
        public static bool GetKeyDown(KeyCode key) => GetKey(key) && !Host.lastKeys.Contains(key);
        public static bool GetKeyDown(string name) => GetKeyDown(Host.Key(name));
        public static bool GetKeyUp(KeyCode key) => !Host.inputReset && !Host.keys.Contains(key) && Host.lastKeys.Contains(key);
        public static bool GetKeyUp(string name) => GetKeyUp(Host.Key(name));

        public static bool anyKey => !Host.inputReset && (Host.keys.Count > 0 || Host.mouseButtons.Any(b => b));
        public static bool anyKeyDown => Host.keys.Any(GetKeyDown) || Enumerable.Range(0, Host.mouseButtons.Length).Any(GetMouseButtonDown);

        public static bool GetMouseButton(int button) => !Host.inputReset && Host.mouseButtons[button];
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !Host.lastMouseButtons[button];
        public static bool GetMouseButtonUp(int button) => !Host.inputReset && !Host.mouseButtons[button] && Host.lastMouseButtons[button];

        public static Vector3 mousePosition => Host.mousePosition;

        /// <summary>
        /// Only the scroll wheel is read here, and other names give 0; Unity reads its other axes
        /// and throws for a name it does not know.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" && !Host.inputReset ? Host.scrollWheel : 0;

        public static int touchCount => Host.touches.Length;
        public static Touch[] touches => Host.touches;
        public static Touch GetTouch(int index) => Host.touches[index];

        // No key or button counts as down for the rest of the frame.
        public static void ResetInputAxes() => Host.inputReset = true;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Settable here, and a sixtieth of a second unless set, unlike Unity's read-only value
        /// measured each frame.
        /// </summary>
        public static float deltaTime { get; set; } = 1 / 60f;
        public static float timeScale = 1;
    }

    public static class Screen
    {
        public static int width => Host.width;
        public static int height => Host.height;
        public static float dpi => Host.dpi;
        public static bool fullScreen => Host.fullScreen;
        public static Resolution currentResolution => new Resolution { width = Host.width, height = Host.height };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once here; Unity applies a new resolution only when the current
            // frame ends.
            Host.width = width;
            Host.height = height;
            Host.fullScreen = fullscreen;
        }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public enum SystemLanguage { Chinese, Dutch, English, French, German, Italian, Japanese, Polish, Portuguese, Russian, Spanish, Unknown }

    public static class Application
    {
        public static RuntimePlatform platform => Host.platform;
        /// <summary>
        /// Fixed here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0";
        public static string unityVersion => "stand-in";
        public static int targetFrameRate = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                if (Host.language.HasValue)
                    return Host.language.Value;
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && culture.Parent != culture)
                    culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // A fixed folder name; Unity builds this path from the company and product names.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity-standin");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Host.openedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>
        /// Only sets a flag; Unity also writes PlayerPrefs to disk on quit, which here happens only
        /// through Save.
        /// </summary>
        public static void Quit() => Host.quit = true;
    }

    // Kept as key=value lines in prefs.txt under persistentDataPath; of two lines with one key, the
    // last counts.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FileName => Path.Combine(Application.persistentDataPath, "prefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                        foreach (string line in File.ReadAllLines(FileName).Where(l => l.Contains('=')))
                            values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                return values;
            }
        }

        internal static void Reload() => values = null;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();

        public static void Save() => File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));
    }

    // The log goes to the console's error stream, which leaves standard output to the host program.
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        // Pauses the editor; a player goes on.
        public static void Break()
        {
        }
    }
}
