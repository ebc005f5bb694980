// Stand-in for DOTween (DG.Tweening): the shortcut tweens the project calls on Transform,
// RectTransform, SpriteRenderer, UI Graphic (Image) and Camera, and DOKill on a component.
// Each shortcut tween has the component as its target: DOKill finds it by that target, and the
// tween is killed silently once the target is destroyed.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, Lerp.Vector3));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return On(target, new ValueTweener<float>(() => target.position.y, y =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, y, p.z);
            }, endValue, duration, Lerp.Float));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp.Vector3));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return On(target, new ValueTweener<float>(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration, Lerp.Float));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, Lerp.Vector3));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return On(target, new ValueTweener<float>(() => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, y, s.z);
            }, endValue, duration, Lerp.Float));
        }

        // Each axis turns the short way round to the end angle.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                (a, b, t) => new Vector3(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t)));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return On(target, new OffsetTweener(() => target.localScale, v => target.localScale = v, Punch(punch, vibrato, elasticity), duration));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return On(target, new OffsetTweener(() => target.localEulerAngles, v => target.localEulerAngles = v, Punch(punch, vibrato, elasticity), duration));
        }

        // The path starts at the position the transform has when the tween starts. PathMode only
        // sets orientation, which these tweens leave alone; resolution is the samples per curved segment.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return On(target, new PathTweener(() => target.position, v => target.position = v, path, duration, pathType, resolution));
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return On(target, new PathTweener(() => target.localPosition, v => target.localPosition = v, path, duration, pathType, resolution));
        }

        // ---- RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return On(target, new ValueTweener<Vector2>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp.Vector2));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return On(target, new ValueTweener<float>(() => target.anchoredPosition.x, x =>
            {
                target.anchoredPosition = new Vector2(x, target.anchoredPosition.y);
            }, endValue, duration, Lerp.Float));
        }

        // With snapping the value is rounded to whole units.
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return On(target, new ValueTweener<float>(() => target.anchoredPosition.y, y =>
            {
                target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? (float)Math.Round(y) : y);
            }, endValue, duration, Lerp.Float));
        }

        // ---- Renderers and UI

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return On(target, new ValueTweener<float>(() => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration, Lerp.Float));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return On(target, new ValueTweener<float>(() => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration, Lerp.Float));
        }

        // ---- Camera: shakes of its transform, back at the start when done

        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform tr = target.transform;
            return On(target, new OffsetTweener(() => tr.localPosition, v => tr.localPosition = v, Shake(duration, strength, vibrato, randomness, fadeOut), duration));
        }

        public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform tr = target.transform;
            return On(target, new OffsetTweener(() => tr.localEulerAngles, v => tr.localEulerAngles = v, Shake(duration, strength, vibrato, randomness, fadeOut), duration));
        }

        // ---- Kill by target

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillByTarget(target, complete);
        }

        // ---- helpers

        static Tweener On(UnityEngine.Object target, Tweener t)
        {
            t.SetTargetObject(target);
            return t;
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        // A swing out along punch and back, 2*vibrato-1 half swings dying away, zero at the end.
        // Swings behind the start are scaled by elasticity.
        static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity)
        {
            int halfSwings = Math.Max(1, 2 * vibrato - 1);
            return t =>
            {
                float wave = (float)Math.Sin(Math.PI * t * halfSwings);
                if (wave < 0f) wave *= elasticity;
                float decay = 1f - t * (halfSwings - 1) / halfSwings;
                return punch * (wave * decay);
            };
        }

        // Random offsets within strength, alternating in sign, about vibrato per second, joined by
        // straight lines; zero at the start and the end. With fadeOut they shrink toward the end.
        // randomness (0..180) widens how much each offset may fall short of full strength.
        static Func<float, Vector3> Shake(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int segments = Math.Max(2, (int)Math.Round(vibrato * duration));
            float spread = Math.Min(1f, Math.Max(0f, randomness / 180f));
            System.Random random = new System.Random();
            Vector3[] keys = new Vector3[segments + 1];
            for (int k = 1; k < segments; k++)
            {
                float sign = k % 2 == 1 ? 1f : -1f;
                float fade = fadeOut ? 1f - (float)k / segments : 1f;
                keys[k] = new Vector3(
                    strength.x * sign * fade * (1f - spread * (float)random.NextDouble()),
                    strength.y * sign * fade * (1f - spread * (float)random.NextDouble()),
                    strength.z * sign * fade * (1f - spread * (float)random.NextDouble()));
            }
            return t =>
            {
                float p = Math.Min(1f, Math.Max(0f, t)) * segments;
                int k = Math.Min((int)p, segments - 1);
                return Lerp.Vector3(keys[k], keys[k + 1], p - k);
            };
        }
    }
}
