// Plain stand-in for the Unity engine (not Unity's code): PlayerPrefs kept in a text file beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Only integer values are kept here; Unity's PlayerPrefs also stores floats and strings.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        /// <summary>Loaded lazily: one "key=value" line per entry.</summary>
        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int split = line.LastIndexOf('=');
                        if (split > 0 && int.TryParse(line.Substring(split + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
                            values[line.Substring(0, split)] = v;
                    }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;

        /// <summary>
        /// Values reach the file only when Save is called; Unity also writes PlayerPrefs to disk by
        /// itself when the application quits.
        /// </summary>
        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, int> p in Values) lines.Add(p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Clear()
        {
            values = new Dictionary<string, int>();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }
}
