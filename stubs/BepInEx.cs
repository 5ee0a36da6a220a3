// Stand-in for the BepInEx mod loader's plug-in API (BepInEx.BaseUnityPlugin, BepInPlugin,
// BepInDependency, Paths, BepInEx.Logging.ManualLogSource and BepInEx.Configuration). A plug-in
// gets a logger that prints to the console and a ConfigFile named after its GUID under
// Paths.ConfigPath; ConfigFile reads and writes a plain [Section] / Key = Value text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    /// <summary>
    /// Imitates BepInEx's plug-in attributes, logger and config file; unlike BepInEx, whose log
    /// sources hand messages to listeners, the logger here writes each message straight to the
    /// console.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }
        public BepInDependency(string DependencyGUID) { this.DependencyGUID = DependencyGUID; }
    }

    public static class Paths
    {
        /// <summary>The folder of the plug-ins' config files; the loader sets it.</summary>
        public static string ConfigPath { get; set; } = "config";
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), saveOnInit: true);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{SourceName}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  :{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueList<T> : AcceptableValueBase
    {
        public T[] AcceptableValues { get; }
        public AcceptableValueList(params T[] acceptableValues) { AcceptableValues = acceptableValues; }
        /// <summary>A value off the list is replaced by the list's first value.</summary>
        public override object Clamp(object value) => AcceptableValues.Contains((T)value) ? value : AcceptableValues[0];
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; internal set; }
        public string Key { get; internal set; }
        public ConfigDescription Description { get; internal set; }
        public ConfigFile ConfigFile { get; internal set; }
        public abstract object BoxedValue { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        T value;
        public T DefaultValue { get; internal set; }

        public T Value
        {
            get => value;
            set
            {
                this.value = Description?.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
                if (ConfigFile.SaveOnConfigSet) ConfigFile.Save();
            }
        }

        public override object BoxedValue { get => value; set => Value = (T)value; }
    }

    public class ConfigFile
    {
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        /// <summary>Values read from the file, by section and key, as text.</summary>
        readonly Dictionary<(string, string), string> stored = new Dictionary<(string, string), string>();

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            Reload();
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>Returns the entry already bound to section and key, or binds a new one with the file's value.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var found = entries.OfType<ConfigEntry<T>>().FirstOrDefault(e => e.Section == section && e.Key == key);
            if (found != null) return found;
            var entry = new ConfigEntry<T> { Section = section, Key = key, DefaultValue = defaultValue, Description = configDescription, ConfigFile = this };
            entries.Add(entry);
            bool save = SaveOnConfigSet;
            SaveOnConfigSet = false;
            entry.Value = stored.TryGetValue((section, key), out var text) && TryParse(text, typeof(T), out var v) ? (T)v : defaultValue;
            SaveOnConfigSet = save;
            if (save) Save();
            return entry;
        }

        /// <summary>Reads the file again; bound entries take the values it holds.</summary>
        public void Reload()
        {
            stored.Clear();
            if (!File.Exists(ConfigFilePath)) return;
            string section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("#") || line.Length == 0) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                int eq = line.IndexOf('=');
                if (eq > 0) stored[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
            bool save = SaveOnConfigSet;
            SaveOnConfigSet = false;
            foreach (var e in entries)
                if (stored.TryGetValue((e.Section, e.Key), out var text) && TryParse(text, e.BoxedValue.GetType(), out var v))
                    e.BoxedValue = v;
            SaveOnConfigSet = save;
        }

        /// <summary>Writes every bound entry, and the file's values that nothing has bound yet.</summary>
        public void Save()
        {
            var dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // Each entry is written as one description line and its value; BepInEx also writes
            // comment lines with the setting's type, default value and acceptable values, which
            // this file omits.
            var blocks = entries.Select(e => (e.Section, Text: $"## {e.Description.Description}\n{e.Key} = {Convert.ToString(e.BoxedValue, CultureInfo.InvariantCulture)}")).ToList();
            foreach (var kv in stored)
                if (!entries.Any(e => (e.Section, e.Key) == kv.Key)) blocks.Add((kv.Key.Item1, $"{kv.Key.Item2} = {kv.Value}"));
            File.WriteAllText(ConfigFilePath, string.Concat(blocks.GroupBy(b => b.Section)
                .Select(g => $"[{g.Key}]\n\n" + string.Concat(g.Select(b => b.Text + "\n\n")))));
        }

        static bool TryParse(string text, Type type, out object value)
        {
            // Text is converted with Convert.ChangeType in the invariant culture, not with
            // BepInEx's TomlTypeConverter, so only the conversions Convert.ChangeType supports are
            // read back.
            try { value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture); return true; }
            catch (FormatException) { value = null; return false; }
        }
    }
}
