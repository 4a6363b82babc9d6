// Stand-in for Unity's PlayerPrefs (the engine is not available here): a file at EngineHost.PrefsPath, one "type<TAB>key<TAB>value" line per entry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> sValues;
        static string sLoadedFrom;
        static bool sDirty;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = EngineHost.PrefsPath;
                if (sValues == null || sLoadedFrom != path)
                {
                    sValues = Read(path);
                    sLoadedFrom = path;
                    sDirty = false;
                }
                return sValues;
            }
        }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; sDirty = true; }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { sDirty |= Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); sDirty = true; }

        public static void Save()
        {
            string path = EngineHost.PrefsPath;
            StringBuilder sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, sb.ToString());
            sDirty = false;
        }

        /// <summary>Saves unsaved changes (Unity writes them when the application quits).</summary>
        internal static void SaveIfDirty()
        {
            if (sDirty && sValues != null)
            {
                Save();
            }
        }

        static Dictionary<string, object> Read(string path)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                {
                    values[key] = i;
                }
                else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                {
                    values[key] = f;
                }
                else if (parts[0] == "s")
                {
                    values[key] = value;
                }
            }
            return values;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }
}
