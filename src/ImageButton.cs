/*
 * Swaps a button image's sprite on pointer events: highlighted on enter, pressed on press and
 * normal on exit. It falls back to the normal sprite when the highlighted or pressed sprite is
 * unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImageButton : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    [SerializeField]
    Image buttonImage;

    [SerializeField]
    Sprite normalImage;

    [SerializeField]
    Sprite highlightedImage;

    [SerializeField]
    Sprite pressedImage;


    #region IPointerEnterHandler implementation

    public void OnPointerEnter(PointerEventData data)
    {
        buttonImage.sprite = highlightedImage != null ? highlightedImage : normalImage;
    }

    #endregion

    #region IPointerDownHandler implementation

    /// <summary>
    /// Releasing the pointer changes nothing, so the pressed sprite stays until the pointer leaves.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        buttonImage.sprite = pressedImage != null ? pressedImage : normalImage;
    }

    #endregion

    #region IPointerExitHandler implementation

    public void OnPointerExit(PointerEventData data)
    {
        buttonImage.sprite = normalImage;
    }

    #endregion    
}
