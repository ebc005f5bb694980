/*
 * Counts a Text or TextMesh number toward a target set by SetNumberText, one step per Update while
 * the two differ. Each step shows InsertComma output and passes the value to an optional callback.
 * In time mode IncreaseTerm is the seconds between steps and CountUpdate scales the step to the
 * number; otherwise it is the amount added per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NumberCounting : MonoBehaviour
{
	long CurrentNumber = 0;
	long MaxNumber = 0;
	[SerializeField] private float IncreaseTerm;
	float TimeTick = 0;
	
    Text UiText;
    TextMesh Textmesh;	
    Action<long> NoticeNowCountedNumber;

	float _timeCheck = 0;
	bool IsTimeRate = true;

	private void OnEnable()
	{
		// Either component may be missing; SetText writes to whichever exists.
		UiText    = gameObject.GetComponent<Text>();     
        Textmesh = gameObject.GetComponent<TextMesh>();	       
	}

	public void SetNumberText(long _maxNumber, float _incSpeed = 1, bool _isTimeRate = true, Action<long> _noticeCallBack = null)
	{
		// CurrentNumber is kept, so a new target counts on from the value already shown.
		MaxNumber = _maxNumber;
		IncreaseTerm = _incSpeed;

		NoticeNowCountedNumber = _noticeCallBack;
		IsTimeRate = _isTimeRate;
	}

	public void OffNumberText()
	{
		MaxNumber = CurrentNumber = 0;
		SetText("0");
	}	

	void Update()
	{
		if(MaxNumber != CurrentNumber)
		{
			if(IsTimeRate)
				UpdateNumberTimeTerm();
			else
				UpdateNumberNumberRate();
		}
	}    

	void UpdateNumberTimeTerm()
	{		
		TimeTick += Time.deltaTime;
		if(TimeTick >= IncreaseTerm)
		{
			TimeTick = 0;
			UpdateText();
		}
	}

	void UpdateNumberNumberRate()
	{		
			if(MaxNumber > CurrentNumber)
			{
				// IncreaseTerm is truncated to a whole step; counting up stops at the target and
				// counting down stops at zero.
				CurrentNumber += (long)IncreaseTerm;
				if(CurrentNumber > MaxNumber)
				{
					CurrentNumber = MaxNumber;
					_timeCheck = 0;
				}
			}
			else if(MaxNumber < CurrentNumber)
			{
				CurrentNumber -= (long)IncreaseTerm;
				if(CurrentNumber < 0)
					CurrentNumber = 0;
			}		

        if (NoticeNowCountedNumber != null)
        {
			NoticeNowCountedNumber(CurrentNumber);
        }
		SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(),0));
		_timeCheck += Time.deltaTime;
	}

    void UpdateText()
    {
		SetText(DisplayTextUtil.InsertComma(CountUpdate().ToString(),0));
    }

	void SetText(string _st)
	{
        if (UiText != null)
        	UiText.text = _st;
        if ( Textmesh != null )
            Textmesh.text = _st;
	}	

    long CountUpdate()
    {
        // The step is a repunit with as many digits as CurrentNumber / 10: below 100 it is 1, 250
        // gives 11 and 12345 gives 1111.
        int num = 1;
        if (CurrentNumber != 0)
        {
            num = (int)(CurrentNumber / 10);
            num = num.ToString().Length;
        }
        int numPlus = (int)((Mathf.Pow(10, num) - 1) / 9);
		

        if (MaxNumber > CurrentNumber)
        {
            CurrentNumber += numPlus;
            if (CurrentNumber > MaxNumber)
            {
                CurrentNumber = MaxNumber;
            }
        }
        else if (MaxNumber < CurrentNumber)
        {
            CurrentNumber -= numPlus;
            if (CurrentNumber < MaxNumber)
            {
                CurrentNumber = MaxNumber;
            }
        }

        if (NoticeNowCountedNumber != null)
        {
            NoticeNowCountedNumber(CurrentNumber);
        }
        
        return CurrentNumber;
    }

    public void StopCounting()
	{
		// Jumps to the target without calling the callback.
		CurrentNumber = MaxNumber;
		SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(), 0));
	}
}
