// Stand-in for Unity's engine: calls script messages (Awake, Update, SendMessage targets...) by name via reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// Methods with this name on the type and its bases (most derived first), public or not.
        static MethodInfo[] Methods(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
            found = list.ToArray();
            s_Cache[(type, name)] = found;
            return found;
        }

        static MethodInfo Pick(Type type, string name, object arg, bool hasArg)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Methods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; }
                else if (ps.Length == 1 && one == null)
                {
                    Type pt = ps[0].ParameterType;
                    if (arg == null || pt.IsInstanceOfType(arg)) one = m;
                }
            }
            if (hasArg) return one ?? none;
            return none ?? one;
        }

        /// A lifecycle message with no argument; exceptions are logged as Unity does.
        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Pick(mb.GetType(), name, null, false);
            // A lifecycle message method that takes a parameter is skipped silently in this stub,
            // whereas Unity logs a script error saying that message cannot take parameters.
            if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null);
        }

        internal static void Call(MonoBehaviour mb, string name, object arg) => Invoke(mb, Pick(mb.GetType(), name, arg, true), arg);

        static bool Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? Default(ps[0].ParameterType) };
            try
            {
                object result = m.Invoke(mb, args);
                // In this stub, any message method declared to return IEnumerator runs as a
                // coroutine, Awake and Update included, whereas Unity does not let Awake or Update
                // act as coroutines.
                if (result is IEnumerator e && m.ReturnType == typeof(IEnumerator)) Coroutines.Start(mb, e, m.Name);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            return true;
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        /// SendMessage: every script on the object with the method receives it. Inactive objects receive nothing.
        internal static bool SendToObject(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                MethodInfo m = Pick(mb.GetType(), name, value, value != null);
                if (m == null) continue;
                received = true;
                Invoke(mb, m, value);
            }
            return received;
        }

        /// Invoke by name: a method with no parameters.
        internal static bool CallByName(MonoBehaviour mb, string name)
        {
            MethodInfo m = Pick(mb.GetType(), name, null, false);
            if (m == null || m.GetParameters().Length != 0)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return false;
            }
            return Invoke(mb, m, null);
        }

        /// StartCoroutine(string[, value]): the named method's enumerator.
        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Pick(mb.GetType(), name, value, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? Default(ps[0].ParameterType) };
            try
            {
                return (IEnumerator)m.Invoke(mb, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
        }
    }
}
