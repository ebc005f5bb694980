// Stand-in for Unity's engine (UnityEngine.Events): UnityAction delegates and UnityEvent, whose
// Invoke runs the listeners added at run time (scenes are not loaded, so there are no persistent
// listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> m_Listeners = new List<UnityAction>();

        List<UnityAction> Listeners => m_Listeners ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Listeners.Add(call);

        public void RemoveListener(UnityAction call) => Listeners.Remove(call);

        /// Runs a snapshot of the listeners, so a listener may add or remove listeners.
        public void Invoke()
        {
            foreach (UnityAction call in Listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        List<UnityAction<T0>> Listeners => m_Listeners ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners.ToArray()) call(arg0);
        }
    }
}
