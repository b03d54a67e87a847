// Stand-in for Plugin.Settings (Xam.Plugins.Settings): CrossSettings.Current and ISettings with the
// AddOrUpdateValue / GetValueOrDefault overloads SettingsService uses (string, int, bool, Guid).
// Values are kept in a JSON file, so they outlive a restart. Set CrossSettings.Current to a
// FileSettings on another path before first use to keep them elsewhere.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        Guid GetValueOrDefault(string key, Guid defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, Guid value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static ISettings current;

        public static ISettings Current
        {
            get { return current ?? (current = new FileSettings(FileSettings.DefaultPath)); }
            set { current = value; }
        }
    }

    /// <summary>Settings kept as strings in a JSON object in one file, written on every change.</summary>
    public class FileSettings : ISettings
    {
        /// <summary>settings.json in a folder named after the app, in the user's local app-data folder.</summary>
        public static string DefaultPath =>
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Assembly.GetEntryAssembly()?.GetName().Name ?? "Plugin.Settings", "settings.json");

        readonly object gate = new object();
        Dictionary<string, string> values;

        public FileSettings(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key) ?? defaultValue;

        public int GetValueOrDefault(string key, int defaultValue) =>
            int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public bool GetValueOrDefault(string key, bool defaultValue) =>
            bool.TryParse(Get(key), out var value) ? value : defaultValue;

        public Guid GetValueOrDefault(string key, Guid defaultValue) =>
            Guid.TryParse(Get(key), out var value) ? value : defaultValue;

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());

        public bool AddOrUpdateValue(string key, Guid value) => Set(key, value.ToString());

        string Get(string key)
        {
            lock (gate)
            {
                Load();
                return values.TryGetValue(key, out var value) ? value : null;
            }
        }

        bool Set(string key, string value)
        {
            lock (gate)
            {
                Load();
                values[key] = value;
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
                File.WriteAllText(Path, JsonSerializer.Serialize(values));
                return true;
            }
        }

        void Load()
        {
            if (values != null)
                return;
            values = File.Exists(Path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path))
                : new Dictionary<string, string>();
        }
    }
}
