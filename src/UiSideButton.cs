using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two position on/off switch; the knob jumps without animation.
/// </summary>
public class UiSideButton : MonoBehaviour {
    [SerializeField] private RectTransform SideBtImage;

    /*
     * 1. On or Off => toggle Check
     * 2. anim 필요 없은 경우에 해당..
     */

    public bool IsOn {
        get;set;
    }

    public void InitButton(bool _isOn) {
        IsOn = _isOn;
        if (IsOn) {
            OnButton();
        }
        else {
            OffButton();
        }
    }
    public void OffButton() {
        IsOn = false;
        // Off and on positions are fixed anchored x values, 430 and 494, a travel of 64.
        SideBtImage.anchoredPosition = new Vector2(430f,0f);    //해상도 가리지 않아서 일정하게 위치 조정!
    }

    public void OnButton() {
        IsOn = true;
        SideBtImage.anchoredPosition = new Vector2(494f, 0f);   //해상도 가리지 않아서 일정하게 위치 조정!
    }

    public void SwitchButton() {
        if (IsOn) {
            OffButton();
        }
        else {
            OnButton();
        }
    }
}
