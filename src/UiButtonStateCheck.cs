/*
 * Swaps the sprites of up to two button images as the pointer selects, releases, enters and
 * leaves, and forwards the matching state to linked text images. The base class wires pointer
 * events to these overrides and supplies ButtonImage_One and ButtonImage_Two. Each override
 * updates the sprites first and then calls the base method, whose Deselect runs the bounce.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;       //주석 지우지 마셈 uGUI 사용하려면 무조건 들어가야함
using UnityEngine.EventSystems;
using DG.Tweening;

public class UiButtonStateCheck : UiButtonUserBase {
    
    //visible image 1 or 2
    //each img is changable

    [SerializeField] private Sprite oneHover;
    [SerializeField] private Sprite oneSelect;
    [SerializeField] private Sprite oneDeselect;
    [SerializeField] private Sprite twoHover;
    [SerializeField] private Sprite twoSelect;
    [SerializeField] private Sprite twoDeselect;

    public override void Select(BaseEventData _ev) {
        // Sprite state ids are 0 for select, 1 for deselect and 2 for hover; link codes are 1 for
        // select, 2 for deselect, 3 for hover and 4 for leave.
        ButtonImageChange(0);
        ChangeLingkTextImage(1);
        base.Select(_ev);
    }

    public override void Deselect(BaseEventData _ev) {
        ButtonImageChange(1);
        ChangeLingkTextImage(2);
        base.Deselect(_ev);
    }

    public override void OnHover(BaseEventData _ev) {
        ButtonImageChange(2);
        ChangeLingkTextImage(3);
        base.OnHover(_ev);
    }

    public override void OffHover(BaseEventData _ev) {
        // Leaving hover reuses the deselect sprite, so the image returns to its resting look.
        ButtonImageChange(1);
        ChangeLingkTextImage(4);
        base.OffHover(_ev);
    }

    private void ButtonImageChange(int _id) {
        if (ButtonImage_One != null) {
            //호버 온, 셀렉, 디셀렉 세가지 상태!!
            Sprite SpinButtonSprite = GetNowButtonStateSprite(true, _id);
            // A null sprite for the state leaves the current sprite in place.
            if (SpinButtonSprite != null) {
                ButtonImage_One.sprite = SpinButtonSprite;
            }
        }

        if (ButtonImage_Two != null) {
            Sprite AutoButtonSprite = GetNowButtonStateSprite(false, _id);
            if (AutoButtonSprite != null) {
                ButtonImage_Two.sprite = AutoButtonSprite;
            }
        }
    }

    private Sprite GetNowButtonStateSprite(bool _isSpin, int _stateId) {
        if (_isSpin) {
            switch (_stateId) {
                case 0:
                    return oneSelect;
                case 1:
                    return oneDeselect;
                case 2:
                    return oneHover;
            }
        }
        else {
            switch (_stateId) {
                case 0:
                    return twoSelect;
                case 1:
                    return twoDeselect;
                case 2:
                    return twoHover;
            }
        }
        return oneDeselect;
    }

}
