// Stand-in for Unity's engine: SceneManager, Scene and LoadSceneMode over the stand-in's build list.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal readonly SceneRecord m_Record;

        internal Scene(SceneRecord record) { m_Record = record; }

        public string name => m_Record?.name;
        public int buildIndex => m_Record?.buildIndex ?? -1;
        public bool isLoaded => m_Record != null && m_Record.loaded;
        public int rootCount => m_Record == null ? 0 : World.RootsOf(m_Record).Length;
        public GameObject[] GetRootGameObjects() => m_Record == null ? new GameObject[0] : World.RootsOf(m_Record);
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Scenes.BuildList.Count;

        public static Scene GetActiveScene() => new Scene(World.ActiveScene);

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneRecord r in World.LoadedScenes) if (r.name == name) return new Scene(r);
            return default;
        }

        /// Loads at the end of the current frame, as Unity does.
        public static void LoadScene(string sceneName) => Scenes.Queue(sceneName, -1, LoadSceneMode.Single, null);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Scenes.Queue(sceneName, -1, mode, null);
        public static void LoadScene(int sceneBuildIndex) => Scenes.Queue(null, sceneBuildIndex, LoadSceneMode.Single, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Scenes.Queue(null, sceneBuildIndex, mode, null);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Scenes.Queue(sceneName, -1, mode, op);
            return op;
        }
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.SceneManagement;

    internal static class Scenes
    {
        internal static readonly List<(string name, Type[] roots)> BuildList = new List<(string, Type[])>();
        internal static readonly Dictionary<string, Action<GameObject[]>> Content = new Dictionary<string, Action<GameObject[]>>();
        /// Objects a scene's content makes while the scene is built; activated with its roots.
        internal static List<GameObject> Building;
        static readonly List<(string name, int index, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, int, LoadSceneMode, AsyncOperation)>();

        internal static void Register(string name, Type[] roots)
        {
            int i = BuildList.FindIndex(s => s.name == name);
            if (i >= 0) BuildList[i] = (name, roots ?? new Type[0]);
            else BuildList.Add((name, roots ?? new Type[0]));
        }

        internal static void Queue(string name, int index, LoadSceneMode mode, AsyncOperation op)
        {
            // The operation reports 0.9 from the moment it is queued and finishes when the queued
            // load runs, unlike Unity, which raises progress gradually while loading.
            if (op != null) op.m_Progress = 0.9f;
            s_Pending.Add((name, index, mode, op));
        }

        internal static void RunPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                var p = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(p.name, p.index, p.mode, p.op);
            }
        }

        static void Load(string name, int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (name != null) index = BuildList.FindIndex(s => s.name == name);
            if (index < 0 || index >= BuildList.Count)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                // An async load of a scene missing from the build list still gets its operation
                // finished, unlike Unity, whose LoadSceneAsync returns null for such a scene.
                op?.Finish();
                return;
            }
            (string sceneName, Type[] roots) = BuildList[index];

            SceneRecord record = new SceneRecord(sceneName, index);
            if (mode == LoadSceneMode.Single)
            {
                World.DestroyAll(go => go.m_Scene != World.DontDestroyScene);
                foreach (SceneRecord old in World.LoadedScenes) old.loaded = false;
                World.LoadedScenes.Clear();
                World.ActiveScene = record;
            }
            else
            {
                // Loading a scene additively that is already loaded drops the earlier record from
                // the loaded list, unlike Unity, which keeps both as separate scene instances.
                World.LoadedScenes.RemoveAll(r => r.name == sceneName);
            }
            World.LoadedScenes.Add(record);

            List<GameObject> made = new List<GameObject>();
            SceneRecord before = World.CreationScene;
            World.CreationScene = record;
            try
            {
                foreach (Type t in roots) made.Add(SceneFiller.BuildRoot(t));
                if (Content.TryGetValue(sceneName, out Action<GameObject[]> content))
                {
                    Building = new List<GameObject>();
                    content(made.ToArray());
                    made.AddRange(Building);
                }
            }
            finally
            {
                World.CreationScene = before;
                Building = null;
            }
            foreach (GameObject go in made) if (go != null) go.SetActive(true);

            op?.Finish();
            World.Broadcast("OnLevelWasLoaded", index, true);
            Engine.RaiseSceneLoaded(sceneName);
        }

        internal static void Clear()
        {
            BuildList.Clear();
            Content.Clear();
            s_Pending.Clear();
        }
    }
}
