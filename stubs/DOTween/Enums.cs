// Stand-in for DOTween (DG.Tweening): the enums the project names, and the ease curves
// (standard Penner formulas) for the eases it uses.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutExpo,
        InOutExpo,
        InBack,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    // Orientation along the path only matters with look-at settings, which the project does not use.
    public enum PathMode
    {
        Full3D,
        Sidescroller2D
    }

    internal static class EaseFormula
    {
        const double BackOvershoot = 1.70158;

        // t is the normalised time (0..1); 0 and 1 map exactly to 0 and 1.
        internal static float Evaluate(Ease ease, float time)
        {
            if (time <= 0f) return 0f;
            if (time >= 1f) return 1f;
            double t = time;
            switch (ease)
            {
                case Ease.Linear: return time;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad: return (float)(t * t);
                case Ease.OutQuad: return (float)(-t * (t - 2));
                case Ease.InOutQuad: return (float)(t < 0.5 ? 2 * t * t : -1 + (4 - 2 * t) * t);
                case Ease.InCubic: return (float)(t * t * t);
                case Ease.OutExpo: return (float)(1 - Math.Pow(2, -10 * t));
                case Ease.InOutExpo:
                    return (float)(t < 0.5 ? 0.5 * Math.Pow(2, 20 * t - 10) : 0.5 * (2 - Math.Pow(2, -20 * t + 10)));
                case Ease.InBack: return (float)(t * t * ((BackOvershoot + 1) * t - BackOvershoot));
                case Ease.OutBack:
                    t -= 1;
                    return (float)(t * t * ((BackOvershoot + 1) * t + BackOvershoot) + 1);
                default: return time;
            }
        }
    }
}
