/*
 * Toggles a symbol by image alpha: on restores full white with a punch scale, off dims it to
 * deactiveAlpha. Both act only when isOn changes, so repeated calls do nothing.
 */
using DG.Tweening;
using UnityEngine;

public class ToggleInOutSymbol : ToggleSymbol
{
    [SerializeField]
    private SpriteRenderer targetImage;

    [SerializeField]
    private float deactiveAlpha = 0.25f;

    private float zOffset = -0.01f;

    public override void ToggleOn()
    {
        if (isOn == false)
        {
            targetImage.color = Color.white;
            // The z shift lasts only while punching; OnComplete moves it back.
            transform.Translate(Vector3.forward * zOffset);
            transform.DOPunchScale(Vector3.one, 0.5f, 1, 1).OnComplete(() =>
            {
                transform.Translate(Vector3.back * zOffset);
            });

            isOn = true;
        }
    }

    public override void ToggleOff()
    {
        if (isOn == true)
        {
            targetImage.color = new Color(1, 1, 1, deactiveAlpha);
            isOn = false;
        }
    }
}
