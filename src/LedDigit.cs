/*
 * Draws a decimal digit on a seven-segment display made of seven named child images. TurnOn first
 * clears every segment through TurnOff, then enables only the segments for the requested digit, so
 * no segment from the previous value stays lit. Each call looks up the children by name, so they
 * must keep exactly these names; otherwise the lookup yields null and SetActive throws.
 */
using UnityEngine;

public class LedDigit : MonoBehaviour {
	
	/// <summary>
	/// Set in the scene. TurnOn takes its digit as a parameter instead of reading this field.
	/// </summary>
	[SerializeField] public uint digit;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Hides all seven segments and leaves the digit blank. TurnOn relies on this to start from an
	/// empty display.
	/// </summary>
	public void TurnOff()
	{
		GameObject ledDigit = gameObject;
		ledDigit.transform.FindChild("LeftTopImage").gameObject.SetActive(false);
		ledDigit.transform.FindChild("TopImage").gameObject.SetActive(false);
		ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(false);
		ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(false);
		ledDigit.transform.FindChild("LeftBottomImage").gameObject.SetActive(false);
		ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(false);
		ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(false);
	}

	/// <summary>
	/// Because TurnOff runs first, each case lists only the segments to light. For example, 7
	/// lights the top, right-top and right-bottom segments.
	/// </summary>
	public void TurnOn(uint _digit)
	{
		GameObject ledDigit = gameObject;
		TurnOff();
        
		switch (_digit)
		{
		    // One uses only the two right-hand segments.
		    case 1:
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    case 2:
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("LeftBottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(true);
                break;

		    case 3:
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    // Four leaves out the top, bottom and left-bottom segments.
		    case 4:
			    ledDigit.transform.FindChild("LeftTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    case 5:
			    ledDigit.transform.FindChild("LeftTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    case 6:
			    ledDigit.transform.FindChild("LeftTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("LeftBottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    case 7:
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    // Eight is the only case that lights all seven segments.
		    case 8:
			    ledDigit.transform.FindChild("LeftTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("LeftBottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    case 9:
			    ledDigit.transform.FindChild("LeftTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("CenterImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;

		    // Zero lights every segment except the center. Any value above 9 falls through to
		    // default and also shows 0; for example, TurnOn(12) displays 0.
		    case 0:
		    default:
			    ledDigit.transform.FindChild("LeftTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("TopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightTopImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("LeftBottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("BottomImage").gameObject.SetActive(true);
			    ledDigit.transform.FindChild("RightBottomImage").gameObject.SetActive(true);
                break;
		}
	}
}
