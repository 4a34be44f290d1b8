// Stand-in for Unity's value types and static services (UnityEngine): vectors, colours, Mathf,
// Random, Time, Input, Screen, Application, PlayerPrefs, Debug, and the device calls Handheld and
// ScreenCapture, which only log or write a blank image.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0);
        public static Vector3 down => new Vector3(0, -1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static void InitState(int seed) => _random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// Here max is never returned, as NextDouble stays below 1, unlike Unity, whose float Range
        /// can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
    }

    public static class Time
    {
        internal static double clock, realClock;
        public static float timeScale = 1;
        public static float deltaTime;
    }

    public enum KeyCode { None, Escape }

    /// <summary>The host sets a key or a mouse press/release for the next frame; Engine clears it after that frame.</summary>
    public static class Input
    {
        static KeyCode _key;
        static bool _down, _up;
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => _key == key;
        /// <summary>
        /// The button number is ignored, so any button reads as pressed, unlike Unity, which tracks
        /// buttons 0, 1 and 2 apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => _down;
        public static bool GetMouseButtonUp(int button) => _up;
        public static void SetKeyDown(KeyCode key) => _key = key;

        public static void SetMouse(bool down, Vector3 position)
        {
            _down = down;
            _up = !down;
            mousePosition = position;
        }

        internal static void Clear()
        {
            _key = KeyCode.None;
            _down = _up = false;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size that code may assign, unlike Unity, whose read-only width and height report
        /// the device's screen.
        /// </summary>
        public static int width = 600, height = 1000;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string identifier = "com.example.horrorcity";
        /// <summary>
        /// Always false here, whereas in Unity it is true when running inside the editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>A setting here: the host and the tests point it at a folder of their own.</summary>
        public static string persistentDataPath = "";
        /// <summary>Set by Quit; the host ends when it sees it.</summary>
        public static bool quit;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quit = true;
        }
    }

    /// <summary>Kept in PlayerPrefs.json in persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _prefs;
        static string _file;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_file != file)
                {
                    _file = file;
                    _prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return _prefs;
            }
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(_file, JsonSerializer.Serialize(_prefs));
        }

        internal static void Reload() => _file = null;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key) => Prefs.TryGetValue(key, out string value) ? value : "";
        /// <summary>
        /// Values are kept as text, so a key saved with SetString("7") reads back as 7 here, unlike
        /// Unity, which keeps each key's type and gives 0 for a string key.
        /// </summary>
        public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;
        public static float GetFloat(string key) => float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    /// <summary>No device here: a vibration is a log line.</summary>
    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    /// <summary>No renderer here: the screenshot is a blank 1x1 PNG written into persistentDataPath.</summary>
    public static class ScreenCapture
    {
        /// <summary>The image lands a tenth of a second later, as a device writes it in the background.</summary>
        public static void CaptureScreenshot(string filename) => WriteAt(filename, Time.realClock + 0.1);

        static void WriteAt(string filename, double due) => Engine.callbacks.Add(() =>
        {
            if (Time.realClock < due - 1e-6)
            {
                WriteAt(filename, due);
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename),
                Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
        });
    }
}
