/*
 * Hides itself on Awake and then shows or hides all its child sprites together. Show activates the
 * object and sets every sprite's alpha at once; Hide deactivates it and resets alpha to 1.
 */
using UnityEngine;
using DG.Tweening;

public class SlotBacklight : MonoBehaviour
{
    private SpriteRenderer[] sprites;

    private void Awake()
    {
        sprites = transform.GetComponentsInChildren<SpriteRenderer>();

        gameObject.SetActive(false);
    }

    public void Show(float alpha)
    {
        foreach (SpriteRenderer sprite in sprites)
        {
            gameObject.SetActive(true);
            sprite.DOFade(alpha, 0.0f);
        }
    }

    public void Hide()
    {
        foreach (SpriteRenderer sprite in sprites)
        {
            gameObject.SetActive(false);
            sprite.DOFade(1.0f, 0.0f);
        }
    }
}
