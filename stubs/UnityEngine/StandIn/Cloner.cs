// Stand-in for Unity's engine: Instantiate (copies a hierarchy and its components' serialized fields,
// re-pointing references inside the copy to the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        const int MaxDepth = 8;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.NewIdentityClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = Build(source, null, map, pairs);
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map, 0);
            root.name = source.name + "(Clone)";

            Transform rt = root.transform, st = source.transform;
            if (position.HasValue)
            {
                if (parent != null) rt.SetParent(parent, false);
                rt.position = position.Value;
                rt.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent != null && !worldPositionStays)
            {
                rt.SetParent(parent, false);
            }
            else
            {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotation = st.rotation;
                rt.m_LocalScale = st.lossyScale;
                if (parent != null) rt.SetParent(parent, true);
            }

            root.SetActive(source.m_ActiveSelf);
            return original is Component c ? (Object)map[c] : root;
        }

        static GameObject Build(GameObject source, GameObject parentCopy, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            // The copy's root stays inactive until its fields are in place; Awake/OnEnable follow.
            GameObject go = new GameObject(source.name, parentCopy != null && source.m_ActiveSelf);
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;

            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            to.CopyLayoutFrom(from);
            if (parentCopy != null) to.SetParent(parentCopy.transform, false);

            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform) continue;
                Component copy = World.CreateComponent(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
                Build(child.m_GameObject, go, map, pairs);
            return go;
        }

        /// Project classes: serialized fields only. Engine classes (Image, Text...): every field but delegates.
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (Type level in Serialization.Levels(from.GetType()))
            {
                bool engine = Serialization.IsEngineType(level);
                foreach (FieldInfo f in level.GetFields(Serialization.Declared))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (engine ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serialization.IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = v.GetType();
            // A project's [Serializable] struct is copied field by field, so references inside it are re-pointed too.
            bool projectStruct = t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsSerializable && !Serialization.IsEngineType(t) && t.Assembly != typeof(object).Assembly;
            if ((t.IsValueType && !projectStruct) || v is string || v is Delegate) return v;
            // Past MaxDepth nested levels, the clone keeps the original's own instance instead of
            // a copy, so a change made through either one shows in both. In Unity, a clone never
            // shares a serialized plain object with its original.
            if (depth > MaxDepth) return v;
            if (v is Array a)
            {
                Type et = t.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et) || a.Rank != 1) return Array.CreateInstance(et, 0);
                Array copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (Serialization.IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return copy;
                foreach (object e in (IList)v) copy.Add(CopyValue(e, map, depth + 1));
                return copy;
            }
            bool deep = Serialization.IsEngineType(t)
                || (t.IsSerializable && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"));
            if (!deep || (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)) return v;
            object clone = Serialization.NewInstance(t);
            if (clone == null) return v;
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }
    }
}
