/*
 * Holds the signed-in player's account state as a singleton and runs the server account API
 * through WWWManager. The login methods (developer, Facebook, guest) post requests. Their
 * callbacks store uid and token, reset the session alert, and raise OnLogin plus a login-specific
 * event. Later requests build their body from CreateSessionParameter, which needs both uid and
 * token and otherwise shows a single reconnect popup. UserDataCallback feeds successful responses
 * into ParseUserData, which updates only the sections present and pushes credit, VIP and level
 * changes out through events, popups and a level-table request. Settings and cached Facebook
 * credentials are read from PlayerPrefs in Awake.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using SingletonPattern;
using LitJson;
using UnityEngine;

public class AccountManager : Singleton<AccountManager>
{
    public delegate void RequestResult(ResponseUtil response);
    /// <summary>
    /// Value SystemInfo.deviceUniqueIdentifier reports when the platform has no device id;
    /// FBConnect then omits deviceId, and GetDeviceUniqueID falls back to a stored GUID.
    /// </summary>
    private const string unsupportedIdentifier = "n/a";

    public UserInfo userInfo;
    public AssetBundleVersion assetVer = new AssetBundleVersion();
    /// <summary>
    /// -1 marks "no VIP data parsed yet". ParseVipData uses it to set the first grade silently,
    /// without an upgrade popup.
    /// </summary>
    public int vipGrade = -1;
    /// <summary>
    /// Starts at 1000 and is replaced only by a positive PlayData.totalBet from ParseUserData, so a
    /// zero or negative server value keeps the previous bet.
    /// </summary>
    public long lastBettingCoin = 1000;

    /// <summary>
    /// Fallback device id created once by GetDeviceUniqueID and persisted under the "guid"
    /// PlayerPrefs key; Awake reloads it so the same value is reused across launches.
    /// </summary>
    private string guid;
    /// <summary>
    /// Latch set when a session check fails so the reconnect popup appears only once. Every later
    /// SessionVaildate call returns false until a successful login callback clears it; Clear does
    /// not reset it.
    /// </summary>
    private bool onSessionAlert;
    private bool _lockAutoSpinOn = true;

    public event Action<long> CreditResetListener;
    public event Action<long> CreditUpdateListener;
    public event RequestResult OnJoin;
    public event RequestResult OnLogin;
    public event RequestResult OnLoginNCG;
    public event RequestResult OnLoginFB;
    public event RequestResult OnLoginGuest;
    public event RequestResult OnLogout;
    public event RequestResult OnUserData;
    public event RequestResult OnEventData;
    public event RequestResult OnFriendList;
    public event Action OnFriendSync;

    public string uid
    {
        get { return this.userInfo.uid; }
        set { this.userInfo.uid = value; }
    }

    public string userId
    {
        get { return this.userInfo.userId; }
        set { this.userInfo.userId = value; }
    }

    public string loginType
    {
        get { return this.userInfo.type; }
        set { this.userInfo.type = value; }
    }

    /// <summary>
    /// Assigning a different level stores it and requests the level table for the new level.
    /// Assigning the same value does nothing, so repeated parses of an unchanged level cause no
    /// requests.
    /// </summary>
    public int level
    {
        get { return this.userInfo.level; }
        set
        {
            if (this.userInfo.level != value)
            {
                this.userInfo.level = value;
                GetLevelTable();
            }
        }
    }

    public int emblem
    {
        get { return this.userInfo.emblem; }
        set { this.userInfo.emblem = value; }
    }

    public string email { get; set; }

    public string token { get; set; }

    public string password { get; set; }

    public string resourceUrl { get; set; }

    public string ver { get; set; }

    /// <summary>
    /// Changed only through SetCredit, AddCredit and SubCredit, so every credit change goes through
    /// the listener logic.
    /// </summary>
    public long credit { get; private set; }

    public long exp { get; set; }

    public int vipPoint { get; set; }

    public int vipExtraPoint { get; set; }

    public int vaultGrade { get; set; }

    public long vaultCoins { get; set; }

    public int vaultCoolEndTime { get; set; }

    public long totalSpinCount { get; set; }

    public long totalWinCount { get; set; }

    public long totalJackpotCount { get; set; }

    public long totalJackpotCoin { get; set; }

    public long maxBettingCoin { get; set; }

    public long totalBettingCoin { get; set; }

    public long maxWinCoin { get; set; }

    public long totalWinCoin { get; set; }

    public long freeGameCount { get; set; }

    public long bonusGameCount { get; set; }

    public long sendgifts { get; set; }

    public long loginCount { get; set; }

    public long contestFirstCount { get; set; }

    public long contestWinCount { get; set; }

    public long contestWinCoins { get; set; }

    public long shareCount { get; set; }

    public long attendance { get; set; }

    public int friendCount { get; set; }

    public FriendManager friendInfo { get; set; }

    public int returnCount { get; set; }

    public int dailyBonusRemainTime { get; set; }

    public DateTime nextDailyBonusTime { get; set; }

    public DateTime nextTimeBonusTime { get; set; }

    public int timeBonusOrder { get; set; }

    public DateTime nextShopBonusTime { get; set; }

    public string lastMachineType { get; private set; }

    public string lastMachineVersion { get; private set; }

    public bool hasSession
    {
        // True only when both uid and token are non-empty; Clear nulls the token, so a cleared
        // account has no session even if a uid remains.
        get { return !(string.IsNullOrEmpty(uid) || string.IsNullOrEmpty(token)); }
    }

    //User Machine Info
    public string slotType { get; set; }
    public string slotVersion { get; set; }

    //settings
    public bool IsBgOn { get; set; }
    public bool IsEffectSoundOn { get; set; }
    public bool IsNotificationOn { get; set; }
    /// <summary>
    /// Setting this also pushes the new value to the active game scene, if any, so the screen-lock
    /// behaviour changes immediately rather than on the next scene load.
    /// </summary>
    public bool IslockAutoSpinOn
    {
        get { return _lockAutoSpinOn; }
        set
        {
            _lockAutoSpinOn = value;
            GameScene gameScene = GameScene.CurrentGameScene;
            if (gameScene != null)
            {
                gameScene.ApplyScreenLockSetting();
            }
        }
    }

    public bool IsJackPotAnnounceOn { get; set; }
    public bool IsAutoClosePopUp { get; set; }

    private string AccessTokenValue;
    public string AccessToken
    {
        get { return AccessTokenValue; }
    }

    private string AppUserIdValue;
    public string AppUserId
    {
        get { return AppUserIdValue; }
    }

    public int NewMailCount { get; set; }
    public int newLotteryCount { get; private set; }

    /// <summary>
    /// Clear runs first so userInfo and friendInfo exist before anything reads them. The setting
    /// setters then run, including IslockAutoSpinOn, which may touch the current game scene.
    /// </summary>
    void Awake()
    {
        Clear();

        //settings
        IsBgOn = IntToBool(PlayerPrefs.GetInt("BgSound"));
        IsEffectSoundOn = IntToBool(PlayerPrefs.GetInt("EffectSound"));
        IsNotificationOn = IntToBool(PlayerPrefs.GetInt("Notify"));
        // AutoLockSpin is read with default 1 while the other keys default to 0, so with IntToBool
        // a missing AutoLockSpin key yields false and the other missing keys yield true.
        IslockAutoSpinOn = IntToBool(PlayerPrefs.GetInt("AutoLockSpin", 1));
        IsJackPotAnnounceOn = IntToBool(PlayerPrefs.GetInt("JackPotAnnounce"));
        IsAutoClosePopUp = IntToBool(PlayerPrefs.GetInt("AutoPopUpClose"));

        AccessTokenValue = PlayerPrefs.GetString("accessToken");
        AppUserIdValue = PlayerPrefs.GetString("AppUserId");

        guid = PlayerPrefs.GetString("guid");
    }

    /// <summary>
    /// Only 1 maps to false; any other value, including 0 and negative numbers, maps to true.
    /// </summary>
    public static bool IntToBool(int _value)
    {
        if(_value == 1)
            return false;
        else
            return true;
    }

    public void EnterGame(string type, string version)
    {
        this.lastMachineType = type;
        this.lastMachineVersion = version;
    }

    public void ExitGame()
    {
    }

    /// <summary>
    /// Resets per-login state only: token, user info, email, friend data, last machine type and VIP
    /// grade. Settings, cached Facebook credentials, credit and the session alert latch are left
    /// untouched.
    /// </summary>
    public void Clear()
    {
        this.token = null;
        this.userInfo = new UserInfo();
        this.email = null;
        this.friendInfo = new FriendManager();
        this.lastMachineType = string.Empty;
        this.vipGrade = -1;
    }

    /// <summary>
    /// Sets the absolute balance and, when fireEvent is true, sends the new total to
    /// CreditResetListener. AddCredit and SubCredit call this with fireEvent false, so a delta
    /// change never also fires the reset event.
    /// </summary>
    public void SetCredit(long coin, bool fireEvent = true)
    {
        this.credit = coin;
        if (fireEvent && CreditResetListener != null)
        {
            CreditResetListener(this.credit);
        }
    }

    /// <summary>
    /// Adds coin to the balance and reports only the delta to CreditUpdateListener. For example,
    /// with credit 1000, AddCredit(250) leaves credit at 1250 and sends 250.
    /// </summary>
    public void AddCredit(long coin, bool fireEvent = true)
    {
        SetCredit(this.credit + coin, false);
        if (fireEvent && CreditUpdateListener != null)
        {
            CreditUpdateListener(coin);
        }
    }

    /// <summary>
    /// Mirror of AddCredit that sends a negated delta: with credit 1250, SubCredit(100) leaves 1150
    /// and sends -100. No lower bound is applied, so the balance can go negative.
    /// </summary>
    public void SubCredit(long coin, bool fireEvent = true)
    {
        SetCredit(this.credit - coin, false);
        if (fireEvent && CreditUpdateListener != null)
        {
            CreditUpdateListener(-coin);
        }
    }

    /// <summary>
    /// Returns a fresh uid/token dictionary that callers extend with their own fields, or null when
    /// the session is invalid. Every caller here returns early on null without sending anything.
    /// </summary>
    public Dictionary<string, object> CreateSessionParameter()
    {
        if (SessionVaildate()==false)
        {
           return null;
        }
        var dic = new Dictionary<string, object>();
        dic.Add("uid", uid);
        dic.Add("token", token);
        return dic;
    }

    /// <summary>
    /// While the alert latch is set, returns false without re-checking, so a burst of calls after a
    /// lost session raises one popup. Only the first failure sets the latch and shows the dialog.
    /// </summary>
    public bool SessionVaildate()
    {
        if (this.onSessionAlert)
        {
            return false;
        }
        if(hasSession == false)
        {
            this.onSessionAlert = true;
            InvalidSessionError();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hides any loading popup so it does not cover the dialog; pressing OK loads the Login scene.
    /// </summary>
    private void InvalidSessionError()
    {
        PopupManager.Instance.HideLoadingPopUp();
        PopupManager.Instance.PopupMessageDialog("Oops! You got disconnected!\nPress OK to reconnect.", "OK", () =>
            {
                SceneLoader.Instance.LoadScene("Login");
            }, null, null);
    }

    /// <summary>
    /// Login API -------------------------------------------------------------------------------------
    /// </summary>
    public void Join(string id, string pw)
    {
        var dic = new Dictionary<string, string>();
        dic.Add("userId", id);
        dic.Add("passwd", pw);
        dic.Add("type", "dev");
        WWWManager.Instance.RequestPost(WWWManager.URL_JOIN, dic, JoinCallback);
    }

    /// <summary>
    /// Uses the developer account type with "force" set. On success the callback persists userId
    /// and password properties to PlayerPrefs, not the id and pw arguments passed here.
    /// </summary>
    public void NCGLogin(string id, string pw)
    {
        var dic = new Dictionary<string, object>();
        dic.Add("userId", id);
        dic.Add("passwd", pw);
        dic.Add("type", "dev");
        dic.Add("force", true);
        WWWManager.Instance.RequestPost(WWWManager.URL_LOGIN_NCG, dic, NCGLoginCallback);
    }

    /// <summary>
    /// Three-step chain: Facebook SDK login, then profile fetch, then FBConnect posting to the
    /// server. A failed SDK login skips the server and calls FBLoginCallback with null, so OnLogin
    /// listeners receive a null response.
    /// </summary>
    public void FBLogin()
    {
        FacebookManager.Instance.Login((success) =>
            {
                if(success)
                {
                    FacebookManager.Instance.GetUserProfile(ProfileCallback);
                }
                else
                {
                    FBLoginCallback(null);
                }
            });
    }

    /// <summary>
    /// The success flag is not checked; FBConnect runs whether or not the profile fetch succeeded.
    /// </summary>
    private void ProfileCallback(bool success)
    {
        FBConnect();
    }

    /// <summary>
    /// reconnect is true only when the user picks the Facebook account in the duplicate-account
    /// popup; it adds "loadFacebook". The name and email are sent only when already known.
    /// </summary>
    private void FBConnect(bool reconnect =false)
    {
        var dic = new Dictionary<string, object>();
        dic.Add("facebookId", FacebookManager.Instance.AppUserId);
        dic.Add("f_token", FacebookManager.Instance.TokenString);
        dic.Add("force", true);
        if(SystemInfo.deviceUniqueIdentifier != unsupportedIdentifier)
        {
            dic.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
        }
        dic.Add("encryptSlotData", true);
        if (reconnect)
            dic.Add("loadFacebook", true);
        if (!string.IsNullOrEmpty(userInfo.name))
            dic.Add("facebookName", userInfo.name);
        if (!string.IsNullOrEmpty(email))
            dic.Add("email", email);
        dic.Add("platform", Application.platform.ToString());
        dic.Add("os", SystemInfo.operatingSystem);
        dic.Add("device", SystemInfo.deviceModel);

        WWWManager.Instance.RequestPost(WWWManager.URL_LOGIN_FB, dic, FBLoginCallback);
    }

    /// <summary>
    /// Always sends a device id: the platform identifier, or the stored GUID when the platform
    /// reports "n/a".
    /// </summary>
    public void GuestLogin()
    {
        var dic = new Dictionary<string, object>();
        dic.Add("deviceId", GetDeviceUniqueID());
        dic.Add("type", "guest");
        dic.Add("force", true);
        dic.Add("encryptSlotData", true);
        dic.Add("platform", Application.platform.ToString());
        dic.Add("os", SystemInfo.operatingSystem);
        dic.Add("device", SystemInfo.deviceModel);
        WWWManager.Instance.RequestPost(WWWManager.URL_LOGIN_GUEST, dic, GuestLoginCallback);
    }

    /// <summary>
    /// The Facebook SDK logout runs right after the request is queued, without waiting for the
    /// server reply. Local state is cleared later in LogoutCallback.
    /// </summary>
    public void Logout()
    {
        var dic = CreateSessionParameter();
        if (dic == null)    return;
        WWWManager.Instance.RequestPost(WWWManager.URL_LOGOUT, dic, LogoutCallback);
        if (FacebookManager.CurrentInstance != null && FacebookManager.CurrentInstance.IsLoggedIn)
        {
            FacebookManager.CurrentInstance.Logout();
        }
    }

    /// <summary>
    /// A non-null key list always gains "subscriptions", and the caller's list is modified in
    /// place. It is then copied through a JSON round trip before being sent as "keys". With null,
    /// no "keys" field is sent.
    /// </summary>
    public void GetUserData(List<string> _keys = null)
    {
        var dic = CreateSessionParameter();
        if (dic == null)    return;
        object keyObj = null;
        if (_keys != null)
        {
            if (!_keys.Contains("subscriptions"))
            {
                _keys.Add("subscriptions");
            }
            keyObj = JsonMapper.ToObject<List<string>>(JsonMapper.ToJson(_keys));
        }

        if (keyObj != null)
            dic.Add("keys", keyObj);
        WWWManager.Instance.RequestPost(WWWManager.URL_USER_DATA, dic, UserDataCallback);
    }

    public void CheckConnectionReward()
    {
        var dic = AccountManager.Instance.CreateSessionParameter();
        if (dic == null)    return;
        WWWManager.Instance.RequestPost(WWWManager.URL_EVENT_CHECK, dic, ConnectionRewardCallback);
    }

    private void ConnectionRewardCallback(JsonData data)
    {
        if(this.OnEventData != null)
        {
            this.OnEventData(new ResponseUtil(data));
        }
    }

    public void GetFriendList()
    {
        var dic = CreateSessionParameter();
        if (dic == null)    return;
        WWWManager.Instance.RequestPost(WWWManager.URL_FRIEND_LIST, dic, FriendListCallback);
    }

    /// <summary>
    /// Publishes the credit, encoded by EncodeSimpleExponential, as the Facebook score.
    /// forcePermission skips the publish-permission check.
    /// </summary>
    public void UpdateScore(bool forcePermission)
    {
        if(forcePermission || FacebookManager.Instance.HasPublishPermission())
        {
            var encodeCredit = DisplayTextUtil.EncodeSimpleExponential(this.credit);
            FacebookManager.Instance.SetScore(encodeCredit);
        }
    }

    public void GetAppFriendList(bool forcePermission)
    {
        if(forcePermission || FacebookManager.Instance.HasFriendshipPermission())
        {
            FacebookManager.Instance.GetFriends(AppFriendListCallback);
        }
    }

    /// <summary>
    /// Login API CallBack -------------------------------------------------------------------------------------
    /// </summary>
    void JoinCallback(JsonData data)
    {
        if(OnJoin != null)
        {
            OnJoin(new ResponseUtil(data));
        }
    }

    /// <summary>
    /// On success the session fields are stored before OnLogin and OnLoginNCG fire, so listeners
    /// can already make session requests. On failure both events still fire with the failed
    /// response.
    /// </summary>
    void NCGLoginCallback(JsonData data)
    {
        var response = new ResponseUtil(data);
        if(response.IsSuccess)
        {
            loginType = "dev";
            var responseData = data["data"];
            this.uid = responseData["uid"].ToString();
            this.token = responseData["token"].ToString();
            this.resourceUrl = responseData["resourceStorage"].ToString();
            this.onSessionAlert = false;
            PlayerPrefs.SetString("UserId", userId);
            PlayerPrefs.SetString("Password", password);
        }

        if (OnLogin != null)
        {
            OnLogin(response);
        }

        if (OnLoginNCG != null)
        {
            OnLoginNCG(response);
        }
    }

    /// <summary>
    /// response stays null when data is null (failed SDK login), and that null is passed on to
    /// OnLogin and OnLoginFB.
    /// </summary>
    void FBLoginCallback(JsonData data)
    {
        ResponseUtil response=null;
        if(data != null)
        {
            response = new ResponseUtil(data);
            if(response.IsSuccess)
            {
                loginType = "facebook";
                var responseData = data["data"];
                this.uid = responseData["uid"].ToString();
                this.token = responseData["token"].ToString();
                var tokenData = Facebook.MiniJSON.Json.Deserialize(responseData["f_tokenData"].ToJson()) as Dictionary<string, object>;
                var accessToken = (string)tokenData["access_token"];
                // expires_in is taken as seconds and added to the local clock to get the token's
                // expiry time.
                var expireDate = DateTime.Now.AddSeconds((long)tokenData["expires_in"]);
                FacebookManager.Instance.RefreshAccessToken(accessToken, expireDate);
                // userId is taken from the Facebook app user id and cached under "AppUserId"
                // alongside the access token, so Awake can restore both on the next launch.
                this.userId = FacebookManager.Instance.AppUserId;
                PlayerPrefs.SetString("accessToken", accessToken);
                PlayerPrefs.SetString("AppUserId", userId);
                this.onSessionAlert = false;
            }
            // Dialog을 띄워 Guest의 계정 정보를 보여주고 Guest 계정과 Facebook 계정 중 어떤 것으로 연동할지 선택한다.
            else if(response.code == WWWResult.MULTIPLE_ACCOUNT)  
            {
                // 로그인 실패, Facebook의 userid를 이미 사용하는 Guest 계정이 존재

                // Create Select Account UI, 중복된 계정에 대해 선택을 한다.
                AccountShortInfo guestData = LitJson.JsonMapper.ToObject<AccountShortInfo>(response.data["guestUserData"].ToJson());
                AccountShortInfo facebookData = LitJson.JsonMapper.ToObject<AccountShortInfo>(response.data["facebookUserData"].ToJson());

                // msg describes the Facebook account and msg1 the guest account; both are passed
                // to the popup in that order with their confirm and cancel actions.
                string msg = "Level "+facebookData.level.ToString() +"\n" + DisplayTextUtil.InsertComma(facebookData.coin.ToString(),6) + " coins" +"\nVIP "+
                    DisplayTextUtil.GetGradeText(facebookData.vipLevel);
                string msg1 = "Level " + guestData.level.ToString() + "\n" + DisplayTextUtil.InsertComma(guestData.coin.ToString(),6) + " coins" + "\nVIP "+
                    DisplayTextUtil.GetGradeText(guestData.vipLevel);

                // Choosing the Facebook account reconnects with loadFacebook set; choosing cancel
                // starts a guest login instead. Either path ends in a fresh login callback.
                Action confirm = () =>
                {
                    FBConnect(true);
                };

                Action cancel = ()=>
                {
                    GuestLogin();
                };

                PopupManager.Instance.PopupShow("Pop_SelectAccount", false, new List<object>(){msg, msg1, null, confirm, null, cancel});


                return;//OnLogin콜백은 호출하지 않는다.
            }
        }

        if (OnLogin != null)
        {
            OnLogin(response);
        }

        if (OnLoginFB != null)
        {
            OnLoginFB(response);
        }
    }

    /// <summary>
    /// Same storage pattern as the developer login, without saving credentials. OnLogin and
    /// OnLoginGuest fire whether or not the login succeeded.
    /// </summary>
    void GuestLoginCallback(JsonData data)
    {
        var response = new ResponseUtil(data);
        if(response.IsSuccess)
        {
            loginType = "guest";
            var responseData = data["data"];
            this.uid = responseData["uid"].ToString();
            this.token = responseData["token"].ToString();
            this.resourceUrl = responseData["resourceStorage"].ToString();
            this.onSessionAlert = false;
        }

        if (OnLogin != null)
        {
            OnLogin(response);
        }

        if (OnLoginGuest != null)
        {
            OnLoginGuest(response);
        }
    }

    /// <summary>
    /// Clears state whatever the server returned, then raises OnLogout with the response.
    /// </summary>
    void LogoutCallback(JsonData data)
    {
        Clear();

        if(OnLogout != null)
        {
            OnLogout(new ResponseUtil(data));
        }
    }


    void UserDataCallback(JsonData data)
    {
        ResponseUtil response = new ResponseUtil(data);
        if(response.IsSuccess)
        {
            ParseUserData(response.data);
        }

        if (OnUserData != null)
        {
            OnUserData(response);
        }
    }

    /// <summary>
    /// Each section is applied only when its key is present, so a partial response leaves the other
    /// fields unchanged. The timestamp is parsed before the daily bonus and subscriptions because
    /// both use the server time.
    /// </summary>
    public void ParseUserData(JsonData data)
    {
        // Stays 0 when the response has no timestamp, and subscriptions are then built from a zero
        // time.
        long serverUnixTime = 0;
        if(data.Keys.Contains("coins"))
        {
            // Goes through SetCredit with its default fireEvent, so CreditResetListener receives
            // the new total.
            SetCredit(ResponseUtil.IntOrLongToLong(data["coins"]));
        }
        if(data.Keys.Contains("userId"))
        {
            this.userId = (string)data["userId"];
        }
        if (data.Keys.Contains("nickName"))
        {
            userInfo.nickName = (string)data["nickName"];
        }
        if (data.Keys.Contains("myPortrait"))
        {
            userInfo.portrait = (int)data["myPortrait"];
        }
        if(data.Keys.Contains("level"))
        {
            // Uses the level setter, so a changed level also requests a new level table. "exp" is
            // read whenever "level" is present.
            level = (int)data["level"];
            exp = ResponseUtil.IntOrLongToLong(data["exp"]);
        }
        if (data.Keys.Contains("myEmblem"))
        {
            this.emblem = (int)data["myEmblem"];
        }

        if(data.Keys.Contains("vip"))
        {
            ParseVipData(data["vip"]);
        }

        if(data.Keys.Contains("vault"))
        {
            JsonData vaultData = data["vault"];
            this.vaultGrade = (int)vaultData["level"];
            this.vaultCoins = ResponseUtil.IntOrLongToLong(vaultData["coins"]);
            this.vaultCoolEndTime = (int)vaultData["coolTime"];
        }

        if (data.Keys.Contains("timestamp"))
        {
            serverUnixTime = (long)data["timestamp"];
            DateTimeUtil.currentTime = DateTimeUtil.UnixTimeStampToDateTime(serverUnixTime);
        }

        if(data.Keys.Contains("dailyBonusRemainTimeSec"))
        {
            this.dailyBonusRemainTime = (int)data["dailyBonusRemainTimeSec"];
            // Computed after DateTimeUtil.currentTime may have been refreshed by the timestamp
            // above, so the next bonus time is server time plus the remaining seconds.
            this.nextDailyBonusTime = DateTimeUtil.CurrentTimeAddSecondsToDateTime(this.dailyBonusRemainTime);
        }

        if(data.Keys.Contains("friendCount"))
        {
            this.friendCount = (int)data["friendCount"];
        }

        if(data.Keys.Contains("dailyBonus"))
        {
            JsonData dailyData = data["dailyBonus"];
            returnCount = (int)dailyData["loginCount"];
        }

        if(data.Keys.Contains("timeBonus"))
        {
            JsonData timeData = data["timeBonus"];
            var bonusTime = ResponseUtil.IntOrLongToLong(timeData["bonusTime"]);
            // -1 from the server means no scheduled bonus and becomes default(DateTime); any other
            // value is converted from a Unix timestamp.
            this.nextTimeBonusTime = bonusTime != -1 ? DateTimeUtil.UnixTimeStampToDateTime(bonusTime) : new DateTime();
            this.timeBonusOrder = (int)timeData["rewardCount"];
        }

        if(data.Keys.Contains("subscriptions"))
        {
            // The subscription parser receives the timestamp divided by 1000, while
            // UpdateSubscriptionData receives a DateTime converted from the raw value.
            long unixTime = serverUnixTime/1000;
            var dispDataList = new List<DailySubscription>();
            JsonData dataList = data["subscriptions"];
            foreach(string subscriptionType in dataList.Keys)
            {
                // Each key of the subscriptions object is a numeric type id parsed with int.Parse;
                // a non-numeric key throws and stops parsing of the remaining sections.
                dispDataList.Add(DailySubscription.Create(int.Parse(subscriptionType), dataList[subscriptionType], unixTime));
            }
            CashShopManager.Instance.UpdateSubscriptionData(dispDataList,DateTimeUtil.UnixTimeStampToDateTime(serverUnixTime));
        }

        if (data.Keys.Contains("statistic"))
        {
            JsonData staticData = data["statistic"];
            totalSpinCount = ResponseUtil.IntOrLongToLong(staticData["TOTAL SPIN COUNT"]);
            totalWinCount = ResponseUtil.IntOrLongToLong(staticData["TOTAL WIN COUNT"]);
            totalJackpotCount = ResponseUtil.IntOrLongToLong(staticData["TOTAL JACKPOT COUNT"]);
            totalJackpotCoin = ResponseUtil.IntOrLongToLong(staticData["TOTAL JACKPOT COIN"]);
            maxBettingCoin = ResponseUtil.IntOrLongToLong(staticData["MAX BETTING COIN"]);
            totalBettingCoin = ResponseUtil.IntOrLongToLong(staticData["TOTAL BETTING COIN"]);
            maxWinCoin = ResponseUtil.IntOrLongToLong(staticData["TOP WIN"]);
            freeGameCount = ResponseUtil.IntOrLongToLong(staticData["FREE GAME COUNT"]);
            bonusGameCount = ResponseUtil.IntOrLongToLong(staticData["BONUS GAME COUNT"]);
            totalWinCoin = ResponseUtil.IntOrLongToLong(staticData["TOTAL WIN COIN"]);
            sendgifts = ResponseUtil.IntOrLongToLong(staticData["SEND GIFTS"]);
            loginCount = ResponseUtil.IntOrLongToLong(staticData["LOGIN COUNT"]);
            contestFirstCount = ResponseUtil.IntOrLongToLong(staticData["CONTEST 1ST RANK"]);
            contestWinCount = ResponseUtil.IntOrLongToLong(staticData["CONTEST WIN COUNT"]);
            contestWinCoins = ResponseUtil.IntOrLongToLong(staticData["CONTEST WIN COINS"]);
            shareCount = ResponseUtil.IntOrLongToLong(staticData["SHARE COUNT"]);
            attendance = ResponseUtil.IntOrLongToLong(staticData["ATTENDANCE"]);
        }

        if(data.Keys.Contains("PlayData"))
        {
            JsonData playData = data["PlayData"];
            if(playData.Keys.Contains("totalBet"))
            {
                long value = ResponseUtil.IntOrLongToLong(playData["totalBet"]);
                if (value > 0)
                {
                    this.lastBettingCoin = value;
                }
            }
        }

        if(data.Keys.Contains("freeShopBonus"))
        {
            var shopBonusTime = ResponseUtil.IntOrLongToLong(data["freeShopBonus"]["bonusTime"]);
            // Same -1 convention as the time bonus: -1 gives default(DateTime).
            this.nextShopBonusTime = shopBonusTime != -1 ? DateTimeUtil.UnixTimeStampToDateTime(shopBonusTime) : new DateTime();
        }
    }

    /// <summary>
    /// A grade change shows Pop_VipUpgrade with old and new grade, but only once a grade is already
    /// known. For example -1 to 3 is silent, and 3 to 4 shows the popup with (3, 4). Points are
    /// always overwritten.
    /// </summary>
    public void ParseVipData(JsonData data)
    {
        var newGrade = (int)data["level"];
        if(vipGrade != newGrade)
        {
            if(vipGrade >= 0)
            {
                PopupManager.Instance.PopupShow("Pop_VipUpgrade", false, new List<object>(){vipGrade, newGrade});
            }
            vipGrade = newGrade;
        }
        vipPoint = (int)data["point"];
        vipExtraPoint = (int)data["extraPoint"];
    }

    /// <summary>
    /// Requests table rows from the current level to the next one; at level 5 it sends start 5 and
    /// end 6. No request is sent without a valid session.
    /// </summary>
    private void GetLevelTable()
    {
        var dic = AccountManager.Instance.CreateSessionParameter();
        if (dic == null)    return;
        int nextLevel = level;
        dic.Add("start", nextLevel);
        dic.Add("end", nextLevel + 1);
        WWWManager.Instance.RequestPost(WWWManager.URL_LEVEL_TABLE, dic, LevelTableData);
    }

    private void LevelTableData(JsonData _data)
    {
        ResponseUtil response = new ResponseUtil(_data);
        if(response.IsSuccess)
        {
            TableManager.Instance.SetLevelTable(response.data);
        }
        else
        {
            PopupManager.Instance.PopupMessage(response.codeMessage);
        }
    }

    /// <summary>
    /// Runs the sync chain even when the server call failed. With Facebook friendship permission it
    /// fetches app friends, and AppFriendListCallback ends the sync. Otherwise the sync ends here.
    /// Either way OnFriendSync fires after OnFriendList.
    /// </summary>
    void FriendListCallback(JsonData data)
    {
        var response = new ResponseUtil(data);
        if(response.IsSuccess)
        {
            var friendList = JsonMapper.ToObject<List<FriendInfo>>(data["data"].ToJson());
            this.friendInfo.SetFriendList(friendList.ToArray());
        }
        else
        {
            PopupManager.Instance.PopupMessage(response.codeMessage);
        }

        if(OnFriendList != null)
        {
            OnFriendList(response);
        }

        if(FacebookManager.Instance.HasFriendshipPermission())
        {
            GetAppFriendList(false);
        }
        else
        {
            this.friendInfo.EndFriendSync();
            if(OnFriendSync != null)
            {
                OnFriendSync();
            }
        }
    }

    /// <summary>
    /// A null list still ends both syncs and raises OnFriendSync, so listeners are not left waiting
    /// after a failed Facebook fetch.
    /// </summary>
    void AppFriendListCallback(List<object> friendList)
    {
        if(friendList != null)
        {
            foreach(var friend in friendList)
            {
                var dic = friend as Dictionary<string, object>;
                friendInfo.AddFacebookFriend(dic["name"].ToString(), dic["id"].ToString());
            }    
        }
        friendInfo.EndFacebookFriendSync();
        friendInfo.EndFriendSync();
        if(OnFriendSync != null)
        {
            OnFriendSync();
        }
    }

    public void GetMailData()
    {
        var dic = CreateSessionParameter();
        if (dic == null)    return;

        WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_COUNT, dic, ReceiveMailData);
    }

    private void ReceiveMailData(JsonData _result)
    {
        var response = new ResponseUtil(_result);
        if(response.IsSuccess)
        {
            JsonData data = response.data;

            // Stores the unread count, then forwards it to the lobby through
            // RefreshLobbyMailCount.
            this.NewMailCount = (int)data["count"];
            UpdateLobbyMailCount(NewMailCount);
        }
    }

    public void UpdateLobbyMailCount(int _count)
    {
        if (RefreshLobbyMailCount != null)
        {
            RefreshLobbyMailCount(_count);
        }
    }

    public void AddReward(List<Reward> _rewards)
    {
        foreach(Reward data in _rewards)
        {
            AddReward(data.type, data.value);
        }
    }

    /// <summary>
    /// Unknown reward types are ignored. Coins go through AddCredit, so they fire
    /// CreditUpdateListener. Lottery and VIP point values are narrowed to int.
    /// </summary>
    public void AddReward(string type, long value)
    {
        switch(type)
        {
            case "coin":
                AddCredit(value);
                break;
            case "lottery":
                AddNewLotteryCount((int)value);
                break;
            case "vipPoint":
                vipPoint += (int)value;
                break;
        }
    }

    public System.Action<int> RefreshLobbyMailCount;

    /// <summary>
    /// Receives the running total of new lottery tickets, not the delta, unlike
    /// CreditUpdateListener.
    /// </summary>
    public System.Action<int> lotteryUpdateListener;
    private void AddNewLotteryCount(int count)
    {
        this.newLotteryCount += count;
        if(this.lotteryUpdateListener != null)
        {
            this.lotteryUpdateListener(this.newLotteryCount);
        }
    }

    public void ResetNewLotteryCount()
    {
        this.newLotteryCount = 0;
        if(this.lotteryUpdateListener != null)
        {
            this.lotteryUpdateListener(this.newLotteryCount);
        }
    }

    /// <summary>
    /// Prefers the platform identifier. When it is "n/a", a GUID is created on first use and saved,
    /// so later guest logins from the same install send the same id.
    /// </summary>
    private string GetDeviceUniqueID()
    {
        var _id = SystemInfo.deviceUniqueIdentifier;
        if(!_id.Equals(unsupportedIdentifier))
        {
            return _id;
        }
        if(string.IsNullOrEmpty(guid))
        {
            guid = System.Guid.NewGuid().ToString();
            PlayerPrefs.SetString("guid", guid);
        }
        return guid;
    }

    /// <summary>
    /// Key and IV are both derived from the current session token, so data encrypted under one
    /// login decrypts only with the same token. An empty string returns null.
    /// </summary>
    public string GetEncrypt(string data)
    {
        if(data.Length <= 0)    return null;
        CryptographySSL.AES aes = new CryptographySSL.AES();
        var _token = token;
        var key = aes.getKey(_token);
        var iv = aes.getIV(_token);
        var ret = aes.AESEncrypt256(data, key, iv);
        return ret;
    }

    /// <summary>
    /// Counterpart of GetEncrypt and needs the same token that encrypted the data; an empty string
    /// returns null.
    /// </summary>
    public string GetDecrypt(string data)
    {
        if(data.Length <= 0)    return null;
        CryptographySSL.AES aes = new CryptographySSL.AES();
        var _token = token;
        var key = aes.getKey(_token);
        var iv = aes.getIV(_token);
        var ret = aes.AESDecrypt256(data, key, iv);
        return ret;
    }

    /// <summary>
    /// Clears only the cached Facebook access token and app user id, in memory and in PlayerPrefs;
    /// the server session fields are left unchanged.
    /// </summary>
    public void ResetLoginInfo()
    {
        AccessTokenValue = string.Empty;
        AppUserIdValue = string.Empty;
        PlayerPrefs.SetString("accessToken", string.Empty);
        PlayerPrefs.SetString("AppUserId", string.Empty);
    }
}
