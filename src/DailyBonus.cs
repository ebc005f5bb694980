/*
 * Runs the daily bonus popup. When the popup starts, it plays its music and requests a daily spin
 * after a delay. The server reply is unpacked into a DailyBonusResult.Param and handed to the
 * result panel, and the roulette spins to the rewarded item. When the wheel stops, the reward is
 * credited and the result animation plays. When the popup closes with sharing selected, the reward
 * total is posted to Facebook.
 */
using UnityEngine;
using System;
using DG.Tweening;

using LitJson;

public class DailyBonus : PopUpCommon
{
	[SerializeField]
	private AudioClip dailyBonusMusic;

	[SerializeField]
	private float spinDelay = 1.5f;

	private long rewardCoin = 0;


    public override void StartPopUp()
    {
		base.StartPopUp ();

		// PopParametas[0] is taken as the close listener; the `as` cast yields null when the value
		// is not a UnityAction.
		Closelistener = PopParametas[0] as UnityEngine.Events.UnityAction;

		SoundManager.Instance.PlayMusic (dailyBonusMusic);

		// The spin is requested automatically spinDelay seconds after the popup opens (1.5 by
		// default), without a button press.
		DOVirtual.DelayedCall (spinDelay, SpinButtonClicked);
    }

	// 스핀 버튼을 누르면 일일 보너스 코인을 요청
	private void SpinButtonClicked()
	{
		BonusManager.Instance.SpinDailyBonus(SpinDailyBonusCallback);
	}

	// 일일 보너스 코인을 성공적으로 받아왔을 때의 처리
	private void SpinDailyBonusCallback(JsonData _data)
	{
		// 다음 스핀 시간 계산
		AccountManager.Instance.dailyBonusRemainTime = (int)_data["spinRemainTime"];
		// The remaining seconds become an absolute time, which
		// BonusManager.IsDailyBonusCollectable compares with the current time.
		AccountManager.Instance.nextDailyBonusTime = DateTimeUtil.CurrentTimeAddSecondsToDateTime (AccountManager.Instance.dailyBonusRemainTime);

		JsonData responseReward = _data["reward"];
		int rewardId = (int)responseReward["id"];
		string rewardType = (string)responseReward["type"];

		// Result 창에 필요한 매개변수
		DailyBonusResult.Param resultParam = new DailyBonusResult.Param();
		// IntOrLongToLong is used because the JSON number may be parsed as either an int or a
		// long.
		resultParam.rewardValue = ResponseUtil.IntOrLongToLong(responseReward["value"]);
		resultParam.vipLevel = AccountManager.Instance.vipGrade;
		resultParam.friendCount = AccountManager.Instance.friendCount;

		// Every sub-reward block is optional, and a missing key leaves the Param default in place
		// (loginCount 1, multipliers 1.0, counts and values 0).
		if(responseReward.Keys.Contains("loginReward"))
		{
			JsonData loginReward = responseReward["loginReward"];
			// The value is parsed from its string form, so the value is read whether the JSON
			// holds it as an integer or a double.
			resultParam.loginValue = double.Parse(loginReward["value"].ToString());

			if(loginReward.Keys.Contains("loginCount"))
				resultParam.loginCount = (int)loginReward["loginCount"];
		}

		if(responseReward.Keys.Contains("vipReward"))
		{
			JsonData vipReward = responseReward["vipReward"];
			resultParam.vipValue = double.Parse(vipReward["value"].ToString());
		}

		if(responseReward.Keys.Contains("likeReward"))
		{
			JsonData likeReward = responseReward["likeReward"];
			resultParam.likeValue = ResponseUtil.IntOrLongToLong(likeReward["value"]);

			if(likeReward.Keys.Contains("likeCount"))
				resultParam.likeCount = (int)likeReward["likeCount"];
		}

		if(responseReward.Keys.Contains("friendReward"))
		{
			JsonData friendReward = responseReward["friendReward"];
			resultParam.friendValue = ResponseUtil.IntOrLongToLong(friendReward["value"]);

			if(friendReward.Keys.Contains("friendCount"))
				resultParam.friendCount = (int)friendReward["friendCount"];
		}
			
		if(responseReward.Keys.Contains("missingDayReward"))
		{
			JsonData missingDayReward = responseReward["missingDayReward"];
			resultParam.missingValue = ResponseUtil.IntOrLongToLong(missingDayReward["value"]);

			if(missingDayReward.Keys.Contains("missingDay"))
				resultParam.missingCount = (int)missingDayReward["missingDay"];
		}

		if(responseReward.Keys.Contains("totalCoin"))
			resultParam.totalValue = ResponseUtil.IntOrLongToLong(responseReward["totalCoin"]);
		else
		{
			// Example: "1.6" compares greater than "1.2", so the total is computed; with a reward
			// of 1000 and a vipValue of 1.5 it becomes 1500.
			Version serverVersion = new Version("1.2");
			Version totalDailyBonusVersion = new Version("1.6");

			// A server older than the total daily bonus version sends no total, so it is computed here.
			if(totalDailyBonusVersion.CompareTo(serverVersion) > 0)
				resultParam.totalValue = (long)(resultParam.rewardValue * resultParam.vipValue);
		}

		DailyBonusResult result = GetComponentInChildren<DailyBonusResult>(true);
		result.Refresh(resultParam);

		// The total is kept so that the roulette callback and Share use the same amount shown in
		// the result panel.
		this.rewardCoin = resultParam.totalValue;

		DailyBonusRoulette roulette = GetComponentInChildren<DailyBonusRoulette>();
		// The reward is credited only once the wheel has stopped, and the result animation plays
		// straight after.
		roulette.PlayReward(rewardId, () => 
			{ 
				AccountManager.Instance.AddReward(rewardType, rewardCoin);
				ShowResultPanel();
			});

		SoundHelper.PlayEffect (SoundHelper.FX_ID.WHEEL_SPIN, false, 1.0f);
	}

	// Result 출력
	private void ShowResultPanel()
	{
		SoundManager.Instance.StopMusic (1.0f);
		GetComponent<Animator> ().Play ("Play", -1, 0.0f);
	}

	// 공유하기 버튼을 누를 경우 - SNS 타입, 데이터 그대로 전달
	private void Share()
	{
		FacebookManager.Instance.ShareWithFriends(DisplayTextUtil.FindDisplayText("share_daily_bonus_title") 
			, string.Format(DisplayTextUtil.FindDisplayText("share_daily_bonus_msg"), DisplayTextUtil.InsertComma(rewardCoin.ToString(), 0) )
			, "http://cdn.example/share/01daily.jpg" );
	}

	// 팝업 종료 후 공유가 선택되어 있으면 공유
	protected override void ClosePopupCall()
	{
		base.ClosePopupCall ();

		// Sharing runs after the base close logic.
		if (IsShare)
			Share ();
	}
}
