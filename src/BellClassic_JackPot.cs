/*
 * Runs the bell jackpot intro as a chain of callbacks and coroutines. StartJackPot moves the
 * background forward, fades the big bell in, shakes it and fades it out. It then drops each bell
 * part from above at 0.2 s intervals. One second after the last part lands, it hides the side
 * parts, restores the background and calls the ready callback. Separately it keeps a count of lit
 * hit bells that follows the burning gauge, and EndJackPot resets all of it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BellClassic_JackPot : MonoBehaviour {

    [SerializeField]
    private BellClassic_BigBell BigBell;

    // Only Jack Pot Game Left and Right Bell
    [SerializeField]
    private List<GameObject> BellParts = new List<GameObject>();
    [SerializeField]
    private List<GameObject> HitJackPotBells = new List<GameObject>();
    [SerializeField]
    private Transform WhiteBg;

    private int CurOnJackPotBellCount = 0;
    /// <summary>
    /// Called once the side parts are hidden; left null by the debug start.
    /// </summary>
    private System.Action CallBackWhenJackpotGameReady;

    /// <summary>
    /// Tells BigBellFadeCallBack which fade just ended: after a fade-in the bell shakes, after a
    /// fade-out the parts drop.
    /// </summary>
    private bool isFadeIn=false;

    [SerializeField]
    private AudioClip bigBellSound;

    [SerializeField]
    private AudioClip[] smallBellSound;

    //----------------------------------------------------------------------------------------------
    #region External Access

    public void StartJackPot(System.Action _callBack)
    {
        SetBgPosition(-3);
        ShowBigBell();
        CallBackWhenJackpotGameReady = _callBack;
    }

    public void EndJackPot()
    {
        SetBgPosition(0);
        // Hides parts 0 to 4, so BellParts needs at least five entries.
        HideBellPart(0);
        HideBellPart(1);
        HideBellPart(2);
        HideBellPart(3);
        HideBellPart(4);


        for (int i = 0; i < HitJackPotBells.Count; ++i)
        {
            HitJackPotBells[i].SetActive(false);
        }
        CurOnJackPotBellCount = 0;
    }
    #endregion
    //------------------------------------------------------------------------------------------
    #region Functions

    private void SetBgPosition(float _pos)
    {
        // Keeps y, sets x to 0 and puts z at the given value plus 0.1, so -3 gives -2.9.
        WhiteBg.transform.position = new Vector3(0, WhiteBg.transform.position.y, _pos + 0.1f);
    }

    private void ShowBigBell()
    {
        isFadeIn = true;
        BigBell.StartBigBellFade(1, 1, BigBellFadeCallBack);
    }

    private void HideBigBell()
    {
        isFadeIn = false;
        BigBell.StartBigBellFade(1, 0, BigBellFadeCallBack);
    }

    private void BigBellFadeCallBack()
    {
        if (isFadeIn)
        {
            ShakeBell();
        }
        else
        {
            StartCoroutine(ShowBellpartCoroutine());
        }
    }

    private void ShakeBell()
    {
        BigBell.ShakeBigBell(HideBigBell);
    }

    private void ShowBellPart(int _partID, bool _isLast = false)
    {
        BellParts[_partID].SetActive(true);
        Vector3 pos = BellParts[_partID].transform.position;
        // Lifts the part to world y 4, then tweens its local y to 0 over 0.34 s.
        BellParts[_partID].transform.position = new Vector3(pos.x, 4, pos.z);

        if (_isLast)
        {
            // Only the last part's tween continues the chain.
            BellParts[_partID].transform.DOLocalMoveY(0, 0.34f).OnComplete(BellPartShowEnd);
        }
        else
        {
            BellParts[_partID].transform.DOLocalMoveY(0, 0.34f);
        }
    }

    private void HideBellPart(int _partID)
    {
        BellParts[_partID].SetActive(false);
    }

    private void HideBellPartSide()
    {
        // Part 2, the center, stays visible.
        BellParts[0].SetActive(false);
        BellParts[1].SetActive(false);
        BellParts[3].SetActive(false);
        BellParts[4].SetActive(false);
        SetBgPosition(0);

        if (CallBackWhenJackpotGameReady != null)
        {
            CallBackWhenJackpotGameReady();
        }
    }

    private IEnumerator ShowBellpartCoroutine()
    {
        for (int i = 0; i < BellParts.Count; ++i)
        {
            if (i == BellParts.Count - 1)
            {
                ShowBellPart(i, true);
            }
            else
            {
                ShowBellPart(i);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void BellPartShowEnd()
    {
        StartCoroutine(BellPartShowOnlyCenter());
    }

    private IEnumerator BellPartShowOnlyCenter()
    {
        yield return new WaitForSeconds(1);
        HideBellPartSide();
    }
    #endregion
    //-----------------------------------------------------------------------------
    #region External Access
    public void HitJackPotBell(int _count)
    {
        // Only a change does anything. Rising from 1 to 3 lights bells 0 to 2 and plays
        // smallBellSound[2]. Falling to 1 with five bells turns off the last four, leaving only
        // bell 0.
        if (_count != CurOnJackPotBellCount)
        {
            if (_count > CurOnJackPotBellCount)
            {
                for (int i = 0; i < _count; ++i)
                {
                    HitJackPotBells[i].SetActive(true);
                }
                SoundManager.Instance.PlayClip(smallBellSound[_count - 1], false);
            }
            else
            {
                for (int i = 0; i < HitJackPotBells.Count - _count; ++i)
                {
                    HitJackPotBells[HitJackPotBells.Count - 1 - i].SetActive(false);
                }
            }
            CurOnJackPotBellCount = _count;
        }
    }

    /// <summary>
    /// Lights the first _count bells without changing the count or playing a sound.
    /// </summary>
    public void ShowJackPotBell(int _count)
    {
        for (int i = 0; i < _count; ++i)
        {
            HitJackPotBells[i].SetActive(true);
        }
    }

    public void HideJackPotBell()
    {
        for (int i = 0; i < HitJackPotBells.Count; ++i)
        {
            HitJackPotBells[i].SetActive(false);
            // The reset sits inside the loop, so with an empty bell list the count is left
            // unchanged.
            CurOnJackPotBellCount = 0;
        }
    }
    #endregion
    //--------------------------
    #region Debug
    public void DegbugStartJackPot()
    {
        // Same start as StartJackPot but clears the ready callback, so the chain stops after the
        // side parts hide.
        SetBgPosition(-3);
        ShowBigBell();
        CallBackWhenJackpotGameReady = null;
    }
    #endregion
}
