// Stand-in for DOTween (DG.Tweening): the running list of tweens, ticked once per frame from the
// engine stand-in's frame hook (UnityEngine.StandIn.Engine.FrameHooks) with the frame's deltaTime.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        static readonly List<Tween> running = new List<Tween>();

        static TweenManager()
        {
            Engine.Resetting += running.Clear;
        }

        internal static void Add(Tween t)
        {
            // Removing first keeps exactly one subscription, also after the hook list was cleared.
            Engine.FrameHooks -= Tick;
            Engine.FrameHooks += Tick;
            running.Add(t);
        }

        internal static void Remove(Tween t)
        {
            running.Remove(t);
        }

        // Tweens made during a tick start on the next one.
        static void Tick(float deltaTime)
        {
            foreach (Tween t in running.ToArray())
            {
                t.Advance(deltaTime);
            }
            running.RemoveAll(t => !t.active);
        }

        internal static int KillByTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in running.ToArray())
            {
                if (t.active && !t.sequenced && t.hasTarget && ReferenceEquals(t.target, target))
                {
                    if (complete) t.CompleteNow();
                    else t.KillNow();
                    count++;
                }
            }
            return count;
        }
    }
}
