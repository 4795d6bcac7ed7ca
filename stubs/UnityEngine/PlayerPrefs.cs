// Plain stand-in for the engine.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static readonly string file = Path.Combine(Application.persistentDataPath, "prefs.json");
        static readonly Dictionary<string, string> prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        static string Get(string key, char type) => prefs.TryGetValue(key, out var v) && v[0] == type ? v[1..] : null;
        public static int GetInt(string key) => int.TryParse(Get(key, 'i'), inv, out int v) ? v : 0;
        public static float GetFloat(string key) => float.TryParse(Get(key, 'f'), inv, out float v) ? v : 0;
        public static string GetString(string key) => Get(key, 's') ?? "";
        /// <summary>
        /// Each setter rewrites the whole file at once, while Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { prefs[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(inv));
        public static void SetFloat(string key, float value) => Set(key, "f" + value.ToString("R", inv));
        public static void SetString(string key, string value) => Set(key, "s" + value);
        public static void Save()
        {
            string tmp = file + "." + System.Environment.ProcessId;
            File.WriteAllText(tmp, JsonSerializer.Serialize(prefs));
            File.Move(tmp, file, true);
        }
    }
}
