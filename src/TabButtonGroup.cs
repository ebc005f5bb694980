/*
 * Tab variant of the toggle group: Start turns on the first element and marks it current, and
 * pressing the current tab does nothing, so a tab cannot be switched off by pressing it again.
 */
using UnityEngine;

public class TabButtonGroup : ToggleButtonGroup {
	
	void Start() {
		currentElementIndex = 0;
		elements[currentElementIndex].button.SetToggle(true);
		elements[currentElementIndex].onToggle.Invoke(true);
	}

	public override void ToggleButton(ToggleButton button) {
		int buttonIndex = this.GetElementButtonIndex(button);
		if(currentElementIndex != buttonIndex) {
			elements[currentElementIndex].button.SetToggle(false);
			elements[currentElementIndex].onToggle.Invoke(false);
			elements[buttonIndex].button.SetToggle(true);
			elements[buttonIndex].onToggle.Invoke(true);
			currentElementIndex = buttonIndex;
		}
	}
}
