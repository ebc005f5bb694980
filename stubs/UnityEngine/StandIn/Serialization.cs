// Stand-in for Unity's engine: which fields Unity would serialize, used by Instantiate and scene-root filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Serialization
    {
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        /// The engine's own base classes, whose state the stand-in handles itself.
        internal static bool IsCoreBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);

        internal static bool IsEngineType(Type t) => t.Assembly == EngineAssembly;

        /// Type levels from the most derived down to (not including) the core bases.
        internal static IEnumerable<Type> Levels(Type type)
        {
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType) yield return t;
        }

        /// A field Unity serializes: public or [SerializeField], not static/const/readonly/[NonSerialized],
        /// and of a type Unity can serialize.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            if (t.IsValueType) return IsEngineType(t) || t.IsSerializable;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            return (t.IsSerializable || IsEngineType(t)) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (Exception) { return null; }
        }
    }
}
