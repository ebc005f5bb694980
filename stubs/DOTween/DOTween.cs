// Stand-in for DOTween (DG.Tweening): the static entry points DOTween.To / DOTween.Sequence,
// DOVirtual.DelayedCall, and the callback and getter/setter delegates.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(() => getter(), x => setter(x), endValue, duration, Lerp.Float);
        }

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
        {
            return new ValueTweener<double>(() => getter(), x => setter(x), endValue, duration, Lerp.Double);
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return new ValueTweener<long>(() => getter(), x => setter(x), endValue, duration, Lerp.Long);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        // An empty timeline of the given length whose only content is the callback at its end.
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            Sequence s = new Sequence();
            s.AppendInterval(delay);
            s.AppendCallback(callback);
            return s;
        }
    }
}
