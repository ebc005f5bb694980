/*
 * Keeps the player's friend list in a display-ordered list, alongside a map from user id to the
 * same FriendInfo objects, and sends the player's invites, joins, deletions and gifts to the game
 * server. Callers fill the list with SetFriendList, AddFriend or AddFacebookFriend, then call
 * EndFriendSync. EndFriendSync adds the player's own entry, sorts by the chosen key, numbers ranks
 * from 1, moves the player to the top, and then raises OnRankedFriendUpdated. Each server request
 * is built from AccountManager session parameters, and its callback updates an entry's state, the
 * list, or the account. Gifts go through FacebookManager first; the server is then called once per
 * returned id, strictly one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class FriendManager
{
	/// <summary>
	/// Sort keys accepted by SetSortFriends and SortFriends; an unknown value in SetSortFriends
	/// keeps the previous key, and SortFriends leaves the order untouched.
	/// </summary>
	private const int sortWin = 1;
	private const int sortLeader = 2;
	private const int sortLevel = 3;
	private const int sortBalance = 4;

	private const string GiftRequestObjectId = "YOUR_FACEBOOK_GIFT_OBJECT_ID";

	private static WWWManager.DelegateFunction cachedRequestCallback;

	/// <summary>
	/// Both collections hold the same FriendInfo objects; Dictionary.Add throws on a duplicate key,
	/// so an id must not be added twice without clearing first.
	/// </summary>
	private List<FriendInfo> rankedFriends = new List<FriendInfo>();
	private Dictionary<string, FriendInfo> idMap = new Dictionary<string, FriendInfo>();

	private int friendListMinimumSize = 21;

	public FriendInfo self { get; set; }

	public List<FriendInfo> FriendList {
		get { return rankedFriends; }
	}

	public event Action OnRankedFriendUpdated;

	/// <summary>
	/// Defaults to 4, the balance ordering.
	/// </summary>
	public int sortType = 4;

	public FriendInfo anyInvitableFriend{ get; set; }

	/// <summary>
	/// Each remainTime (seconds) becomes an absolute NextGiftTime counted from now; ranks and the
	/// self entry are only set once EndFriendSync runs.
	/// </summary>
	public void SetFriendList(FriendInfo[] list){
		rankedFriends.Clear ();
		idMap.Clear ();
		foreach (FriendInfo friend in list) {
			friend.NextGiftTime = DateTimeUtil.CurrentTimeAddSecondsToDateTime(friend.remainTime);
			AddFriend (friend);
		}
	}

	public void AddFriend(FriendInfo friend){
		rankedFriends.Add (friend);
		idMap.Add (friend.userId, friend);
		// An INVITE entry sent by someone else is accepted on the server; the player's own
		// outgoing invite is only removed from the ranked list, so idMap still has it and
		// IsInvited still returns true.
		if (friend.state == (int)FriendInfo.STATE.INVITE) {
			if (friend.inviteUserId.CompareTo (SingletonPattern.Singleton<AccountManager>.Instance.userId) != 0) {
				SendInviteAcceptRequest (friend);
			} else {
				HideInvitedFriend (friend);
			}
		}
	}

	public void SetSortFriends (int type)
	{
		if (type == sortWin) {
			sortType = sortWin;
		} else if (type == sortLeader) {
			sortType = sortLeader;
		} else if (type == sortLevel){
			sortType = sortLevel;
		} else if (type == sortBalance){
			sortType = sortBalance;
		}
		// Re-sorts right away so the new key shows at once.
		EndFriendSync ();
	}

	/// <summary>
	/// Order matters: self joins before sorting so it gets a real rank, and ranks are set before
	/// self is moved to index 0. Example: sorted A, self, B get ranks 1, 2, 3 and display as self,
	/// A, B, with self still ranked 2.
	/// </summary>
	public void EndFriendSync(){
		AddSelfInList ();
		SortFriends (sortType);
		UpdateRanking ();
		MoveSelfAtFirst ();
		if (OnRankedFriendUpdated != null) {
			OnRankedFriendUpdated ();
		}
	}

	private void AddSelfInList(){
		FriendInfo friend;
		// Reuses the player's entry if the loaded list had it; otherwise builds one from
		// AccountManager's credit, top win and contest count. Because the new entry also goes into
		// idMap, repeated EndFriendSync calls never add a second self.
		if (idMap.TryGetValue (SingletonPattern.Singleton<AccountManager>.Instance.userId, out friend)) {
			self = friend;
		} else {
			self = new FriendInfo (SingletonPattern.Singleton<AccountManager>.Instance.userInfo);
			self.state = (int)FriendInfo.STATE.NONE;
			self.coins = SingletonPattern.Singleton<AccountManager>.Instance.credit;
			self.topWin = SingletonPattern.Singleton<AccountManager>.Instance.maxWinCoin;
			self.contestFirstWin = SingletonPattern.Singleton<AccountManager>.Instance.contestFirstCount;
			rankedFriends.Add (self);
			idMap.Add (SingletonPattern.Singleton<AccountManager>.Instance.userId, self);
		}
	}

	/// <summary>
	/// List.Sort is not stable, so entries that compare equal may swap places between calls.
	/// </summary>
	private void SortFriends(int type){
		if (type == sortWin) {
			rankedFriends.Sort (new sortWinDescendingHelper ());	
		} else if (type == sortLeader) {
			rankedFriends.Sort (new sortLeadersDescenedingHelper ());
		} else if (type == sortLevel){
			rankedFriends.Sort (new sortLevelDescenedingHelper ());
		} else if (type == sortBalance){
			rankedFriends.Sort (new sortBalanceDescenedingHelper ());
		}
	}

	private void UpdateRanking(){
		// Ranks are 1-based: index 0 gets 1 and the last index gets Count.
		for (int i = 1; i <= rankedFriends.Count; i++) {
			rankedFriends [i - 1].ranking = i;
		}

	}

	private void MoveSelfAtFirst(){
		// Remove then Insert leaves self exactly once, at index 0.
		rankedFriends.Remove (self);
		rankedFriends.Insert (0, self);
	}

	public bool IsInvited(string id){
		if (idMap.ContainsKey (id)) {
			FriendInfo friend = idMap [id];
			return friend.state == (int)FriendInfo.STATE.INVITE;
		}
		return false;
	}

	/// <summary>
	/// Meant to run after the AddFacebookFriend calls: a FRIEND entry whose name is still null was
	/// never matched there, so the server is asked to delete it. The entry leaves the ranked list
	/// only if that request succeeds.
	/// </summary>
	public void EndFacebookFriendSync(){
		List<FriendInfo> deleteList = new List<FriendInfo> ();
		foreach (FriendInfo friend in rankedFriends) {
			if (friend.state == (int)FriendInfo.STATE.FRIEND && friend.name == null) {
				deleteList.Add (friend);
			}
		}
		foreach (FriendInfo friend in deleteList) {
			SendDeleteRequest (friend);
		}
	}

	public void AddFacebookFriend(string name, string id){
		FriendInfo friend;
		if (idMap.ContainsKey (id)) {
			// すでに友達として取得できている場合
			friend = idMap [id];
			// NONE and LEAVE entries are joined again on the server; INVITE and FRIEND need
			// nothing.
			switch((FriendInfo.STATE)friend.state){
			case FriendInfo.STATE.NONE:
			case FriendInfo.STATE.LEAVE:
				SendJoinRequest(friend);
				break;
			case FriendInfo.STATE.INVITE:
			case FriendInfo.STATE.FRIEND:
				break;
			}
		} else {
			// FB 経由でアプリに参加した友達
			friend = new FriendInfo ();
			friend.userId = id;
			rankedFriends.Add (friend);
			idMap.Add (id, friend);
			SendJoinRequest (friend);
		}
		// Setting the name marks the entry as matched, which keeps EndFacebookFriendSync from
		// deleting it.
		friend.name = name;
	}

	private void SendInviteRequest (string userId)
	{
		// Each request method starts like this: without session parameters no request is sent and
		// no callback runs.
		Dictionary<string, object> dictionary = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter ();
		if (dictionary == null) {
			return;
		} else {
			dictionary.Add ("userId", userId);
			SingletonPattern.Singleton<WWWManager>.Instance.RequestPost (WWWManager.URL_FRIEND_INVITE, dictionary, new WWWManager.DelegateFunction (( result) =>
			{
				if((int)result["code"] == WWWResult.SUCCESS){
				}
			}),  2);
		}
	}

	private void SendInviteAcceptRequest (FriendInfo friend)
	{
		Dictionary<string, object> dictionary = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter ();
		if (dictionary == null) {
			return;
		} else {
			dictionary.Add ("userId", friend.userId);
			SingletonPattern.Singleton<WWWManager>.Instance.RequestPost (WWWManager.URL_FRIEND_ACCEPT, dictionary, new WWWManager.DelegateFunction (( result) =>
				{
				if((int)result["code"] == WWWResult.SUCCESS){
					// The state changes only on success; on failure the entry stays INVITE and is
					// asked again next time it is loaded.
					friend.state = (int)FriendInfo.STATE.FRIEND;
				}
			}),  2);
		}
	}

	private void SendJoinRequest(FriendInfo friend){
		Dictionary<string, object> dictionary = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter ();
		if (dictionary == null) {
			return;
		} else {
			dictionary.Add ("userId", friend.userId);
			SingletonPattern.Singleton<WWWManager>.Instance.RequestPost (WWWManager.URL_FRIEND_JOIN, dictionary, new WWWManager.DelegateFunction (( result) =>
				{
				if((int)result["code"] == WWWResult.SUCCESS){
					friend.state = (int)FriendInfo.STATE.FRIEND;
				}
			}),  2);
		}
	}

	private void SendDeleteRequest(FriendInfo friend){
		Dictionary<string, object> dictionary = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter ();
		if (dictionary == null) {
			return;
		} else {
			dictionary.Add ("userId", friend.userId);
			SingletonPattern.Singleton<WWWManager>.Instance.RequestPost (WWWManager.URL_FRIEND_DELETE, dictionary, new WWWManager.DelegateFunction (( result) =>
				{
				if((int)result["code"] == WWWResult.SUCCESS){
					// Only the ranked list drops the entry; idMap keeps it.
					rankedFriends.Remove(friend);
				}
			}),  2);
		}
	}

	/// <summary>
	/// Applies the reward attachment, coin balance and gift cooldown from the reply, each only if
	/// its key is present, then notifies listeners.
	/// </summary>
	private void SendGiftRequest(FriendInfo friend){
		Dictionary<string, object> dictionary = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter ();
		if (dictionary == null) {
			return;
		} else {
			dictionary.Add ("userId", friend.userId);
			SingletonPattern.Singleton<WWWManager>.Instance.RequestPost (WWWManager.URL_FRIEND_GIFT, dictionary, new WWWManager.DelegateFunction (( result) =>
				{
				if((int)result["code"] == WWWResult.SUCCESS){
					JsonData data = result["data"];
					if(data.Keys.Contains("attachment")){
						// The attachment array is serialised back to JSON so JsonMapper can map it
						// onto Reward objects.
						List<Reward> rewards = JsonMapper.ToObject<List<Reward>>(data["attachment"].ToJson());
						foreach(Reward reward in rewards){
							SingletonPattern.Singleton<AccountManager>.Instance.AddReward(reward.type, reward.value);
						}
					}
					if(data.Keys.Contains("remainCoins")){
						SingletonPattern.Singleton<AccountManager>.Instance.SetCredit(ResponseUtil.IntOrLongToLong(data["remainCoins"]), true);
					}
					if(data.Keys.Contains("remainTime")){
						// remainTime is seconds until the next gift; 3600 puts NextGiftTime one
						// hour from now.
						friend.remainTime = (int)data["remainTime"];
						friend.NextGiftTime = DateTimeUtil.CurrentTimeAddSecondsToDateTime(friend.remainTime);
					}
					friend.GiftTime = DateTimeUtil.currentTime;
					if(OnRankedFriendUpdated != null){
						OnRankedFriendUpdated();
					}
				}
			}),  2);
		}
	}

	private void SendGiftRequest(string userId){
		Dictionary<string, object> dictionary = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter ();
		if (dictionary == null) {
			return;
		} else {
			dictionary.Add ("userId", userId);
			// No callback is passed, so nothing is updated from the reply.
			SingletonPattern.Singleton<WWWManager>.Instance.RequestPost (WWWManager.URL_FRIEND_GIFT, dictionary, null,  2);
		}
	}

	/// <summary>
	/// Sends gifts one at a time: each answer starts the next request, so they never overlap. When
	/// the queue is empty, listeners are notified and the loading popup is closed.
	/// </summary>
	private void SendGiftRequests(Queue userIds){
		if (userIds.Count > 0) {
			// The popup is shown again for every id and hidden only once the queue is empty.
			PopupManager.Instance.ShowLoadingPopUp ("sendgift", 0.7f);
			// The queue is consumed in place, so the caller's Queue ends up empty.
			string userId = (string)userIds.Dequeue ();
			Dictionary<string, object> dictionary = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter ();
			if (dictionary == null) {
				return;
			} else {
				dictionary.Add ("userId", userId);
				SingletonPattern.Singleton<WWWManager>.Instance.RequestPost (WWWManager.URL_FRIEND_GIFT, dictionary, new WWWManager.DelegateFunction ((result) => {
					ResponseUtil reader = new ResponseUtil(result);
					if(reader.code == WWWResult.SUCCESS){
						JsonData data = reader.data;
						if(data.Keys.Contains("attachment")){
							List<Reward> rewards = JsonMapper.ToObject<List<Reward>>(data["attachment"].ToJson());
							foreach(Reward reward in rewards){
								SingletonPattern.Singleton<AccountManager>.Instance.AddReward(reward.type, reward.value);
							}
						}
						if(data.Keys.Contains("remainCoins")){
							SingletonPattern.Singleton<AccountManager>.Instance.SetCredit(ResponseUtil.IntOrLongToLong(data["remainCoins"]), true);
						}

						// A daily mission update in the reply is handed to DailyMissionManager.
						if(data.Keys.Contains("dailyMission")){
							JsonData leagueMissionData = reader.data["dailyMission"];
							DailyMission.DailyMissionData missionData = JsonMapper.ToObject<DailyMission.DailyMissionData>(leagueMissionData.ToJson());
							SingletonPattern.Singleton<DailyMissionManager>.Instance.UpdateDailyMission (missionData);
						}

						FriendInfo friend;
						// An id missing from idMap still gets its rewards and coin update; only
						// the per-friend gift times are skipped.
						if(idMap.TryGetValue(userId, out friend)){
							// GiftTime is stamped on every success, even when no remainTime came
							// back.
							friend.GiftTime = DateTimeUtil.currentTime;
							if(data.Keys.Contains("remainTime")){
								friend.remainTime = (int)data["remainTime"];
								friend.NextGiftTime = DateTimeUtil.CurrentTimeAddSecondsToDateTime(friend.remainTime);
							}

						}
					}
					// This recursive call moves to the next id once the answer is in, whether the
					// gift was taken or refused, so the requests never overlap.
					SendGiftRequests (userIds);
				}),  2);
			}

		} else {
			if (OnRankedFriendUpdated != null) {
				OnRankedFriendUpdated ();
			}
			PopupManager.Instance.HideLoadingPopUp ("sendgift");
		}
	}

	public void InviteFriends ()
	{
		SingletonPattern.Singleton<FacebookManager>.Instance.InviteFriends (new FacebookManager.FriendListDelegate (InviteFriendCallback));
	}

	public void InviteFriend (FriendInfo friend)
	{
		InviteFriends (new string[]{ friend.userId});
	}

	public void InviteFriends (string[] friends)
	{
		SingletonPattern.Singleton<FacebookManager>.Instance.InviteFriendsToRequest (friends, new FacebookManager.FriendListDelegate (InviteFriendCallback));
	}

	/// <summary>
	/// Receives the ids FacebookManager reports and posts one server invite per id.
	/// </summary>
	private void InviteFriendCallback (List<object> list)
	{
		foreach (object item in list) {
			// Each item must be a string id; any other type throws InvalidCastException.
			SendInviteRequest ((string)item);
		}
	}

	/// <summary>
	/// All three gift entry points share SendGiftCallback, so server gifting starts only from the
	/// ids FacebookManager passes back.
	/// </summary>
	public void SendGifts (string[] excludeIds)
	{
		SingletonPattern.Singleton<FacebookManager>.Instance.SendItemRequest (GiftRequestObjectId, excludeIds, new FacebookManager.FriendListDelegate (SendGiftCallback));
	}

	public void SendGiftsTo(string[] ids)
	{
		SingletonPattern.Singleton<FacebookManager>.Instance.SendItemToRequest (GiftRequestObjectId, ids, new FacebookManager.FriendListDelegate (SendGiftCallback));
	}

	public void SendGift (FriendInfo friend)
	{
		SingletonPattern.Singleton<FacebookManager>.Instance.SendItemToRequest (GiftRequestObjectId, new string[] {friend.userId}, new FacebookManager.FriendListDelegate (SendGiftCallback));
	}

	private void SendGiftCallback (List<object> list)
	{
		// A null or empty list means nothing to send; the popup is hidden here because
		// SendGiftRequests is never started.
		if (list != null && list.Count > 0) {
			// The Queue takes a copy of the list so ids can be dequeued one per reply.
			Queue userIds = new Queue (list);
			SendGiftRequests (userIds);
		} else {
			PopupManager.Instance.HideLoadingPopUp ("sendgift");
		}
	}

	private void HideInvitedFriend(FriendInfo friend){
		rankedFriends.Remove (friend);
	}

}
