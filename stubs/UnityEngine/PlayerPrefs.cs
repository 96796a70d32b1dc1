// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings kept in memory and in the file the setting
// PLAYERPREFS_FILE names (default: .game-playerprefs in the user's home), read at first use, written on Save.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-playerprefs") : path;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            string text;
            // Values are kept as untyped text, so SetString("k", "7") then GetInt("k") gives 7
            // here; Unity keeps each key's type and returns the default.
            return Values.TryGetValue(key, out text) && int.TryParse(text, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            string text;
            return Values.TryGetValue(key, out text) && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string text;
            return Values.TryGetValue(key, out text) ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        /// <summary>Drops what is held in memory; the next use reads the file again.</summary>
        internal static void Reload()
        {
            values = null;
        }

        /// <summary>
        /// This is the only method here that writes the file; Unity also writes the prefs when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
