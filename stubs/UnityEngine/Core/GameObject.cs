// Stand-in for Unity's engine: GameObject (name, active flag, tag, layer, components, Find, SendMessage).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneRecord m_Scene;
        readonly RectTransform m_Transform;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            m_ActiveSelf = active;
            // Every object built through these constructors gets a RectTransform, so `transform is
            // RectTransform` holds here. A new GameObject in Unity gets a plain Transform.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            World.RegisterRoot(this);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public string tag
        {
            get => m_Tag;
            // Any string is accepted, and null becomes "Untagged". Unity throws a UnityException
            // when the tag is not defined in the project.
            set => m_Tag = value ?? "Untagged";
        }

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object this silently does nothing. Unity throws
            // MissingReferenceException instead.
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                if (now) World.Activate(this);
                else World.Deactivate(this);
            }
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => World.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (Component c in World.ComponentsInChildren(this, includeInactive)) if (c is T t) return t;
            return default;
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Component c in World.ComponentsInChildren(this, includeInactive)) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in World.ComponentsInChildren(this, includeInactive)) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in World.ComponentsInChildren(this, includeInactive)) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        /// Self, then each parent; inactive objects are skipped (as Unity does).
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components) if (c is T found) return found;
            }
            return default;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (m_Destroyed) return;
            bool received = Messages.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (m_Destroyed) return;
            bool received = false;
            foreach (Transform t in World.Hierarchy(m_Transform))
                if (t.m_GameObject.activeInHierarchy) received |= Messages.SendToObject(t.m_GameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- find ----

        /// Finds an active object by name, or by a "Parent/Child" path.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            bool rootOnly = name.StartsWith("/");
            foreach (GameObject root in World.RootsSnapshot())
            {
                foreach (Transform t in World.Hierarchy(root.m_Transform))
                {
                    if (rootOnly && t.m_Parent != null) continue;
                    GameObject go = t.m_GameObject;
                    if (go.name != first || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform found = t.Find(path.Substring(slash + 1));
                    if (found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that no object carries gives null here. Unity throws a UnityException when the tag
        /// is not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject root in World.RootsSnapshot())
                foreach (Transform t in World.Hierarchy(root.m_Transform))
                    if (t.m_GameObject.m_Tag == tag && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            return null;
        }
    }
}
