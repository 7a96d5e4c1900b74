// A stand-in for the game engine's API: PlayerPrefs, kept in a text file (one "type<TAB>key<TAB>value"
// line per key) that is rewritten on every change, so that a saved game outlives the run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, (char type, string value)> prefs = new Dictionary<string, (char, string)>();
        static string file;

        internal static void Load(string path)
        {
            prefs.Clear();
            file = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3 && parts[0].Length == 1)
                {
                    prefs[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
                }
            }
        }

        internal static void Save()
        {
            // Until Load has set a file, changes are held in memory only, whereas the engine's
            // Save always writes them to its own storage.
            if (file == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, prefs.Select(p => p.Value.type + "\t" + Escape(p.Key) + "\t" + Escape(p.Value.value)));
        }

        public static bool HasKey(string key) => prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (prefs.Remove(key))
            {
                Save();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Get(key, 'i') is string s && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Get(key, 'f') is string s && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, 's', value ?? "");

        static string Get(string key, char type) => prefs.TryGetValue(key, out var e) && e.type == type ? e.value : null;

        static void Set(string key, char type, string value)
        {
            prefs[key] = (type, value);
            Save();
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
