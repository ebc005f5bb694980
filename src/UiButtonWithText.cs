/*
 * Shows a text label on a button and, when clicked, passes the current label text and this
 * component to ButtonWithText_CallBack, which must be assigned first.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UiButtonWithText : MonoBehaviour {
    [SerializeField] private Text ButtonWithText_Text;
    public Action<string, UiButtonWithText> ButtonWithText_CallBack;
    
    public void SetButtonText(string _st) {
        ButtonWithText_Text.text = _st;
    }

    public string GetButtonWithText_Text() {
        return ButtonWithText_Text.text;
    }

    public void OnClickButtonWithText() {
        ButtonWithText_CallBack(ButtonWithText_Text.text, this);
    }
}
