// Stand-in for Unity's engine: the controls a host (player or test) uses to drive the stand-in world.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// One frame: pending Starts, FixedUpdate, Update, coroutines, Invoke timers, animation events, FrameHooks, LateUpdate,
        /// end-of-frame coroutines, due destroys, then pending scene loads. Time advances by dt (scaled).
        public static void Step(float dt = 1f / 30f)
        {
            World.FrameCount++;
            World.UnscaledDeltaTime = dt;
            World.DeltaTime = dt * World.TimeScale;
            World.Time += World.DeltaTime;
            World.UnscaledTime += dt;
            s_KeysDown = s_KeysNext;
            s_KeysNext = new HashSet<KeyCode>();

            Web.CompletePending();
            World.RunPendingStarts();
            World.CallOnRunning("FixedUpdate");
            Coroutines.Tick(Coroutines.Wait.FixedUpdate);
            World.RunPendingStarts();
            World.CallOnRunning("Update");
            Coroutines.Tick(Coroutines.Wait.NextFrame);
            Invokes.Tick();
            Animator.FireEvents();
            FrameHooks?.Invoke(World.DeltaTime);
            World.CallOnRunning("LateUpdate");
            Coroutines.Tick(Coroutines.Wait.EndOfFrame);
            World.RunPendingDestroys();
            Scenes.RunPendingLoads();
            s_KeysDown = new HashSet<KeyCode>();
        }

        /// Steps until done() is true (checked before each frame); false if maxFrames pass first.
        public static bool StepUntil(Func<bool> done, float dt = 1f / 30f, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step(dt);
            }
            return done();
        }

        /// Other stand-ins (tweens, Spine...) tick here once per frame with the scaled delta time.
        public static event Action<float> FrameHooks;

        /// Destroys every object (DontDestroyOnLoad too), clears PlayerPrefs memory, the clock, the build
        /// list, prefabs, pending work and keys. The address map, ResourcesRoot and event handlers stay.
        public static void Reset()
        {
            World.Clear();
            Scenes.Clear();
            Web.Clear();
            PlayerPrefs.Clear();
            AudioListener.volume = 1f;
            s_Prefabs.Clear();
            s_KeysDown = new HashSet<KeyCode>();
            s_KeysNext = new HashSet<KeyCode>();
            QuitRequested = false;
            Resetting?.Invoke();
        }

        /// Raised by Reset, so other stand-ins (tweens) drop what belonged to the old world.
        public static event Action Resetting;

        // ---- web addresses ----

        /// Prefix map applied to every WWW url, e.g. "https://game.example" -> "http://127.0.0.1:PORT".
        public static readonly Dictionary<string, string> AddressMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// The url with the longest matching AddressMap prefix replaced.
        public static string MapUrl(string url)
        {
            if (url == null) return null;
            string best = null;
            foreach (string prefix in AddressMap.Keys)
                if (url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && (best == null || prefix.Length > best.Length))
                    best = prefix;
            return best == null ? url : AddressMap[best] + url.Substring(best.Length);
        }

        /// Longest wait (real seconds) a frame makes for a WWW request still in flight.
        public static float RequestWaitSeconds = 20f;

        // ---- scenes and prefabs ----

        /// Adds a scene to the build list (in order) with the script types its root objects carry.
        public static void RegisterScene(string name, params Type[] rootScripts) => Scenes.Register(name, rootScripts);

        /// Adds a scene whose content is built with it: content gets the roots, built and filled but not yet
        /// awake, and may add children and further roots (SceneObject); all wake together, as Unity loads a scene whole.
        public static void RegisterScene(string name, Action<GameObject[]> content, params Type[] rootScripts)
        {
            Scenes.Register(name, rootScripts);
            Scenes.Content[name] = content;
        }

        /// An inactive root object: while a scene is built, it belongs to that scene and wakes with its roots.
        public static GameObject SceneObject(string name)
        {
            GameObject go = new GameObject(name, false);
            Scenes.Building?.Add(go);
            return go;
        }

        /// The object Resources.Load returns for a GameObject path.
        public static void RegisterPrefab(string path, GameObject prefab) => s_Prefabs[path] = prefab;

        /// Registers a stand-in prefab for the path: an object carrying the script, its fields filled as a
        /// scene's would be, named after its asset and kept active under an inactive holder as a saved prefab is
        /// (no Awake until copied).
        public static GameObject RegisterPrefab(string path, Type scriptType)
        {
            GameObject holder = new GameObject("Prefab " + path, false);
            Object.DontDestroyOnLoad(holder);
            GameObject prefab = SceneFiller.BuildRoot(scriptType);
            prefab.name = path.Substring(path.LastIndexOf('/') + 1);
            prefab.transform.SetParent(holder.transform, false);
            prefab.SetActive(true);
            RegisterPrefab(path, prefab);
            return prefab;
        }

        internal static GameObject FindPrefab(string path) => s_Prefabs.TryGetValue(path, out GameObject go) && go != null ? go : null;

        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        /// Builds a scene root object for the script type (placeholder-filled as a scene load would) in the
        /// active scene, then Awake/OnEnable run. Start follows on the next frame.
        public static GameObject CreateSceneRoot(Type scriptType)
        {
            GameObject go = SceneFiller.BuildRoot(scriptType);
            go.SetActive(true);
            return go;
        }

        public static T CreateSceneRoot<T>() where T : Component => CreateSceneRoot(typeof(T)).GetComponent<T>();

        /// Live root objects of every loaded scene, DontDestroyOnLoad ones included, in order.
        public static IEnumerable<GameObject> RootObjects => World.RootsSnapshot();

        // ---- keys ----

        static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysNext = new HashSet<KeyCode>();

        /// The key is down during the next frame only.
        public static void PressKey(KeyCode key) => s_KeysNext.Add(key);

        /// Whether the key is down in the current frame (read by Input).
        public static bool IsKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        // ---- resources ----

        static string s_ResourcesRoot;

        /// Folder read by Resources.Load. Default: src/Resources, looked for upward from the current
        /// directory and from the application's base directory (null when there is none).
        public static string ResourcesRoot
        {
            get => s_ResourcesRoot ??= FindResourcesRoot();
            set => s_ResourcesRoot = value;
        }

        static string FindResourcesRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "src", "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
            }
            return null;
        }

        // ---- events and flags ----

        /// Every Debug.Log* line (warnings and errors prefixed "Warning: " / "Error: ").
        public static event Action<string> LogWritten;

        /// The scene name after each load.
        public static event Action<string> SceneLoaded;

        /// A Resources.Load path (or asset-bundle asset) the source lacks; placeholder art counts as lacking.
        public static event Action<string> ResourceMissing;

        /// Raised by Application.Quit, after OnApplicationQuit messages.
        public static event Action Quitting;

        /// Set by Application.Quit.
        public static bool QuitRequested { get; private set; }

        internal static void WriteLog(string line) => LogWritten?.Invoke(line);
        internal static void RaiseSceneLoaded(string name) => SceneLoaded?.Invoke(name);
        internal static void RaiseResourceMissing(string path) => ResourceMissing?.Invoke(path);

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            World.Broadcast("OnApplicationQuit", null, false);
            Quitting?.Invoke();
        }
    }
}
