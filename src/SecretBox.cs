/*
 * A pickable box whose clickEnable flag and isOpen state decide whether clicks reach
 * ClickDelegate, whether hover scaling runs and which Spine animation is shown. Spawn resets it to
 * closed and clickable. SetEnable switches input on closed boxes. Open shows a prize sprite and
 * locks the box until the next Spawn.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class SecretBox : RayObject
{
    private bool clickEnable = false;


    [SerializeField]
    private SpriteRenderer prizeImage;
    [SerializeField]
    private SkeletonAnimation openEffect;



    [SerializeField]
    private string stopAnimation;
    [SerializeField]
    private string holdAnimation;
    [SerializeField]
    private string openAnimation;
    [SerializeField]
    private string failAnimation;

    Tweener scaleTweener;

    public bool isOpen
    {
        get;
        set;
    }

    public override void Click()
    {
        if (ClickDelegate != null && clickEnable)
        {
            // Stops any hover tween and snaps the scale to 1 so the box is not left enlarged while
            // the pick is handled.
            if (scaleTweener != null && scaleTweener.IsPlaying())
            {
                scaleTweener.Kill();
            }
            transform.localScale = Vector3.one;
            ClickDelegate(gameObject);
        }
    }

    public void Spawn()
    {
        isOpen = false;
        this.SetEnable(true);
        GetComponent<Collider>().enabled = true;
        prizeImage.gameObject.SetActive(false);
        openEffect.AnimationName = stopAnimation;
    }


    public void Open(Sprite spr, bool fail = false)
    {
        isOpen = true;
        this.SetEnable(false);
        GetComponent<Collider>().enabled = false;

        prizeImage.sprite = spr;
        prizeImage.gameObject.SetActive(true);
        // fail picks the other reveal animation, used when unpicked boxes are shown at the end.
        openEffect.AnimationName = fail ? failAnimation : openAnimation;
    }



    public void OnMouseEnter()
    {
        if (!isOpen && clickEnable)
        {

            if (scaleTweener != null && scaleTweener.IsPlaying())
            {
                scaleTweener.Kill();
            }
            scaleTweener = transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.15f).SetEase(Ease.OutBack);
        }
    }

    public void OnMouseExit()
    {
        if (scaleTweener != null && scaleTweener.IsPlaying())
        {
            scaleTweener.Kill();
        }
        scaleTweener = transform.DOScale(Vector3.one, 0.15f);
    }

    public void SetEnable(bool _enable)
    {
        clickEnable = _enable;

        // Open or clickable boxes show the stop animation; only a closed, disabled box shows the
        // hold animation, as it does while a pick is being resolved.
        if (isOpen || clickEnable)
            openEffect.AnimationName = stopAnimation;
        else
            openEffect.AnimationName = holdAnimation;
    }

}
