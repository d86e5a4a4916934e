// Working replacement for the FileBasedPrefs library (file-based player prefs): the members the game's scripts call.
// Values are kept in memory and written to ONE file, <Application.persistentDataPath>/FileBasedPrefs.json,
// when the game calls ManualySave (it does so on every scene load, explicit save, exit and quit).
// The file is read when first needed, and read again whenever Application.persistentDataPath changes.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class FileBasedPrefs
{
    public const string FileName = "FileBasedPrefs.json";

    /// <summary>What the file holds: one table per value type.</summary>
    class Store
    {
        public Dictionary<string, int> Ints { get; set; } = new();
        public Dictionary<string, float> Floats { get; set; } = new();
        public Dictionary<string, string> Strings { get; set; } = new();
    }

    static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true,
        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
    };

    static Store store;
    static string folder;

    static Store Data
    {
        get
        {
            string path = Application.persistentDataPath;
            if (store == null || path != folder)
            {
                folder = path;
                string file = Path.Combine(folder, FileName);
                store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), Json) ?? new Store() : new Store();
            }
            return store;
        }
    }

    public static int GetInt(string key, int defaultValue = 0) =>
        Data.Ints.TryGetValue(key, out int value) ? value : defaultValue;

    public static float GetFloat(string key, float defaultValue = 0f) =>
        Data.Floats.TryGetValue(key, out float value) ? value : defaultValue;

    public static string GetString(string key, string defaultValue = "") =>
        Data.Strings.TryGetValue(key, out string value) ? value : defaultValue;

    /// <summary>A key holds one value: setting it as one type drops its value of another type.</summary>
    public static void SetInt(string key, int value)
    {
        DeleteKey(key);
        Data.Ints[key] = value;
    }

    public static void SetFloat(string key, float value)
    {
        DeleteKey(key);
        Data.Floats[key] = value;
    }

    public static void SetString(string key, string value)
    {
        DeleteKey(key);
        Data.Strings[key] = value;
    }

    public static bool HasKey(string key) =>
        Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

    public static void DeleteKey(string key)
    {
        Data.Ints.Remove(key);
        Data.Floats.Remove(key);
        Data.Strings.Remove(key);
    }

    public static void DeleteAll()
    {
        Data.Ints.Clear();
        Data.Floats.Clear();
        Data.Strings.Clear();
    }

    /// <summary>Writes every value to the file.</summary>
    public static void ManualySave()
    {
        Store data = Data;
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, FileName), JsonSerializer.Serialize(data, Json));
    }
}
