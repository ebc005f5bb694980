/*
 * Popup that shows a coin total formatted by DisplayTextUtil.InsertComma, with a close hook on its
 * child named "ConfirmButton". ShowSlotResult shows only the coin amount.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public class ResultPanel : SharablePopup {
	public Text Title;
	public Text Message;


	public void Show(string _title, string _message) {
		Title.text = _title;
		Message.text = _message;
	}

    public void ShowSlotResult(string type, long coins)
    {
        Message.text = DisplayTextUtil.InsertComma(coins.ToString(), 0);
    }

    /// <summary>
    /// Adds the close listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void AddCloseListener(UnityAction listener) {
        var _confirmButton = transform.FindChild("ConfirmButton").GetComponent<Button>();
        // Listeners stack, so each call adds another action to the same button.
        _confirmButton.onClick.AddListener(listener);
    }
}
