// Engine stand-in: PlayerPrefs kept in memory and saved as JSON under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static readonly object s_lock = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                // stored as {"key": {"t": "i|f|s", "v": value}}
                                string t = p.Value.GetProperty("t").GetString();
                                JsonElement v = p.Value.GetProperty("v");
                                if (t == "i") s_values[p.Name] = v.GetInt32();
                                else if (t == "f") s_values[p.Name] = v.GetSingle();
                                else s_values[p.Name] = v.GetString();
                            }
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return s_values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock)
            {
                object v;
                if (key != null && Values.TryGetValue(key, out v) && v is T) return (T)v;
                return defaultValue;
            }
        }
        static void Set(string key, object value) { lock (s_lock) Values[key] = value; }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        /// <summary>
        /// Only the one-argument GetFloat exists here, so a missing key always gives 0; Unity also
        /// offers GetFloat(key, defaultValue).
        /// </summary>
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { lock (s_lock) return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) if (key != null) Values.Remove(key); }
        public static void DeleteAll() { lock (s_lock) Values.Clear(); }

        public static void Save()
        {
            lock (s_lock)
            {
                if (s_values == null) return;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                    {
                        w.WriteStartObject();
                        foreach (KeyValuePair<string, object> kv in s_values)
                        {
                            w.WriteStartObject(kv.Key);
                            if (kv.Value is int) { w.WriteString("t", "i"); w.WriteNumber("v", (int)kv.Value); }
                            else if (kv.Value is float) { w.WriteString("t", "f"); w.WriteNumber("v", (float)kv.Value); }
                            else { w.WriteString("t", "s"); w.WriteString("v", (string)kv.Value); }
                            w.WriteEndObject();
                        }
                        w.WriteEndObject();
                    }
                    File.WriteAllBytes(FilePath, ms.ToArray());
                }
            }
        }

        // Drops the in-memory values, so they are read again from the file (EngineLoop.Reset).
        internal static void ResetCache() { lock (s_lock) s_values = null; }
    }
}
