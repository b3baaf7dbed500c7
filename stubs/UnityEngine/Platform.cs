// Stand-in for the Unity engine: application, device, quality, movie, saved preferences and resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10, French = 14, Unknown = 42 }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Application
    {
        /// <summary>
        /// The stub reports only French or English, falling back to English for any other UI
        /// culture, while Unity reports the device language from a much larger enumeration.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? SystemLanguage.French : SystemLanguage.English;
        // Unity writes the preferences to disk when the application quits.
        public static void Quit() { EngineHost.quitRequested = true; PlayerPrefs.Save(); }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize =>
            EngineHost.systemMemorySize ?? (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        /// <summary>
        /// The stub always gives 0, while Unity reports the graphics card's memory in megabytes.
        /// </summary>
        public static int graphicsMemorySize => 0;
    }

    public static class QualitySettings
    {
        internal static int level = 1;
        /// <summary>
        /// The stub gives two fixed level names, while Unity returns the levels set up in the
        /// project's quality settings.
        /// </summary>
        public static string[] names => new[] { "Low", "Normal" };
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public static class Handheld
    {
        /// <summary>
        /// The stub plays nothing: it records the path and reports success, while Unity plays the
        /// movie full screen on a handheld device.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            EngineHost.moviesPlayed.Add(path);
            return true;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        // Text assets are Resources/<path>.txt next to the program.
        public static Object Load(string path, Type systemTypeInstance)
        {
            // The stub loads only text assets from .txt files and gives null for any other
            // requested type, while Unity loads any asset type.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
    }

    // One text file: a line per key, "type<TAB>key<TAB>value" with \\, \t, \n, \r escaped.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt") : p;
            }
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return data;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] f = line.Split('\t');
                    if (f.Length != 3) continue;
                    string key = Unescape(f[1]), v = Unescape(f[2]);
                    if (f[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) data[key] = i;
                    else if (f[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) data[key] = x;
                    else if (f[0] == "s") data[key] = v;
                }
                return data;
            }
        }

        internal static void Forget() => data = null;

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();

        public static void Save()
        {
            if (data == null) return;
            var sb = new StringBuilder();
            foreach (var kv in data.OrderBy(kv => kv.Key, StringComparer.Ordinal))
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }
}
