/*
 * Shows one lottery day at a time, picked by how many days ago it was drawn, where 0 is today and
 * 1 the newest finished draw. Each day's Lottery is cached in a dictionary, so RereshLottery
 * either renders from the cache or asks DailyMissionManager for it and waits for ResponseLottery.
 * ResponseLottery is subscribed in OnEnable, files the reply under currentDaysAgo and renders it.
 * For today, a coroutine counts down to the draw, and ten seconds after the draw it clears the
 * cache and reloads today. The prize rows and ticket strip are rebuilt by instantiating prefabs at
 * computed offsets and resizing their content rect.
 */
using DailyMission;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyLotteryPanel : MonoBehaviour
{
    [SerializeField]
    private NumberSynchronizing todayPrizePoolText;
    [SerializeField]
    private Text leftTimeText;
    [SerializeField]
    private GameObject todayImage;
    [SerializeField]
    private GameObject newestImage;
    [SerializeField]
    private Text drawDayText;
    [SerializeField]
    private Text drawYearText;
    [SerializeField]
    private Text prizePoolText;
    [SerializeField]
    private GameObject prevDateButton;
    [SerializeField]
    private GameObject nextDateButton;
    [SerializeField]
    private GameObject playersContent;
    [SerializeField]
    private GameObject myTicketsPanel;
    [SerializeField]
    private Text myTicketsCountText;
    [SerializeField]
    private GameObject myTicketsContent;

    /// <summary>
    /// Day offset on screen: 0 renders as today with a live countdown, 1 as the newest draw, and
    /// larger values show the year.
    /// </summary>
    private int currentDaysAgo = 0;
    /// <summary>
    /// Day count reported by the server; the next-date button stays usable while currentDaysAgo is
    /// below validDays - 1.
    /// </summary>
    private int validDays = 0;
    private bool myTicketsPanelExpanded = false;
    /// <summary>
    /// Cache of fetched lotteries keyed by days ago; ResetLottery empties it.
    /// </summary>
    private Dictionary<int, DailyMission.Lottery> lotteries = new Dictionary<int, DailyMission.Lottery>();
    /// <summary>
    /// Today's prize rows keyed by prize index, reused across prize-pool updates; UpdatePlayers
    /// clears it because it destroys those rows.
    /// </summary>
    private Dictionary<int, LotteryPlayer> todayWinners = new Dictionary<int, LotteryPlayer>();

    /// <summary>
    /// UTC draw time of today's lottery, read by CheckLotteryTime.
    /// </summary>
    private DateTime expiredTime;
    /// <summary>
    /// Handle of the running countdown, kept so a new render of today can stop the old one first.
    /// </summary>
    Coroutine expriedTimeChecker = null;

    private void OnEnable()
    {
        SingletonPattern.Singleton<DailyMissionManager>.Instance.OnLotteryDetail += ResponseLottery;
        SingletonPattern.Singleton<DailyMissionManager>.Instance.OnLotteryPrizePool += UpdateTodayPrizePool;
        // Re-renders the last viewed day; a cached day shows without a request.
        RereshLottery(currentDaysAgo);
    }
    private void OnDisable()
    {
        // Dropping the handle means the next render of today starts a countdown without calling
        // StopCoroutine on this one.
        expriedTimeChecker = null;
        if (SingletonPattern.Singleton<DailyMissionManager>.CurrentInstance != null)
        {
            SingletonPattern.Singleton<DailyMissionManager>.Instance.OnLotteryDetail -= ResponseLottery;
            SingletonPattern.Singleton<DailyMissionManager>.Instance.OnLotteryPrizePool -= UpdateTodayPrizePool;

        }
    }

    /// <summary>
    /// Run after today's draw has closed: every day is fetched again instead of being shown from
    /// the cache, starting with today.
    /// </summary>
    private void ResetLottery()
    {
        lotteries.Clear();
        todayWinners.Clear();
        RereshLottery(0);
    }
    private void RereshLottery(int _daysAgo)
    {
        // Set before the request because ResponseLottery files the reply under currentDaysAgo.
        currentDaysAgo = _daysAgo;
        DailyMission.Lottery lottery;
        if (lotteries.TryGetValue(_daysAgo, out lottery))
        {
            UpdateLottery(_daysAgo, lottery);
        }
        else
        {
            RequestLottery(_daysAgo);
        }
    }
    private void RequestLottery(int _daysAgo)
    {
        // The manager raises OnLotteryDetail after both success and server failure, and
        // ResponseLottery hides this popup under the same key.
        PopupManager.Instance.ShowLoadingPopUp("lottery", 0.7f);
        SingletonPattern.Singleton<DailyMissionManager>.Instance.RequestLotteryData(_daysAgo);
    }
    private void ResponseLottery(DailyMission.DailyMissionData _missionData)
    {
        PopupManager.Instance.HideLoadingPopUp("lottery");
        // Null marks a failed request; the panel then keeps what it already showed, apart from
        // hiding the popup.
        if (_missionData != null)
        {
            validDays = _missionData.validDays;
            // The reply is keyed by currentDaysAgo as it is when it arrives, so the key is only
            // right if the day did not change while the request was pending.
            if (lotteries.ContainsKey(currentDaysAgo))
            {
                lotteries[currentDaysAgo] = _missionData.lottery;
            }
            else
            {
                lotteries.Add(currentDaysAgo, _missionData.lottery);
            }
            UpdateLottery(currentDaysAgo, _missionData.lottery);
        }
    }
    /// <summary>
    /// Shared render path for cached and fresh data; the three final calls run for every day, and
    /// UpdateMyTickets must come before UpdateMyTicketsPanel because it sets the expanded flag the
    /// animation reads.
    /// </summary>
    private void UpdateLottery(int _daysAgo, DailyMission.Lottery _lottery)
    {
        if (_lottery == null)
        {
            return;
        }
        var today = _daysAgo == 0;
        var newest = _daysAgo == 1;
        if (today)
        {
            todayImage.SetActive(true);
            newestImage.SetActive(false);

            // lottery.date is Unix seconds; for today it is the deadline the countdown runs to.
            expiredTime = DateTimeUtil.UnixTimeSecondsToDateTime(_lottery.date).ToUniversalTime();
            // Stopping the previous countdown keeps only one coroutine writing leftTimeText when
            // today is rendered again.
            if (expriedTimeChecker != null)
            {
                StopCoroutine(expriedTimeChecker);
            }
            expriedTimeChecker = StartCoroutine(CheckLotteryTime());

            // Today's pool and prize rows come from the manager's missionData, not from
            // _lottery.prizePool or its winners.
            UpdateTodayPrizePool(SingletonPattern.Singleton<DailyMissionManager>.Instance.missionData);
        }
        else
        {
            if (newest)
            {
                todayImage.SetActive(false);
                newestImage.SetActive(true);
                if (drawYearText)
                {
                    drawYearText.gameObject.SetActive(false);
                }

            }
            else
            {
                todayImage.SetActive(false);
                newestImage.SetActive(false);
                if (drawYearText)
                {
                    drawYearText.gameObject.SetActive(true);
                }
            }

            // Past days show the stored pool and list the stored winners.
            UpdatePrizePool(_lottery.prizePool);
            UpdatePlayers();
        }

        UpdateDrawDate(DateTimeUtil.UnixTimeSecondsToDateTime(_lottery.date).ToUniversalTime());

        UpdateDateButtons();
        UpdateMyTickets();
        UpdateMyTicketsPanel();
    }

    /// <summary>
    /// Also the OnLotteryPrizePool handler. The header number always updates, but the list is only
    /// touched while today is on screen.
    /// </summary>
    private void UpdateTodayPrizePool(DailyMissionData missionData)
    {
        if (missionData != null)
        {
            todayPrizePoolText.SetNumberText(missionData.prizePool);
            if (currentDaysAgo == 0)
            {
                UpdatePrizePool(missionData.prizePool);
                // An empty todayWinners means any rows present came from UpdatePlayers for another
                // day, so they are destroyed before today's rows are built.
                if (todayWinners.Count == 0)
                {
                    foreach (Transform child in playersContent.transform)
                    {
                        Destroy(child.gameObject);
                    }
                }
                var ticketPrefab = UserResourceLoad.PrefabLoad("Bonus/", "LotteryPlayer");
                float playerSlotHeight = ticketPrefab.GetComponent<RectTransform>().sizeDelta.y;
                // Existing rows are reused and only relabelled. Row i sits at y = -(6 + (h + 6) *
                // i); with a prefab height of 50, row 0 is at -6, row 1 at -62, and three prizes
                // give a content height of 6 + 56 * 3 = 174.
                for (int i = 0, length = missionData.prizes.Count; i < length; i++)
                {
                    if (todayWinners.ContainsKey(i) == false)
                    {
                        var temp = Instantiate(ticketPrefab).GetComponent<LotteryPlayer>();
                        temp.transform.SetParent(playersContent.transform, false);
                        float ypos = 6f + (playerSlotHeight + 6f) * i;
                        temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -ypos);
                        todayWinners[i] = temp;
                    }
                    // Rank shown is 1-based, so prize index 0 becomes rank 1.
                    todayWinners[i].SetupDummy(i + 1, missionData.prizes[i]);
                }
                float contentHeight = 6f + (playerSlotHeight + 6f) * missionData.prizes.Count;
                RectTransform rt = playersContent.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, contentHeight);
            }
        }
    }
    private void UpdateLeftTime(TimeSpan _leftTime)
    {
        if (leftTimeText)
        {
            leftTimeText.text = DisplayTextUtil.MakeTimeText(_leftTime, false);
        }
    }
    private void UpdateDrawDate(DateTime _drawDate)
    {
        if (drawDayText)
        {
            // Rich text puts the month name in a smaller size after the two-digit day, for example
            // "05<size=28> March</size>"; the month name follows the current culture.
            drawDayText.text = _drawDate.ToString("dd") + "<size=28> " + _drawDate.ToString("MMMM") + "</size>";
        }
        if (drawYearText)
        {
            drawYearText.text = _drawDate.Year.ToString();
        }
    }
    private void UpdatePrizePool(long _prizePool)
    {
        if (prizePoolText)
        {
            prizePoolText.text = DisplayTextUtil.InsertComma(_prizePool.ToString());
        }
    }

    /// <summary>
    /// Previous moves toward today (smaller offset) and next moves further back; with validDays 7,
    /// next works from 0 through 5, so offset 6 is the oldest reachable.
    /// </summary>
    private void UpdateDateButtons()
    {
        if (prevDateButton)
        {
            prevDateButton.GetComponent<Button>().interactable = currentDaysAgo > 0;
        }
        if (nextDateButton)
        {
            nextDateButton.GetComponent<Button>().interactable = currentDaysAgo < validDays - 1;
        }
    }
    private void UpdatePlayers()
    {
        if (playersContent)
        {
            // Cleared together with destroying the children, so UpdateTodayPrizePool never reuses
            // destroyed rows.
            todayWinners.Clear();
            foreach (Transform child in playersContent.transform)
            {
                Destroy(child.gameObject);
            }
            // An uncached day leaves the list empty; rows use the same 6-unit gap and top margin
            // as today's list.
            if (lotteries.ContainsKey(currentDaysAgo))
            {
                var playerPrefab = UserResourceLoad.PrefabLoad("Bonus/", "LotteryPlayer");
                float contentHeight = 6f;
                float playerSlotHeight = playerPrefab.GetComponent<RectTransform>().sizeDelta.y;
                for (int i = 0, length = lotteries[currentDaysAgo].winners.Count; i < length; i++)
                {
                    var temp = Instantiate(playerPrefab).GetComponent<LotteryPlayer>();
                    temp.transform.SetParent(playersContent.transform, false);
                    temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -contentHeight);
                    temp.Setup(lotteries[currentDaysAgo].winners[i]);
                    contentHeight += playerSlotHeight + 6f;
                }
                RectTransform rt = playersContent.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, contentHeight);
            }
        }
    }
    private void UpdateMyTickets()
    {
        if (myTicketsContent)
        {
            foreach (Transform child in myTicketsContent.transform)
            {
                Destroy(child.gameObject);
            }
            DailyMission.Lottery lottery;
            if (lotteries.TryGetValue(currentDaysAgo, out lottery))
            {
                // Each ticket is set up with whether the draw phase is "closed".
                var prized = lottery.phase.Equals("closed");
                var myLotteries = lottery.myLotteries;
                // With a null ticket list, the count text and expanded flag keep their earlier
                // values.
                if (myLotteries != null)
                {
                    if (myTicketsCountText)
                    {
                        myTicketsCountText.text = myLotteries.Count.ToString();
                    }
                    var ticketPrefab = UserResourceLoad.PrefabLoad("Bonus/", "LotteryTicket");
                    float ticketWidth = ticketPrefab.GetComponent<RectTransform>().sizeDelta.x;
                    // Tickets run left to right from x = 8 in steps of width + 8; three tickets of
                    // width 100 sit at 8, 116 and 224, and the content becomes 332 wide.
                    float contentWidth = 8f;
                    bool hasPrize = false;
                    foreach (var elem in myLotteries)
                    {
                        var ticketGO = Instantiate(ticketPrefab);
                        ticketGO.transform.SetParent(myTicketsContent.transform, false);
                        ticketGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(contentWidth, 0f);
                        var ticket = ticketGO.GetComponent<LotteryTicket>();
                        ticket.Setup(elem, prized);
                        hasPrize = hasPrize || ticket.IsPrized;
                        contentWidth += ticketWidth + 8f;
                    }

                    RectTransform rt = myTicketsContent.GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(contentWidth, rt.sizeDelta.y);

                    // The strip opens by itself only when at least one ticket reports IsPrized.
                    myTicketsPanelExpanded = myLotteries.Count > 0 && hasPrize;
                }
            }
        }
    }
    private void UpdateMyTicketsPanel()
    {
        if (myTicketsPanel)
        {
            RectTransform rt = myTicketsPanel.GetComponent<RectTransform>();
            // Collapsed moves the panel down by its height minus 42; a height of 300 gives y =
            // -258, animated over 0.2 s.
            float target = myTicketsPanelExpanded ? 0f : -rt.sizeDelta.y + 42f;
            rt.DOAnchorPosY(target, 0.2f);
        }
    }

    public void PrevDateButtonClicked()
    {
        // The guard matches the button rule; buttons are refreshed even when the click is ignored.
        if (currentDaysAgo > 0)
        {
            RereshLottery(currentDaysAgo - 1);
        }
        UpdateDateButtons();
    }
    public void NextDateButtonClicked()
    {
        if (currentDaysAgo < validDays - 1)
        {
            RereshLottery(currentDaysAgo + 1);
        }
        UpdateDateButtons();
    }
    public void MyTicketsButtonClicked()
    {
        // Only a local toggle; the next UpdateMyTickets sets the flag again from the tickets.
        myTicketsPanelExpanded = !myTicketsPanelExpanded;
        UpdateMyTicketsPanel();
    }
    public void MoreTicketsButtonClicked()
    {
        PopupManager.Instance.PopupShow("Pop_LotteryPurchase");
    }
    private IEnumerator CheckLotteryTime()
    {
        // Countdown runs on the tracked leftTime and stops once it goes negative.
        var leftTime = expiredTime - DateTimeUtil.currentTime;
        while (leftTime.TotalMilliseconds >= 0)
        {
            UpdateLeftTime(leftTime);
            // diff is how far real time has run ahead of the tracked value. Whole seconds of it
            // come off leftTime, and the next wait is shortened by diff. On the first pass diff is
            // about 0, so the wait is 1 s.
            var diff = leftTime - (expiredTime - DateTimeUtil.currentTime);
            leftTime -= TimeSpan.FromSeconds(Math.Floor(diff.TotalSeconds));
            yield return new WaitForSeconds(1 - (float)diff.TotalSeconds);
        }
        // After the deadline the handle is cleared, and ten seconds later the whole cache is
        // reloaded.
        expriedTimeChecker = null;
        yield return new WaitForSeconds(10f);
        ResetLottery();
    }
}
