// Stand-in for Unity's engine: the coroutine scheduler and Invoke timers, driven by Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Routine, Operation }

        internal sealed class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator root;
            internal string methodName;
            internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            internal bool done;
            internal Wait wait;
            internal int yieldFrame;
            internal float until;
            internal Routine other;
            internal AsyncOperation operation;
            internal Coroutine handle;
        }

        static readonly List<Routine> s_Running = new List<Routine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, root = routine, methodName = methodName };
            r.stack.Push(routine);
            r.handle = new Coroutine(r);
            s_Running.Add(r);
            Resume(r);
            return r.handle;
        }

        /// Runs the routine until its next yield, then records what it waits for.
        static void Resume(Routine r)
        {
            while (!r.done)
            {
                if (r.stack.Count == 0)
                {
                    Finish(r);
                    // Routines waiting on this one go on in the same frame, as in Unity.
                    foreach (Routine w in s_Running.ToArray())
                        if (w.wait == Wait.Routine && w.other == r && !w.done) Resume(w);
                    return;
                }
                IEnumerator top = r.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Finish(r);
                    Debug.LogException(ex);
                    return;
                }
                if (r.done) return;     // stopped from inside
                if (!moved) { r.stack.Pop(); continue; }

                object y = top.Current;
                r.yieldFrame = World.FrameCount;
                r.other = null;
                r.operation = null;
                switch (y)
                {
                    case IEnumerator nested:
                        r.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        r.wait = Wait.Seconds;
                        r.until = World.Time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        r.wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        r.wait = Wait.FixedUpdate;
                        return;
                    case Coroutine c:
                        if (c.m_Routine.done) continue;
                        r.wait = Wait.Routine;
                        r.other = c.m_Routine;
                        return;
                    case AsyncOperation op:
                        r.wait = Wait.Operation;
                        r.operation = op;
                        return;
                    default:
                        r.wait = Wait.NextFrame;
                        return;
                }
            }
        }

        static void Finish(Routine r)
        {
            r.done = true;
            s_Running.Remove(r);
        }

        static bool Ready(Routine r, Wait phase)
        {
            if (r.done) return false;
            bool later = r.yieldFrame < World.FrameCount;
            switch (r.wait)
            {
                case Wait.NextFrame: return phase == Wait.NextFrame && later;
                case Wait.Seconds: return phase == Wait.NextFrame && later && World.Time >= r.until;
                case Wait.Routine: return phase == Wait.NextFrame && r.other.done;
                case Wait.Operation: return phase == Wait.NextFrame && later && r.operation.isDone;
                // Engine.Step ticks this phase exactly once per frame, so a routine waiting on
                // WaitForFixedUpdate resumes at most once a frame. Unity may run several fixed
                // steps, or none, in a single frame.
                case Wait.FixedUpdate: return phase == Wait.FixedUpdate && later;
                case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
            }
            return false;
        }

        /// Resumes every routine whose wait is over for this phase (NextFrame = after Update).
        internal static void Tick(Wait phase)
        {
            foreach (Routine r in s_Running.ToArray())
                if (Ready(r, phase)) Resume(r);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Routine r in s_Running.ToArray())
                if (r.owner == (object)owner && ReferenceEquals(r.root, routine)) Finish(r);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c == null) return;
            if ((object)c.m_Routine.owner == owner) Finish(c.m_Routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Routine r in s_Running.ToArray())
                if (r.owner == (object)owner && r.methodName == methodName) Finish(r);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Routine r in s_Running.ToArray())
                if (r.owner == (object)owner) Finish(r);
        }

        internal static void Clear()
        {
            foreach (Routine r in s_Running) r.done = true;
            s_Running.Clear();
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour target;
            internal string method;
            internal float due;
            internal float repeat;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float delay, float repeat)
        {
            if (target.m_Destroyed) return;
            s_Entries.Add(new Entry { target = target, method = method, due = World.Time + Math.Max(0f, delay), repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            s_Entries.RemoveAll(e => ReferenceEquals(e.target, target) && (method == null || e.method == method));
        }

        internal static bool Has(MonoBehaviour target, string method)
        {
            return s_Entries.Exists(e => ReferenceEquals(e.target, target) && (method == null || e.method == method));
        }

        /// Calls every Invoke whose time has come (scaled time, as Unity).
        internal static void Tick()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e) || e.due > World.Time) continue;
                if (e.target.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (e.repeat > 0f) e.due += e.repeat;
                else s_Entries.Remove(e);
                Messages.CallByName(e.target, e.method);
            }
        }

        internal static void Clear() => s_Entries.Clear();
    }
}
