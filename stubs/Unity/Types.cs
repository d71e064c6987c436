// Stand-in for Unity's value types and static services (UnityEngine): not Unity. Only what the reader app's scripts call.
// Screen, persistentDataPath and the device id come from Settings (Player.cs); PlayerPrefs are kept in a file there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object o) => o is Vector2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct Quaternion
    {
        public float z;
        /// <summary>
        /// Keeps only the z angle in this stub, unlike Unity, which builds a full rotation from all
        /// three angles.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static int RoundToInt(float f) => (int)Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Time
    {
        /// <summary>
        /// Always 0.02 seconds here, unlike Unity, where it is the measured duration of the last
        /// frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Counts simulated frames at 0.02 seconds each, unlike Unity, which reports real time
        /// elapsed since startup.
        /// </summary>
        public static float realtimeSinceStartup => Player.frame * 0.02f;
    }

    public static class Screen
    {
        public static int width => Settings.ScreenWidth;
        public static int height => Settings.ScreenHeight;
    }

    public static class Application
    {
        public static string persistentDataPath => Settings.DataPath;
        public static bool isEditor => false;
        public static int targetFrameRate;
        /// <summary>
        /// Only sets Player.quit and prints a line here, whereas Unity's Quit closes the running
        /// application.
        /// </summary>
        public static void Quit() { Player.quit = true; Console.WriteLine("Application.Quit"); }
        /// <summary>
        /// Prints the URL instead of opening it, as Unity does, with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine(url);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Settings.DeviceId;
        public static string deviceModel => "Stand-in device";
        public static string deviceType => "Handheld";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        /// <summary>
        /// Unloads nothing here, whereas Unity's version frees unreferenced assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class TouchScreenKeyboard
    {
        public static bool visible => false;
    }

    // Stored as lines "type<TAB>key<TAB>value" (tabs and newlines escaped) in a file in persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, (char type, string value)> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Settings.DataPath, "PlayerPrefs.txt");

        static Dictionary<string, (char type, string value)> Prefs
        {
            get
            {
                if (prefs != null && loadedFrom == FilePath) return prefs;
                loadedFrom = FilePath;
                prefs = new Dictionary<string, (char, string)>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length == 3) prefs[Unescape(p[1])] = (p[0][0], Unescape(p[2]));
                    }
                return prefs;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value switch { "t" => "\t", "n" => "\n", "r" => "\r", var c => c });

        static void Set(string key, char type, string value)
        {
            Prefs[key] = (type, value);
            Directory.CreateDirectory(Settings.DataPath);
            // Every set rewrites the whole file at once, unlike Unity, which keeps changes in
            // memory until PlayerPrefs.Save or application exit.
            File.WriteAllLines(FilePath, prefs.Select(p => p.Value.type + "\t" + Escape(p.Key) + "\t" + Escape(p.Value.value)));
        }

        static string Get(string key, char type) => Prefs.TryGetValue(key, out var v) && v.type == type ? v.value : null;

        public static string GetString(string key, string def = "") => Get(key, 's') ?? def;
        public static void SetString(string key, string value) => Set(key, 's', value);
        public static int GetInt(string key, int def = 0) => Get(key, 'i') is string v ? int.Parse(v) : def;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString());
        public static float GetFloat(string key, float def = 0) => Get(key, 'f') is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : def;
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void DeleteAll() { Prefs.Clear(); if (File.Exists(FilePath)) File.Delete(FilePath); }
    }

    public enum TextureFormat { ARGB32, RGB24 }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Format and mipChain are ignored in this stub; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
    }

    // Decodes only the size of a PNG (IHDR) or JPEG (SOFn): nothing is rendered here.
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[12] == (byte)'I')
            {
                tex.width = BigEndian(data, 16, 4);
                tex.height = BigEndian(data, 20, 4);
                return true;
            }
            for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
                if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
                {
                    tex.height = BigEndian(data, i + 5, 2);
                    tex.width = BigEndian(data, i + 7, 2);
                    return true;
                }
            return false;
        }

        // A JPEG that holds only its frame header: enough for LoadImage to read the size back.
        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            // The quality argument is ignored here.
            return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(tex.height >> 8), (byte)tex.height, (byte)(tex.width >> 8), (byte)tex.width, 1, 1, 0x11, 0, 0xFF, 0xD9, 0, 0, 0, 0, 0, 0, 0 };
        }

        static int BigEndian(byte[] d, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = $"{rect.width}x{rect.height}" };
        /// <summary>
        /// Pivot, pixelsPerUnit, extrude and meshType are dropped in this stub, and the sprite is
        /// named after its rect size.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot);
    }

    public enum KeyCode { Escape }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    // Filled by the console (TouchConsole) frame by frame.
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        /// <summary>
        /// A settable field here, unlike Unity's read-only property, so the console can move the
        /// pointer.
        /// </summary>
        public static Vector3 mousePosition;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int i) => touches[i];
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
    }

    // Android's Java bridge: there is no Java VM here. Only reached when the on-screen keyboard is visible, which it never is.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Get<T>(string field) => default;
        public T GetStatic<T>(string field) => default;
        public T Call<T>(string method, params object[] args) => default;
        public void Call(string method, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
