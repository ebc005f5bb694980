/*
 * Fades in a coin image while pulsing its scale; when EndMovePath is called, it hides the image
 * and passes half the stored delay to the callback.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
public class WinCoinMovePathEffect : MonoBehaviour
{
    public bool IsOn { get; set; }

    public Action<float> EndMovePathCallBack;

    [SerializeField]
    private Image CoinImage;
    private float Delay;

    public void StartMovePath(float _speed, float _delay, float _callbackDelay, Action<float> _callback = null)
    {
        this.CoinImage.color = new Color(1, 1, 1, 0);
        // With _speed 1, alpha reaches 1 in 0.35 s, and scale goes from 0.3 to 0.75 and back in
        // 0.5 s each way, all after _delay.
        this.CoinImage.DOFade(1, _speed * 0.35f).SetDelay(_delay).SetEase(Ease.OutQuad);

        this.CoinImage.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        this.CoinImage.transform.DOScale(Vector3.one * 0.75f, _speed * 0.5f).SetDelay(_delay).SetEase(Ease.InQuad).SetLoops(2, LoopType.Yoyo);
        IsOn = true;

        Delay = _callbackDelay;
        EndMovePathCallBack = _callback;
    }
    /// <summary>
    /// The tweens above don't trigger this method; a caller outside the class ends the path.
    /// </summary>
    public void EndMovePath()
    {
        this.CoinImage.color = new Color(1, 1, 1, 0);
        IsOn = false;
        // A _callbackDelay of 0.4 reaches the callback as 0.2.
        if (EndMovePathCallBack != null)
            EndMovePathCallBack(Delay * 0.5f);
    }

}
