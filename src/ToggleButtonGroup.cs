/*
 * Radio-style group over ToggleButtonAction elements, each pairing a ToggleButton with an onToggle
 * event. Awake links every button back to this group, then selects defaultSelected. Presses arrive
 * later through ToggleButton, and currentElementIndex tracks the element that is on, with -1
 * meaning none.
 */
using UnityEngine;
using UnityEngine.Events;

public class ToggleButtonGroup : MonoBehaviour
{
	//--------------------------------
	// VARIABLES
	//--------------------------------
	public ToggleButtonAction[] elements;

	public ToggleButton defaultSelected;

	protected int currentElementIndex = -1;

  //--------------------------------
  // LIFECYCLE
  //--------------------------------
	void Awake() {
		if(this.elements != null) {
			foreach(ToggleButtonAction action in elements) {
				action.button.buttonGroup = this;
			}
		}

		this.Reset();
	}

  //--------------------------------
  // PUBLIC
  //--------------------------------
	public void Reset() {
		if(defaultSelected != null && !defaultSelected.IsOn()) {
			this.ToggleButton(defaultSelected);
		}
	}

  //--------------------------------
  // Functions
  //--------------------------------
	public virtual void ToggleButton(ToggleButton button) {
		int buttonIndex = this.GetElementButtonIndex(button);
		// Example: with element 2 current, pressing it turns it off and leaves the index at -1, so
		// nothing is selected. Pressing 0 afterwards turns only element 0 on.
		bool toggleOff = buttonIndex == currentElementIndex;
    
		if(currentElementIndex >= 0) {
			elements[currentElementIndex].button.SetToggle(false);
      elements[currentElementIndex].onToggle.Invoke(false);
		  currentElementIndex = -1;
		}

		if(!toggleOff) {
			elements[buttonIndex].button.SetToggle(true);
      elements[buttonIndex].onToggle.Invoke(true);
			currentElementIndex = buttonIndex;
		}
	}

  //--------------------------------
  // Fileds
  //--------------------------------
	protected int GetElementButtonIndex(ToggleButton button) {
		for(int i=0; i<elements.Length; i++) {
			ToggleButtonAction action = elements[i];
			if(action.button == button) {
				return i;
			}
		}

		// A button that is not among the elements gives -1.
		return -1;
	}

}
