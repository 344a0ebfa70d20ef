// Stand-in for BepInEx 6 (IL2CPP), the host that loads the plug-in: the attribute, the base class
// with its log, the config folder, and a config file that really reads and writes its .cfg.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) => this.Name = Name;

        public string Name { get; }
    }

    public static class Paths
    {
        /// <summary>BepInEx/config in the game's folder, the current directory.</summary>
        public static string ConfigPath => Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin() => Log = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);

        public ManualLogSource Log { get; }

        public abstract void Load();
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// "[section]" headers and "key = value" lines; values in the invariant culture, enums by name.
    /// Every change is written at once, with the values of entries not bound this time.
    /// </summary>
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string Section, string Key), string> values = new();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            string section = "";
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
                {
                    if (line.StartsWith('[') && line.EndsWith(']'))
                        section = line[1..^1];
                    else if (line.Split('=', 2) is [string key, string value] && !line.StartsWith('#'))
                        values[(section, key.Trim())] = value.Trim();
                }
            if (saveOnInit)
                Save();
        }

        /// <summary>The entry takes the value stored in the file, else the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            T value = values.TryGetValue((section, key), out string text)
                ? (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text)
                : defaultValue;
            Set((section, key), value);
            return new ConfigEntry<T>(this, (section, key), value);
        }

        internal void Set((string, string) id, object value)
        {
            values[id] = TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
            Save();
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.GroupBy(v => v.Key.Section)
                .Select(s => $"[{s.Key}]\n" + string.Join("\n", s.Select(v => $"{v.Key.Key} = {v.Value}")) + "\n"));
        }
    }

    public class ConfigEntry<T>
    {
        readonly ConfigFile file;
        readonly (string, string) id;
        T value;

        internal ConfigEntry(ConfigFile file, (string, string) id, T value) => (this.file, this.id, this.value) = (file, id, value);

        /// <summary>Setting a different value saves the file.</summary>
        public T Value
        {
            get => value;
            set
            {
                if (Equals(this.value, value))
                    return;
                this.value = value;
                file.Set(id, value);
            }
        }
    }
}
