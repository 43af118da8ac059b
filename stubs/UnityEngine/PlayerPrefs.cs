// Stand-in for Unity's PlayerPrefs: int and string values kept in a JSON file in Application.persistentDataPath, written on Save() and on quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's PlayerPrefs also has GetFloat, SetFloat, DeleteKey and DeleteAll; this stub keeps
    /// only ints and strings and has no public way to delete a key.
    /// </summary>
    public class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_store = new Store();
        private static bool s_loaded;

        internal static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Load()
        {
            s_loaded = true;
            s_store = new Store();
            string path = FilePath;
            if (File.Exists(path))
            {
                try
                {
                    s_store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
                }
                catch (Exception e)
                {
                    Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
                }
            }
        }

        private static Store Data
        {
            get
            {
                if (!s_loaded)
                {
                    Load();
                }
                return s_store;
            }
        }

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.ints[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.strings[key] = value;
        }
    }
}
