/*
 * Wraps the big bell's animator and two fade objects. StartBigBellFade fades the bell and its ball
 * together, but only the bell's fade reports completion. ShakeBigBell replays the shake and keeps
 * the callback, which runs when the animation event calls ShakeEndAnimation_CallBack.
 */
using UnityEngine;

public class BellClassic_BigBell : MonoBehaviour {

    [SerializeField]
    private Animator BigBellAni;
    [SerializeField]
    private FadeInOutObject BigBellFadeObj;
    [SerializeField]
    private FadeInOutObject BigBellBallFadeObj;

    private System.Action BellShakeEnd_CallBack;

    //-------------------------------------------
    #region External Access

    public void StartBigBellFade(int _loopC, float _value, System.Action _callback)
    {
        BigBellFadeObj.StartFadeInOut(_loopC, _value, _callback);
        BigBellBallFadeObj.StartFadeInOut(_loopC, _value);
    }

    public void ShakeBigBell(System.Action _shakeEnd_callBack)
    {
        // Layer -1 and normalized time 0 restart the shake from its first frame even if it is
        // already playing.
        BigBellAni.Play("shake", -1, 0);
        BellShakeEnd_CallBack = _shakeEnd_callBack;
    }
    #endregion

    // --------------------------------------
    #region Animation CallBack

    public void ShakeEndAnimation_CallBack()
    {
        if (BellShakeEnd_CallBack != null)
        {
            BellShakeEnd_CallBack();
        }
    }
    #endregion
}
