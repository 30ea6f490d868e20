/*
 * Plain stand-in for Unity's engine class UnityEngine.PlayerPrefs, which is not rebuilt here. It
 * keeps whole numbers and texts by key in memory; Save writes them all to PlayerPrefs.dat in the
 * current directory, and the first use loads that file back, so what was saved survives a restart.
 */
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Stores whole numbers and texts by key, in memory until Save writes them to a file.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.dat";
        private static readonly Dictionary<string, object> entries = Load();

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            if (!File.Exists(FileName)) { return loaded; }
            using (BinaryReader reader = new BinaryReader(File.OpenRead(FileName)))
            {
                for (int count = reader.ReadInt32(); count > 0; count--)
                {
                    string key = reader.ReadString();
                    loaded[key] = reader.ReadBoolean() ? (object)reader.ReadInt32() : reader.ReadString();
                }
            }
            return loaded;
        }

        /// <summary>
        /// Writes all entries to the save file.
        /// </summary>
        public static void Save()
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(FileName)))
            {
                writer.Write(entries.Count);
                foreach (KeyValuePair<string, object> entry in entries)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value is int);
                    if (entry.Value is int number) { writer.Write(number); }
                    else { writer.Write((string)entry.Value); }
                }
            }
        }

        public static bool HasKey(string key)
        {
            return entries.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            entries.Remove(key);
        }

        /// <summary>
        /// Returns the whole number stored under key, or defaultValue when there is none.
        /// </summary>
        public static int GetInt(string key, int defaultValue)
        {
            return entries.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            entries[key] = value;
        }

        /// <summary>
        /// Returns the text stored under key, or defaultValue when there is none.
        /// </summary>
        public static string GetString(string key, string defaultValue = "")
        {
            return entries.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            entries[key] = value;
        }
    }
}
