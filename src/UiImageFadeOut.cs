/*
 * Fades a UI image from opaque white to transparent while growing it to 1.8 times its size, with
 * IsOn true until the fade completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class UiImageFadeOut : MonoBehaviour
{
    public bool IsOn;
    //======================================

    [SerializeField]
    private Image FadeImage;

    public void StartFadeOut(float _time)
    {
        IsOn = true;
        // Resets color and scale so a repeated call starts from the same state.
        FadeImage.color = Color.white;
        FadeImage.transform.localScale = Vector3.one;
        FadeImage.DOFade(0f, _time).OnComplete(EndFadeIn);
        FadeImage.transform.DOScale(1.8f, _time);
    }
    void EndFadeIn()
    {
        IsOn = false;
    }
}
