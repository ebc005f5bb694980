/*
 * Lays out an icon followed by a text label so that the pair sits centered in its parent. The text
 * rect is sized to the text's preferred width, and the icon is placed left of the text by half
 * that width plus any offset. The parent is then shifted right by half the icon width plus the
 * offset to balance the pair; hiding the icon puts the parent back at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiImageAndTextOnlyCenter : MonoBehaviour {
    [SerializeField] private Image          UiImage;
    [SerializeField] private Text           UiText;
    [SerializeField] private RectTransform  UiImageRectTrans;
    [SerializeField] private RectTransform  UiTextRectTrans;
    [SerializeField] private RectTransform  UiParent;

    public void SetUiImageAndText(Sprite _image, string _text, bool _isDisableIcon = false) {
        // A null sprite keeps the previous sprite and icon size.
        if (_image != null) {
            UiImage.sprite = _image;
            UiImageRectTrans.sizeDelta = new Vector2(_image.rect.width, _image.rect.height);
        }

        UiText.text = _text;
        Vector2 textSize = UiTextRectTrans.sizeDelta;
        float textWidth = UiText.preferredWidth;
        UiTextRectTrans.sizeDelta = new Vector2(textWidth, textSize.y);
        // Example: a text width of 200 and an icon width of 40 put the icon at x -100 and the
        // parent at x 20.
        UiImageRectTrans.anchoredPosition = new Vector2(textWidth * -0.5f, UiImageRectTrans.anchoredPosition.y);

        if (_isDisableIcon) {
            UiImage.gameObject.SetActive(false);
            UiParent.anchoredPosition = new Vector2(0f, UiParent.anchoredPosition.y);
        }
        else {
            UiImage.gameObject.SetActive(true);
            UiParent.anchoredPosition = new Vector2(UiImageRectTrans.sizeDelta.x * 0.5f, UiParent.anchoredPosition.y);
        }
    }

    public void SetUiImageAndText(Sprite _image, string _text, float _offset, bool _isDisableIcon = false) {
        if (_image != null) {
            UiImage.sprite = _image;
            UiImageRectTrans.sizeDelta = new Vector2(_image.rect.width, _image.rect.height);
        }

        UiText.text = _text;
        Vector2 textSize = UiTextRectTrans.sizeDelta;
        float textWidth = UiText.preferredWidth;
        UiTextRectTrans.sizeDelta = new Vector2(textWidth, textSize.y);
        // With the same sizes and an offset of 10, the icon goes to x -110 and the parent to x 25.
        UiImageRectTrans.anchoredPosition = new Vector2(textWidth * -0.5f - _offset, UiImageRectTrans.anchoredPosition.y);

        if (_isDisableIcon) {
            UiImage.gameObject.SetActive(false);
            UiParent.anchoredPosition = new Vector2(0f, UiParent.anchoredPosition.y);
        }
        else {
            UiImage.gameObject.SetActive(true);
            UiParent.anchoredPosition = new Vector2((UiImageRectTrans.sizeDelta.x + _offset) * 0.5f, UiParent.anchoredPosition.y);
        }
    }
}
