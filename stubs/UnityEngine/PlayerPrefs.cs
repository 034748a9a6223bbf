// Stand-in for Unity's engine (UnityEngine): PlayerPrefs — in memory, read from DataPath/PlayerPrefs.txt at boot and
// written there on Save, on pause and on quit: a plain text file, one "key<TAB>type<TAB>value" line each
// (type int, float or string; a backslash escapes tab, newline, carriage return and itself).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new();
        static readonly CultureInfo C = CultureInfo.InvariantCulture;

        public static void SetInt(string key, int value) => s_values[key] = value;
        public static void SetFloat(string key, float value) => s_values[key] = value;
        public static void SetString(string key, string value) => s_values[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => s_values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static void DeleteAll() => s_values.Clear();

        static string FilePath => string.IsNullOrEmpty(Host.DataPath) ? null : Path.Combine(Host.DataPath, "PlayerPrefs.txt");

        public static void Save()
        {
            string path = FilePath;
            // With no data path, Save writes nothing and the values last only as long as the
            // process, whereas Unity's Save always writes them to its persistent storage.
            if (path == null) return;
            var sb = new StringBuilder();
            foreach (var kv in s_values.OrderBy(kv => kv.Key, StringComparer.Ordinal))
            {
                string type = kv.Value switch { int => "int", float => "float", _ => "string" };
                string value = kv.Value switch { int i => i.ToString(C), float f => f.ToString("R", C), _ => (string)kv.Value };
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Host.DataPath);
            File.WriteAllText(path, sb.ToString());
        }

        internal static void Load()
        {
            s_values.Clear();
            string path = FilePath;
            if (path == null || !File.Exists(path)) return;
            int n = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                n++;
                if (line.Trim().Length == 0) continue;
                string[] p = line.Split('\t');
                string key = p.Length == 3 ? Unescape(p[0]) : null;
                object value = p.Length != 3 ? null : p[1].Trim() switch
                {
                    "int" => int.TryParse(p[2].Trim(), NumberStyles.Integer, C, out int i) ? i : null,
                    "float" => float.TryParse(p[2].Trim(), NumberStyles.Float, C, out float f) ? f : null,
                    "string" => Unescape(p[2]),
                    _ => null,
                };
                if (value == null) Debug.LogWarning($"{path}:{n}: not a \"key<TAB>int|float|string<TAB>value\" line: {line}");
                else s_values[key] = value;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c switch { 't' => '\t', 'n' => '\n', 'r' => '\r', _ => c });
            }
            return sb.ToString();
        }
    }
}
