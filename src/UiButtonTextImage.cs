/*
 * Switches one image between select, deselect and hover sprites and resizes it to each sprite's
 * native size. UiButtonUserBase calls these public methods for its linked text images, so they
 * follow the owning button's pointer states; leaving hover shows the deselect sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UiButtonTextImage : MonoBehaviour {
    //visible image 1 or 2
    //each img is changable
    [SerializeField] private Image ButtonImage_One;

    [SerializeField] private Sprite oneHover;
    [SerializeField] private Sprite oneSelect;
    [SerializeField] private Sprite oneDeselect;

    public void Select() {
        ButtonImageChange(0);
    }

    public void Deselect() {
        ButtonImageChange(1);
    }
    
    public void OnHover() {
        ButtonImageChange(2);
    }

    public void OffHover() {
        ButtonImageChange(1);
    }

    private void ButtonImageChange(int _id) {
        //호버 온, 셀렉, 디셀렉 세가지 상태!!
        Sprite SpinButtonSprite = GetNowButtonStateSprite(_id);
        // A state with no sprite assigned keeps the current sprite and size; otherwise the rect
        // takes the sprite's pixel rect size.
        if (SpinButtonSprite != null) {
            ButtonImage_One.sprite = SpinButtonSprite;
            RectTransform BtImageRectTr = ButtonImage_One.gameObject.GetComponent<RectTransform>();
            BtImageRectTr.sizeDelta = SpinButtonSprite.rect.size;
        }
    }

    private Sprite GetNowButtonStateSprite(int _stateId) {
        switch (_stateId) {
            case 0:
                return oneSelect;
            case 1:
                return oneDeselect;
            case 2:
                return oneHover;
        }
        return oneDeselect;
    }

}
