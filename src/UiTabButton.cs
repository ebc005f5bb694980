/*
 * A tab in a group managed by UiTabButtonCenter, choosing its body sprite from whether it is the
 * selected tab and whether the pointer is over it. Pointer down goes through Select to OnTabClick,
 * which tells the center to deselect the previous tab and then draws this tab on top. OnDeselect
 * is called by the center and draws the tab behind the others. Hover sprites depend on IsSelected,
 * so that flag must match what the center holds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;       //주석 지우지 마셈 uGUI 사용하려면 무조건 들어가야함
using UnityEngine.EventSystems;
using DG.Tweening;          //transform 자유롭게 조정하고 싶은 경우 사용

public class UiTabButton : UiButtonUserBase {
    [SerializeField] private UiTabButtonCenter  Center;
    
    [SerializeField] private Image              BodyImage;

    [SerializeField] private Sprite SelectedNormalTab;
    [SerializeField] private Sprite SelectedSelectTab;
    [SerializeField] private Sprite SelectedHoverTab;
    [SerializeField] private Sprite DeSelectedNormalTab;
    [SerializeField] private Sprite DeSelectedSelectTab;
    [SerializeField] private Sprite DeSelectedHoverTab;
    [SerializeField] private float  FixedXSize = -1f;
    [SerializeField] private float  FixedYSize = -1f;
    [SerializeField] private bool   IsNotSliced = false;

    private bool IsSelected = false;

    public void OnTabClick() {
        ChangeButtonImage(BUTTON_SPRITE_IMAGE_INDEX.SELECTED_NORMAL);
        // SelectTab returns early when this tab is already current, so repeated clicks do not
        // deselect it.
        Center.SelectTab(this);
        ChangeLingkTextImage(1);
        IsSelected = true;
        // The last sibling is drawn over the other tabs, while OnDeselect moves a tab to the first
        // sibling, beneath them.
        transform.SetAsLastSibling();
    }

    public void OnDeselect() {
        ChangeButtonImage(BUTTON_SPRITE_IMAGE_INDEX.DESELECTED_NORMAL);
        ChangeLingkTextImage(2);
        IsSelected = false;
        transform.SetAsFirstSibling();
    }

    public override void Select(BaseEventData _ev) {
        OnTabClick();
        base.Select(_ev);
    }

    public override void Deselect(BaseEventData _ev) {
        base.Deselect(_ev);
    }

    public override void OnHover(BaseEventData _ev) {
        if (IsSelected) {
            ChangeButtonImage(BUTTON_SPRITE_IMAGE_INDEX.SELECTED_HOVER);
        }
        else {
            ChangeButtonImage(BUTTON_SPRITE_IMAGE_INDEX.DESELECTED_HOVER);
        }
    }

    public override void OffHover(BaseEventData _ev)
    {
        if (IsSelected)
        {
            ChangeButtonImage(BUTTON_SPRITE_IMAGE_INDEX.SELECTED_NORMAL);
        }
        else
        {
            ChangeButtonImage(BUTTON_SPRITE_IMAGE_INDEX.DESELECTED_NORMAL);
        }
    }

    private void ChangeButtonImage(BUTTON_SPRITE_IMAGE_INDEX _id) {
        Sprite targetSprite = null;

        switch (_id) {
            case BUTTON_SPRITE_IMAGE_INDEX.SELECTED_NORMAL:
                targetSprite = SelectedNormalTab;
                break;
            case BUTTON_SPRITE_IMAGE_INDEX.SELECTED_SELECT:
                targetSprite = SelectedSelectTab;
                break;
            case BUTTON_SPRITE_IMAGE_INDEX.SELECTED_HOVER:
                targetSprite = SelectedHoverTab;
                break;
            case BUTTON_SPRITE_IMAGE_INDEX.DESELECTED_NORMAL:
                targetSprite = DeSelectedNormalTab;
                break;
            case BUTTON_SPRITE_IMAGE_INDEX.DESELECTED_SELECT:
                targetSprite = DeSelectedSelectTab;
                break;
            case BUTTON_SPRITE_IMAGE_INDEX.DESELECTED_HOVER:
                targetSprite = DeSelectedHoverTab;
                break;
        }

        // A state with no sprite assigned keeps the current sprite and size.
        if (targetSprite != null) {
            BodyImage.sprite = targetSprite;
            
            // The size rules run in order and each overwrites the one before it: native size, then
            // FixedXSize with the sprite height, then FixedYSize with the sprite width. A value of
            // -1 means unset; when both fixed sizes are set, the result is the sprite width by
            // FixedYSize.
            if(IsNotSliced)
                BodyImage.rectTransform.sizeDelta = new Vector2(targetSprite.rect.width, targetSprite.rect.height);

            if(FixedXSize != -1f) {
                BodyImage.rectTransform.sizeDelta = new Vector2(FixedXSize, targetSprite.rect.height);
            }

            if (FixedYSize != -1f) {
                BodyImage.rectTransform.sizeDelta = new Vector2(targetSprite.rect.width, FixedYSize);
            }
        }
    }

    public override void SetDisAble(bool _isColorOff = false) {
        // The disabled tab shows the selected look and sets its linked images to select; with
        // _isColorOff the body also becomes fully transparent.
        ChangeLingkTextImage(1);
        if (BodyImage != null) {
            BodyImage.sprite = SelectedNormalTab;
            
            BodyImage.raycastTarget = false;
            if (_isColorOff) {
                BodyImage.color = new Color(1f, 1f, 1f, 0f);
            }
        }
        
        // The base also turns off raycasts on ButtonImage_One.
        base.SetDisAble();
    }
}
