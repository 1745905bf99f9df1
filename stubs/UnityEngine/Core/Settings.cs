// Stand-in for UnityEngine's Application, Screen, Debug, PlayerPrefs and LayerMask, read from the
// host's project settings; PlayerPrefs are kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
        public static string version { get { return Host.Version; } }
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() { Host.Quit(); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static int width { get { return Host.ScreenWidth; } }
        public static int height { get { return Host.ScreenHeight; } }
        public static Resolution currentResolution
        {
            // refreshRate is fixed at 60 here, where Unity reports the display's actual refresh
            // rate.
            get { return new Resolution { width = Host.ScreenWidth, height = Host.ScreenHeight, refreshRate = 60 }; }
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return Host.DevelopmentBuild; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception)
        {
            Host.Errors.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
        /// <summary>
        /// Both draw methods do nothing here, while Unity draws the line in the editor's Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(Host.Layers, layerName); }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Store Data
        {
            get
            {
                if (s_Store == null)
                    s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return s_Store;
            }
        }
        internal static void Reset() { s_Store = null; }

        public static void SetInt(string key, int value) { DeleteKey(key); Data.Ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.Floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.Strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Data.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.Strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void DeleteKey(string key) { Data.Ints.Remove(key); Data.Floats.Remove(key); Data.Strings.Remove(key); }
        public static void DeleteAll() { s_Store = new Store(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
    }
}
