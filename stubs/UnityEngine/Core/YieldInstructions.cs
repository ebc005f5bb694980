// Stand-in for Unity's engine: coroutine handles and the yield instructions a coroutine may return.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// Handle of a running coroutine; yielding it waits until that coroutine ends.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Coroutines.Routine m_Routine;

        internal Coroutine(Coroutines.Routine routine) { m_Routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// Checked once when yielded and then once per frame until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => m_Predicate();
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    /// A background operation (scene load, asset unload); yielding it waits until isDone.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone => m_IsDone;
        public float progress => m_Progress;

        internal void Finish()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }
    }
}
