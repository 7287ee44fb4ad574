// Stand-in for BepInEx.Configuration: ConfigFile with its entries, kept in a .cfg file in BepInEx's TOML-like format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Logging;

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }

        /// <summary>
        /// This constructor makes no check on the section or key, unlike BepInEx, which throws
        /// ArgumentException for names with characters such as =, [ or ], or with whitespace at
        /// either end.
        /// </summary>
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }

        public bool Equals(ConfigDefinition? other) => other != null && Section == other.Section && Key == other.Key;
        public override bool Equals(object? obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase? AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase? acceptableValues = null)
        {
            // In this stub a null description becomes empty text. BepInEx throws
            // ArgumentNullException instead, and its constructor also takes tags, which this one
            // lacks.
            Description = description ?? "";
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class AcceptableValueBase
    {
        public Type ValueType { get; }

        protected AcceptableValueBase(Type valueType) { ValueType = valueType; }

        public abstract object Clamp(object value);
        public abstract bool IsValid(object value);
        public abstract string ToDescriptionString();
    }

    /// <summary>Values outside MinValue..MaxValue are clamped to the nearer end.</summary>
    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        public AcceptableValueRange(T minValue, T maxValue) : base(typeof(T))
        {
            if (minValue.CompareTo(maxValue) > 0) throw new ArgumentException("minValue has to be lower than maxValue");
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override object Clamp(object value)
            => MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
        public override bool IsValid(object value) => MinValue.CompareTo(value) <= 0 && MaxValue.CompareTo(value) >= 0;
        public override string ToDescriptionString()
            => $"# Acceptable value range: From {TomlTypeConverter.ConvertToString(MinValue, typeof(T))} to {TomlTypeConverter.ConvertToString(MaxValue, typeof(T))}";
    }

    /// <summary>A value not in the list is replaced by the first acceptable value.</summary>
    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        public T[] AcceptableValues { get; }

        public AcceptableValueList(params T[] acceptableValues) : base(typeof(T))
        {
            if (acceptableValues == null || acceptableValues.Length == 0) throw new ArgumentException("At least one acceptable value is needed", nameof(acceptableValues));
            AcceptableValues = acceptableValues;
        }

        public override object Clamp(object value) => IsValid(value) ? value : AcceptableValues[0];
        public override bool IsValid(object value) => value is T v && AcceptableValues.Any(x => x.Equals(v));
        public override string ToDescriptionString()
            => "# Acceptable values: " + string.Join(", ", AcceptableValues.Select(x => TomlTypeConverter.ConvertToString(x, typeof(T))));
    }

    public sealed class SettingChangedEventArgs : EventArgs
    {
        public ConfigEntryBase ChangedSetting { get; }

        public SettingChangedEventArgs(ConfigEntryBase changedSetting) { ChangedSetting = changedSetting; }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription? configDescription)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = configDescription ?? new ConfigDescription("");
        }

        public string GetSerializedValue() => TomlTypeConverter.ConvertToString(BoxedValue, SettingType);

        /// <summary>Sets the value from its text in the file; text that doesn't parse is ignored with a warning.</summary>
        public void SetSerializedValue(string value)
        {
            object parsed;
            try { parsed = TomlTypeConverter.ConvertToValue(value, SettingType); }
            catch (Exception e)
            {
                Logger.Internal.LogWarning($"Config value of setting \"{Definition}\" could not be parsed and will be ignored. Reason: {e.Message}; Value: {value}");
                return;
            }
            BoxedValue = parsed;
        }

        protected T ClampValue<T>(T value)
            => Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value!) : value;

        internal void WriteDescription(StringBuilder sb)
        {
            if (Description.Description.Length > 0)
                foreach (string line in Description.Description.Split('\n'))
                    sb.Append("## ").AppendLine(line.TrimEnd('\r'));
            sb.Append("# Setting type: ").AppendLine(SettingType.Name);
            sb.Append("# Default value: ").AppendLine(TomlTypeConverter.ConvertToString(DefaultValue, SettingType));
            if (Description.AcceptableValues != null)
                sb.AppendLine(Description.AcceptableValues.ToDescriptionString());
            else if (SettingType.IsEnum)
            {
                sb.Append("# Acceptable values: ").AppendLine(string.Join(", ", Enum.GetNames(SettingType)));
                if (SettingType.IsDefined(typeof(FlagsAttribute), false))
                    sb.AppendLine("# Multiple values can be set at the same time by separating them with , (e.g. Debug, Warning)");
            }
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _typedValue;

        public event EventHandler? SettingChanged;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription? configDescription)
            : base(configFile, definition, typeof(T), defaultValue!, configDescription)
        {
            _typedValue = ClampValue(defaultValue);
        }

        /// <summary>Setting a different value raises SettingChanged and, when SaveOnConfigSet is on, saves the file.</summary>
        public T Value
        {
            get => _typedValue;
            set
            {
                value = ClampValue(value);
                if (EqualityComparer<T>.Default.Equals(_typedValue, value)) return;
                _typedValue = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
                ConfigFile.OnSettingChanged(this);
            }
        }

        public override object BoxedValue { get => Value!; set => Value = (T)value; }
    }

    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new();
        /// <summary>Values in the file that nothing has bound yet; kept so Save doesn't drop them.</summary>
        private readonly Dictionary<ConfigDefinition, string> _orphans = new();
        private readonly BepInPlugin? _owner;
        private readonly object _lock = new();
        private bool _loading;

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public event EventHandler? ConfigReloaded;
        public event EventHandler<SettingChangedEventArgs>? SettingChanged;

        public ConfigFile(string configPath, bool saveOnInit) : this(configPath, saveOnInit, null) { }

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin? ownerMetadata)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            _owner = ownerMetadata;
            if (File.Exists(ConfigFilePath)) Reload();
            else if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
            => Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription? configDescription = null)
            => Bind(new ConfigDefinition(section, key), defaultValue, configDescription);

        /// <summary>Creates the entry, or returns the one already bound; a value already in the file wins over the default.</summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription? configDescription = null)
        {
            if (!TomlTypeConverter.CanConvert(typeof(T)))
                throw new ArgumentException($"Type {typeof(T)} is not supported by the config system");
            if (configDescription?.AcceptableValues != null && configDescription.AcceptableValues.ValueType != typeof(T))
                throw new ArgumentException($"The acceptable values of {configDefinition} are not of type {typeof(T)}");
            lock (_lock)
            {
                if (_entries.TryGetValue(configDefinition, out ConfigEntryBase? existing))
                    return existing as ConfigEntry<T>
                        ?? throw new InvalidOperationException($"{configDefinition} is already bound with type {existing.SettingType.Name}");
                var entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
                _entries[configDefinition] = entry;
                if (_orphans.Remove(configDefinition, out string? stored))
                {
                    _loading = true;
                    try { entry.SetSerializedValue(stored); }
                    finally { _loading = false; }
                }
                if (SaveOnConfigSet) Save();
                return entry;
            }
        }

        /// <summary>Reads the file again: bound entries take its values, other keys are kept for a later Bind.</summary>
        public void Reload()
        {
            lock (_lock)
            {
                _loading = true;
                try
                {
                    _orphans.Clear();
                    string section = "";
                    foreach (string raw in File.ReadAllLines(ConfigFilePath))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line.StartsWith('#')) continue;
                        if (line.StartsWith('[') && line.EndsWith(']')) { section = line[1..^1].Trim(); continue; }
                        int eq = line.IndexOf('=');
                        if (eq < 0) continue;
                        var definition = new ConfigDefinition(section, line[..eq].Trim());
                        string value = line[(eq + 1)..].Trim();
                        if (_entries.TryGetValue(definition, out ConfigEntryBase? entry)) entry.SetSerializedValue(value);
                        else _orphans[definition] = value;
                    }
                }
                finally { _loading = false; }
            }
            ConfigReloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Writes every section, sorted by name, with each entry's description, type, default and value.</summary>
        public void Save()
        {
            lock (_lock)
            {
                var sb = new StringBuilder();
                if (_owner != null)
                {
                    sb.AppendLine($"## Settings file was created by plugin {_owner.Name} v{_owner.Version}");
                    sb.AppendLine($"## Plugin GUID: {_owner.GUID}").AppendLine();
                }
                var all = _entries.Select(e => (e.Key, (ConfigEntryBase?)e.Value, e.Value.GetSerializedValue()))
                    .Concat(_orphans.Select(o => (o.Key, (ConfigEntryBase?)null, o.Value)));
                foreach (var section in all.GroupBy(x => x.Key.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
                {
                    sb.Append('[').Append(section.Key).AppendLine("]").AppendLine();
                    foreach ((ConfigDefinition definition, ConfigEntryBase? entry, string value) in section)
                    {
                        entry?.WriteDescription(sb);
                        sb.Append(definition.Key).Append(" = ").AppendLine(value).AppendLine();
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath)!);
                File.WriteAllText(ConfigFilePath, sb.ToString());
            }
        }

        internal void OnSettingChanged(ConfigEntryBase entry)
        {
            SettingChanged?.Invoke(this, new SettingChangedEventArgs(entry));
            lock (_lock)
                if (SaveOnConfigSet && !_loading) Save();
        }
    }

    /// <summary>Turns setting values into the text stored in the file and back.</summary>
    internal static class TomlTypeConverter
    {
        /// <summary>
        /// Any enum or IConvertible type passes this check. BepInEx accepts only types that have a
        /// registered converter, and those include Unity types such as Color and Vector3.
        /// </summary>
        internal static bool CanConvert(Type type) => type.IsEnum || typeof(IConvertible).IsAssignableFrom(type);

        internal static string ConvertToString(object value, Type type) => value switch
        {
            string s => Escape(s),
            bool b => b ? "true" : "false",
            Enum e => e.ToString(),
            IConvertible c => c.ToString(CultureInfo.InvariantCulture),
            _ => value?.ToString() ?? "",
        };

        internal static object ConvertToValue(string text, Type type)
        {
            if (type == typeof(string)) return Unescape(text);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only backslash, newline, carriage return and tab are escaped here. BepInEx also escapes
        /// quotes and other control characters, so strings that contain them are written
        /// differently.
        /// </summary>
        private static string Escape(string s)
            => s.Replace("\\", @"\\").Replace("\n", @"\n").Replace("\r", @"\r").Replace("\t", @"\t");

        private static string Unescape(string s)
        {
            if (!s.Contains('\\')) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c switch { 'n' => '\n', 'r' => '\r', 't' => '\t', _ => c });
            }
            return sb.ToString();
        }
    }
}
