/*
 * Tweens a displayed number toward a target with DOTween, either directly or as multiplicand ×
 * multiplier with only the multiplier tweened. Tweens change CurrentNumber, and Update redraws at
 * most every IncreaseTerm seconds while it differs from MaxNumber. Completion snaps to the exact
 * target, and each new tween kills the running one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class NumberSynchronizing : MonoBehaviour
{
	/// <summary>
	/// MaxValue marks an unset value: OnEnable draws nothing, and the first SetNumberText(long)
	/// call finds the current value not below the target and shows it without animating.
	/// </summary>
	long CurrentNumber = long.MaxValue;
	long MaxNumber = long.MaxValue;
	long Multiplicand = 0;

	double CurrentMultiplier = double.MaxValue;
	double MaxMultiplier = double.MaxValue;

	[SerializeField] float IncreaseTerm = 0.1f;
	[SerializeField] Ease IncreaseEase = Ease.OutExpo;
	/// <summary>
	/// InsertComma gets an offset of 9 - SignificantDigit: 9 gives 0, while 6 starts "K" at 7
	/// digits.
	/// </summary>
	[SerializeField] int SignificantDigit = 9;
	float TimeTick = 0f;
	
    Text UiText;
	TextMesh Textmesh;
    Action<long> NoticeNowCountedNumber;
    
	Tweener tween;

	public void SetMultiplier(double value)
	{
		CurrentMultiplier = value;
		// Runs on each tween step, so multiplicand 1000 tweened from x2 to x3 moves the number
		// from 2000 to 3000.
		CurrentNumber = (long)(Multiplicand * CurrentMultiplier);
	}

	void OnEnable()
	{
		UiText = gameObject.GetComponent<Text>();
		Textmesh = gameObject.GetComponent<TextMesh>();
        
		if(CurrentNumber != long.MaxValue)
			SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(), 9 - SignificantDigit));
	}

	public void ResetNumberText(long _maxNumber)
	{
		if (tween != null && tween.IsActive())
		{
			tween.Kill();
		}
		
		MaxNumber = _maxNumber;
		CurrentNumber = MaxNumber;
		SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(), 9 - SignificantDigit));
	}

    public void SetNumberText(long _maxNumber, float _inSec = 1f, Action<long> _noticeCallBack = null)
	{
		if (tween != null && tween.IsActive())
		{
			tween.Kill();
		}

		MaxNumber = _maxNumber;

		// The callback is replaced on each call; the multiplier overload leaves it as it is.
		NoticeNowCountedNumber = _noticeCallBack;

        // Decreases and unchanged targets show at once; only increases animate.
        if (CurrentNumber >= MaxNumber)
        {
			CurrentNumber = MaxNumber;
			SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(), 9 - SignificantDigit));
        }
        else
        {
            tween = DOTween.To(() => CurrentNumber, x => CurrentNumber = x, _maxNumber, _inSec).SetEase(IncreaseEase).OnComplete(OnTweenCompletedNumber);
        }
	}

	public void SetNumberText(double _multiplier, long _multiplicand, float _inSec)
	{
		MaxNumber = (long)(_multiplicand * _multiplier);

		// multiplicand changed
		if (Multiplicand != _multiplicand)
		{
			Multiplicand = _multiplicand;
			// With the multiplier unchanged no tween will redraw, so the new product is drawn
			// here.
			if (MaxMultiplier == _multiplier)
			{
				CurrentNumber = (long)(Multiplicand * CurrentMultiplier);
				SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(), 9 - SignificantDigit));
			}
		}
		
		// multiplier changed
		if (MaxMultiplier != _multiplier)
		{
			MaxMultiplier = _multiplier;

			if (tween != null && tween.IsActive())
			{
				tween.Kill();
			}

			// no need for animation
			if (CurrentMultiplier >= _multiplier)
			{
				SetMultiplier(_multiplier);
				SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(), 9 - SignificantDigit));
			}
			else
			{
				tween = DOTween.To(() => CurrentMultiplier, SetMultiplier, _multiplier, _inSec).SetEase(IncreaseEase).OnComplete(OnTweenCompletedMultiplier);
			}
		}
	}

	void Update()
	{
		if (MaxNumber == CurrentNumber)
		{
			return;
		}

		TimeTick += Time.deltaTime;
		if (TimeTick >= IncreaseTerm)
		{
			TimeTick = 0f;
			UpdateNumberText();
		}
	}

    void UpdateNumberText()
	{
		SetText(DisplayTextUtil.InsertComma(CurrentNumber.ToString(), 9 - SignificantDigit));

        if (NoticeNowCountedNumber != null)
        {
            NoticeNowCountedNumber(CurrentNumber);
        }
	}

	void SetText(string _st)
	{
        if ( UiText != null )
		UiText.text = _st;
        if (Textmesh != null)
        Textmesh.text = _st;
	}


    void OnTweenCompletedNumber()
    {
		CurrentNumber = MaxNumber;
        UpdateNumberText();
    }     

	void OnTweenCompletedMultiplier()
	{
		SetMultiplier(MaxMultiplier);
		UpdateNumberText();
	}
}
