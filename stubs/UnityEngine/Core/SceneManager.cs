// Stand-in for UnityEngine.SceneManagement: a build list of scenes that the host registers as builder
// functions; Single and Additive loads finish on the next frame, as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// This stub reports progress as only 0 or 1. Unity reports values in between while
        /// loading, holding at 0.9 until the scene is activated.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        internal Action Work;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly SceneManager.SceneData m_Data;
        internal Scene(SceneManager.SceneData data) { m_Data = data; }

        public string name { get { return m_Data?.Name; } }
        public int buildIndex { get { return m_Data == null ? -1 : m_Data.BuildIndex; } }
        public bool isLoaded { get { return m_Data != null && m_Data.Loaded; } }
        public bool IsValid() { return m_Data != null; }
        public GameObject[] GetRootGameObjects()
        {
            SceneManager.SceneData data = m_Data;
            return Loop.s_All.Where(g => g.transform.parent == null && g.m_Scene == data && data != null && !g.m_IsAsset).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_Data == null ? 0 : m_Data.GetHashCode(); }
        internal SceneManager.SceneData Data { get { return m_Data; } }
    }

    public static class SceneManager
    {
        internal class SceneData { public string Name; public int BuildIndex; public bool Loaded = true; }

        internal static readonly List<KeyValuePair<string, Action>> s_BuildList = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        static SceneData s_Active, s_Building, s_DontDestroy;

        internal static SceneData DontDestroyScene
        {
            get { return s_DontDestroy ?? (s_DontDestroy = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1 }); }
        }
        internal static SceneData SceneForNewObject
        {
            get { return s_Building ?? s_Active ?? (s_Active = Add("Untitled", -1)); }
        }

        static SceneData Add(string name, int index)
        {
            var data = new SceneData { Name = name, BuildIndex = index };
            s_Loaded.Add(data);
            return data;
        }

        internal static void Reset()
        {
            s_BuildList.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = s_Building = s_DontDestroy = null;
        }

        public static int sceneCountInBuildSettings { get { return s_BuildList.Count; } }
        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }
        public static Scene GetActiveScene() { return new Scene(s_Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_Active = scene.Data;
            return true;
        }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(s_Loaded.FirstOrDefault(s => s.BuildIndex == buildIndex)); }
        public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(s => s.Name == name)); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Only an exact build-list name matches here, whereas Unity also accepts the scene's
            // path.
            int index = s_BuildList.FindIndex(s => s.Key == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return LoadSceneAsync(index, mode);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The build index is not range-checked. An index outside the build list throws when
            // ProcessPending runs the load, whereas Unity logs an error instead.
            var op = new AsyncOperation();
            op.Work = () => Load(sceneBuildIndex, mode);
            s_Pending.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Unload(scene.Data); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Unload(GetSceneByName(sceneName).Data); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return Unload(GetSceneByBuildIndex(sceneBuildIndex).Data); }
        static AsyncOperation Unload(SceneData data)
        {
            // This stub goes ahead with unloading the last loaded scene, which Unity refuses with
            // an error.
            if (data == null || !data.Loaded) return null;
            var op = new AsyncOperation();
            op.Work = () => Close(data);
            s_Pending.Add(op);
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (AsyncOperation op in s_Pending.ToArray())
            {
                s_Pending.Remove(op);
                op.Work();
                op.isDone = true;
            }
        }

        static void Close(SceneData data)
        {
            foreach (GameObject go in new Scene(data).GetRootGameObjects()) Loop.DestroyNow(go);
            data.Loaded = false;
            s_Loaded.Remove(data);
            if (s_Active == data) s_Active = s_Loaded.FirstOrDefault();
        }

        // Builds the scene with Awake deferred, then wakes every active object of it.
        internal static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in s_Loaded.ToArray()) Close(loaded);
                Time.s_LevelLoadTime = Time.s_Time;
            }
            SceneData data = Add(s_BuildList[index].Key, index);
            if (s_Active == null || mode == LoadSceneMode.Single) s_Active = data;
            s_Building = data;
            Loop.s_Deferring = true;
            try { s_BuildList[index].Value(); }
            finally { s_Building = null; Loop.s_Deferring = false; }
            foreach (GameObject root in new Scene(data).GetRootGameObjects()) Loop.Activate(root);
        }
    }
}
