// Stand-in for the maker's common library (outside code), written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace SysaniaCommon
{
    public static class ApplicationInfo
    {
        /// <summary>Global pause flag: false while the server is busy (backup/restore) or shutting down.</summary>
        public static bool RunApplication { get; set; } = true;

        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private static bool autoStart;

        /// <summary>Start at logon: the HKCU Run value on Windows, a value in memory elsewhere.</summary>
        public static bool startWithWindows
        {
            get
            {
                if (!OnWindows) return autoStart;
                try { using (var key = Registry.CurrentUser.OpenSubKey(RunKey)) return key?.GetValue(AppName) != null; }
                catch { return autoStart; }
            }
            set
            {
                autoStart = value;
                if (!OnWindows) return;
                try
                {
                    using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
                    {
                        if (value) key.SetValue(AppName, "\"" + ExePath + "\"");
                        else key.DeleteValue(AppName, false);
                    }
                }
                catch { }
            }
        }

        private static bool OnWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;
        private static string ExePath => Assembly.GetEntryAssembly()?.Location ?? AppDomain.CurrentDomain.FriendlyName;
        private static string AppName => Path.GetFileNameWithoutExtension(ExePath);
    }

    /// <summary>Runtime folders under the exe's folder, each created on first use (no trailing separator).</summary>
    public static class ApplicationFilePath
    {
        public static string configPath => Folder("config");
        public static string logFilePath => Folder("log");
        public static string DataPath => Folder("data");
        public static string pluginsPath => Folder("plugins");

        private static string Folder(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Managed ini reader/writer with the semantics of GetPrivateProfileInt/WritePrivateProfileString:
    /// names are case-insensitive, a missing file/section/key gives the default, a write creates the
    /// file, section or key and keeps every other line. A null or empty file name reads defaults and
    /// writes nothing.
    /// </summary>
    public static class IniFileHelper
    {
        private static readonly object sync = new object();

        public static int GetInt(string section, string key, int defaultValue, string fileName)
        {
            string value = ReadValue(section, key, fileName);
            if (value == null) return defaultValue;
            Match m = Regex.Match(value, @"^[-+]?\d+");
            return m.Success && int.TryParse(m.Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int result) ? result : 0;
        }

        public static void WriteInt(string section, string key, int value, string fileName)
            => WriteValue(section, key, value.ToString(CultureInfo.InvariantCulture), fileName);

        public static string GetString(string section, string key, string defaultValue, string fileName)
            => ReadValue(section, key, fileName) ?? defaultValue;

        public static void WriteString(string section, string key, string value, string fileName)
            => WriteValue(section, key, value, fileName);

        internal static string ReadValue(string section, string key, string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            lock (sync)
            {
                if (!File.Exists(fileName)) return null;
                string current = null;
                foreach (string raw in File.ReadAllLines(fileName))
                {
                    string line = raw.Trim();
                    if (IsSection(line)) { current = line.Substring(1, line.Length - 2).Trim(); continue; }
                    int eq = line.IndexOf('=');
                    if (eq > 0 && Same(current, section) && Same(line.Substring(0, eq).Trim(), key))
                        return line.Substring(eq + 1).Trim();
                }
                return null;
            }
        }

        /// <summary>
        /// A null value here writes "key=" and a null key matches no line, so "=value" is added to
        /// the section; WritePrivateProfileString differs, since a null string deletes the key and
        /// a null key name deletes the whole section.
        /// </summary>
        internal static void WriteValue(string section, string key, string value, string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return;
            lock (sync)
            {
                var lines = File.Exists(fileName) ? new List<string>(File.ReadAllLines(fileName)) : new List<string>();
                string current = null;
                int lastOfSection = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    string line = lines[i].Trim();
                    if (IsSection(line))
                    {
                        current = line.Substring(1, line.Length - 2).Trim();
                        if (Same(current, section)) lastOfSection = i;
                        continue;
                    }
                    if (!Same(current, section) || line.Length == 0) continue;
                    lastOfSection = i;
                    int eq = line.IndexOf('=');
                    if (eq > 0 && Same(line.Substring(0, eq).Trim(), key))
                    {
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(fileName, lines);
                        return;
                    }
                }
                if (lastOfSection >= 0) lines.Insert(lastOfSection + 1, key + "=" + value);
                else { lines.Add("[" + section + "]"); lines.Add(key + "=" + value); }
                File.WriteAllLines(fileName, lines);
            }
        }

        private static bool IsSection(string line) => line.Length > 1 && line[0] == '[' && line[line.Length - 1] == ']';
        private static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}

namespace SysaniaCommon.Configuration
{
    /// <summary>
    /// Application settings kept apart from config.ini, in configPath/settings.ini section [settings].
    /// No cache: a Set is seen by the next Get. Keys the program reads have defaults.
    /// </summary>
    public static class ConfigurationMaster
    {
        private const string Section = "settings";
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "MaxOperation", "5" },                 // cabin burns/upgrades at once (UI range 1..100)
            { "XinChenDeviceClientPort", "8000" },  // XinChen cabin TCP port (UI range 1000..65535)
        };

        private static string FileName => Path.Combine(ApplicationFilePath.configPath, "settings.ini");

        public static string Get(string key)
        {
            string value = IniFileHelper.ReadValue(Section, key, FileName);
            if (value == null) Defaults.TryGetValue(key, out value);
            return value;
        }

        public static void Set(string key, string value) => IniFileHelper.WriteValue(Section, key, value, FileName);
    }
}
