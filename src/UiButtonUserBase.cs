/*
 * Base for pointer-driven buttons. On Start it adds an EventTrigger that routes pointer enter,
 * down, up and exit to the virtual OnHover, Select, Deselect and OffHover, which subclasses
 * override. It holds the images that subclasses restyle, falling back to this object's Image for
 * the first one. It also forwards numbered states to linked text images and plays a short scale
 * bounce on release.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UiButtonUserBase : MonoBehaviour {
    [SerializeField] private UiButtonTextImage[]    linkTextImages;
    [SerializeField] private bool                   IsNeedScaleAni;        

    protected Image             ButtonImage_One;
    protected Image             ButtonImage_Two;
    [SerializeField] private float OriginalScale = 1f;

    private Transform BtTrans;

    // Use this for initialization
    private void Start () {
        BtTrans = transform;

        // Pointer events reach the overrides only after Start has added this trigger.
        EventTrigger btTg = gameObject.AddComponent<EventTrigger>();
        btTg.triggers.Add(MakeTrigger(EventTriggerType.PointerEnter, OnHover));
        btTg.triggers.Add(MakeTrigger(EventTriggerType.PointerDown, Select));
        btTg.triggers.Add(MakeTrigger(EventTriggerType.PointerUp, Deselect));
        btTg.triggers.Add(MakeTrigger(EventTriggerType.PointerExit, OffHover));

        if (ButtonImage_One == null) {
            ButtonImage_One = transform.GetComponent<Image>();
        }
    }

    private EventTrigger.Entry MakeTrigger(EventTriggerType _et, Action<BaseEventData> _func) {

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = _et;
        entry.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> cb = new UnityEngine.Events.UnityAction<BaseEventData>(_func);
        entry.callback.AddListener(cb);
        return entry;
    }

    private void ButtonBounce() {
        if (!IsNeedScaleAni) {
            return;
        }
        // Pending tweens are killed without completing and the scale is reset first, so rapid
        // releases restart from the original scale. Two yoyo loops of 0.1s grow the scale by 0.02
        // and bring it back, e.g. from 1 to 1.02 and back to 1 over 0.2s.
        BtTrans.DOKill(false);
        BtTrans.localScale = Vector3.one * OriginalScale;
        BtTrans.DOScale(new Vector3(OriginalScale + 0.02f, OriginalScale + 0.02f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo);
    }

    protected void ChangeLingkTextImage(int _ev) {
        if (linkTextImages == null) {
            return;
        }
        for (int i = 0; i < linkTextImages.Length; i++) {
            // Codes 1 to 4 map to select, deselect, hover and leave; any other code does nothing.
            switch (_ev) {
                case 1:
                    linkTextImages[i].Select();
                    break;
                case 2:
                    linkTextImages[i].Deselect();
                    break;
                case 3:
                    linkTextImages[i].OnHover();
                    break;
                case 4:
                    linkTextImages[i].OffHover();
                    break;
            }
        }
    }

    public virtual void Select(BaseEventData _ev) { }

    public virtual void Deselect(BaseEventData _ev) {
        ButtonBounce();
    }

    public virtual void OnHover(BaseEventData _ev) { }

    public virtual void OffHover(BaseEventData _ev) { }

    public void SetButtonImages(Image bt_one, Image bt_two) {
        ButtonImage_One = bt_one;
        ButtonImage_Two = bt_two;
    }

    public virtual void SetDisAble(bool _isColorOff = false) {
        if(ButtonImage_One != null) {
            // Only raycast hits are turned off, so the image stops receiving pointer events while
            // its look stays the same; overrides handle the parameter.
            ButtonImage_One.raycastTarget = false;
        }
    }
}
