/*
 * Base lobby behaviour. Start unloads unused assets and runs the subclass OnStart hook. When no
 * last machine type is recorded, it processes pending purchases and checks a link event; otherwise
 * it tells the server the player left that machine and refreshes coins. Loading the machine list
 * is a chain of GetSlotMachineList, SlotMachineListCallback, GetBannerInfo and
 * EventBannersCallBack. The "slotlist" loading popup opens after the first request and closes at
 * the end or on a failed response. Subclasses react through the virtual hooks, and the Android
 * back key calls Backtrace.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class Lobby : MonoBehaviour
{
	/// <summary>
	/// Code of the latest list or banner response, protected so subclasses can read it.
	/// </summary>
	protected int resultCode;

	void Start()
	{
		Resources.UnloadUnusedAssets();

		OnStart();

        // An empty lastMachineType takes the link-event path instead of the leave notification.
        if (string.IsNullOrEmpty(AccountManager.Instance.lastMachineType))
        {
			CashShopManager.Instance.InquiryPending();
			CashShopManager.Instance.TransferPayments();

            FacebookManager.Instance.GetURLString(CheckLinkEvent);
        }
        else
        {
            NotifyLeavedGame();
        }
	}

    /// <summary>
    /// Falls back to the platform plugin's launcher URL when no URL is given. It keeps the text
    /// after '?', splits it on '&amp;', and keeps pairs with exactly one '='. For example
    /// "x?type=a&amp;code=b&amp;z" yields type=a and code=b, and "z" is dropped. Only when both
    /// type and code exist are they posted with session parameters.
    /// </summary>
    private void CheckLinkEvent(string url)
    {
        if(string.IsNullOrEmpty(url))
        {
            url = com.ralrania.ssl.mobile.MobilePlatformPlugin.GetLauncherURL();
            if (string.IsNullOrEmpty(url))
                return;
        }

        int findPos = url.IndexOf('?');
        // Without a '?' the whole string is treated as the query.
        if (findPos >= 0) url = url.Substring(findPos + 1);

        if (url.Length <= 0)
            return;

        string[] queryArray = url.Split('&');

        Dictionary<string, string> queryTable = new Dictionary<string, string>(queryArray.Length);
        string[] splits;

        for (var i = 0; i < queryArray.Length; ++i)
        {
            splits = queryArray[i].Split('=');
            if (splits.Length == 2)
            {
                queryTable.Add(splits[0], splits[1]);
            }
        }

        string eventType, eventCode;
        if (queryTable.TryGetValue("type", out eventType) && queryTable.TryGetValue("code", out eventCode))
        {
            Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();

            // Without a session no request is sent.
            if (param == null) return;

            param.Add("type", eventType);
            param.Add("code", eventCode);

            WWWManager.Instance.RequestPost(WWWManager.URL_EVENT_CHECK_LINK, param, CheckLinkCallback, 2);
        }
    }

    /// <summary>
    /// Only failures are shown to the player; a success needs no action here.
    /// </summary>
    private void CheckLinkCallback(JsonData data)
    {
        ResponseUtil resposeUtil = new ResponseUtil(data);
        if(!resposeUtil.IsSuccess)
        {
            PopupManager.Instance.PopupMessage(resposeUtil.codeMessage);
        }
    }

    #region LoadSlotMachine
    /// <summary>
    /// Posts the last machine's type and version. Announcements resume only after the request has
    /// been posted, because a missing session returns first.
    /// </summary>
    private void NotifyLeavedGame()
	{
        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null) return;

        param.Add("type", AccountManager.Instance.lastMachineType);
        param.Add("version", AccountManager.Instance.lastMachineVersion);

        WWWManager.Instance.RequestPost(WWWManager.URL_LOBBY_OUT, param, OnNotifyLeavedGameResult, 2);

        PopupManager.Instance.ResumeAnnounce();
    }

    /// <summary>
    /// The response body is ignored; coins are fetched again either way.
    /// </summary>
    void OnNotifyLeavedGameResult(JsonData data)
    {
		AccountManager.Instance.GetUserData(new List<string>() { "coins" });
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            ApplicationFlowManager.Instance.Backtrace();
        }
    }

	/// <summary>
	/// First step of the list chain. A missing session reports failure before any popup is shown.
	/// </summary>
	public void GetSlotMachineList()
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
		{
			OnSlotMachineListFail();
			return;
		}

		WWWManager.Instance.RequestPost(WWWManager.URL_MACH_LIST, param, SlotMachineListCallback, 2);
		PopupManager.Instance.ShowLoadingPopUp("slotlist", 0.7f);
	}

	/// <summary>
	/// On success the machine data is stored and banners are requested, so the popup stays open
	/// until the banner response.
	/// </summary>
	private void SlotMachineListCallback(JsonData data)
	{
		resultCode = (int)data["code"];
		if (resultCode == WWWResult.SUCCESS)
		{
            SlotMachineManager.Instance.SetupWithParse(data["data"]);
            GetBannerInfo();
		}
		else
		{
			PopupManager.Instance.HideLoadingPopUp("slotlist");
			OnSlotMachineListFail();
		}
	}

    private void GetBannerInfo()
    {
        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            OnSlotMachineListFail();
            return;
        }

        WWWManager.Instance.RequestPost(WWWManager.URL_EVENT_BANNERS, param, EventBannersCallBack, 2);
    }

    /// <summary>
    /// Each element of the data array is converted to an EventBannerInfo by a JSON round trip,
    /// keeping array order.
    /// </summary>
    private void EventBannersCallBack(JsonData _data)
    {
        List<EventBannerInfo> _bannerInfo = new List<EventBannerInfo>();

        resultCode = (int)_data["code"];
        // On a failed banner response the failure is reported, and the popup is closed.
        if(resultCode == WWWResult.SUCCESS)
        {
            int bannerCount = _data["data"].Count;

            JsonData bannerData = _data["data"];
            for (int i = 0; i< bannerCount; i++)
            {
                EventBannerInfo _bannerRow = JsonMapper.ToObject<EventBannerInfo>(bannerData[i].ToJson());

                _bannerInfo.Add(_bannerRow);
            }

            OnSlotMachineListSuccess(_bannerInfo);
        }
        else
        {
            OnSlotMachineListFail();
        }

        PopupManager.Instance.HideLoadingPopUp("slotlist");
    }

	/// <summary>
	/// The hooks are empty so a subclass overrides only those it needs.
	/// </summary>
	protected virtual void OnStart()
	{
	}

	protected virtual void OnSlotMachineListSuccess(List<EventBannerInfo> _bannerInfo)
	{
	}

	protected virtual void OnSlotMachineListFail()
	{
	}

	protected virtual void OnSlotMachineSelectSuccess()
	{
	}

	protected virtual void OnSlotMachineSelectFail()
	{
	}
	#endregion
}
