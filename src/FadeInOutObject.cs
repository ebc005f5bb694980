/*
 * Drives one DOTween alpha tween on a sprite, looping Yoyo so it fades to a target and back.
 * FadeTween holds the only tween; the start variants differ in whether they refuse while one is
 * playing or kill it and restart. Finite loops run the stored callback through EndFadeInOut on
 * completion, while infinite ones (-1 loops) never complete. Awake keeps the sprite's starting
 * color so the stop and show methods can restore its RGB with a chosen alpha.
 */
using DG.Tweening;
using UnityEngine;

public class FadeInOutObject : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer FadeSprite;
    private Tween FadeTween;

    private System.Action EffectEndCallBack;
    private Color PrimitiveColor;

    [SerializeField]
    private float Delay;
    [SerializeField]
    private float Duration = 0.5f;
    /// <summary>
    /// Peak alpha on a 0–255 scale; GetMaxAlpha divides by 255, so 255 gives 1 and 128 gives about
    /// 0.5.
    /// </summary>
    [SerializeField]
    private float MaxAlpha = 255f;
    //===========================================================
    private void Awake()
    {
        // Captured before any fade, so PrimitiveColor keeps the sprite's original RGB.
        PrimitiveColor = FadeSprite.color;
    }
    /// <summary>
    /// Always kills the current tween, whether playing or paused, and also sets scale and sorting
    /// order. With Yoyo, an even loop count such as 2 fades to the target and back out, while an
    /// odd count ends at the target.
    /// </summary>
    public void StartFadeInOut(int _loopCount, float _duration, float _scale, int _sortOrder, System.Action _effectEndCallBack = null)
    {
        FadeSprite.transform.localScale = new Vector3(_scale, _scale, 1f);
        FadeSprite.sortingOrder = _sortOrder;
        if (FadeTween != null)
            FadeTween.Kill();
        FadeTween = FadeSprite.DOFade(GetMaxAlpha, _duration).SetDelay(Delay).SetLoops(_loopCount, LoopType.Yoyo).OnComplete(EndFadeInOut);
        EffectEndCallBack = _effectEndCallBack;
    }

    /// <summary>
    /// Returns false and leaves the running tween untouched while one is playing; uses the
    /// serialized Duration and Delay.
    /// </summary>
    public bool StartFadeInOut(int _loopCount, float _toAlpha)
    {
        if (FadeTween != null && FadeTween.IsPlaying())
        {
            return false;
        }
        FadeTween = FadeSprite.DOFade(_toAlpha, Duration).SetDelay(Delay).SetLoops(_loopCount, LoopType.Yoyo).OnComplete(EndFadeInOut);
        EffectEndCallBack = null;
        return true;
    }
    /// <summary>
    /// Refuses in the same way as the two-argument overload, but takes duration, delay and callback
    /// from the caller.
    /// </summary>
    public bool StartFadeInOut_LuckyWheel(int _loopCount, float _toAlpha, float _duration, float _delay, System.Action _effectEndCallBack = null)
    {
        if (FadeTween != null && FadeTween.IsPlaying())
        {
            return false;
        }
        FadeTween = FadeSprite.DOFade(_toAlpha, _duration).SetDelay(_delay).SetLoops(_loopCount, LoopType.Yoyo).OnComplete(EndFadeInOut);
        EffectEndCallBack = _effectEndCallBack;
        return true;
    }
    /// <summary>
    /// Unlike the overloads that return bool, this one and the next two replace a playing tween
    /// instead of refusing.
    /// </summary>
    public void StartFadeInOut(int _loopCount, float _toAlpha, float _duration, float _delay)
    {
        if (FadeTween != null && FadeTween.IsPlaying())
            FadeTween.Kill();
        FadeTween = FadeSprite.DOFade(_toAlpha, _duration).SetDelay(_delay).SetLoops(_loopCount, LoopType.Yoyo).OnComplete(EndFadeInOut);
        EffectEndCallBack = null;
    }
    public void StartFadeInOut(int _loopCount, float _duration, float _delay)
    {
        if (FadeTween != null && FadeTween.IsPlaying())
            FadeTween.Kill();
        FadeTween = FadeSprite.DOFade(GetMaxAlpha, _duration).SetDelay(_delay).SetLoops(_loopCount, LoopType.Yoyo).OnComplete(EndFadeInOut);
        EffectEndCallBack = null;
    }
    public void StartFadeInOut(int _loopCount, float _toAlpha, System.Action _callBack)
    {
        if (FadeTween != null && FadeTween.IsPlaying())
            FadeTween.Kill();
        FadeTween = FadeSprite.DOFade(_toAlpha, Duration).SetDelay(Delay).SetLoops(_loopCount, LoopType.Yoyo).OnComplete(EndFadeInOut);
        EffectEndCallBack = _callBack;
    }
    /// <summary>
    /// Loops forever after the given delay and does nothing if a tween is already playing; no
    /// callback is set, since the tween never completes.
    /// </summary>
    public void StartFadeInOutForeverWithDelay(float _delay)
    {
        if (FadeTween != null && FadeTween.IsPlaying())
        {
            return;
        }
        FadeTween = FadeSprite.DOFade(GetMaxAlpha, Duration).SetDelay(_delay).SetLoops(-1, LoopType.Yoyo);
    }
    public void StartFadeInOutForever()
    {
        if (FadeTween != null && FadeTween.IsPlaying())
        {
            return;
        }
        FadeTween = FadeSprite.DOFade(GetMaxAlpha, Duration).SetDelay(Delay).SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// Kills any tween first, so calling it again changes the speed of an endless pulse.
    /// </summary>
    public void StartFadeInOutForeverWithSpeed(float _duration)
    {
        if (FadeTween != null)
            FadeTween.Kill();
        FadeTween = FadeSprite.DOFade(GetMaxAlpha, _duration).SetDelay(Delay).SetLoops(-1, LoopType.Yoyo);
    }
    public void StartFadeInOutForeverWithSpeed(float _duration, float _toAlpha)
    {
        if (FadeTween != null)
            FadeTween.Kill();
        FadeTween = FadeSprite.DOFade(_toAlpha, _duration).SetDelay(Delay).SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// Sets the peak alpha directly without touching FadeTween, which keeps running if it is
    /// active.
    /// </summary>
    public void StartNotFadeButOnlyVisible()
    {

        FadeSprite.color = new Color(PrimitiveColor.r, PrimitiveColor.g, PrimitiveColor.b, GetMaxAlpha);

    }
    public void StartFadeInOutForeverWithExpo()
    {
        if (FadeTween != null && FadeTween.IsPlaying())
        {
            return;
        }
        // InOutExpo stays near each end and changes quickly in the middle of every half-cycle.
        FadeTween = FadeSprite.DOFade(GetMaxAlpha, Duration).SetEase(Ease.InOutExpo).SetDelay(Delay).SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// Snaps alpha to the peak or to 0, then kills the tween; Kill without completion skips
    /// OnComplete, so the callback doesn't run.
    /// </summary>
    public void StopFadeInOut(bool _isFadeIn = false)
    {
        if (_isFadeIn == true)
            FadeSprite.color = new Color(PrimitiveColor.r, PrimitiveColor.g, PrimitiveColor.b, GetMaxAlpha);
        else
            FadeSprite.color = new Color(PrimitiveColor.r, PrimitiveColor.g, PrimitiveColor.b, 0f);
        if (FadeTween != null)
            FadeTween.Kill();
    }
    /// <summary>
    /// Pause and Resume act on the same tween, so a paused tween stays in FadeTween and counts as
    /// not playing for the refusing overloads.
    /// </summary>
    public void Pause()
    {
        if (FadeTween != null)
            FadeTween.Pause();
    }
    public void Resume()
    {
        if (FadeTween != null)
            FadeTween.Play();
    }

    float GetMaxAlpha { get { return MaxAlpha / 255f; } }
    //===========================================================
    private void EndFadeInOut()
    {
        if (EffectEndCallBack != null)
            EffectEndCallBack();
    }
}
