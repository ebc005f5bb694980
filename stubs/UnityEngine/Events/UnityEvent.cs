// Stand-in for Unity's engine (UnityEngine.Events): UnityAction delegates and UnityEvent, whose
// Invoke runs the listeners a scene or prefab holds (persistent: a method of an object, by name, re-pointed
// by Instantiate), then those added at run time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> m_Listeners = new List<UnityAction>();
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        List<UnityAction> Listeners => m_Listeners ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Listeners.Add(call);

        public void RemoveListener(UnityAction call) => Listeners.Remove(call);

        /// A listener as a scene or prefab holds it (set in Unity's editor; here by the start's content),
        /// with the argument the editor may give the method.
        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        /// Runs the persistent calls, then the listeners, from a snapshot taken first, so a call may add or remove listeners.
        public void Invoke()
        {
            UnityAction[] listeners = Listeners.ToArray();
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
            {
                if (p.target == null) continue;
                try
                {
                    Type[] parameters = p.argument == null ? Type.EmptyTypes : new[] { p.argument.GetType() };
                    p.target.GetType().GetMethod(p.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameters, null)
                        .Invoke(p.target, p.argument == null ? null : new[] { p.argument });
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            foreach (UnityAction call in listeners) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        List<UnityAction<T0>> Listeners => m_Listeners ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// A listener as a scene or prefab holds it (set in Unity's editor; here by the start's content).
        public void AddPersistentListener(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        public void Invoke(T0 arg0)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                if (call.target != null)
                    try { call.target.GetType().GetMethod(call.methodName, new[] { typeof(T0) }).Invoke(call.target, new object[] { arg0 }); }
                    catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            foreach (UnityAction<T0> call in Listeners.ToArray()) call(arg0);
        }
    }

    /// One listener a scene or prefab holds: the object and the name of its method.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }
}
