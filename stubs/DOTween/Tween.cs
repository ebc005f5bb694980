// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence. A tween waits out its delay,
// captures its start value, then moves toward its end over its duration with its ease, for its
// loops (-1 = forever; Restart or Yoyo), and on completion runs OnComplete and is killed.
// Tweens are ticked once per frame by TweenManager on the engine stand-in's frame hook.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal UnityEngine.Object target;       // the object a shortcut animates (null for DOTween.To)
        internal bool hasTarget;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;

        internal bool active = true;               // false once killed
        internal bool playing = true;              // tweens play as soon as they are made
        internal bool complete;
        internal bool sequenced;                   // owned by a Sequence, which drives it

        float delayElapsed;
        bool started;
        float elapsed;

        internal Tween(float duration)
        {
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal void SetTargetObject(UnityEngine.Object obj)
        {
            target = obj;
            hasTarget = true;
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        // Called once, when the delay is over: captures the start value.
        protected abstract void Startup();

        // Shows the state at `position` seconds into loop number `loop`.
        protected abstract void Render(float position, int loop);

        internal void Advance(float dt)
        {
            if (!active || !playing || complete) return;
            if (hasTarget && target == null)
            {
                // The target was destroyed: killed silently.
                KillNow();
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops)
            {
                Finish();
                return;
            }
            if (duration <= 0f)
            {
                Render(0f, 0);
                return;
            }
            int loop = (int)(elapsed / duration);
            Render(elapsed - loop * duration, loop);
        }

        void Finish()
        {
            complete = true;
            playing = false;
            Render(duration, loops > 0 ? loops - 1 : 0);
            if (onComplete != null) onComplete();
            KillNow();
        }

        internal void CompleteNow()
        {
            if (!active || complete) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            Finish();
        }

        internal virtual void KillNow()
        {
            active = false;
            playing = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;         // DOTween's default ease
        internal AnimationCurve easeCurve;

        internal Tweener(float duration) : base(duration) { }

        protected abstract void Apply(float easedTime);

        protected override void Render(float position, int loop)
        {
            float t = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(easeCurve != null ? easeCurve.Evaluate(t) : EaseFormula.Evaluate(ease, t));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float renderedTo;

        internal Sequence() : base(0f) { }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            TweenManager.Remove(t);
            t.sequenced = true;
            Add(new Item { position = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            Add(new Item { position = duration, callback = callback });
            return this;
        }

        void Add(Item item)
        {
            // Kept in time order; items at the same time keep the order they were added in.
            int i = items.Count;
            while (i > 0 && items[i - 1].position > item.position) i--;
            items.Insert(i, item);
        }

        protected override void Startup() { }

        protected override void Render(float position, int loop)
        {
            float from = renderedTo;
            renderedTo = position;
            foreach (Item item in items.ToArray())
            {
                if (!active) return;
                if (position < item.position) continue;
                if (item.callback != null)
                {
                    // A callback fires only once for the life of the sequence, even if the
                    // sequence loops. DOTween fires a sequence's callbacks again on each loop.
                    if (!item.fired)
                    {
                        item.fired = true;
                        item.callback();
                    }
                }
                else
                {
                    item.tween.Advance(position - Math.Max(from, item.position));
                }
            }
        }

        internal override void KillNow()
        {
            base.KillNow();
            foreach (Item item in items)
            {
                if (item.tween != null) item.tween.KillNow();
            }
        }
    }

    // A value read by a getter at the start and written by a setter, interpolated to an end value.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly T endValue;
        readonly Func<T, T, float, T> lerp;
        T startValue;

        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
            : base(duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        protected override void Startup() { startValue = getter(); }

        protected override void Apply(float t) { setter(lerp(startValue, endValue, t)); }
    }

    // A vector that moves away from its start by offset(t) and is back at its start when offset(1) = 0
    // (punch and shake).
    internal sealed class OffsetTweener : Tweener
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Func<float, Vector3> offset;
        Vector3 startValue;

        internal OffsetTweener(Func<Vector3> getter, Action<Vector3> setter, Func<float, Vector3> offset, float duration)
            : base(duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.offset = offset;
            ease = Ease.Linear;
        }

        protected override void Startup() { startValue = getter(); }

        protected override void Apply(float t) { setter(startValue + offset(t)); }
    }

    // Moves from the position at the start through the waypoints, at even speed along the path.
    internal sealed class PathTweener : Tweener
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3[] waypoints;
        readonly PathType pathType;
        readonly int resolution;
        List<Vector3> points;
        List<float> lengths;   // cumulative length at each point

        internal PathTweener(Func<Vector3> getter, Action<Vector3> setter, Vector3[] waypoints, float duration, PathType pathType, int resolution)
            : base(duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.waypoints = (Vector3[])waypoints.Clone();
            this.pathType = pathType;
            this.resolution = Math.Max(1, resolution);
        }

        protected override void Startup()
        {
            List<Vector3> wps = new List<Vector3>();
            wps.Add(getter());
            wps.AddRange(waypoints);
            points = new List<Vector3>();
            points.Add(wps[0]);
            for (int i = 0; i + 1 < wps.Count; i++)
            {
                if (pathType == PathType.CatmullRom)
                {
                    Vector3 p0 = wps[Math.Max(i - 1, 0)], p1 = wps[i], p2 = wps[i + 1], p3 = wps[Math.Min(i + 2, wps.Count - 1)];
                    for (int s = 1; s <= resolution; s++)
                        points.Add(CatmullRom(p0, p1, p2, p3, (float)s / resolution));
                }
                else
                {
                    points.Add(wps[i + 1]);
                }
            }
            lengths = new List<float>();
            float total = 0f;
            for (int i = 0; i < points.Count; i++)
            {
                if (i > 0) total += (points[i] - points[i - 1]).magnitude;
                lengths.Add(total);
            }
        }

        protected override void Apply(float t)
        {
            if (t <= 0f) { setter(points[0]); return; }
            if (t >= 1f) { setter(points[points.Count - 1]); return; }
            float along = t * lengths[lengths.Count - 1];
            int i = 1;
            while (i < points.Count - 1 && lengths[i] < along) i++;
            float seg = lengths[i] - lengths[i - 1];
            float u = seg > 0f ? (along - lengths[i - 1]) / seg : 1f;
            setter(Lerp.Vector3(points[i - 1], points[i], u));
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }

    // Interpolations written as a*(1-t) + b*t, so t = 0 and t = 1 give the start and end exactly.
    internal static class Lerp
    {
        internal static float Float(float a, float b, float t) { return a * (1f - t) + b * t; }

        internal static double Double(double a, double b, float t) { return a * (1.0 - t) + b * t; }

        internal static long Long(long a, long b, float t)
        {
            if (t == 0f) return a;
            if (t == 1f) return b;
            return (long)Math.Round(a * (1.0 - t) + b * (double)t);
        }

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));
        }

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        }
    }
}
