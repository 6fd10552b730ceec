// Stand-in for Unity's UnityEngine.PlayerPrefs: ints and strings kept in the file PlayerPrefs.txt under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reset() { values = null; }

        static Dictionary<string, object> Values()
        {
            if (values != null && loadedFrom == FilePath) return values;
            values = new Dictionary<string, object>();
            loadedFrom = FilePath;
            if (!File.Exists(FilePath)) return values;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 3) continue;
                if (parts[1] == "int") values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else values[parts[0]] = parts[2];
            }
            return values;
        }

        static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values())
            {
                string type = pair.Value is int ? "int" : "string";
                string text = System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(pair.Key).Append('\t').Append(type).Append('\t').Append(text).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        static void Set(string key, object value)
        {
            Values()[key] = value;
            // Unity keeps changes in memory and writes them to disk on quit or on
            // PlayerPrefs.Save. This stub rewrites the whole file on every set.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values().TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return Values().TryGetValue(key, out object v) && v is string s ? s : ""; }

        public static bool HasKey(string key) { return Values().ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values().Remove(key)) Save();
        }
    }
}
