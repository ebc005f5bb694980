/*
 * Runs the login screen. Awake ends any earlier session and closes the socket. Start checks the
 * client version once per run, then Initialize sets up tables and FB, and OnFacebookInitialized
 * logs in automatically or shows the connect buttons. A successful login fetches user data, then a
 * chain of table requests in which each callback starts the next: daily bonus, time bonus,
 * achievement, vault, VIP, emblem and portrait. The friend list follows, and its event enters the
 * Lobby scene. The progress bar advances once per completed step, and a failing step shows the
 * message and brings the buttons back.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LoginScene : MonoBehaviour {
#region Constant variables

    /// <summary>
    /// One step each for login, user data, the daily bonus, time bonus, achievement, vault, VIP,
    /// emblem and portrait tables, so a fully successful chain reaches 100.
    /// </summary>
    private static readonly int TotalLoginStep = 9;

#endregion

    /// <summary>
    /// Set by the first Escape on Android and cleared by QuitWait after 3 seconds. A second press
    /// within that window quits.
    /// </summary>
    private bool quitWaiting;
    private int loginStep = 0;

    [SerializeField]
    GameObject ConnectGroup;                    // contains ConnectFB, Guest and NCG button
    [SerializeField]
    GameObject LaterBt;

    [SerializeField]
    GameObject DataLoadingObject;                    // progress bar
    [SerializeField]
    LoadingProgress statusText;            	// text at the bottom of loading bar
    [SerializeField]
    Text connectRewardText;					// text for connect button guide

    [SerializeField]
    Text versionLabel;

    /// <summary>
    /// Runs before the login flow, so a return to this scene starts from an empty account and a
    /// closed socket that EnterLobby reopens.
    /// </summary>
    private void Awake() {
        if(SingletonPattern.Singleton<AccountManager>.Instance.hasSession) {
            SingletonPattern.Singleton<AccountManager>.Instance.Logout();
        }

        // socket close
        SingletonPattern.Singleton<WWWManager>.Instance.NoticeSocketClose();

        SingletonPattern.Singleton<AccountManager>.Instance.Clear();

        LaterButtonEnable(true);
    }

    /// <summary>
    /// Only mobile platforms honour the flag. On any other platform the Later button is always
    /// hidden.
    /// </summary>
    void LaterButtonEnable(bool enable) {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.WP8Player:
                LaterBt.SetActive(enable);
                break;
            default:
                LaterBt.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// These seven handlers must match the ones removed in OnDisable, or an enable and disable
    /// cycle leaves duplicate subscriptions.
    /// </summary>
    void OnEnable()
    {
        AccountManager acm = SingletonPattern.Singleton<AccountManager>.Instance;
        acm.OnJoin += OnJoinResponse;
        acm.OnLogin += OnLoginResponse;
        acm.OnLoginFB += OnFBLoginResponse;
        acm.OnLogout += OnLogoutResponse;
        acm.OnUserData += OnUserDataResponse;
        acm.OnEventData += OnEventDataResponse;
        acm.OnFriendSync += OnFriendListResponse;
    }

    void OnDisable() {
        // Null-checked so handlers are removed only when a manager instance exists.
        AccountManager acm = SingletonPattern.Singleton<AccountManager>.CurrentInstance;
        if (acm != null) {
            acm.OnJoin -= OnJoinResponse;
            acm.OnLogin -= OnLoginResponse;
            acm.OnLoginFB -= OnFBLoginResponse;
            acm.OnLogout -= OnLogoutResponse;
            acm.OnUserData -= OnUserDataResponse;
            acm.OnEventData -= OnEventDataResponse;
            acm.OnFriendSync -= OnFriendListResponse;
        }
    }

    private void Start() {
        
        // LitJson importer that converts JSON ints to long when mapping into long fields.
        JsonMapper.RegisterImporter((int input) => { return (long)input; });

        //바인드 버전을 텍스트에 표시합니다.
        versionLabel.text = "1.6".ToString();

        // 바인드 버전을 클라이언트에 저장합니다.(더 높은 버전이 있을 시 강제 업데이트입니다.)
        if(string.IsNullOrEmpty(SingletonPattern.Singleton<AccountManager>.Instance.ver)) {
            // An empty ver means no successful version check yet. CheckVersionCallback sets ver on
            // success, so later visits go straight to Initialize.
            CheckVersion();
        } else {
            Initialize();
        }
    }


    /// <summary>
    /// Login continues in OnFacebookInitialized once FB has finished initializing.
    /// </summary>
    private void Initialize()
    {
        // setup singletons
        SingletonPattern.Singleton<TableManager>.Instance.Init();
        SingletonPattern.Singleton<FacebookManager>.Instance.Init(OnFacebookInitialized);
    }

    /// <summary>
    /// An existing FB session logs in at once. Otherwise the connect buttons appear, with the
    /// connect reward formatted with thousands commas.
    /// </summary>
    void OnFacebookInitialized()
    {
        statusText.gameObject.SetActive(false);

        if (SingletonPattern.Singleton<FacebookManager>.Instance.IsLoggedIn)
        {
            FBLogin();
        }
        else
        {
            ConnectGroup.SetActive(true);
            LaterButtonEnable(true);
            DataLoadingObject.SetActive(false);
            connectRewardText.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<BonusManager>.Instance.facebookConnectReward.ToString());
        }

        FirebaseManager fManager = SingletonPattern.Singleton<FirebaseManager>.Instance;
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (quitWaiting)
                {
                    Application.Quit();
                }
                else
                {
                    quitWaiting = true;
                    StartCoroutine(QuitWait());
                }
            }
        }
    }

    IEnumerator QuitWait()
    {
        yield return new WaitForSeconds(3f);
        quitWaiting = false;
    }
    
    // verify current client version
    public void CheckVersion()
    {
        // Sends the client version with the platform fixed to "android". The reply is handled by
        // CheckVersionCallback.
        Dictionary<string, string> packet = new Dictionary<string, string>();

        packet.Add("version", "1.6");
        packet.Add("platform", "android");

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VERSION, packet, CheckVersionCallback, 2);
    }

    /// <summary>
    /// Resets progress on every call, so a retry after a failure starts the bar from 0. True shows
    /// the loading bar and false shows the buttons.
    /// </summary>
    void WaitForData(bool wait)
    {
        ResetProgress();
        ConnectGroup.SetActive(!wait);
        LaterButtonEnable(!wait);
        DataLoadingObject.SetActive(wait);
        statusText.gameObject.SetActive(wait);
    }

    /// <summary>
    /// Only switches to the loading view. No request is sent from here.
    /// </summary>
    public void NCGLogin() {
        WaitForData(true);
    }

    // login to game as a sns user (FB, Guest)
    public void FBLogin()
    {
        // The result comes back through the AccountManager events subscribed in OnEnable.
        SingletonPattern.Singleton<AccountManager>.Instance.FBLogin();
        WaitForData(true);
    }

    public void GuestLogin()
    {
        SingletonPattern.Singleton<AccountManager>.Instance.GuestLogin();
        WaitForData(true);
    }

    /// <summary>
    /// Reopens the socket that Awake closed.
    /// </summary>
    public void EnterLobby()
    {
        SingletonPattern.Singleton<SceneLoader>.Instance.LoadSceneDirect("Lobby");
        // socket init
        SingletonPattern.Singleton<WWWManager>.Instance.NoticeSocketInit();
    }

    /// <summary>
    /// Success stores the version, the resource URL and the FB connect reward as a long, and copies
    /// every assetVersion key into assetVer before Initialize runs. NEW_VERSION shows a popup whose
    /// OK calls Rate, and any other code turns the version label red.
    /// </summary>
    void CheckVersionCallback(JsonData data)
    {
        int code = (int)data["code"];
        
        if (code == WWWResult.SUCCESS)
        {
            JsonData responseData = data["data"];

            SingletonPattern.Singleton<AccountManager>.Instance.ver = (string)responseData["version"];
            SingletonPattern.Singleton<AccountManager>.Instance.resourceUrl = (string)responseData["resourceStorage"];
            SingletonPattern.Singleton<BonusManager>.Instance.facebookConnectReward = ResponseUtil.IntOrLongToLong(responseData["facebookConnectReward"]["value"]);

            JsonData assetVersion = responseData["assetVersion"];
            foreach (string key in assetVersion.Keys)
            {
                SingletonPattern.Singleton<AccountManager>.Instance.assetVer.Add(key, assetVersion[key]);
            }

            OnVersionCheckSuccess();
        }
        else if(code == WWWResult.NEW_VERSION)
        {
            PopupManager.Instance.PopupMessageDialog("There is a newer version available for update.", "OK", () => { PopUp_Besocial.Rate(); }, null, null);
        }
        else
        {
            OnVersionCheckFail((string)data["code_msg"]);
        }
    }

    void OnVersionCheckSuccess()
    {
        Initialize();
        versionLabel.color = Color.green;
    }

    void OnVersionCheckFail(string error)
    {
        versionLabel.color = Color.red;
    }

    /// <summary>
    /// A failed join only shows the message and does not change the visible buttons.
    /// </summary>
    void OnJoinResponse(ResponseUtil response)
    {
        if (!response.IsSuccess)
        {
            PopupManager.Instance.PopupMessage(response.codeMessage);
        }
    }

    /// <summary>
    /// Success counts as step 1 and requests user data. A null response or a failure returns to the
    /// buttons, and a failure also shows the message.
    /// </summary>
    void OnLoginResponse(ResponseUtil response)
    {
        if (response != null)
        {
            if (response.IsSuccess)
            {
                IncreaseProgress();
                SingletonPattern.Singleton<AccountManager>.Instance.GetUserData();
                return;
            }
            else
            {
                PopupManager.Instance.PopupMessage(response.codeMessage);
            }
        }
        WaitForData(false);
    }

    void OnFBLoginResponse(ResponseUtil response)
    {
        if (response != null)
        {
            // we need to remove all requests because we can't obtain its request IDs.
            if (response.IsSuccess)
            {
                SingletonPattern.Singleton<FacebookManager>.Instance.DeleteRequests();
            }
        }
    }

    void OnLogoutResponse(ResponseUtil response)
    {
    }

    /// <summary>
    /// Success starts the table chain with the daily bonus table; a failure shows the message
    /// and brings the login buttons back.
    /// </summary>
    void OnUserDataResponse(ResponseUtil response)
    {
        if (response.IsSuccess)
        {
            IncreaseProgress();
            SingletonPattern.Singleton<AccountManager>.Instance.CheckConnectionReward();

            // Starts the table chain, where each handler requests the next table only after a
            // successful response.
            GetDailyBonusTable();
        }
        else
        {
            PopupManager.Instance.PopupMessage(response.codeMessage);
            WaitForData(false);
        }
    }

    /// <summary>
    /// Not counted in the progress bar.
    /// </summary>
    void OnEventDataResponse(ResponseUtil response)
    {
        SingletonPattern.Singleton<DailyMissionManager>.Instance.RequestMissionData();
    }

    /// <summary>
    /// Final step, raised after PortraitData requests the friend list.
    /// </summary>
    private void OnFriendListResponse()
    {
        EnterLobby();
    }

    private void GetDailyBonusTable()
    {
        Dictionary<string, object> packet = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        
        // Without session parameters nothing is sent, and the chain stops with the loading view
        // still shown. The other table requests behave the same way.
        if (packet == null)
            return;

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_DAILY_BONUS_TABLE, packet, DailyBonusTableData, 2);
    }

    //=======================DataSet===============================================

    private void DailyBonusTableData(JsonData _data) {
        // Wraps the raw JSON to read its success flag, message and data. The later table handlers
        // do the same.
        ResponseUtil response = new ResponseUtil(_data);
        if (response.IsSuccess) {
            IncreaseProgress();
            SingletonPattern.Singleton<TableManager>.Instance.SetDailyBonusTable(response.data);
            GetTimeBonusTable();
        } else {
            PopupManager.Instance.PopupMessage(response.codeMessage);
            WaitForData(false);
        }
    }

    private void GetTimeBonusTable()
    {
        Dictionary<string, object> packet = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (packet != null)
        {
            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_TIME_BONUS_TABLE, packet, TimeBonusTableData, 2);
        }
    }

    private void TimeBonusTableData(JsonData _data) {
        ResponseUtil response = new ResponseUtil(_data);
        if (response.IsSuccess) {
            IncreaseProgress();
            SingletonPattern.Singleton<TableManager>.Instance.SetTimeBonusTable(response.data);
            GetAchieveTable();
        } else {
            PopupManager.Instance.PopupMessage(response.codeMessage);
            WaitForData(false);
        }
    }

    private void GetAchieveTable()
    {
        Dictionary<string, object> packet = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (packet != null)
        {
            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_ARCHIEVEMENT, packet, AchievementData, 2);
        }
    }

    void GetVaultTable()
    {
        Dictionary<string, object> packet = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (packet != null)
        {
            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VAULT_TABLE, packet, VaultData, 2);
        }
    }

    private void AchievementData(JsonData _data) {
        ResponseUtil response = new ResponseUtil(_data);
        if (response.IsSuccess) {
            IncreaseProgress();
            SingletonPattern.Singleton<TableManager>.Instance.SetAchieveTable(response.data);
            GetVaultTable();
        } else {
            PopupManager.Instance.PopupMessage(response.codeMessage);
            WaitForData(false);
        }
    }

    private void VaultData(JsonData _data) {
        ResponseUtil response = new ResponseUtil(_data);
        if (response.IsSuccess) {
            IncreaseProgress();
            // Receives the full response JSON, as SetVipTable does, whereas the earlier setters
            // receive response.data.
            SingletonPattern.Singleton<TableManager>.Instance.SetVaultTable(_data);
            GetVipTable();
        } else {
            PopupManager.Instance.PopupMessage(response.codeMessage);
            WaitForData(false);
        }
    }

    void GetVipTable()
    {
        Dictionary<string, object> packet = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (packet != null)
        {
            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VIP_TABLE, packet, VipData, 2);
        }

    }

    /// <summary>
    /// Moves on to the emblem table whether or not this succeeded, but counts progress only on
    /// success. A failure here ends the chain at 8 of 9, which shows 100 * 8 / 9 = 88.
    /// </summary>
    void VipData(JsonData _data)
    {
        ResponseUtil response = new ResponseUtil(_data);
        if (response.IsSuccess)
        {
            IncreaseProgress();
            SingletonPattern.Singleton<TableManager>.Instance.SetVipTable(_data);
        }

        GetEmblemTable();
    }

    void GetEmblemTable()
    {
        Dictionary<string, object> packet = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (packet != null)
        {
            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_EMBLEMLIST, packet, EmblemData, 2);
        }
    }

    void EmblemData(JsonData _data)
    {
        // Emblem and portrait responses count as steps without any success check.
        IncreaseProgress();
        SingletonPattern.Singleton<TableManager>.Instance.SetEmblemData(_data);
        GetPortraitTable();
    }

    void GetPortraitTable()
    {
        Dictionary<string, object> packet = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (packet != null)
        {
            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_PORTRAITLIST, packet, PortraitData, 2);
        }
    }

    void PortraitData(JsonData _data)
    {
        IncreaseProgress();
        SingletonPattern.Singleton<TableManager>.Instance.SetPortraitData(_data);
    
        // The OnFriendSync event that follows enters the lobby through OnFriendListResponse.
        SingletonPattern.Singleton<AccountManager>.Instance.GetFriendList();
    }
    //========================================================================

    void ResetProgress()
    {
        // Called from WaitForData, so every switch between the loading view and the buttons
        // restarts the count.
        loginStep = 0;
        statusText.UpdateProgress(0);
    }

    void IncreaseProgress()
    {
        loginStep++;
        // Multiplying before the integer division keeps precision. Example: 4 steps give 400 / 9 =
        // 44, and 9 steps give 100.
        statusText.UpdateProgress(100 * loginStep / TotalLoginStep);
    }
}
