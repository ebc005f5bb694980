/*
 * Shows the "x" multiplier and "+" counters during free spins and plays a hit animation on the
 * matching bell.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplyAndPlusSpin : MonoBehaviour {

	[SerializeField]
	private GameObject MultiplyGroup;

	[SerializeField]
	private Text MultiplyText;

	[SerializeField]
	private GameObject PlusGroup;

	[SerializeField]
	private Text PlusText;

	[SerializeField] private Animator PlusBellAni;
	[SerializeField] private Animator MultyBellAni;

	private int CurMultiply=0;
	private int CurPlus = 0;

	public void StartFreeSpinTexts()
	{
		// Reset first: ChangeMultiplyText ignores values below CurMultiply, so a higher value from
		// an earlier round would block x1.
		CurMultiply = 1;
		MultiplyGroup.SetActive (true);
		ChangeMultiplyText(1);

		PlusGroup.SetActive (true); 
		ChangePlusText (1);

	}    

	public void HideFreeSpinTexts()
    {
        MultiplyGroup.SetActive(false);
        PlusGroup.SetActive(false);
    }

	public void ChangeMultiplyText(int _value)
    {
		if (CurMultiply > _value) {
			return;
		}
        MultiplyText.text = "x" + _value.ToString();
		CurMultiply = _value;
    }

	public void ChangePlusText(int _value)
	{		
		PlusText.text = "+" + _value.ToString();
		CurPlus = _value;
	}


	public void SmallBellRotation(bool _isPlusBell)
	{
		if (_isPlusBell) {
			// Layer -1 and normalized time 0 restart "Hit" from its start even while it is
			// playing.
			PlusBellAni.Play ("Hit",-1,0);
		} else {
			MultyBellAni.Play ("Hit",-1,0);
		}
	}
}
