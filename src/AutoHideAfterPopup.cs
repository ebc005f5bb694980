/*
 * Hides its object a set time after it is enabled, or when Close is called, playing an optional
 * close animation first. The timer only advances while PopupManager reports no popup showing, and
 * the alive flag lets the close sequence run once per enable.
 */
using System.Collections;
using UnityEngine;

public class AutoHideAfterPopup : MonoBehaviour
{
    [SerializeField]
    private Animator closeAnimator;

    [SerializeField]
    private string closeAnimation;

    [SerializeField]
    private float autoCloseDelay = 5f;
    private float autoCloseTick = 0f;

    private bool alive;

    private void OnEnable()
    {
        // Re-enabling restarts the countdown and lets Close run again.
        autoCloseTick = 0f;
        alive = true;
    }

    private void Update()
    {
        if (!alive)
        {
            return;
        }

        // Pausing here holds the count rather than resetting it.
        if (PopupManager.Instance.CurShowPopUp != null)
        {
            return;
        }

        autoCloseTick += Time.deltaTime;
        if (autoCloseTick >= autoCloseDelay)
        {
            Close();
        }
    }

    public void Close()
    {
        if (!alive)
        {
            return;
        }

        alive = false;

        StartCoroutine(CloseAction());
    }

    private IEnumerator CloseAction()
    {
        if (closeAnimator != null)
        {
            closeAnimator.Play(closeAnimation, -1, 0f);
            yield return new WaitForSeconds(
                closeAnimator.GetCurrentAnimatorStateInfo(0).length
            );
        }

        gameObject.SetActive(false);
    }
}
