/*
 * Shows a ranked leaderboard that the player filters by one of four categories and one of four
 * time periods, and pages through by a per-period offset. Each filter or pager handler changes the
 * type, period or offset field and then calls Request. Request posts those values with the session
 * parameters and hands the parsed reply to Response. Response hides the loading popup and, on
 * success, Refresh rebuilds the player's own row, the ranked list, the pager buttons and the date
 * caption from that one reply. OnEnable resets all filter state before its first request, so each
 * opening starts on the daily winnings board.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class LeaderBoardPopup : PopUpCommon
{
    /// <summary>
    /// Leaderboard category. Request maps each value to the type string sent to the server, and EXP
    /// also hides the coin icons in every row.
    /// </summary>
    private enum Type
    {
        WINNINGS,
        TOP_WIN,
        EXP,
        BALANCE
    }

    /// <summary>
    /// Time window of the board. The numeric values double as indices into currentOffsets, so the
    /// order here must match that array's four slots.
    /// </summary>
    private enum Period
    {
        DAILY,
        WEEKLY,
        MONTHLY,
        HALL_OF_FAME
    }

    private Type type;
    private Period period;

    [SerializeField] private Text typeText;
    [SerializeField] private GameObject dropDownPanel;
    [SerializeField] private Text winningsButtonText, topWinButtonText, expButtonText, balanceButtonText;
    [SerializeField] private GameObject myPlacePanel;
    [SerializeField] private GameObject placesContent;
    [SerializeField] private GameObject pagerPanel;
    [SerializeField] private Button nowButton, lastButton;
    [SerializeField] private Text pageText;
    [SerializeField] private Text subPageText;
    [SerializeField] private Button previousButton, nextButton;

    /// <summary>
    /// One paging offset per Period, indexed by (int)period, so each period remembers its own page
    /// while the user switches between them. The Now button selects offset 0 and the Last button
    /// selects offset 1.
    /// </summary>
    private int[] currentOffsets = new int[4];

    /// <summary>
    /// These formats are applied with the current thread culture, while the server dates are parsed
    /// with en-US, so month names follow the device language.
    /// </summary>
    [SerializeField] private string dailyDateFormat = "MMMM d, yyyy";
    [SerializeField] private string weeklyDateFormat = "MMMM yyyy";
    [SerializeField] private string monthlyDateFormat = "yyyy";

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// Reload must run before Request so the request is built from the reset type, period and
    /// offsets rather than from whatever the previous opening left behind.
    /// </summary>
    void OnEnable()
    {
        Reload();
        Request();
    }

    /// <summary>
    /// Puts the popup back to winnings, daily and offset 0 in every period, and syncs the visible
    /// controls to match: the type label copies the winnings button text and the daily toggle is
    /// forced on.
    /// </summary>
    private void Reload()
    {
        type = Type.WINNINGS;
        typeText.GetComponent<Text>().text = winningsButtonText.GetComponent<Text>().text;

        period = Period.DAILY;

        Transform toggleTransform = transform.FindChild("PeriodPanel/DailyToggle");
        Toggle toggle = toggleTransform.GetComponent<Toggle>();

        // Clearing the whole group first keeps another period toggle from staying on beside the
        // daily one.
        toggle.group.SetAllTogglesOff();
        toggle.isOn = true;

        ToggleButton toggleButton = toggleTransform.GetComponent<ToggleButton>();
        if(toggleButton.buttonGroup != null)
        {
            toggleButton.buttonGroup.Reset();
        }

        for (int i = 0; i < currentOffsets.Length; i++)
        {
            currentOffsets[i] = 0;
        }

        if(dropDownPanel)
        {
            dropDownPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the request from the current type, period and that period's offset. Without session
    /// parameters it returns before the loading popup is shown, so nothing needs hiding.
    /// </summary>
    private void Request()
    {
        Dictionary<string, object> _param = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (_param == null)
            return;

        // The "leaderboard" key pairs this call with HideLoadingPopUp in Response, which runs on
        // both success and failure.
        PopupManager.Instance.ShowLoadingPopUp("leaderboard", 0.7f);

        // The initial values repeat the first case and act as the fallback for any value the
        // switch does not list.
        string typeString = "totalWin";
        switch (type)
        {
            case Type.WINNINGS: typeString = "totalWin"; break;
			case Type.TOP_WIN:  typeString = "topWin";   break;
            case Type.EXP:      typeString = "exp";      break;
            case Type.BALANCE:  typeString = "balance";  break;
        }

        string periodString = "daily";
        switch (period)
        {
            case Period.DAILY:       periodString = "daily";   break;
            case Period.WEEKLY:      periodString = "weekly";  break;
            case Period.MONTHLY:     periodString = "monthly"; break;
            // The hall of fame is sent as "total". Its offset is still sent, but UpdatePagerButton
            // hides the pager for this period.
            case Period.HALL_OF_FAME:periodString = "total";   break;
        }

        _param.Add("type", typeString);
        _param.Add("period", periodString);
        // For example, a weekly board where Last was pressed and then next once sends offsetPeriod
        // 2.
        _param.Add("offsetPeriod", currentOffsets[(int)(period)]);

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_LEADER_BOARD_LIST, _param, delegate(JsonData data)
        {
            ResponseUtil response = new ResponseUtil(data);
            if (response.IsSuccess)
            {
                LeaderBoardData result = JsonMapper.ToObject<LeaderBoardData>(response.data.ToJson());
                Response(result);
            }
            else
            {
                // On failure the server message is shown, and Response(null) only closes the
                // loading popup, so the previous list stays on screen.
                PopupManager.Instance.PopupMessage(response.codeMessage);
                Response(null);
            }
        });
    }

    private void Response(LeaderBoardData _result)
    {
        PopupManager.Instance.HideLoadingPopUp("leaderboard");

        if(_result != null)
        {
            Refresh(_result);
        }
    }

    /// <summary>
    /// UpdatePagerButton and UpdatePageText read the period and offset fields as they are when the
    /// reply arrives, not the values that were sent with the request.
    /// </summary>
    private void Refresh(LeaderBoardData _result)
    {
        UpdateMyPlace(_result.myInfo, _result.numDataTotal);
        UpdatePlaces(_result.rankList);
        UpdatePagerButton();
        UpdatePageText(_result.period.start, _result.period.end);
    }

    /// <summary>
    /// The server's rank is zero-based, and -1 means the player has no entry.
    /// </summary>
    private void UpdateMyPlace(MyPlace _myPlace, int _numDataTotal)
    {
        if(myPlacePanel)
        {
            // An unranked player is shown one place below the last entry; for example, 200 entries
            // gives place 201 and 100 %.
            if(_myPlace.rank == -1)
            {
                Text placeText = myPlacePanel.transform.FindChild("PlaceText").GetComponent<Text>();
                placeText.text = (_numDataTotal+1).ToString();

                Text percentageText = myPlacePanel.transform.FindChild("PercentageText").GetComponent<Text>();
                percentageText.text = "100 %";
            }
            else
            {
                Text placeText = myPlacePanel.transform.FindChild("PlaceText").GetComponent<Text>();
                placeText.text = (_myPlace.rank+1).ToString();

                // This is the fraction of players at or above this place. For example, rank 4 of
                // 200 gives 5/200 = 0.025, which P2 renders as 2.50 percent, with the culture
                // setting where the symbol goes.
                float fPercentage = (float)(_myPlace.rank + 1) / (float)(_numDataTotal);

                Text percentageText = myPlacePanel.transform.FindChild("PercentageText").GetComponent<Text>();
                // 포멧팅 문자열에 따른 반올림이 있으므로 따로 건들필요 없음.
                percentageText.text = string.Format("{0:P2}", fPercentage); 
            }

            myPlacePanel.transform.FindChild("CoinPanel/CoinImage").gameObject.SetActive(type != Type.EXP);
            Text coinsText = myPlacePanel.transform.FindChild("CoinPanel/CoinsText").GetComponent<Text>();
            coinsText.text = DisplayTextUtil.InsertComma(_myPlace.value.ToString());

            UserPanel userData = myPlacePanel.gameObject.GetComponent<UserPanel>();
            userData.SetUserInfo(_myPlace);
        }
    }

    /// <summary>
    /// Rebuilds the scrolling list from scratch. The first three entries fill fixed slots in one
    /// top-three panel, and each later entry gets its own row stacked downward. yPos tracks the
    /// running height so the content can be sized to fit.
    /// </summary>
    private void UpdatePlaces(List<Place> _places)
    {
        if(placesContent)
        {
            float yPos = 0.0f;
            float defaultContentHeightInterval = 2.0f;

            // 리스트 리셋
            if(placesContent != null)
                placesContent.transform.localPosition = new Vector2(placesContent.transform.localPosition.x,0.0f);

            // Destroy is deferred until the end of the frame, so removing children inside this
            // loop does not disturb the iteration.
            foreach (Transform child in placesContent.transform)
            {
                Destroy(child.gameObject);
            }

            // 1,2,3등 UI 생성
            GameObject top3PlacesPrefab = UserResourceLoad.PrefabLoad("LeaderBoard/","TopPlacesPanel");
            float top3PlacesHeight = top3PlacesPrefab.GetComponent<RectTransform>().sizeDelta.y;

            var top3 = GameObject.Instantiate(top3PlacesPrefab);
            top3.transform.SetParent(placesContent.transform, false);
            top3.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -yPos);

            yPos += top3PlacesHeight;

            // 4등부터 UI 생성 
            GameObject placesPrefab = UserResourceLoad.PrefabLoad("LeaderBoard/", "placePanel");
            
            float placesPrefabHeight = placesPrefab.GetComponent<RectTransform>().sizeDelta.y;

            // All three slots start hidden, so a list with fewer than three entries shows only the
            // filled ones. An empty list leaves just the bare top panel.
            top3.transform.FindChild("1stPlacePanel").gameObject.SetActive(false);
            top3.transform.FindChild("2ndPlacePanel").gameObject.SetActive(false);
            top3.transform.FindChild("3rdPlacePanel").gameObject.SetActive(false);

            for (int i = 0; i < _places.Count; i++)
            {
                if(i == 0)
                {
                    top3.transform.FindChild("1stPlacePanel").gameObject.SetActive(true);
                    top3.transform.FindChild("1stPlacePanel/CoinPanel/CoinImage").gameObject.SetActive(type != Type.EXP);
                    top3.transform.FindChild("1stPlacePanel/CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(_places[0].value.ToString(),0);

                    UserPanel info = top3.transform.FindChild("1stPlacePanel").GetComponent<UserPanel>();
                    info.SetUserInfo(_places[0]);
                }
                else if(i == 1)
                {
                    top3.transform.FindChild("2ndPlacePanel").gameObject.SetActive(true);
                    top3.transform.FindChild("2ndPlacePanel/CoinPanel/CoinImage").gameObject.SetActive(type != Type.EXP);
                    top3.transform.FindChild("2ndPlacePanel/CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(_places[1].value.ToString(),0);

                    UserPanel info = top3.transform.FindChild("2ndPlacePanel").GetComponent<UserPanel>();
                    info.SetUserInfo(_places[1]);
                }
                else if(i == 2)
                {
                    top3.transform.FindChild("3rdPlacePanel").gameObject.SetActive(true);
                    top3.transform.FindChild("3rdPlacePanel/CoinPanel/CoinImage").gameObject.SetActive(type != Type.EXP);
                    top3.transform.FindChild("3rdPlacePanel/CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(_places[2].value.ToString(),0);

                    UserPanel info = top3.transform.FindChild("3rdPlacePanel").GetComponent<UserPanel>();
                    info.SetUserInfo(_places[2]);
                }
                else
                {
                    // Worked layout with a 300 top panel and 100 rows: entry i=3 adds the 2 gap,
                    // sits at y -302 and leaves yPos at 402. Entry i=4 sits at -404, and yPos ends
                    // at 504, which becomes the content height.
                    yPos += defaultContentHeightInterval;

                    var place = GameObject.Instantiate(placesPrefab);
                    place.transform.SetParent(placesContent.transform, false);
                    place.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -yPos);

                    // The place number is the list index plus one, so the first entry in the reply
                    // is always numbered 1.
                    place.transform.FindChild("PlaceText").GetComponent<Text>().text = (i+1).ToString();
                    place.transform.FindChild("CoinPanel/CoinImage").gameObject.SetActive(type != Type.EXP);
                    place.transform.FindChild("CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(_places[i].value.ToString(),0);

                    UserPanel info = place.GetComponent<UserPanel>();
                    info.SetUserInfo(_places[i]);

                    yPos += placesPrefabHeight;
                }
            }

            RectTransform contentTransform = placesContent.GetComponent<RectTransform>();
            contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, yPos);
        }
    }

    /// <summary>
    /// Reflects the current period's offset in the pager. Now is marked as current at offset 0,
    /// Last at offset 1, and previous is clickable only above 0.
    /// </summary>
    private void UpdatePagerButton()
    {
        if(pagerPanel)
        {
            pagerPanel.SetActive(period != Period.HALL_OF_FAME);
        }

        if(nowButton)
        {
            nowButton.transform.FindChild("OnText").gameObject.SetActive(currentOffsets[(int)(period)] == 0);
            // On the current page the Button component is disabled so a second click does nothing,
            // and SetToggle(true) marks the button as selected.
            nowButton.enabled = currentOffsets[(int)(period)] != 0;
            nowButton.GetComponent<ToggleButton>().SetToggle(!nowButton.enabled);
        }

        if(lastButton)
        {
            lastButton.transform.FindChild("OnText").gameObject.SetActive(currentOffsets[(int)(period)] == 1);
            lastButton.enabled = currentOffsets[(int)(period)] != 1;
            lastButton.GetComponent<ToggleButton>().SetToggle(!lastButton.enabled);
        }

        if(previousButton)
        {
            previousButton.interactable = currentOffsets[(int)(period)] > 0;
        }
    }

    /// <summary>
    /// Writes the date caption from the reply's period bounds, which must be in yyyy-MM-dd form or
    /// ParseExact throws a FormatException. For the hall of fame the caption is left unchanged and
    /// the subtitle stays hidden.
    /// </summary>
    private void UpdatePageText(string _dateFromString, string _dateToString)
    {
        if(pageText)
        {
            if(subPageText)
            {
                subPageText.gameObject.SetActive(false);
            }

            if (period != Period.HALL_OF_FAME)
            {
                CultureInfo culture = new CultureInfo("en-US");
                DateTime dateFrom = DateTime.ParseExact(_dateFromString, "yyyy-MM-dd", culture);
                DateTime dateTo = DateTime.ParseExact(_dateToString, "yyyy-MM-dd", culture);

                switch (period)
                {
                    case Period.DAILY:
                        pageText.GetComponent<Text>().text = dateFrom.ToString(dailyDateFormat);
                        break;

                    case Period.WEEKLY:
                        // With FirstFullWeek and Monday, week 1 starts on the year's first Monday,
                        // and days before it count as the last week of the previous year, such as
                        // 52 or 53.
                        int nowWeek = culture.Calendar.GetWeekOfYear(
                            dateFrom, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);

                        pageText.GetComponent<Text>().text = string.Format("Week {0}, ", nowWeek) + dateFrom.ToString(weeklyDateFormat);

                        if(subPageText)
                        {
                            subPageText.gameObject.SetActive(true);
                            // Only the weekly board shows the subtitle, with the full start-to-end
                            // range in month/day/year form.
                            subPageText.GetComponent<Text>().text = dateFrom.ToString("MM/dd/yyyy") + " - " + dateTo.ToString("MM/dd/yyyy");
                        }
                        break;

                    case Period.MONTHLY:
                        pageText.GetComponent<Text>().text = dateFrom.ToString(monthlyDateFormat);
                        break;
                }
            }
        }
    }

    public void dropDownButtonClicked()
    {
        if(dropDownPanel)
        {
            dropDownPanel.gameObject.SetActive(!dropDownPanel.gameObject.activeSelf);
        }
    }
    
    /// <summary>
    /// Each type handler needs both its own button text and the shared label assigned; otherwise
    /// the click is ignored and no request is sent. Period and offsets are kept, so changing type
    /// stays on the current page.
    /// </summary>
    public void winningsButtonClicked()
    {
        if(winningsButtonText && typeText)
        {
            type = Type.WINNINGS;
            typeText.GetComponent<Text>().text = winningsButtonText.GetComponent<Text>().text;

            if (dropDownPanel)
            {
                dropDownPanel.gameObject.SetActive(false);
            }
            
            Request();
        }
    }

    public void topWinButtonClicked()
    {
        if(topWinButtonText && typeText)
        {
            type = Type.TOP_WIN;
            typeText.GetComponent<Text>().text = topWinButtonText.GetComponent<Text>().text;

            if (dropDownPanel)
            {
                dropDownPanel.gameObject.SetActive(false);
            }
            
            Request();
        }
    }

    public void expButtonClicked()
    {
        if(expButtonText && typeText)
        {
            type = Type.EXP;
            typeText.GetComponent<Text>().text = expButtonText.GetComponent<Text>().text;

            if (dropDownPanel)
            {
                dropDownPanel.gameObject.SetActive(false);
            }

            Request();
        }
    }

    public void balanceButtonClicked()
    {
        if(balanceButtonText && typeText)
        {
            type = Type.BALANCE;
            typeText.GetComponent<Text>().text = balanceButtonText.GetComponent<Text>().text;

            if (dropDownPanel)
            {
                dropDownPanel.gameObject.SetActive(false);
            }

            Request();
        }
    }
    /// <summary>
    /// A toggle group raises the change for the toggle turned off as well as the one turned on, so
    /// acting only on true sends a single request per switch. The chosen period's offset is kept
    /// from its last use.
    /// </summary>
    public void dailyToggleValueChanged(bool _value)
    {
        if(_value)
        {
            period = Period.DAILY;
            Request();
        }
    }

    public void weeklyToggleValueChanged(bool _value)
    {
        if(_value == true)
        {
            period = Period.WEEKLY;
            Request();
        }
    }

    public void monthlyToggleValueChanged(bool _value)
    {
        if (_value == true)
        {
            period = Period.MONTHLY;
            Request();
        }
    }

    public void hallOfFameToggleValueChanged(bool _value)
    {
        if (_value == true)
        {
            period = Period.HALL_OF_FAME;
            Request();
        }
    }

    /// <summary>
    /// Requests only when the offset actually changes, so repeated clicks on the current page send
    /// nothing.
    /// </summary>
    public void NowButtonClicked()
    {
        if(currentOffsets[(int)(period)] != 0)
        {
            currentOffsets[(int)(period)] = 0;
            Request();
        }        
    }

    public void LastButtonClicked()
    {
        if(currentOffsets[(int)(period)] != 1)
        {
            currentOffsets[(int)(period)] = 1;
            Request();
        }
    }

    /// <summary>
    /// Stops at offset 0, the page the Now button selects.
    /// </summary>
    public void previousButtonClicked()
    {
        if(currentOffsets[(int)(period)] > 0)
        {
            currentOffsets[(int)(period)]--;
            Request();
        }
    }

    /// <summary>
    /// Moves one step further from offset 0, and the reply supplies the new date range for the
    /// caption.
    /// </summary>
    public void nextButtonClicked()
    {
        currentOffsets[(int)(period)]++;
        Request();        
    }
}
