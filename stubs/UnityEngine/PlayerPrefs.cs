// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not part of this project):
// kept in memory and written to playerprefs.json under Application.persistentDataPath on Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Reset()
        {
            s_Values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();
        }

        public static void SetInt(string key, int value) { s_Values[key] = (long)value; }
        public static void SetFloat(string key, float value) { s_Values[key] = (double)value; }
        public static void SetString(string key, string value) { s_Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is long ? (int)(long)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is double ? (float)(double)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values));
        }
    }
}
