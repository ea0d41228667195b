// Stand-in for the Unity engine (UnityEngine): PlayerPrefs (kept in playerprefs.json in Application.persistentDataPath)
// and SystemInfo.deviceUniqueIdentifier (a hash of this machine's id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";
        private static readonly object gate = new object();
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static string loadedFolder;

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Current().ContainsKey(key);
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                string value;
                return Current().TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Current()[key] = value;
                // Every SetString rewrites the whole JSON file at once, while Unity keeps changes
                // in memory and writes them to disk only on Save or when the application quits.
                Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Current();
                Write();
            }
        }

        // The values of the current persistent data folder, read again when the folder changes.
        private static Dictionary<string, string> Current()
        {
            string folder = Application.persistentDataPath;
            if (folder != loadedFolder)
            {
                loadedFolder = folder;
                string file = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, FileName);
                values = file != null && File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                    : new Dictionary<string, string>();
            }
            return values;
        }

        private static void Write()
        {
            if (string.IsNullOrEmpty(loadedFolder))
            {
                return;
            }
            Directory.CreateDirectory(loadedFolder);
            File.WriteAllText(Path.Combine(loadedFolder, FileName), JsonSerializer.Serialize(values));
        }
    }

    public static class SystemInfo
    {
        private static string identifier;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (identifier == null)
                {
                    string source = Environment.MachineName;
                    foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    {
                        if (File.Exists(file) && File.ReadAllText(file).Trim().Length > 0)
                        {
                            source = File.ReadAllText(file).Trim();
                            break;
                        }
                    }
                    identifier = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
                }
                return identifier;
            }
        }
    }
}
