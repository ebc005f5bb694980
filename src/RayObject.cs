/*
 * Button for 3D objects: Click runs ClickDelegate and plays a press bounce, and does nothing when
 * no delegate is set.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class RayObject : MonoBehaviour {

    public Action<GameObject> ClickDelegate;
    private Tweener ClickTweener;

    public virtual void Click()
    {
        if (ClickDelegate != null)
        {
            ClickDelegate(this.gameObject);

            // The delegate runs before this check, so it may clear itself and the bounce still
            // plays; a bounce already in progress is not restarted.
            if (ClickTweener != null && ClickTweener.IsPlaying())
                return;

            // Two yoyo loops of 0.15 s shrink to 0.74 and return, 0.3 s in all.
            ClickTweener = transform.DOScale(new Vector3(0.74f, 0.74f, 1f), 0.15f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }
    }
}
