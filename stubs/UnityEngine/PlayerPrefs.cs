// Stand-in for the Unity engine's PlayerPrefs: kept in memory and saved to PlayerPrefs.json under the
// persistent data path on Save (and read from there on first use).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;
        private static string s_loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (s_values == null || s_loadedFrom != path)
                {
                    s_loadedFrom = path;
                    s_values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        // Each value is kept with its type's letter, as Unity's prefs keep int, float and string apart.
        private static string Get(string key, char type)
        {
            string stored;
            return Values.TryGetValue(key, out stored) && stored[0] == type ? stored.Substring(1) : null;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key, 'i');
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string value = Get(key, 'f');
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = "s" + value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value = Get(key, 's');
            return value ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            // Only this call writes the file, while Unity also writes its prefs on its own when
            // the application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>Drops the in-memory copy (StandInEngine.Reset), as a restarted app would.</summary>
        internal static void Forget()
        {
            s_values = null;
        }
    }
}
