// Stand-in for Unity's engine: the one object world (roots, behaviours, lifecycle, destroys, clock).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// A loaded scene (or the DontDestroyOnLoad holder).
    internal sealed class SceneRecord
    {
        internal readonly string name;
        internal readonly int buildIndex;
        internal bool loaded = true;

        internal SceneRecord(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    internal static class World
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> s_PendingDestroy = new List<(Object, float)>();

        internal static readonly SceneRecord DontDestroyScene = new SceneRecord("DontDestroyOnLoad", -1);
        internal static readonly List<SceneRecord> LoadedScenes = new List<SceneRecord>();
        internal static SceneRecord ActiveScene;
        /// Scene that newly made root objects join (the active scene unless a load is filling another).
        internal static SceneRecord CreationScene;

        // Clock
        internal static float Time, UnscaledTime, DeltaTime, UnscaledDeltaTime, TimeScale = 1f;
        internal static int FrameCount;

        static World() { ResetScenes(); }

        internal static void ResetScenes()
        {
            LoadedScenes.Clear();
            ActiveScene = new SceneRecord("", -1);
            LoadedScenes.Add(ActiveScene);
            CreationScene = null;
        }

        // ---- roots and scenes ----

        internal static void RegisterRoot(GameObject go, SceneRecord scene = null)
        {
            go.m_Scene = scene ?? CreationScene ?? ActiveScene;
            Roots.Add(go);
        }

        internal static void UnregisterRoot(GameObject go) => Roots.Remove(go);

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject r in Roots)
            {
                if (ReferenceEquals(r, go)) return i;
                if (r.m_Scene == go.m_Scene) i++;
            }
            return -1;
        }

        internal static void MoveRoot(GameObject go, int index)
        {
            Roots.Remove(go);
            int seen = 0;
            for (int i = 0; i < Roots.Count; i++)
            {
                if (Roots[i].m_Scene != go.m_Scene) continue;
                if (seen == index) { Roots.Insert(i, go); return; }
                seen++;
            }
            Roots.Add(go);
        }

        internal static GameObject[] RootsSnapshot() => Roots.ToArray();

        internal static GameObject[] RootsOf(SceneRecord scene) => Roots.FindAll(g => g.m_Scene == scene).ToArray();

        internal static void SetScene(Transform t, SceneRecord scene)
        {
            foreach (Transform x in Hierarchy(t)) x.m_GameObject.m_Scene = scene;
        }

        internal static void MarkDontDestroy(GameObject go)
        {
            // This stub detaches a child object and keeps it across loads, whereas Unity only logs
            // a warning for a child, since DontDestroyOnLoad works there just for root objects.
            if (go.transform.m_Parent != null) go.transform.SetParent(null, true);
            Roots.Remove(go);
            RegisterRoot(go, DontDestroyScene);
            SetScene(go.transform, DontDestroyScene);
        }

        /// Pre-order walk of a transform and all its descendants (over a snapshot).
        internal static IEnumerable<Transform> Hierarchy(Transform t)
        {
            yield return t;
            foreach (Transform c in t.m_Children.ToArray())
                foreach (Transform x in Hierarchy(c)) yield return x;
        }

        // As Unity does, the object asked is searched even while inactive; its children only when active.
        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, bool includeInactive)
        {
            foreach (Transform t in Hierarchy(go.transform))
            {
                if (!includeInactive && t.m_GameObject != go && !t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components.ToArray()) yield return c;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject root in RootsSnapshot())
                foreach (Transform t in Hierarchy(root.transform))
                {
                    if (!t.m_GameObject.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(t.m_GameObject)) yield return t.m_GameObject;
                    foreach (Component c in t.m_GameObject.m_Components.ToArray())
                        if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) yield return c;
                }
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract
                || type == typeof(Transform) || type == typeof(RectTransform))
            {
                if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);

            Component c = CreateComponent(go, type);
            if (c is MonoBehaviour mb && go.activeInHierarchy) BecameActive(mb);
            return c;
        }

        /// Makes and attaches a component without any message (used by AddComponent and Instantiate).
        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) Behaviours.Add(mb);
            return c;
        }

        /// The object has just become active in the hierarchy: Awake/OnEnable down the tree.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) BecameActive(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && child.m_GameObject.activeInHierarchy) Activate(child.m_GameObject);
        }

        /// The object has just become inactive in the hierarchy: OnDisable down the tree, coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) Disable(mb);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        static void BecameActive(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb.m_Destroyed || !mb.m_Enabled || mb.m_Running || !mb.m_GameObject.activeInHierarchy) return;
            mb.m_Running = true;
            Messages.Call(mb, "OnEnable");
            QueueStart(mb);
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_Started || mb.m_StartQueued) return;
            mb.m_StartQueued = true;
            s_PendingStart.Add(mb);
        }

        static void Disable(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            if (!mb.m_Running) return;
            mb.m_Running = false;
            Messages.Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null) return;
            if (mb.m_Enabled)
            {
                if (mb.m_GameObject.activeInHierarchy) BecameActive(mb);
            }
            else if (mb.m_Running)
            {
                mb.m_Running = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        /// Start for every behaviour enabled since the last call (those still enabled).
        internal static void RunPendingStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started) continue;
                    if (!mb.m_Running) continue;     // queued again when enabled
                    mb.m_Started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        internal static void CallOnRunning(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (mb.m_Running && mb.m_Started && !mb.m_Destroyed) Messages.Call(mb, message);
        }

        /// A message to every live script on an active object (OnLevelWasLoaded, OnApplicationQuit).
        internal static void Broadcast(string message, object arg, bool hasArg)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
                if (hasArg) Messages.Call(mb, message, arg);
                else Messages.Call(mb, message);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay) => s_PendingDestroy.Add((obj, Time + Math.Max(0f, delay)));

        internal static void RunPendingDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            List<(Object obj, float due)> due = s_PendingDestroy.FindAll(d => d.due <= Time);
            s_PendingDestroy.RemoveAll(d => d.due <= Time);
            foreach ((Object obj, float _) in due) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Running) { mb.m_Running = false; Messages.Call(mb, "OnDisable"); }
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                Forget(mb);
            }
            c.m_GameObject?.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<Transform> all = new List<Transform>(Hierarchy(go.transform));
            foreach (Transform t in all)
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Running) { mb.m_Running = false; Messages.Call(mb, "OnDisable"); }
            foreach (Transform t in all)
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, "OnDestroy");

            Transform tr = go.transform;
            if (tr.m_Parent != null) tr.m_Parent.m_Children.Remove(tr);
            else Roots.Remove(go);
            foreach (Transform t in all)
            {
                Roots.Remove(t.m_GameObject);
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (c is MonoBehaviour mb) Forget(mb);
                    c.m_Destroyed = true;
                }
                t.m_GameObject.m_Destroyed = true;
            }
        }

        static void Forget(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb, null);
            Behaviours.Remove(mb);
            s_PendingStart.Remove(mb);
        }

        /// Destroys every root in the given scenes (all scenes when null), at once.
        internal static void DestroyAll(Predicate<GameObject> which)
        {
            foreach (GameObject go in RootsSnapshot())
                if (which == null || which(go)) DestroyNow(go);
        }

        internal static void Clear()
        {
            DestroyAll(null);
            Roots.Clear();
            Behaviours.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            ResetScenes();
            Time = UnscaledTime = DeltaTime = UnscaledDeltaTime = 0f;
            TimeScale = 1f;
            FrameCount = 0;
        }
    }
}
