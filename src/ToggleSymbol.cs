/*
 * Base on/off symbol. isOn records the state, and each toggle acts only when it changes that
 * state. It plays the matching named Animator state from its start if the name is set and the
 * Animator has that state; otherwise only the flag flips.
 */
using UnityEngine;

public class ToggleSymbol : MonoBehaviour
{
    [SerializeField]
    private string onAnimation;
    [SerializeField]
    private string offAnimation;

    public bool isOn = false;

    public virtual void ToggleOn()
    {
        if (isOn == false)
        {
            if (string.IsNullOrEmpty(onAnimation) == false)
            {
                var animator = GetComponent<Animator>();
                // The HasState check on layer 0 skips a missing or misnamed state instead of
                // playing it.
                if (animator != null && animator.HasState(0, Animator.StringToHash(onAnimation)))
                {
                    animator.Play(onAnimation, -1, 0);
                }
            }
            isOn = true;
        }
    }

    public virtual void ToggleOff()
    {
        if (isOn == true)
        {
            if (string.IsNullOrEmpty(offAnimation) == false)
            {
                var animator = GetComponent<Animator>();
                if (animator != null && animator.HasState(0, Animator.StringToHash(offAnimation)))
                {
                    animator.Play(offAnimation, -1, 0);
                }
            }
            isOn = false;
        }
    }
}
