/*
 * ToggleButton shows an on or off sprite and forwards pointer presses to its group. The group
 * decides the new state and calls SetToggle back. Refresh re-applies the sprite, the sibling order
 * and the enabled state after every change. ToggleEvent is a serialisable bool event for the
 * inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class ToggleEvent : UnityEvent<bool>
{
}

public class ToggleButton : MonoBehaviour, IPointerDownHandler
{
	//-----------------------------------
  // VARIABLES
  //-----------------------------------
	[HideInInspector]
	public ToggleButtonGroup buttonGroup;

	[SerializeField]
	Sprite toggleOffSprite;
	[SerializeField]
	Sprite toggleOnSprite;
	[SerializeField]
	bool isTabButton;

	Image buttonImage;

	bool toggleOn = false;
	bool toggleAble = true;

	//-----------------------------------
  // LIFECYCLE
  //-----------------------------------
	void Start() {
		// The Image is fetched here, so SetToggle calls made earlier, such as from a group's
		// Awake, only store the state; this Refresh then shows it.
		buttonImage = GetComponent<Image>();

		this.Refresh();
	}

	void Refresh() {
		if(buttonImage != null) {
			buttonImage.sprite = toggleOn ? toggleOnSprite : toggleOffSprite;
			// A selected tab moves to the last sibling so it draws above the other tabs; a
			// deselected tab moves to the first sibling.
			if(isTabButton) {
				if(toggleOn) {
					transform.SetAsLastSibling();
				} else {
					transform.SetAsFirstSibling();
				}
			}
		}

		enabled = toggleAble;
	}


  //-----------------------------------
  // PUBLIC
  //-----------------------------------
	public bool IsOn() {
		return this.toggleOn;
	}

	public void SetToggle(bool isOn) {
		this.toggleOn = isOn;
		this.Refresh();
	}

	public void SetDisable(bool isAble) {
		// Passing true keeps the component enabled; passing false disables it.
		this.toggleAble = isAble;
		this.Refresh();
	}

  //-----------------------------------
  // Event Listener
  //-----------------------------------
	public void OnPointerDown(PointerEventData eventData) {
		if(buttonGroup != null) {
			buttonGroup.ToggleButton(this);
		}
	}
}
