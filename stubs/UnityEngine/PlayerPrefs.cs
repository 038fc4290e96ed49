// Stand-in for part of the Unity engine: PlayerPrefs, kept in a JSON file under the persistent data path
// (Engine.PersistentDataPath). Read on first use; written by Save() and when the app is paused or quits.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, object> s_Values;   // int, float or string, as set

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) s_Values = Load(Path.Combine(Engine.PersistentDataPath, FileName));
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        // A key of another type gives the default, as in Unity.
        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (s_Values == null) return;
            Directory.CreateDirectory(Engine.PersistentDataPath);
            string path = Path.Combine(Engine.PersistentDataPath, FileName);
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in s_Values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int) { w.WriteString("type", "int"); w.WriteNumber("value", (int)kv.Value); }
                        else if (kv.Value is float) { w.WriteString("type", "float"); w.WriteString("value", ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)); }   // NaN/Infinity survive
                        else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(path + ".tmp", stream.ToArray());
            }
            File.Move(path + ".tmp", path, true);
        }

        static Dictionary<string, object> Load(string path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(path)) return values;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(path)))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement v = p.Value.GetProperty("value");
                    switch (p.Value.GetProperty("type").GetString())
                    {
                        case "int": values[p.Name] = v.GetInt32(); break;
                        case "float": values[p.Name] = float.Parse(v.GetString(), CultureInfo.InvariantCulture); break;
                        default: values[p.Name] = v.GetString(); break;
                    }
                }
            return values;
        }
    }
}
