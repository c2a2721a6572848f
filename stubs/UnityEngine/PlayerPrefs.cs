// Stand-in for the Unity engine, not the engine: PlayerPrefs kept in a file in the user's config folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly string itsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "unity3d", Assembly.GetEntryAssembly().GetName().Name, "prefs.json");
        static readonly Store itsStore = File.Exists(itsPath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(itsPath)) : new Store();

        public static int GetInt(string theKey, int theDefault) => itsStore.ints.TryGetValue(theKey, out int theValue) ? theValue : theDefault;

        public static string GetString(string theKey, string theDefault) => itsStore.strings.TryGetValue(theKey, out string theValue) ? theValue : theDefault;

        public static void SetInt(string theKey, int theValue)
        {
            itsStore.ints[theKey] = theValue;
            Save();
        }

        public static void SetString(string theKey, string theValue)
        {
            itsStore.strings[theKey] = theValue;
            Save();
        }

        public static void DeleteKey(string theKey)
        {
            if (itsStore.ints.Remove(theKey) | itsStore.strings.Remove(theKey)) {
                Save();
            }
        }

        /// <summary>
        /// Every SetInt, SetString and DeleteKey that removes a key rewrites the whole file at once
        /// in this stub, whereas Unity keeps changes in memory until PlayerPrefs.Save is called or
        /// the application quits.
        /// </summary>
        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(itsPath));
            File.WriteAllText(itsPath, JsonSerializer.Serialize(itsStore));
        }
    }
}
