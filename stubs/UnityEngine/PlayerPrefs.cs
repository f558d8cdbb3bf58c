// Stand-in for the Unity engine: PlayerPrefs, kept in memory and written to playerprefs.json under
// Application.persistentDataPath by Save (the player also saves them when it quits), so a value
// written in one run is read in the next.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, JValue> values;
        private static string file;

        private static Dictionary<string, JValue> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (values == null || path != file)
                {
                    file = path;
                    values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, JValue>>(File.ReadAllText(path)) : new Dictionary<string, JValue>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, JTokenType.Integer) ? (int)values[key] : defaultValue; }

        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, JTokenType.Float) ? (float)values[key] : defaultValue; }

        public static string GetString(string key, string defaultValue = "") { return Get(key, JTokenType.String) ? (string)values[key] : defaultValue; }

        public static void SetInt(string key, int value) { Values[key] = new JValue(value); }

        public static void SetFloat(string key, float value) { Values[key] = new JValue(value); }

        public static void SetString(string key, string value) { Values[key] = new JValue(value); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            if (values != null) File.WriteAllText(file, JsonConvert.SerializeObject(values));
        }

        /// <summary>Forgets the values in memory, as a fresh start of the player: they are read again from the file.</summary>
        internal static void Unload() { values = null; }

        private static bool Get(string key, JTokenType type) { return Values.TryGetValue(key, out JValue v) && v.Type == type; }
    }
}
