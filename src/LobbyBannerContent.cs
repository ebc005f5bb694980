/*
 * Shows one lobby banner. SetBannerInfo stores the banner's type, target id, background URL and
 * active flag. When an end timestamp is given it starts a per-second countdown, and it loads the
 * background sprite either at once or through the ChangeBannerBg callback. ClickBanner routes to a
 * slot, popup, URL or contest action by type, but only while the banner is active; the countdown
 * deactivates the banner when it reaches zero. OnDestroy removes both the texture callback and the
 * timer registration.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LobbyBannerContent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] Image BannerImage = null;
	[SerializeField] Text TimeText = null;
	[SerializeField] RectTransform rTr = null;
	[SerializeField] GameObject timeTextGroup = null;
	[SerializeField] Animator mouseOverAnimator = null;
	[SerializeField] bool IsIdleAni = false;

	string BannerType = string.Empty;
	TimeSpan BannerTime;
	/// <summary>
	/// Meaning depends on BannerType: a slot id, a popup key ("shop"/"mission") or a URL.
	/// </summary>
	string BannerId = "1";
	string BannerBg;

	/// <summary>
	/// 1 lets ClickBanner act; any other value, including the 0 set when the countdown ends, makes
	/// clicks do nothing.
	/// </summary>
	int BannerActive = 1;

	public void SetBannerInfo(string _type, long _time, string _id, string _bg, int _isActive)
	{
		BannerType = _type;

		// A time of zero or less means no countdown: the time group is hidden and UpdateTime is
		// never registered.
		if (_time > 0)
		{
			DateTime convertTime = DateTimeUtil.UnixTimeStampToDateTime(_time);
			// Remaining time until the given end, counted down by UpdateTime.
			BannerTime = convertTime - DateTimeUtil.currentTime;

			TimeText.text = DisplayTextUtil.MakeTimeText(BannerTime, false);

			// UpdateTime removes this registration itself at zero, and OnDestroy removes it as
			// well.
			SingletonPattern.Singleton<TimeIntervalManager>.Instance.AddSecondIntervalFunction(UpdateTime);
		}
		else
		{
			timeTextGroup.SetActive(false);
		}

		BannerId = _id;
		BannerBg = _bg;
		BannerActive = _isActive;

		// A non-null result is applied right away; ChangeBannerBg is handed over for later
		// delivery and is cancelled in OnDestroy.
		Sprite cache = SingletonPattern.Singleton<DownLoadTexture>.Instance.GetSpriteFuncWithUrl(_bg, ChangeBannerBg);

		if (cache != null)
		{
			BannerImage.sprite = cache;
			// Sizes the banner to the sprite's pixel rect so it shows at native size.
			rTr.sizeDelta = new Vector2(cache.rect.width, cache.rect.height);
		}
	}

	public void ClickBanner()
	{
		if (BannerActive != 1)
			return;

		// Types not listed, such as "default", fall through and do nothing.
		switch (BannerType)
		{
			case "slot":
				MoveToSlot();
				break;
			case "popup":
				CallPopup();
				break;
			case "url":
				linkUrl();
				break;
			case "contest":
				Tournament();
				break;
		}
	}

	void UpdateTime()
	{
		// Example: 00:00:02 left gives 00:00:01, then zero; at zero the timer unregisters, clamps
		// to zero and deactivates the banner. An end time already past goes negative on the first
		// tick and is clamped the same way.
		BannerTime = BannerTime.Subtract(TimeSpan.FromSeconds(1));
		
		if (BannerTime <= TimeSpan.Zero)
		{
			SingletonPattern.Singleton<TimeIntervalManager>.Instance.RemoveSecondIntervalFunction(UpdateTime);

			BannerTime = TimeSpan.Zero;

			BannerActive = 0;
		}
		
		TimeText.text = DisplayTextUtil.MakeTimeText(BannerTime, false);
	}

	void MoveToSlot()
	{
		SingletonPattern.Singleton<SceneLoader>.Instance.SelectSlotMachineWithID(BannerId);
	}

	void CallPopup()
	{
		switch (BannerId)
		{
			case "shop":
				PopupManager.Instance.PopupShow("Pop_CashShop", false, null, 0.6f);
				break;
			case "mission":
				PopupManager.Instance.PopupShow("Pop_DailyMission", false, null, 0.6f);
				break;
		}
	}

	void linkUrl()
	{
		Application.OpenURL(BannerId);
	}

	void Tournament()
	{
		SingletonPattern.Singleton<ApplicationFlowManager>.Instance.OpenLiveContest();
	}

	public void ChangeBannerBg(Texture2D _tex)
	{
		// Uses the whole texture with a centred pivot and resizes the rect to match, like the
		// cached path in SetBannerInfo.
		BannerImage.sprite = Sprite.Create(_tex, new Rect(0, 0, _tex.width, _tex.height), new Vector2(0.5f, 0.5f));
		rTr.sizeDelta = new Vector2(_tex.width, _tex.height);
	}

	void OnDestroy()
	{
		// Each manager is touched only when CurrentInstance is non-null, so a manager that is
		// already gone is skipped.
		if (SingletonPattern.Singleton<DownLoadTexture>.CurrentInstance != null)
		{
			if (!string.IsNullOrEmpty(BannerBg))
			{
				SingletonPattern.Singleton<DownLoadTexture>.Instance.CancelSpriteFunc(BannerBg, ChangeBannerBg);
			}
		}

		if (SingletonPattern.Singleton<TimeIntervalManager>.CurrentInstance != null)
		{
			SingletonPattern.Singleton<TimeIntervalManager>.Instance.RemoveSecondIntervalFunction(UpdateTime);
		}
	}

	#region IPointer
	public void OnPointerEnter(PointerEventData data)
	{
		// "default" banners get no hover animation, but exit still plays idle.
		if(mouseOverAnimator != null && BannerType != "default")
		{
			mouseOverAnimator.Play("UILobby_Over_02", -1, 0f);
		}
	}

	public void OnPointerExit(PointerEventData data)
	{
		if (mouseOverAnimator != null)
		{
			mouseOverAnimator.Play("UILobby_idle_02", -1, 0f);
		}
	}

	public void EnterAniEndCall()
	{
		// Only banners with IsIdleAni switch to the looping over state; otherwise this does
		// nothing.
		if(IsIdleAni)
		{
			if (mouseOverAnimator != null)
			{
				mouseOverAnimator.Play("UILobby_Over_Lw_Loop", -1, 0f);
			}
		}
	}

    #endregion
}
