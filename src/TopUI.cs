/*
 * Runs the top bar of a game or lobby screen: credit display, level and experience gauge, vault
 * animations, lobby/logout navigation, and a drop-down menu of popups. Start scales the bar for
 * the screen, shows the account credit, and subscribes to the account manager's credit events;
 * OnDestroy removes those subscriptions. Credit changes arrive as deltas added to the cached
 * userCredit, unless an external delegate takes them. UpdateLevelExp starts a per-frame animation
 * in Update that moves the cached experience toward the account value and repositions the gauge
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Table.Vault;

public class TopUI : UiResolutionSizeCheck
{
    /// <summary>
    /// Number of frames the experience gap is divided into when animating the gauge.
    /// </summary>
    const int EXP_GAGE_ANI_STEP = 15;

    [SerializeField]
    private RectTransform TopUiBodyTr;

    [SerializeField]
    private UiTopRightButtonsSort TopUiRightGrid; //버튼그리드.
    [SerializeField]
    private GameObject VipBt; //vip
    [SerializeField]
    private Button LobbyBt; //로비

    public Text creditLabel;
    public Text levelLabel;
    public Image expGauge;

    private int userLevel;
    private long userExp;
    private long userExpBase;
    private decimal userExpMax = 1;

    private bool isExpGageAni = false;
    private long expGageAniValue = 0;

    private long userCredit;

    [SerializeField]
    GameObject leftWing;

    [SerializeField]
    GameObject rightWing;

    [SerializeField]
    RectTransform[] basePivotObjects;

    /// <summary>
    /// When set, credit deltas go to this delegate instead of updating the label here.
    /// </summary>
    public System.Action<long> UserCreditDelegate { set; private get; }

    [SerializeField]
    private float ResolutionWorkRate = 1.28f;
    private float resolution_rate = 1.0f;

    [SerializeField]
    private float WebCanvasScale = 0.73f;
    
    [SerializeField]
    private Animator vaultCoinAni;

    //경험치 바.
    [SerializeField]
    RectTransform ExpGauge_Mask_Cover;
    [SerializeField]
    RectTransform ExpGauge_Tr;

    /// <summary>
    /// 경험치바 좌표 0~1
    /// </summary>
    /// <param name="_rate"></param>
    void ExpGauge_Set(float _rate)
    {
        // The gauge is slid along the mask's width: a 200-wide mask at rate 0.25 puts the gauge at
        // x = 50.
        var x = ExpGauge_Mask_Cover.rect.width * _rate;

        ExpGauge_Tr.anchoredPosition = new Vector2(x, ExpGauge_Tr.anchoredPosition.y);
        exp_rate = _rate;
    }

    float exp_rate;
    void ExpGauge_Refresh()
    {
        // Reapplies the stored rate so the gauge is repositioned against the mask's current width
        // after a layout change.
        ExpGauge_Set(exp_rate);
    }

    [SerializeField]
    GameObject lobbyButtonPanel;

    [SerializeField]
    RectTransform vipButtonPanel;
    [SerializeField]
    RectTransform levelExpPanel;
    //벡, vip, 경험치바 이동
    public void SetBackButtonVisible(bool visible)
    {
        lobbyButtonPanel.SetActive(visible);
        if (visible)
        {
            //백버튼, VIP 케릭터 LVL
            vipButtonPanel.anchoredPosition = new Vector2(116f, vipButtonPanel.anchoredPosition.y);

            //백버튼, 케릭터 LVL
            levelExpPanel.anchoredPosition = new Vector2(222f, levelExpPanel.anchoredPosition.y);
            // With the back button visible, the level panel moves right and narrows from 180 to
            // 129.
            levelExpPanel.sizeDelta = new Vector2(129f, levelExpPanel.sizeDelta.y);
        }
        else
        {
            //Back버튼 숨길 때
            vipButtonPanel.anchoredPosition = new Vector2(0f, vipButtonPanel.anchoredPosition.y);

            //Back버튼 숨길 때
            levelExpPanel.anchoredPosition = new Vector2(114f, levelExpPanel.anchoredPosition.y);
            levelExpPanel.sizeDelta = new Vector2(180f, levelExpPanel.sizeDelta.y);
        }
        // Run after resizing the level panel so the gauge uses the new layout.
        ExpGauge_Refresh();
    }

    // Use this for initialization
    void Start()
    {
        //리사이즈 체크.
        resolution_rate = Resolution_Tr_Rate(ResolutionWorkRate);
        // The screen rate selects between the base class's size-change and rate-change scaling for
        // the body transform.
        if (resolution_rate >= 1.0f)
        {
            Resolution_Change_Tr_Size(ResolutionWorkRate, TopUiBodyTr);
        }
        else
        {
            Resolution_Change_Rate(ResolutionWorkRate, TopUiBodyTr);
        }

        UpdateCredit(AccountManager.Instance.credit);
        // Subscribes only after the initial UpdateCredit, so deltas are applied to a known
        // starting credit.
        AccountManager.Instance.CreditUpdateListener += OnCreditValueChanged;
        AccountManager.Instance.CreditResetListener += OnCreditValueReset;

        InitLevelExp();
    }

    private void OnDestroy()
    {
        // CurrentInstance is checked for null so that, during teardown, unsubscribing happens only
        // when a manager exists.
        if (AccountManager.CurrentInstance != null)
        {
            AccountManager.CurrentInstance.CreditUpdateListener -= OnCreditValueChanged;
            AccountManager.CurrentInstance.CreditResetListener -= OnCreditValueReset;
        }
    }

    public void OnLobbyButton()
    {
        SceneLoader.Instance.LoadScene("Lobby");
        AccountManager.Instance.ExitGame();
    }

    void CallBackToLobby(LitJson.JsonData _data)
    {
        // Hides the loading popup before leaving, then follows the same path as OnLobbyButton.
        PopupManager.Instance.HideLoadingPopUp();

        SceneLoader.Instance.LoadScene("Lobby");
        AccountManager.Instance.ExitGame();
    }


    public void VaultSaveAni()
    {
        VaultInfo vaultInfo = TableManager.Instance.VaultTable.getVaultInfo("upgrade", AccountManager.Instance.vaultGrade);

        if (vaultInfo != null)
        {
            long vualtCoins = AccountManager.Instance.vaultCoins;

            // A full vault plays the shake in VaultFullAni instead of opening; if no vault info is
            // found for the grade, it just opens.
            if (vualtCoins >= vaultInfo.coinLimit)
            {
                VaultFullAni();
                return;
            }
        }

        // Layer -1 with normalized time 0 restarts the Open state from its beginning even if it
        // was already playing.
        vaultCoinAni.Play("Open", -1, 0);
    }

    public void VaultCloseAni()
    {
        vaultCoinAni.Play("Close");
    }

    public void VaultFullAni()
    {
        // Shakes the vault icon 10 degrees around Z for 1 second, with vibrato 10 and elasticity
        // 1.
        vaultCoinAni.gameObject.transform.DOPunchRotation(new Vector3(0f, 0f, 10f), 1f, 10, 1f);
    }



    /// <summary>
    /// 정식 로그아웃
    /// </summary>
    public void OnLogoutButton()
    {
        // The handler is attached just before the request and removes itself on the response, so
        // repeated clicks never stack handlers once each response arrives.
        AccountManager.Instance.OnLogout += OnLogoutResponse;
        AccountManager.Instance.Logout( );
    }

    void OnLogoutResponse(ResponseUtil response)
    {
        AccountManager.Instance.OnLogout -= OnLogoutResponse;

        if (response.IsSuccess)
        {
            SceneManager.LoadScene("Login");
        }
    }

    public void OnCreditChargeButton()
    {
        PopupCashShop();
    }

    public void PopupCashShop()
    {
        PopupManager.Instance.PopupShow("Pop_CashShop");
    }

    public void UpdateCredit(long _count)
    {
        // The cached value is the base that OnCreditValueChanged adds deltas to.
        userCredit = _count;
        creditLabel.text = DisplayTextUtil.InsertComma(_count.ToString(), -1);
    }


    void OnCreditValueReset(long _credit)
    {
        UpdateCredit(_credit);
    }

    void OnCreditValueChanged(long _variation)
    {
        if (UserCreditDelegate != null)
        {
            UserCreditDelegate(_variation);
        }
        else
        {
            // Applies the delta to the cached total: 1000 plus 250 shows 1250 and stores it.
            UpdateCredit(userCredit + _variation);
        }
    }

    void InitLevelExp()
    {
        var level = AccountManager.Instance.level;
        var exp = AccountManager.Instance.exp;

        userLevel = level;
        levelLabel.text = "Level " + userLevel;

        userExp = exp;
        // Base and max for the level are read from the level table, though the gauge rate itself
        // comes from DisplayTextUtil.ExpRate.
        userExpBase = TableManager.Instance.levelTable.ExpMin(userLevel);
        userExpMax = TableManager.Instance.levelTable.ExpMax(userLevel);

        float gageRate = GetExpGaugeRate();
        ExpGauge_Set(gageRate);
    }

    public void Update()
    {
        if (isExpGageAni)
        {
            // Steps the displayed experience by the fixed per-frame amount; once it reaches or
            // passes the account value, it snaps to that value and the animation stops.
            userExp += expGageAniValue;
            long exp = AccountManager.Instance.exp;

            if (exp <= userExp)
            {
                userExp = exp;
                isExpGageAni = false;
                expGageAniValue = 0;
            }

            float gageRate = GetExpGaugeRate();
            ExpGauge_Set(gageRate);
        }
    }

    public void UpdateLevelExp(SpinResult_Level levelUpInfo)
    {
        var level = AccountManager.Instance.level;
        var exp = AccountManager.Instance.exp;

        // The gap is split into 15 steps; a 300 gap moves 20 per frame. Gaps under 15 move at
        // least 1 per frame.
        expGageAniValue = (exp - userExp) / EXP_GAGE_ANI_STEP;
        // A negative gap gives a negative step, and the first frame's check then snaps straight to
        // the lower account value.
        if (expGageAniValue == 0) expGageAniValue = 1;
        isExpGageAni = true;

        // Only a rise in level shows the level-up popup, with the table's level info and the spin
        // result; the label and range then move to the new level.
        if (userLevel < level)
        {
            var levelInfo = TableManager.Instance.levelTable.GetLevelInfo(level);

            List<object> parameters = new List<object>() {
                levelInfo,
                levelUpInfo
            };
            PopupManager.Instance.PopupShow("Pop_LevelUp", false, parameters, 0.6f);

            userLevel = level;
            levelLabel.text = "Level " + userLevel;

            userExpBase = TableManager.Instance.levelTable.ExpMin(userLevel);
            userExpMax = TableManager.Instance.levelTable.ExpMax(userLevel);
        }
    }

    float GetExpGaugeRate()
    {
        return DisplayTextUtil.ExpRate(userExp, userLevel);
    }

    public bool exitEnable
    {
        get
        {
            // Mirrors the lobby button's interactable state, so setting it enables or blocks
            // leaving through that button.
            return LobbyBt.interactable;
        }
        set
        {
            LobbyBt.interactable = value;
        }
    }

    public void OnVipShowButton()
    {
        PopupManager.Instance.PopupShow("Pop_VIP");
    }

    public void OnVaultShowButton()
    {
        PopupManager.Instance.PopupShow("Pop_Vault");
    }

    //토글버튼 변수
    bool IsMenuOn = false;

    [SerializeField]
    List<Transform> MenuButtonLists;
    [SerializeField]
    List<Transform> MenuButtonLineLists;

    [SerializeField]

    GameObject AllCoverBT;

    public void OnAllCoverButton()
    {
        OnMenuHideButton();
    }

    //메뉴토글
    [SerializeField]
    RectTransform TopUiMenuGrid;

    public void OnMenuShowButton()
    {
        // Toggles state, so a second press closes the menu through OnMenuHideButton.
        IsMenuOn = !IsMenuOn;

        if (IsMenuOn)
        {
            //On이면.

            int onButtonCount = 0;

            for (var i = 0; i < MenuButtonLists.Count; i++)
            {
                // The first two menu entries are never activated here; OnMenuHideButton still
                // hides them.
                if (i == 0 || i == 1)
                {
                    continue; //코우링 메뉴는 계산 빼고. 에니 없으니까//
                }

                MenuButtonLists[i].gameObject.SetActive(true);

                if (i != (MenuButtonLists.Count - 1))
                {//라인은 1개 적으니.
                    MenuButtonLineLists[i - 2].gameObject.SetActive(true);
                }

                onButtonCount++;
            }

            AllCoverBT.SetActive(true);
            TopUiMenuGrid.gameObject.SetActive(true);
            // Height is 105 for the first shown button plus 56 for each extra one: three buttons
            // give 105 + 112 = 217.
            TopUiMenuGrid.sizeDelta = new Vector2(TopUiMenuGrid.sizeDelta.x, 105f + 56f * ((float)onButtonCount - 1f));
        }
        else
        {
            OnMenuHideButton();
        }
    }

    public void OnMenuHideButton()
    {
        //버튼 컨테이너 종료.
        for (var i = 0; i < MenuButtonLists.Count; i++)
        {
            // Hides every entry and line, including ones the show path skipped, and resets the
            // toggle so the next press opens the menu.
            MenuButtonLists[i].gameObject.SetActive(false);
        }

        for (var i = 0; i < MenuButtonLineLists.Count; i++)
        {
            MenuButtonLineLists[i].gameObject.SetActive(false);
        }

        IsMenuOn = false;
        AllCoverBT.SetActive(false);
        TopUiMenuGrid.gameObject.SetActive(false);
    }

    //풀스크린 열기.
    public void OnMenuFullScreenButton()
    {
        // Unlike the other menu actions, this one leaves the menu open.
        Screen.fullScreen = true;
    }

    //풀스크린 끄기.
    public void OnMenuNormalScreenButton()
    {
        Screen.fullScreen = false;
        OnMenuHideButton();
    }

    public void OnMenuBeSocialButton()
    {
        PopupManager.Instance.PopupShow("Pop_ComingSoon");
    }

    public void OnMenuSettingsButton()
    {
        PopupManager.Instance.PopupShow("Pop_Setting");
        OnMenuHideButton();
    }

    public void OnMenuContactUsButton()
    {
        PopupManager.Instance.PopupShow("Pop_ContactUs");
        OnMenuHideButton();
    }



    public void OnMenuDailyMissionButton()
    {
        List<object> parameters = new List<object>()
        {
            0, // 시작할 때 누구 탭을 열건지
        };

        PopupManager.Instance.PopupShow("Pop_DailyMission", false, parameters);
        OnMenuHideButton();
    }
}
