/*
 * Draws a cooldown gauge and time label that fill over a 24-hour span. The remaining time starts
 * at 4 hours, grows by the frame time in each Update and stops at the maximum.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopUp_UnlockForFree : PopUpCommon {
	#region member variables

	#region inspector mapping variables
	[SerializeField] private RectTransform	GaugeBg		= null;
	[SerializeField] private RectTransform	GaugeFill	= null;

	[SerializeField] private Text			TimeText	= null;
	#endregion

	/// <summary>
	/// 24 hours in seconds (86400), the length of a full gauge.
	/// </summary>
	float				MaxTime				= 24.0f * 60.0f * 60.0f;
	float				RemainTime			= 4.0f * 60.0f * 60.0f;
	
	#endregion

	#region monobehaviour
	void OnEnable() {
		SetCoolTime(RemainTime);
	}


	#endregion

	#region popup event functions
	//////////////////////////////////////////////
	////  Button Event
	//////////////////////////////////////////////

	public void	InitCoolTime() {

	}

	void	SetCoolTime(float _time) {

		float maxTime		= MaxTime;
		// Fraction of the full span; 4 hours gives 14400 / 86400 = 1/6, so a 300-wide background
		// gives a 50-wide fill.
		float time			= (float)_time / maxTime;
		
		float gaugeWidth	= GaugeBg.sizeDelta.x * time;
		// Fills narrower than 15 units are hidden; the width is still applied below.
		if(gaugeWidth < 15.0f) {
			GaugeFill.gameObject.SetActive(false);
		}else {
			GaugeFill.gameObject.SetActive(true);
		}

		GaugeFill.sizeDelta		= new Vector2(gaugeWidth, GaugeFill.sizeDelta.y);

		
		SetTimeText(_time);
	}

	void	SuccessNowBuy() {
		RemainTime				= MaxTime;
		SetCoolTime(RemainTime);
	}

	void Update() {
		// Counts upward and clamps at MaxTime, so once full the gauge stays full.
		RemainTime				+= Time.deltaTime;
		if(RemainTime > MaxTime) {
			RemainTime			= MaxTime;
		}

		SetCoolTime(RemainTime);
	}

	void	SetTimeText(float _time) {
		// The label shows the elapsed value, not the time left until MaxTime.
		TimeText.text			= DisplayTextUtil.GetTimeString(_time, true);
	}



	#endregion
}
