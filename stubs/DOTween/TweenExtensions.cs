// Stand-in for DOTween (DG.Tweening): the settings chained on a tween (SetEase, SetDelay,
// SetLoops, OnComplete) and its controls (Kill, IsActive, IsPlaying, Pause, Play).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        // The curve maps normalised time (0..1) to the eased position.
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tweener
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // -1 loops forever; 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tweener
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // With complete, the tween first jumps to its end and runs OnComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active) return;
            if (complete) t.CompleteNow();
            else t.KillNow();
        }

        public static bool IsActive(this Tween t)
        {
            return t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.playing;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.complete) t.playing = true;
            return t;
        }
    }
}
