/*
 * Places a baby icon over the spin button and shows or hides it with a speech bubble. The bubble
 * appears only on the first ShowBabySpin, because IsShow is set there and nothing clears it; later
 * calls show just the icon.
 */
using UnityEngine;
using DG.Tweening;

public class UiBabySpinIcon : MonoBehaviour {

    [SerializeField] private RectTransform  SpinButtonTr;
    [SerializeField] private RectTransform  BabyTr;
    [SerializeField] private GameObject     SpeechBubble;
    [SerializeField] private GameObject     IconImage;

    private bool IsShow = false;

    public void SetPosition(float _offset)
    {
        BabyTr.anchoredPosition = BabyTr.parent.InverseTransformPoint(SpinButtonTr.position);
    }

    public void ShowBabySpin()
    {
        if (IsShow)
        {
            IconImage.SetActive(true);
        }
        else
        {
            SpeechBubble.SetActive(true);
            IconImage.SetActive(true);
        }

        IsShow = true;
    }

    public void HideBabySpin()
    {
        SpeechBubble.SetActive(false);
        IconImage.SetActive(false);
    }

    public void Click()
    {
        SpeechBubble.SetActive(false);
    }
}
