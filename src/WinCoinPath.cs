/*
 * Animates a winning coin along a path of scene transforms with DOTween, then plays an end-of-path
 * hit effect and sound and calls an optional credit update. Each move places the coin at the first
 * path point and the hit effect at the last, and a coroutine fires the arrival effects shortly
 * before the tween ends. Fading coin icons come from a pool of clones of a template.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using DG.Tweening;

public class WinCoinPath : MonoBehaviour
{
    [SerializeField] Transform[] PathList;
    /// <summary>
    /// World positions of PathList, captured on the first move and reused afterwards, so moving the
    /// path transforms later does not change the route.
    /// </summary>
    Vector3[] WorldVecs;

    [SerializeField] private GameObject CoinImage;
    [SerializeField] private GameObject CoinMoveEndHit;

    private ParticleSystem coinImageEffect;
    private ParticleSystem coinMoveEndHitEffect;

    private Action<long> CreditUpdateCallBack;

    [SerializeField] UiImageFadeOut FadeCoin;
    List<UiImageFadeOut> FadeCoinList = new List<UiImageFadeOut>();

    void Awake()
    {
        coinImageEffect = CoinImage.GetComponent<ParticleSystem>();
        coinMoveEndHitEffect = CoinMoveEndHit.GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Order matters: the two-argument overload clears CreditUpdateCallBack, so the callback is
    /// assigned after it; the arrival coroutine reads it only after its delay, so it still sees
    /// this value.
    /// </summary>
    public void StartWinCoinMoveToTop ( long _coin, float _duration, Action< long> _creditUpdateCall)
    {
        StartWinCoinMoveToTop(_coin, _duration);
        CreditUpdateCallBack = _creditUpdateCall;
    }

    public void StartWinCoinMoveToTop(long _winCoin, float _duration)
    {
        CoinImage.transform.position = PathList[0].position;
        CoinMoveEndHit.transform.position = PathList[PathList.Length - 1].position;
        CreditUpdateCallBack = null;

        if (WorldVecs == null)
        {
            WorldVecs = new Vector3[PathList.Length];
            for (int i = 0; i < PathList.Length; ++i)
                WorldVecs[i] = PathList[i].position;
        }

        // Interior points share one random x shift in [-0.5, 0], while the first and last points
        // stay fixed. The arrival coroutine fires at 1.1 - 0.2 = 0.9 seconds, just before the
        // tween finishes.
        float moveDuration = 1.1f;
        Vector3[] pathArray = new Vector3[WorldVecs.Length];
        float _random = UnityEngine.Random.Range(-0.5f, 0f);
        for (int i = 0; i < WorldVecs.Length; ++i)
        {
            pathArray[i] = WorldVecs[i];
            if (i != 0 && i != PathList.Length - 1)
                pathArray[i].x = WorldVecs[i].x + _random;
        }

        StartCoroutine(FirstCoinMoveEndPathCallBack(moveDuration - 0.2f, _winCoin));
        coinImageEffect.Play();
        CoinImage.transform.DOPath(pathArray, moveDuration, DG.Tweening.PathType.CatmullRom).SetEase(Ease.InCubic);
        SoundHelper.PlayEffect(SoundHelper.FX_ID.COIN_MOVE);
    }

    private IEnumerator FirstCoinMoveEndPathCallBack(float _delay, long _credit)
    {
        yield return new WaitForSeconds(_delay);
        coinMoveEndHitEffect.Play();
        SoundHelper.PlayEffect(SoundHelper.FX_ID.COIN_SET);

        if (CreditUpdateCallBack != null)
        {
            CreditUpdateCallBack(_credit);
        }
    }

    public void CoinIconScaleEffect(float _speed)
    {
        StartFadeCoin();
    }

    public void StartFadeCoin()
    {
        UiImageFadeOut fadeCoin = GetFadeCoin();

        if (fadeCoin != null)
            fadeCoin.StartFadeOut(0.7f);
    }

    /// <summary>
    /// Reuses the first pooled coin whose IsOn is false; if none is free, clones the template under
    /// the same parent and local position and adds it to the pool. Returns null when no coin is
    /// free and no template is assigned.
    /// </summary>
    UiImageFadeOut GetFadeCoin()
    {
        UiImageFadeOut result = null;

        for (int i = 0; i < FadeCoinList.Count; ++i)
        {
            if (FadeCoinList[i].IsOn == false)
            {
                result = FadeCoinList[i];
                break;
            }
        }

        if (result == null && FadeCoin != null)
        {
            result = UnityEngine.Object.Instantiate(FadeCoin.gameObject).GetComponent<UiImageFadeOut>();

            result.transform.parent = FadeCoin.transform.parent;
            result.transform.localPosition = FadeCoin.transform.localPosition;

            FadeCoinList.Add(result);
        }

        return result;
    }
}
