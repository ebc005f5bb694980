/*
 * Runs a popup with two tabs. The profile board is filled from AccountManager statistics and VIP
 * grade data. The achievement board is rebuilt from server data and has a type-filter dropdown. On
 * enable the popup hides its body, subscribes Profile to account user-data updates, and starts a
 * request chain: achievement list, then emblem list, then Achievement_Set builds one item per
 * table entry. Filtering and ordering both run through Achievement_Sort, which records the active
 * type so that a later rebuild reapplies it. Claiming a reward posts the item's table id, reports
 * what was granted, and runs the whole refresh chain again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopUp_VIP : PopUpCommon
{
    [SerializeField] private GameObject Board_Profile;
    [SerializeField] private GameObject Board_Achievements;

    [SerializeField] private GameObject Tab_Profile;
    [SerializeField] private GameObject Tab_Achievements;
    [SerializeField] private GameObject PopupBody;

    /// <summary>
    /// Board currently shown; each tab handler hides it before activating its own board, so only
    /// one board is visible at a time.
    /// </summary>
    private GameObject CurBoard = null;

    private GameScene gameScene;

    // profile
    [SerializeField] private Transform profileContent;
    [SerializeField] private UserPanel Profile_User = null;
    [SerializeField] private Text Profile_ExpText = null;
    [SerializeField] private Text Profile_CoinText = null;

    [SerializeField] private Text Profile_TotalSpinCount = null;
    [SerializeField] private Text Profile_TotalWinCount = null;
    [SerializeField] private Text Profile_TotalJackpotWinCount = null;
    [SerializeField] private Text Profile_TotalJackpotWinAmount = null;
    [SerializeField] private Text Profile_MaxBetAmount = null;
    [SerializeField] private Text Profile_TotalBetAmount = null;
    [SerializeField] private Text Profile_BiggestWinAmount = null;
    [SerializeField] private Text Profile_TotalWinCoin = null;
    [SerializeField] private Text Profile_FreeSpinsPlayed = null;
    [SerializeField] private Text Profile_BonusGamesPlayed = null;
    [SerializeField] private Text Profile_SendGifts = null;
    [SerializeField] private Text Profile_ContestFirstCount = null;
    [SerializeField] private Text Profile_DaysPlayed = null;

    [SerializeField] private Text Profile_VaultGrade = null;
    [SerializeField] private Text Profile_VipPoint = null;

    [SerializeField] private Text Profile_CurrentGradeText = null;
    [SerializeField] private Text Profile_NextGradeText = null;

    [SerializeField] private Image Profile_CurrentGradeImage = null;
    [SerializeField] private Image Profile_NextGradeImage = null;

    [SerializeField] private RectTransform Profile_ExpGaugeBar = null;
    /// <summary>
    /// Gauge travel in local units: Profile sets the bar's x position to this width times the VIP
    /// point rate.
    /// </summary>
    [SerializeField] private float Profile_GaugeMaxWidth;

    private float ExpRate = 1f;
    private float VipPointRate = 1f;

    [SerializeField] private Image Profile_GradeTextImage = null;
    [SerializeField] private Image Profile_GradeImage = null;
    [SerializeField] private List<Sprite> GradeTextImages = null;
    [SerializeField] private List<Sprite> GradeImages = null;

    //Achievement
    [SerializeField]
    private RectTransform Achievement_Emblem_Tr = null;

    [SerializeField]
    private GameObject Achievement_Emblem_Prefab = null;

    [SerializeField]
    private float Achievement_Emblem_XLocalpos;

    [SerializeField]
    private float Achievement_Emblem_Dist;

    [SerializeField]
    private RectTransform Achievement_Sort_Board = null;

    [SerializeField]
    private RectTransform Achievement_Sort_Board_Arrow = null;

    [SerializeField]
    private Text Achievement_Placehod_Text = null;

    [SerializeField]
    private GameObject Achievement_Sort_Text_Button_Prefab = null;

    /// <summary>
    /// Achievement_Item_List holds every built item in table order; Achievement_Item_Resort_List
    /// holds only the items visible under the current filter, in display order.
    /// </summary>
    private List<UiAchieveItem> Achievement_Item_List = new List<UiAchieveItem>();
    private List<UiAchieveItem> Achievement_Item_Resort_List = new List<UiAchieveItem>();
    private List<UiButtonWithText> Achievement_Sort_Text_Button_List = new List<UiButtonWithText>();

    /// <summary>
    /// True while the sort dropdown is open; toggled by OnClickSortAchievement and forced false
    /// whenever the board is rebuilt or a type is picked.
    /// </summary>
    private bool Achievement_Sort_Click = false;

    /// <summary>
    /// "GENERAL" means no filter. The value persists across rebuilds so that Achievement_Set can
    /// reapply the last chosen type.
    /// </summary>
    private string Achievement_CurSort_Type = "GENERAL";

    private void OnEnable()
    {
        // The body stays hidden until Profile has filled in the texts, because Profile is the only
        // place that reactivates it.
        PopupBody.SetActive(false);

        SingletonPattern.Singleton<AccountManager>.Instance.OnUserData += Profile;

        gameScene = GameScene.CurrentGameScene;

        if (gameScene != null)
        {
            // Outside active play the cached account values are shown at once; during play the
            // body waits until OnUserData calls Profile.
            if (!gameScene.IsPlaying)
            {
                Profile(null);
            }

            // Each game update re-requests statistics, whose arrival is handled by the Profile
            // subscription above.
            gameScene.OnUpdateGame += Profile_Data_Refresh;
        }
        else
        {
            // Outside a game scene, fresh statistics are requested instead of drawing cached
            // values.
            Profile_Data_Refresh();
        }

        // The achievement list is fetched from the server on every open.
        Achieve_Data_Refresh();

        OnClickProfile();
    }

    private void OnDisable()
    {
        if (gameScene != null)
        {
            gameScene.OnUpdateGame -= Profile_Data_Refresh;
        }

        // The handler is removed only when an AccountManager instance still exists.
        if (SingletonPattern.Singleton<AccountManager>.CurrentInstance != null)
        {
            SingletonPattern.Singleton<AccountManager>.CurrentInstance.OnUserData -= Profile;
        }

        if (profileContent != null)
        {
            // Resets the profile scroll content to y = 0 so the next open starts at the top.
            profileContent.localPosition = new UnityEngine.Vector2(profileContent.localPosition.x, 0f);
        }
    }

    /// <summary>
    /// Coroutine that downloads an image from a URL into dest. An empty source ends it at once, and
    /// dest is enabled only when the download reports no error and returns some bytes.
    /// </summary>
    private IEnumerator LoadTexture(Image dest, string source)
    {
        if (string.IsNullOrEmpty(source))
        {
            yield break;
        }

        WWW www = new WWW(source);
        yield return www;
        if (www.error == null && www.size > 0)
        {
            Texture2D texture = www.texture;
            // The sprite covers the whole texture with a centred pivot, e.g. a 128x64 download
            // gives Rect(0, 0, 128, 64).
            dest.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            dest.enabled = true;
        }
    }

    public override void RecallPopUp()
    {
        base.RecallPopUp();

        // Returning to this popup redraws the profile from the current account values without a
        // new request.
        Profile(null);
    }

    public void OnClickProfile()
    {
        if (CurBoard != null)
            CurBoard.SetActive(false);
        CurBoard = Board_Profile;
        Board_Profile.SetActive(true);
    }

    //profile

    public void Profile(ResponseUtil response)
    {
        // The response argument is not read; every value comes from AccountManager, so callers may
        // pass null.
        Profile_User.SetUserInfo(SingletonPattern.Singleton<AccountManager>.Instance.userInfo);

        ExpRate = DisplayTextUtil.ExpRate(SingletonPattern.Singleton<AccountManager>.Instance.exp, SingletonPattern.Singleton<AccountManager>.Instance.level);
        VipPointRate = DisplayTextUtil.VipRate(SingletonPattern.Singleton<AccountManager>.Instance.vipPoint, SingletonPattern.Singleton<AccountManager>.Instance.vipGrade);

        // The percentage shown comes from the VIP point rate and is truncated, not rounded: a rate
        // of 0.756 gives "75%".
        Profile_ExpText.text = ((int)(VipPointRate * 100f)).ToString() + "%";

        Profile_TotalSpinCount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.totalSpinCount.ToString());
        Profile_TotalWinCount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.totalWinCount.ToString());
        Profile_TotalJackpotWinCount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.totalJackpotCount.ToString());
        Profile_TotalJackpotWinAmount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.totalJackpotCoin.ToString());
        Profile_MaxBetAmount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.maxBettingCoin.ToString());
        Profile_TotalBetAmount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.totalBettingCoin.ToString());
        Profile_BiggestWinAmount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.maxWinCoin.ToString());
        Profile_TotalWinCoin.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.totalWinCoin.ToString());
        Profile_FreeSpinsPlayed.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.freeGameCount.ToString());
        Profile_BonusGamesPlayed.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.bonusGameCount.ToString());
        Profile_SendGifts.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.sendgifts.ToString());
        Profile_ContestFirstCount.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.contestFirstCount.ToString());
        Profile_DaysPlayed.text = DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.attendance.ToString());
        // Moves the gauge rather than resizing it: with Profile_GaugeMaxWidth 400 and a rate of
        // 0.25, the bar's x becomes 100 and its y is kept.
        Profile_ExpGaugeBar.anchoredPosition = new Vector2(Profile_GaugeMaxWidth * VipPointRate, Profile_ExpGaugeBar.anchoredPosition.y);
        Profile_VipPoint.text = SingletonPattern.Singleton<AccountManager>.Instance.vipPoint.ToString();

        GetGradeTextImage(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade, Profile_GradeTextImage);
        GetGradeImage(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade, Profile_GradeImage);
        // Unlike GetGradeImage, this indexes GradeImages without a range check, so vipGrade must
        // be a valid index into the list.
        Profile_CurrentGradeImage.sprite = GradeImages[SingletonPattern.Singleton<AccountManager>.Instance.vipGrade];
        Profile_CurrentGradeText.text = DisplayTextUtil.GetGradeText(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade);

        // If the table has no entry for the next grade, the player is at the top grade and the
        // next-grade image and text are cleared.
        if (SingletonPattern.Singleton<TableManager>.Instance.VipDic.ContainsKey(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade + 1))
        {
            // Whenever VipDic contains grade + 1, GradeImages must also contain that index.
            Profile_NextGradeImage.sprite = GradeImages[SingletonPattern.Singleton<AccountManager>.Instance.vipGrade + 1];
            Profile_NextGradeText.text = DisplayTextUtil.GetGradeText(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade + 1);
        }
        else
        {
            Profile_NextGradeImage.sprite = null;
            Profile_NextGradeText.text = string.Empty;
        }

        PopupBody.SetActive(true);
    }

    private void GetGradeTextImage(int _grade, Image _image)
    {
        // Grades beyond the sprite list leave the image's previous sprite in place.
        if (_grade < GradeTextImages.Count)
        {
            _image.sprite = GradeTextImages[_grade];

            PopUpImagepixcelPerfect(_image);
        }
    }

    private void GetGradeImage(int _grade, Image _image)
    {
        if (_grade < GradeImages.Count)
        {
            _image.sprite = GradeImages[_grade];
        }
    }

    private string GetNextGradeText(int _grade)
    {
        return " ";
    }

    public void OnClickProfileEmblem()
    {
        PopupManager.Instance.PopupShow("Pop_Profile");
    }

    public void OnClickProfileBenefit()
    {
        PopupManager.Instance.PopupShow("Pop_Benefit");
    }

    private void Profile_Data_Refresh()
    {
        // Asks only for the "statistic" section of the user data.
        SingletonPattern.Singleton<AccountManager>.Instance.GetUserData(new List<string>() { "statistic" });
    }

    public void Achievements()
    {
        if (CurBoard != null)
            CurBoard.SetActive(false);
        CurBoard = Board_Achievements;
        Board_Achievements.SetActive(true);
    }

    private void Achievement_Set()
    {
        // Rebuilding always closes the sort dropdown first.
        Achievement_Sort_Click = false;
        Achievement_Sort_Show(Achievement_Sort_Click);

        Achievement_Item_List.Clear();
        Achievement_Item_Resort_List.Clear();

        // Destroy takes effect at the end of the frame, but the new items are positioned
        // independently of the old ones, so they do not conflict.
        foreach (Transform child in Achievement_Emblem_Tr)
        {
            Destroy(child.gameObject);
        }

        List<int> _tableId_List = new List<int>(SingletonPattern.Singleton<TableManager>.Instance.AchieveDic.Keys);
        int _size = _tableId_List.Count;
        int _curpos = 0;

        for (int i = 0; i < _size; i++)
        {
            Table.Achievement.Table _table = SingletonPattern.Singleton<TableManager>.Instance.AchieveDic[_tableId_List[i]];

            GameObject _achieve_item_prefab = Instantiate(Achievement_Emblem_Prefab);
            _achieve_item_prefab.transform.SetParent(Achievement_Emblem_Tr, false);
            // Items are stacked downward one Achievement_Emblem_Dist apart: with a spacing of 120
            // the first three sit at y 0, -120 and -240.
            _achieve_item_prefab.GetComponent<RectTransform>().localPosition = new Vector2(Achievement_Emblem_XLocalpos, -Achievement_Emblem_Dist * _curpos);

            UiAchieveItem _achiev_info_item = _achieve_item_prefab.GetComponent<UiAchieveItem>();
            // Each item calls back with its table id when its reward button is used; see
            // Achieve_Reward_Recv.
            _achiev_info_item.Achieve_Reward_Click_Delegate = Achieve_Reward_Recv;
            _achiev_info_item.SetAchieveInfo(_table);

            Achievement_Item_List.Add(_achiev_info_item);
            Achievement_Item_Resort_List.Add(_achiev_info_item);

            _curpos++;
        }

        // The content height is first set for all items; Achievement_Sort then shrinks it to the
        // filtered count and reorders.
        Achieve_Board_ReSize(_curpos);
        Achievement_Sort(Achievement_CurSort_Type);
    }

    private void Achievement_Sort_Show(bool _isshow)
    {
        if (_isshow)
        {
            Achievement_Sort_Board.gameObject.SetActive(true);
            float _button_height = Achievement_Sort_Text_Button_Prefab.GetComponent<RectTransform>().sizeDelta.y;
            // One row for the header plus one per achievement type: with 3 types and 50-unit
            // buttons, the board becomes 200 high.
            Achievement_Sort_Board.sizeDelta = new Vector2(Achievement_Sort_Board.sizeDelta.x, (SingletonPattern.Singleton<TableManager>.Instance.AchieveType.Count + 1) * (_button_height));
            // Flipping y turns the arrow to point the other way while the dropdown is open.
            Achievement_Sort_Board_Arrow.localScale = new Vector2(1f, -1f);

            // Buttons are created only on the first open and are reused afterwards; each sits one
            // button height lower, starting below the header row.
            if (Achievement_Sort_Board.childCount == 0)
            {
                List<string> _type_key_list = new List<string>(SingletonPattern.Singleton<TableManager>.Instance.AchieveType.Keys);
                int _size = _type_key_list.Count;
                for (int i = 0; i < _size; i++)
                {
                    GameObject _sort_button = Instantiate(Achievement_Sort_Text_Button_Prefab);
                    _sort_button.transform.SetParent(Achievement_Sort_Board, false);
                    _sort_button.GetComponent<RectTransform>().localPosition = new Vector3(0f, -_button_height * (i + 1));

                    UiButtonWithText _sort_button_with_text = _sort_button.GetComponent<UiButtonWithText>();
                    _sort_button_with_text.SetButtonText(_type_key_list[i]);
                    _sort_button_with_text.ButtonWithText_CallBack = OnCallBackSelectSortType;

                    Achievement_Sort_Text_Button_List.Add(_sort_button_with_text);
                }
            }
            else
            {
                List<string> _type_key_list = new List<string>(SingletonPattern.Singleton<TableManager>.Instance.AchieveType.Keys);
                for (int i = 0; i < Achievement_Sort_Text_Button_List.Count; i++)
                {
                    // The list should never show the active choice. When the filter is "GENERAL",
                    // labels are reset to the type keys in key order. Otherwise, any button
                    // carrying the active type's label is renamed "GENERAL". This assumes there
                    // are no more buttons than type keys.
                    if (Achievement_Placehod_Text.text == "GENERAL")
                    {
                        Achievement_Sort_Text_Button_List[i].SetButtonText(_type_key_list[i]);
                    }
                    else if (Achievement_Sort_Text_Button_List[i].GetButtonWithText_Text() == Achievement_Placehod_Text.text)
                    {
                        Achievement_Sort_Text_Button_List[i].SetButtonText("GENERAL");
                    }
                }
            }
        }
        else
        {
            Achievement_Sort_Board.sizeDelta = new Vector2(Achievement_Sort_Board.sizeDelta.x, 0);
            Achievement_Sort_Board_Arrow.localScale = new Vector2(1f, 1f);
            Achievement_Sort_Board.gameObject.SetActive(false);
        }
    }

    public void OnClickSortAchievement()
    {
        // XOR with true flips the open state on each click.
        Achievement_Sort_Click ^= true;
        Achievement_Sort_Show(Achievement_Sort_Click);
    }

    public void OnCallBackSelectSortType(string _type, UiButtonWithText _btText)
    {
        Achievement_Sort_Click = false;
        Achievement_Sort_Show(Achievement_Sort_Click);

        // The clicked button takes the previous selection's label before the placeholder changes.
        // For example, with "GENERAL" active and buttons A, B, C, picking B leaves the buttons as
        // A, GENERAL, C and the placeholder as B.
        _btText.SetButtonText(Achievement_Placehod_Text.text);

        Achievement_Sort(_type);
    }

    private void Achievement_Sort(string _type)
    {
        int _count = 0;

        Achievement_Item_Resort_List.Clear();
        Achievement_Placehod_Text.text = _type;

        // "GENERAL" shows every item; any other value shows only items whose type equals it
        // exactly and deactivates the rest.
        if (_type == "GENERAL")
        {
            for (int i = 0; i < Achievement_Item_List.Count; i++)
            {
                Achievement_Item_List[i].gameObject.SetActive(true);
                Achievement_Item_Resort_List.Add(Achievement_Item_List[i]);
            }

            _count = Achievement_Item_List.Count;
        }
        else
        {
            for (int i = 0; i < Achievement_Item_List.Count; i++)
            {
                if (Achievement_Item_List[i].GetAchieveType() != _type)
                {
                    Achievement_Item_List[i].gameObject.SetActive(false);
                }
                else
                {
                    Achievement_Item_List[i].gameObject.SetActive(true);
                    Achievement_Item_Resort_List.Add(Achievement_Item_List[i]);
                    _count++;
                }
            }
        }

        // Only visible items count toward the height and take a place in the reorder, so the list
        // packs without gaps.
        Achieve_Board_ReSize(_count);
        Achieve_Item_Resort();

        Achievement_CurSort_Type = _type;
    }

    private void Achieve_Board_ReSize(int _count)
    {
        Achievement_Emblem_Tr.sizeDelta = new Vector2(Achievement_Emblem_Tr.sizeDelta.x, _count * Achievement_Emblem_Dist);
        // Also moves the content back to its origin, which scrolls the list back to the start
        // after each filter change.
        Achievement_Emblem_Tr.localPosition = Vector2.zero;
    }

    private void Achieve_Item_Resort()
    {
        // Order: unclaimed items before claimed ones; then completed before incomplete; then
        // higher progress first; then lower Achieve_ID first. For example, A (claimed), B
        // (completed, unclaimed), C (progress 5) and D (progress 8) come out as B, D, C, A.
        Achievement_Item_Resort_List.Sort((UiAchieveItem a, UiAchieveItem b) =>
        {
            if (a.Achieve_Recved != b.Achieve_Recved)
            {
                if (a.Achieve_Recved)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (a.Achieve_Completed != b.Achieve_Completed)
                {
                    if (a.Achieve_Completed)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (b.Achieve_Progress != a.Achieve_Progress)
                    {
                        return b.Achieve_Progress - a.Achieve_Progress;
                    }
                    else
                    {
                        return a.Achieve_ID - b.Achieve_ID;
                    }
                }
            }
        });

        // Positions are reassigned from the sorted order using the same spacing as
        // Achievement_Set.
        for (int i = 0; i < Achievement_Item_Resort_List.Count; i++)
        {
            Achievement_Item_Resort_List[i].GetComponent<RectTransform>().localPosition = new Vector2(Achievement_Emblem_XLocalpos, -Achievement_Emblem_Dist * i);
        }
    }

    private void Achieve_Reward_Recv(int _tid)
    {
        Dictionary<string, object> parameters = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (parameters == null) return;

        // The "achievereward" loading key is hidden again in Achieve_Reward_Recv_Result, whatever
        // the outcome.
        PopupManager.Instance.ShowLoadingPopUp("achievereward");
        parameters.Add("tableId", _tid);
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_ARCHIEVEMENT_RECV,
                                                               parameters,
                                                               Achieve_Reward_Recv_Result
                                                               );
    }

    private void Achieve_Reward_Recv_Result(LitJson.JsonData _result)
    {
        ResponseUtil _achieve_recv_res = new ResponseUtil(_result);
        // Rewards are applied and reported only when the code is SUCCESS; otherwise the list is
        // simply refreshed.
        if (_achieve_recv_res.code == WWWResult.SUCCESS)
        {
            LitJson.JsonData temp = _achieve_recv_res.data;

            LitJson.JsonData _rewards_json = temp["rewards"];

            // The message grows one piece per reward. An emblem adds " an emblem." on the same
            // line, with no value. VIP points add a new line with the comma-formatted value and "
            // VIP points.". Any other type adds the value and the type plus "s.", so a "coin"
            // reward reads "... coins.".
            string _get_text = "You've got";

            List<Reward> _reward_list = LitJson.JsonMapper.ToObject<List<Reward>>(_rewards_json.ToJson());
            foreach (Reward _reward in _reward_list)
            {
                SingletonPattern.Singleton<AccountManager>.Instance.AddReward(_reward.type, _reward.value);

                if (_reward.type.Equals("emblem"))
                {
                    _get_text = _get_text + " an " + _reward.type + ".";
                }
                else if (_reward.type.Equals("vipPoint"))
                {
                    _get_text = _get_text + "\n" + DisplayTextUtil.InsertComma(_reward.value.ToString()) + " VIP points.";
                }
                else
                {
                    _get_text = _get_text + "\n" + DisplayTextUtil.InsertComma(_reward.value.ToString()) + " " + _reward.type + "s.";
                }
            }

            PopupManager.Instance.PopupMessage(_get_text);
        }

        // Runs on success and failure alike, so the claimed state and ordering are always reloaded
        // from the server.
        Achieve_Data_Refresh();
        PopupManager.Instance.HideLoadingPopUp("achievereward");
    }

    private void Achieve_Data_Refresh()
    {
        Dictionary<string, object> parameters = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (parameters == null) return;

        // The "achievelist" loading key stays up across both requests and is hidden only in
        // Achieve_Emblem_Recv_Result.
        PopupManager.Instance.ShowLoadingPopUp("achievelist");
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_ARCHIEVEMENT,
                                                               parameters,
                                                               Achieve_Data_Refresh_Result
                                                               );
    }

    private void Achieve_Data_Refresh_Result(LitJson.JsonData _data)
    {
        ResponseUtil response = new ResponseUtil(_data);
        // On failure the achievement table keeps its previous contents, and the emblem request
        // still follows.
        if (response.IsSuccess)
        {
            SingletonPattern.Singleton<TableManager>.Instance.SetAchieveTable(response.data);
        }

        Dictionary<string, object> parameters = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (parameters == null) return;

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_EMBLEMLIST,
                                                               parameters,
                                                               Achieve_Emblem_Recv_Result
                                                               );
    }

    private void Achieve_Emblem_Recv_Result(LitJson.JsonData _data)
    {
        SingletonPattern.Singleton<TableManager>.Instance.SetEmblemData(_data);
        // The items are rebuilt only after both the achievement table and the emblem data have
        // been updated.
        Achievement_Set();
        PopupManager.Instance.HideLoadingPopUp("achievelist");
    }
}
