// Stand-in for Xamarin.Essentials.Preferences: values kept in a JSON file in the app's data folder
// (env var NORROLIX_DATA, else the user's local application data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every Get and Set reads the whole file again, and every change writes it back whole, under
    /// one lock shared by all calls in the process; Xamarin.Essentials on Android keeps these
    /// values in SharedPreferences instead.
    /// </summary>
    public static class Preferences
    {
        private static readonly object _lock = new object();

        internal static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("NORROLIX_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NorroLix");
                }
                return folder;
            }
        }

        private static string FilePath => Path.Combine(DataFolder, "xamarin.essentials.preferences.json");

        public static bool Get(string key, bool defaultValue)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) && (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
                    ? value.GetBoolean()
                    : defaultValue;
            }
        }

        public static string Get(string key, string defaultValue)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) && value.ValueKind == JsonValueKind.String
                    ? value.GetString()
                    : defaultValue;
            }
        }

        public static void Set(string key, bool value)
        {
            Store(key, JsonSerializer.SerializeToElement(value));
        }

        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }
            Store(key, JsonSerializer.SerializeToElement(value));
        }

        public static void Remove(string key)
        {
            lock (_lock)
            {
                var values = Load();
                if (values.Remove(key))
                {
                    Save(values);
                }
            }
        }

        private static void Store(string key, JsonElement value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        private static Dictionary<string, JsonElement> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, JsonElement>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                ?? new Dictionary<string, JsonElement>();
        }

        private static void Save(Dictionary<string, JsonElement> values)
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
