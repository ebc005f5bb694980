/*
 * Drives the gift-and-inbox popup, with one tab for sending gifts to friends and one for the mail
 * inbox. On enable it subscribes to mail-list and friend-list updates, asks MailManager for mails,
 * builds the friend grid, and opens the inbox tab when new mail is waiting. Friend rows are laid
 * out in a two-column grid inside SendGiftScrollContent, tracked in UserList (the full set) and
 * NowShowUserList (the rows currently shown). Mail data is parsed into the shared mails list,
 * newest first, and each mail gets a prefab chosen by its type. The mail count then updates the
 * badge and AccountManager.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class PopUp_SendGift : PopUpCommon
{
	[SerializeField] private GameObject	GiftPanel;
	[SerializeField] private GameObject	InBoxPanel;

	[SerializeField] private UiTabButton	InGiftTapBt;
	[SerializeField] private UiTabButton	InBoxTapBt;

	[SerializeField] private GameObject			SendGiftConnected;
	[SerializeField] private GameObject			SendGiftDisconnected;
	[SerializeField] private GameObject			SendGiftNoPermission;

	[SerializeField] private GameObject NewMailCount_Parent;
	/// <summary>
	/// Holds the last raw mail response given to SetInBoxContents or GetInBoxData, stored even when
	/// it is null.
	/// </summary>
	JsonData InBoxData;

	[SerializeField] private Text	SearchName;

	[SerializeField] private RectTransform SendGiftScrollContent;
	[SerializeField] private UiFriendInfo SendGiftInfoObj;
	[SerializeField] private Toggle SelectAllToggle;

	/// <summary>
	/// Rows built from the unfiltered friend list; SearchFriends searches this list, so it must
	/// survive a search.
	/// </summary>
	List<UiFriendInfo>	UserList = new List<UiFriendInfo>();
	/// <summary>
	/// Rows currently on screen (all rows or a search result); SelectAll and OnSendGift act only on
	/// these.
	/// </summary>
	List<UiFriendInfo>	NowShowUserList = new List<UiFriendInfo>();

	[SerializeField] private RectTransform InBoxScrollContent;
	[SerializeField] private GameObject InBoxInfoTypeGift;
	[SerializeField] private GameObject InBoxInfoTypeCollect;
	[SerializeField] private GameObject InBoxInfoTypeInvite;
	[SerializeField] private GameObject InBoxInfoTypeLink;
	[SerializeField] private GameObject InBoxInfoTypeLottery;
	[SerializeField] private GameObject InBoxInfoTypeContest;
	[SerializeField] private GameObject InBoxInfoTypeOpenToAll;
	[SerializeField] private GameObject InBoxInfoTypeGamePlay;
	[SerializeField] private GameObject InBoxInfoTypeLinkCoin;

	/// <summary>
	/// Row pitch of the inbox list: row i sits at y = -InBoxHeight * i.
	/// </summary>
	[SerializeField] private float InBoxHeight;

	[SerializeField] private Text	InBoxNewMailCount;

	/// <summary>
	/// Parsed mails sorted by descending createTime; the inbox layout, counts and OnCollectAll all
	/// read it.
	/// </summary>
	List<MailDetails>	mails = new List<MailDetails>();

	void OnEnable()
	{
		// Subscribing before PopMails lets the mails it produces reach SetInBoxContents.
		SingletonPattern.Singleton<MailManager>.Instance.MailListUpdateListener			+= SetInBoxContents;
		SingletonPattern.Singleton<MailManager>.Instance.PopMails();

		SingletonPattern.Singleton<AccountManager>.Instance.friendInfo.OnRankedFriendUpdated	+= OnFriendListUpdate;

		SetSendGiftContents();

		// New mail makes the inbox the first tab shown; otherwise the gift tab opens, which also
		// runs CheckConnected.
		if(SingletonPattern.Singleton<AccountManager>.Instance.NewMailCount > 0)
		{
			InBoxTapBt.OnTabClick();
			SelectInBoxTab();
		}
		else
		{
			InGiftTapBt.OnTabClick();
			SelectGiftTab();
		}
    }

	void OnDisable()
	{
		// Unsubscribes only while the managers still exist, going through CurrentInstance.
		if(MailManager.CurrentInstance != null) {
			MailManager.CurrentInstance.MailListUpdateListener -= SetInBoxContents;
		}

		if(AccountManager.CurrentInstance != null) {
			SingletonPattern.Singleton<AccountManager>.Instance.friendInfo.OnRankedFriendUpdated	-= OnFriendListUpdate;
		}
	}

	public void	SelectGiftTab()
	{
		GiftPanel.SetActive(true);
		InBoxPanel.SetActive(false);

		// Only the gift tab needs the login and permission state, so only this path refreshes it.
		CheckConnected();
	}

	public void	SelectInBoxTab()
	{
		GiftPanel.SetActive(false);
		InBoxPanel.SetActive(true);
	}

	void CheckConnected()
	{
		// Exactly one of the three gift sub-panels is active: not logged in, logged in without
		// friend permission, or ready.
		if(!FacebookManager.Instance.IsLoggedIn)
		{
			SendGiftConnected.SetActive(false);
			SendGiftDisconnected.SetActive(true);
			SendGiftNoPermission.SetActive(false);
		}
		else if(!FacebookManager.Instance.HasFriendshipPermission())
		{
			SendGiftConnected.SetActive(false);
			SendGiftDisconnected.SetActive(false);
			SendGiftNoPermission.SetActive(true);
		}
		else
		{
			SendGiftConnected.SetActive(true);
			SendGiftDisconnected.SetActive(false);
			SendGiftNoPermission.SetActive(false);
		}
	}

	protected override void ClosePopupCall()
	{
		// Destroys every built row so the next OnEnable rebuilds from empty.
		foreach(Transform child in InBoxScrollContent){
			Destroy(child.gameObject);
		}
		foreach(Transform child in SendGiftScrollContent){
			Destroy(child.gameObject);
		}
	}

	public void ConnectFacebook()
	{
		SceneManager.LoadScene("Login");
	}

	public void	SubmitFacebookPermission()
	{
		FacebookManager.Instance.UseFriendshipPermission(OnPermissionSubmit);
	}

	void OnPermissionSubmit(bool success)
	{
		if(success){
			// Runs only on a granted permission; a refused request leaves the panels as they are.
			AccountManager.Instance.GetFriendList();
		}
	}

	void OnFriendListUpdate()
	{
		// Rebuilds the grid before re-checking the connection so the panel shown matches the new
		// friend data.
		SetSendGiftContents();
		CheckConnected();
	}

	public void SelectAll(bool _isOn)
	{
		for(int i = 0 ; i < NowShowUserList.Count; ++i){
			// Reads the toggle's own isOn rather than _isOn, and touches only visible rows, so
			// after a search only the matches get selected.
			NowShowUserList[i].SelectFromSelectAll(SelectAllToggle.isOn);
		}
	}

	public void	SearchFriends()
	{
		List<FriendInfo>	SearchList = new List<FriendInfo>();

		// Prefix match. For search text "Jo", "John" matches because "John".Remove(2) is "Jo", but
		// a name exactly "Jo" does not, since its length must be strictly greater. Empty text
		// matches every non-empty name.
		for(int i = 0 ; i < UserList.Count; ++i){
			FriendInfo info = UserList[i].GetFriendPanel.GetUserInfo;
			int length = SearchName.text.Length;
			if(info.name.Length > length && SearchName.text == info.name.Remove(length)){
				SearchList.Add(info);
			}
		}
		// Passing false keeps UserList intact, so later searches still see every friend.
		ShowFriends(SearchList, false);
	}

	void	SetSendGiftContents()
	{
		DateTime currentTime = DateTimeUtil.currentTime;

		List<FriendInfo>	GameUserList = AccountManager.Instance.friendInfo.FriendList;
		List<FriendInfo>	GameUserList2 = new List<FriendInfo>();

		for(int i = 0 ; i < GameUserList.Count; ++i){
			// Only friends whose state is 2 can be listed; the others are skipped before the time
			// check.
			if(GameUserList[i].state != 2){
				continue;
			}
			// Friends still inside their gift cooldown (NextGiftTime in the future) are left out.
			if(currentTime >= GameUserList[i].NextGiftTime){
				GameUserList2.Add(GameUserList[i]);
			}
		}
		ShowFriends(GameUserList2);
	}

	void	ShowFriends(List<FriendInfo>	GameUserList, bool _isListChange = true)
	{
		// Without friend permission the grid is left untouched, including any rows already built.
		if(!FacebookManager.Instance.HasFriendshipPermission()){
			return;
		}

    	foreach(Transform child in SendGiftScrollContent){
        	Destroy(child.gameObject);
    	}

		Vector2 SizeDelta = SendGiftInfoObj.GetRectTr.sizeDelta;

		// Row count is the ceiling of count / 2 for two columns: 5 friends give 5 % 2 = 1, so 5 /
		// 2 + 1 = 3 rows.
		int YCount = GameUserList.Count % 2;
		if(YCount > 0){
			YCount = GameUserList.Count / 2 + 1;
		}else{
			YCount = GameUserList.Count / 2;
		}
		// Sets the content height to rows × cell height so the scroll view covers the whole grid.
		SendGiftScrollContent.sizeDelta = new Vector2(SendGiftScrollContent.sizeDelta.x, SizeDelta.y * YCount);
		if(_isListChange){
			UserList.Clear();
		}
		NowShowUserList.Clear();

		for(int i = 0 ; i < GameUserList.Count ; ++i){
			UiFriendInfo slot		= (Instantiate(SendGiftInfoObj.gameObject) as GameObject).GetComponent<UiFriendInfo>();
			slot.SetFriendInfo(GameUserList[i], false);

			slot.GetRectTr.transform.SetParent(SendGiftScrollContent);
			// Column is i % 2 and row is i / 2. For i = 3 the cell lands at (width, -height),
			// which is the right column of the second row.
			slot.GetRectTr.localPosition = new Vector3(SizeDelta.x * (i%2), -SizeDelta.y*(i/2), 0);
			// Resets the scale after reparenting so rows keep their prefab size under the scroll
			// content.
			slot.GetRectTr.localScale    = Vector3.one;

			if(_isListChange){
				UserList.Add (slot);
			}
			NowShowUserList.Add (slot);
		}
	}

	public void OnSendGift()
	{
		// This loading popup is hidden here only when nothing is sent.
		PopupManager.Instance.ShowLoadingPopUp("sendgift", 0.7f);

		DateTime currentTime		= DateTimeUtil.currentTime;
		List<string>	userList		= new List<string>();

		foreach(UiFriendInfo selectedFriend in NowShowUserList){
			if(!selectedFriend.IsSelected) { continue; }
			// Re-checks the cooldown at send time, so a selected friend whose NextGiftTime has not
			// yet passed is dropped.
			if(currentTime >= selectedFriend.GetFriendPanel.GetUserInfo.NextGiftTime){
				userList.Add(selectedFriend.GetFriendPanel.GetUserInfo.userId);
			}
		}
		// Sends one batch request with every eligible id; with no eligible selection the user gets
		// a message instead.
		if(userList.Count > 0){
			AccountManager.Instance.friendInfo.SendGiftsTo(userList.ToArray());
		}else{
			PopupManager.Instance.HideLoadingPopUp("sendgift");
			PopupManager.Instance.PopupMessage("You've sent gifts to all of your friends today.\nIf you need more, please invite your Facebook friends here!");
		}
	}

	private void Parse( JsonData _mailsData )
	{
		// A null payload leaves the earlier mails list unchanged.
		if(_mailsData == null) { return; }

		mails.Clear();
		for(int i = 0; i < _mailsData.Count; i++) {	    
			JsonData mailData	= _mailsData[i];
			MailDetails mail	= JsonMapper.ToObject<MailDetails>(mailData.ToJson());
			mails.Add(mail);
		}

		// Descending createTime puts the newest mail at index 0, which becomes the top row.
		mails.Sort((x, y) => {
			if(x.createTime > y.createTime) {
				return -1;
			}else if (x.createTime < y.createTime) {
				return 1;
			}
			return 0;
		});
	}

	void	GetInBoxData(JsonData _data)
	{
		InBoxData = _data;
		ResponseUtil _util = new ResponseUtil(_data);

		Parse(_util.data);

		// The badge shows the total parsed mails, so every mail in the response counts as new.
		InBoxNewMailCount.text = mails.Count.ToString();
		AccountManager.Instance.NewMailCount = mails.Count;
		AccountManager.Instance.UpdateLobbyMailCount(mails.Count);
		CheckMailCount( mails.Count );
	}

	/// <summary>
	/// Callback for both MailManager updates and the InBoxReFresh POST. It rebuilds the whole inbox
	/// from the response and closes the "maillist" loading popup that InBoxReFresh opened.
	/// </summary>
	private void SetInBoxContents(JsonData _mailsData)
	{
		InBoxData = _mailsData;

		// On null it returns before the rows, the counts and the loading popup are touched.
		if(_mailsData == null) { return; }

		ResponseUtil _util = new ResponseUtil(_mailsData);
		Parse(_util.data);

		foreach(RectTransform child in InBoxScrollContent){
			Destroy(child.gameObject);
		}

		// Height is reserved for every mail, even those skipped below for having no prefab.
		InBoxScrollContent.sizeDelta = new Vector2(InBoxScrollContent.sizeDelta.x, InBoxHeight * mails.Count);

		for(int i = 0; i < mails.Count; i++) {	    
			GameObject inboxObj = GetPrefab(mails[i]);
			if(inboxObj == null){
				continue;
			}

			GameObject TmpObject = Instantiate(inboxObj);
			TmpObject.transform.SetParent(InBoxScrollContent, false);
			RectTransform TmpMail = TmpObject.GetComponent<RectTransform>();

			float x = TmpMail.transform.localPosition.x;
			float y = TmpMail.transform.localPosition.y;
			float z = TmpMail.transform.localPosition.z;

			// Uses the mail's index rather than a count of rows placed, so a skipped mail leaves
			// an empty slot.
			TmpMail.localPosition = new Vector3(0, -(InBoxHeight)*i, z);

			Mail mail = TmpObject.GetComponent<Mail>();
			// Passes InBoxReFresh as the callback, so a mail action can trigger a full reload of
			// the list.
			mail.Refresh(mails[i], InBoxReFresh);
		}

		InBoxNewMailCount.text = mails.Count.ToString();

		AccountManager.Instance.NewMailCount = mails.Count;
		AccountManager.Instance.UpdateLobbyMailCount(mails.Count);
		CheckMailCount( mails.Count );

		PopupManager.Instance.HideLoadingPopUp("maillist");
	}

	void CheckMailCount( int _count )
	{
		if(_count > 0) {
			NewMailCount_Parent.SetActive(true);
		}else {
			NewMailCount_Parent.SetActive(false);
		}
	}

	private void InvitableFriendListCallback(List<object> friendList)
	{
		if(friendList != null) 
		{
			// An empty list adds nothing.
			int countFriends = friendList.Count;

			if(countFriends == 0) {
				return;
			}

			int rewardSpinClips = UnityEngine.Random.Range(0, countFriends-1);

			if(rewardSpinClips < 0) {
				return;
			}

			Dictionary<string, object>	dict	= friendList[rewardSpinClips] as Dictionary<string, object>;
			Dictionary<string, object>	picture	= dict["picture"] as Dictionary<string, object>;
			Dictionary<string, object>	data	= picture["data"] as Dictionary<string, object>;

			MailDetails mail = new MailDetails();
			// mailId -1 marks this invite as built locally from a friend entry rather than parsed
			// from the mail list.
			mail.mailId			= -1;
			mail.sender			= (string)dict["name"];
			mail.type			= "invite";
			// The picture URL is read from the nested picture → data → url dictionaries.
			mail.senderPicture	= (string)data["url"];
			mail.uid			= (string)dict["id"];

			AddMailToPanel(mail);

		}
	}

	void	AddMailToPanel(MailDetails _mailDetail)
	{
		int childCount = InBoxScrollContent.childCount;
		// Grows the content by one row before the prefab check, so a null prefab still adds
		// height.
		InBoxScrollContent.sizeDelta = new Vector2(InBoxScrollContent.sizeDelta.x, InBoxScrollContent.sizeDelta.y + (InBoxHeight));

		GameObject inboxObj = GetPrefab(_mailDetail);
		if(inboxObj == null){
			return;
		}

		GameObject TmpObject = Instantiate(inboxObj);
		TmpObject.transform.SetParent(InBoxScrollContent, false);
		RectTransform TmpMail = TmpObject.GetComponent<RectTransform>();

		float x = TmpMail.transform.localPosition.x;
		float y = TmpMail.transform.localPosition.y;
		float z = TmpMail.transform.localPosition.z;

		// Places the row just after the parsed mails (index mails.Count); the row count in
		// childCount is not used.
		TmpMail.localPosition = new Vector3(0, -(InBoxHeight) * mails.Count, z);

		Mail mail = TmpObject.GetComponent<Mail>();
		mail.Refresh(_mailDetail, InBoxReFresh);
	}

	GameObject GetPrefab(MailDetails _mail)
	{
		switch(_mail.type)
		{
		case "contest":		return InBoxInfoTypeContest;
		case "lottery":		return InBoxInfoTypeLottery;

		case "system":
		case "inviteReward":
		case "acceptReward":
		case "reward":
				// For the system and reward types, a link with a type wins. Otherwise attachments
				// give a collect row, and with neither it falls back to the link row.
				if(_mail.link != null && _mail.link.type != null)	{ return InBoxInfoTypeLink; }
				else if(_mail.attachment.Count > 0)					{ return InBoxInfoTypeCollect; }
				else												{ return InBoxInfoTypeLink; }

		case "openToAll":	return InBoxInfoTypeOpenToAll;

		case "gift":		return InBoxInfoTypeGift;
		case "invite":		return InBoxInfoTypeInvite;

		case "gamePlay":	return InBoxInfoTypeGamePlay;
		case "linkCoin":	return InBoxInfoTypeLinkCoin;
		default:
			{
				// Unknown types also use collect-versus-link, with a null check on attachment
				// first.
				if(_mail.attachment != null && _mail.attachment.Count > 0)	{ return InBoxInfoTypeCollect; }
				else														{ return InBoxInfoTypeLink; }
			}
		}
	}

	public void OnCollectAll()
	{
		List<int>	mailIds = new List<int>();

		for(int i = 0; i < mails.Count; ++i)
		{
			if(mails[i].IsCollectable())
			{
				// Collects the ids of every collectable parsed mail and sends them in one
				// GetMailAttachments call, even when the array is empty.
				mailIds.Add(mails[i].mailId);
			}
		}

		MailManager.Instance.GetMailAttachments(mailIds.ToArray());
	}

	public void InBoxReFresh()
	{
		Dictionary<string, object>	_param		= AccountManager.Instance.CreateSessionParameter();
		// With no session parameters it makes no request and shows no loading popup.
		if(_param == null) { return; }

		PopupManager.Instance.ShowLoadingPopUp("maillist", 0.7f);
		WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_LIST, _param, SetInBoxContents);
	}
}
