/*
 * Plays the configured click effect when this object is clicked. It skips the sound when a Button
 * on the same object is present but not interactable, and pointer enter does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSoundListener : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    private UnityEngine.UI.Button targetButton;

    [SerializeField]
    private SoundHelper.FX_ID clickSound = SoundHelper.FX_ID.MENU_CLICK;

    private void Awake()
    {
        targetButton = GetComponent<UnityEngine.UI.Button>();
    }

    public void OnPointerEnter(PointerEventData data)
    {
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (targetButton != null)
        {
            if (targetButton.interactable == false) { return; }
        }

        SoundHelper.PlayEffect(clickSound);
    }
}
