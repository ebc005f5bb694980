// Stand-in for Unity's engine: builds a scene root object for a script type and fills its serialized fields
// the way Unity's loader leaves them when the scene itself is not available:
//   strings "", lists/arrays empty, [Serializable] classes new (filled the same way), and each unassigned
//   UnityEngine.Object reference a blank placeholder: a child GameObject named after the field (carrying the
//   component for a component type, filled the same way), or a new asset instance for an asset type.
//   A component type already present along the chain of owners is pointed at that owner instead of repeated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class SceneFiller
    {
        const int MaxClassDepth = 7;

        /// Makes the root inactive, filled; the caller activates it.
        internal static GameObject BuildRoot(Type scriptType)
        {
            if (scriptType == null || !typeof(Component).IsAssignableFrom(scriptType))
                throw new ArgumentException("A scene root needs a component type: " + scriptType);
            GameObject go = new GameObject(scriptType.Name, false);
            Component c = go.AddComponent(scriptType);
            if (c != null) FillComponent(c, new List<Component> { c });
            return go;
        }

        static void FillComponent(Component c, List<Component> chain)
        {
            FillFields(c, c.gameObject, chain, 0);
        }

        static void FillFields(object target, GameObject owner, List<Component> chain, int classDepth)
        {
            foreach (Type level in Serialization.Levels(target.GetType()))
            {
                if (Serialization.IsEngineType(level)) continue;
                foreach (FieldInfo f in level.GetFields(Serialization.Declared))
                {
                    if (!Serialization.IsSerialized(f)) continue;
                    object current = f.GetValue(target);
                    object filled = FillValue(current, f.FieldType, f.Name, owner, chain, classDepth);
                    if (!ReferenceEquals(current, filled)) f.SetValue(target, filled);
                }
            }
        }

        static object FillValue(object current, Type type, string fieldName, GameObject owner, List<Component> chain, int classDepth)
        {
            if (type == typeof(string)) return current ?? "";
            if (type.IsValueType) return current;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (current is Object o && o != null) return current;
                return Placeholder(type, fieldName, owner, chain, classDepth);
            }
            if (type.IsArray) return current ?? Array.CreateInstance(type.GetElementType(), 0);
            if (Serialization.IsList(type)) return current ?? Activator.CreateInstance(type);
            if (classDepth >= MaxClassDepth) return current;
            object value = current ?? Serialization.NewInstance(type);
            if (value != null && !Serialization.IsEngineType(type)) FillFields(value, owner, chain, classDepth + 1);
            return value;
        }

        static object Placeholder(Type type, string fieldName, GameObject owner, List<Component> chain, int classDepth)
        {
            if (type == typeof(GameObject)) return Child(owner, fieldName);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner, fieldName).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
                for (int i = chain.Count - 1; i >= 0; i--)
                    if (type.IsInstanceOfType(chain[i])) return chain[i];
                GameObject child = Child(owner, fieldName);
                Component c = child.AddComponent(type);
                if (c == null) return null;
                List<Component> next = new List<Component>(chain) { c };
                FillComponent(c, next);
                return c;
            }
            if (type == typeof(Object) || type.IsAbstract) return null;
            if (type.GetConstructor(Type.EmptyTypes) == null) return null;
            Object asset = (Object)Activator.CreateInstance(type);
            asset.name = fieldName;
            return asset;
        }

        static GameObject Child(GameObject owner, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }
    }
}
