// The host side of the Unity stand-in (not Unity API): what the Unity editor and player do for a project,
// for the example and the tests. Project settings, the build list of scenes, stepping frames, quitting,
// and resetting everything to a new process between tests.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static partial class Host
    {
        static readonly string[] BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static string[] Layers = NewLayers();
        public static string DataPath = DefaultDataPath();
        public static string Version = "1.0";
        public static int ScreenWidth = 1080, ScreenHeight = 1920;
        public static bool DevelopmentBuild;
        public static bool Quitting { get; private set; }
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static event Action Resetting;

        static string[] NewLayers()
        {
            var layers = new string[32];
            BuiltinLayers.CopyTo(layers, 0);
            return layers;
        }
        static string DefaultDataPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
        }

        // Marks a hierarchy as a prefab asset: in no scene, never found, woken or updated; Instantiate clones it.
        public static GameObject Prefab(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.m_IsAsset = true;
            return root;
        }

        public static void SetScreen(int width, int height) { ScreenWidth = width; ScreenHeight = height; }
        public static void RegisterScene(string name, Action build) { SceneManager.s_BuildList.Add(new KeyValuePair<string, Action>(name, build)); }

        // Opens the first scene of the build list, as the player does at launch.
        public static void Boot() { SceneManager.Load(0, LoadSceneMode.Single); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Quitting; i++) Loop.Frame();
        }
        public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds / Loop.FrameTime - 0.001f)); }

        public static void Pause(bool paused) { Loop.Broadcast("OnApplicationPause", paused, false); }

        // OnApplicationQuit to every active behaviour, then the PlayerPrefs are written, as the player does.
        public static void Quit()
        {
            if (Quitting) return;
            Loop.Broadcast("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            Quitting = true;
        }

        // Back to a new process: every object becomes destroyed (no OnDestroy), the scenes, time, settings,
        // saved-prefs cache and each stand-in's own state are cleared.
        public static void Reset()
        {
            Loop.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Layers = NewLayers();
            DataPath = DefaultDataPath();
            Version = "1.0";
            SetScreen(1080, 1920);
            DevelopmentBuild = false;
            Quitting = false;
            Errors.Clear();
            Resetting?.Invoke();
        }
    }
}
