/*
 * Replays a coin animation by switching its object off and on, and reports whether the state on
 * the first animator layer has not yet reached its end.
 */
using UnityEngine;

public class WinCoinJumpEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject coinAniGo;
    private Animator coinAni;

    public void StartCoinAni()
    {
        if (coinAni == null)
            coinAni = coinAniGo.GetComponent<Animator>();
        coinAniGo.SetActive(false);
        coinAniGo.SetActive(true);
    }
    public bool IsAniPlaying()
    {
        // Needs StartCoinAni to have run first, since coinAni is fetched there.
        return coinAni.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
    }
}
