/*
 * Drives the contest side panel: it asks ContestManager for room details about once a minute, and
 * the Refresh handler subscribed in Start draws either the ongoing view (ranking rows, prize pool,
 * player count, time gauge) or a coming-soon message. Ranking rows are ContestPlace objects kept
 * in placePanels and reused by uid, so a refresh reorders and repositions existing rows instead of
 * rebuilding them. The panel slides open or closed when the ongoing state changes. Awake resolves
 * every child reference by path, so it must run before Start and Refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class ContestRoom : MonoBehaviour
{
    ContestRoomDetails contestRoom;

    GameObject ongoingGroup;
    GameObject nongoingGroup;
    GameObject ongoingContentPanel;
    GameObject contestPlaceSelfPrefab;
    GameObject contestPlaceOtherPrefab;
    
    // on going UI component
    Text prizeText;
    Text playerText;

    // non going UI component
    Text statusText;

    Button openButton;
    Button closeButton;

    /// <summary>
    /// Starts true to match the Open call in Start, so the first Refresh slides the panel closed
    /// only if no contest is running.
    /// </summary>
    bool isContestOnGoing = true;
    [SerializeField] int RankingDisplayCount = 3;

    #region Unity Methods
    void Awake ()
    {
        ongoingGroup = transform.FindChild("OnGoingPanel").gameObject;
        nongoingGroup = transform.FindChild("NonGoingPanel").gameObject;
        ongoingContentPanel = ongoingGroup.transform.FindChild("Content").gameObject;

        prizeText = ongoingGroup.transform.FindChild("PrizePool/PrizeText").GetComponent<Text>();
        playerText = ongoingGroup.transform.FindChild("PrizePool/StatusText").GetComponent<Text>();

        statusText = nongoingGroup.transform.FindChild("StatusText").GetComponent<Text>();

        openButton = transform.FindChild("ToggleButton/Open").GetComponent<Button>();
        closeButton = transform.FindChild("ToggleButton/Close").GetComponent<Button>();

        ongoingGroup.SetActive(false);
        nongoingGroup.SetActive(false);

        contestPlaceSelfPrefab = UserResourceLoad.PrefabLoad("Contest/", "ContestPlaceSelf");
        contestPlaceOtherPrefab = UserResourceLoad.PrefabLoad("Contest/", "ContestPlaceOther");
    }

    TimeSpan RefreshTerm = TimeSpan.FromMinutes(1.0f);
    /// <summary>
    /// Starts at the current time, so the first Update already requests room details.
    /// </summary>
    DateTime nextRefreshTime = DateTime.Now;

    void Start()
    {
        Open();
        ContestManager.Instance.OnContestRoomDetails += Refresh;
    }

    void OnDestroy()
    {
        // The handler added in Start is removed so the manager stops calling Refresh on a
        // destroyed panel; this is skipped when no manager instance exists.
        if (ContestManager.CurrentInstance != null)
        {
            ContestManager.Instance.OnContestRoomDetails -= Refresh;
        }
        foreach (Transform placeObject in ongoingContentPanel.transform)
        {
            Destroy(placeObject.gameObject);
        }
    }

    void Update()
    {
        DateTime now = DateTime.Now;
        if (now > nextRefreshTime)
        {
            // The next poll is pushed a minute ahead before requesting, so a slow reply does not
            // cause a request every frame.
            nextRefreshTime = now + RefreshTerm;

            RequestCurrentState();
        }        
    }
    #endregion

    public void RequestCurrentState()
    {
        ContestManager.Instance.RequestContestRoom();
    }

    void Refresh(ContestRoomDetails _contestRoomData)
    {
        contestRoom = _contestRoomData;

        bool was_contestOnGoing = isContestOnGoing;
        isContestOnGoing = contestRoom.IsContestOngoing();
        // Slides only on a change of state, so refreshes with the same state leave the panel where
        // the user put it with the toggle buttons.
        if (isContestOnGoing != was_contestOnGoing)
        {
            if(isContestOnGoing)
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        ongoingGroup.SetActive(isContestOnGoing);
        nongoingGroup.SetActive(!isContestOnGoing);

        if (isContestOnGoing)
        {
            List<ContestRanking> displayingRankers = GetDisplayPlayers(contestRoom, RankingDisplayCount);

            // prepare placePanels
            float placeHeight = ongoingContentPanel.transform.GetComponent<RectTransform>().rect.height / 5f;
            float nextPlacePosition = 0f;
            for (int count = 0, icount = displayingRankers.Count; count < icount; count++)
            {
                var _rankerData = displayingRankers[count];
                // Returns the row already bound to this uid, moved to slot count, or a new one.
                var placePanel = PreparePlacePanel(count, _rankerData.uid);
                var placeRect = placePanel.gameObject.GetComponent<RectTransform>();
                placeRect.SetParent(ongoingContentPanel.transform, false);
                placeRect.sizeDelta = new Vector2(placeRect.sizeDelta.x, placeHeight);
                placeRect.anchoredPosition = new Vector2(placeRect.anchoredPosition.x, -nextPlacePosition);
                nextPlacePosition += placeHeight;

                placePanel.Refresh(_rankerData);
            }
            // Destroys rows left over from an earlier refresh that showed more rankers.
            ResizePlacePanels(displayingRankers.Count);

            prizeText.text = DisplayTextUtil.MakePrizeText(DisplayTextUtil.CoinsToCurrency(contestRoom.prizePool));

            playerText.text = String.Format("<b>{0}/{1}</b>", contestRoom.playerCount, contestRoom.playerLimit);

            var summaryStart = DateTimeUtil.UnixTimeSecondsToDateTime(contestRoom.opened);
            var summaryEnd = DateTimeUtil.UnixTimeSecondsToDateTime(contestRoom.closed);
            TimeSpan allTime = summaryEnd - summaryStart;
            TimeSpan remainTime = summaryEnd - DateTimeUtil.currentTime;

            var timeGauge = transform.FindChild("OnGoingPanel/TimeGauge").GetComponent<ContestTimeStatus>();
            timeGauge.Setup(remainTime, allTime, Color.white);
        }
        else
        {
            statusText.text = "Contest\non this game is\ncoming soon";
        }

        // Any reply, including one Update did not request, restarts the one-minute poll interval.
        nextRefreshTime = DateTime.Now + RefreshTerm;
    }

    /// <summary>
    /// Builds the rows to show: all room players, plus the local user appended last when not
    /// joined, then, if longer than maxCount, a window of maxCount entries placed around the user's
    /// position.
    /// </summary>
    public List<ContestRanking> GetDisplayPlayers(ContestRoomDetails _contestRoomData, int maxCount)
    {
        List<ContestRanking> displayingRankers = new List<ContestRanking>();
        if (_contestRoomData.players != null)
        {
            displayingRankers.AddRange(_contestRoomData.players);
        }

        // include user: if not exist add it
        if (!_contestRoomData.IsContestJoined())
        {
            var player = CreateMyBaseContestRanking();
            displayingRankers.Add(player);
        }

        // adjust count
        if (displayingRankers.Count > maxCount)
        {
            // Index of the local user's uid in the list; it stays -1 if the uid is absent.
            int findIndex = -1;
            {
                int count = 0;
                for (int _ranking = 0, _iranking = displayingRankers.Count; _ranking < _iranking; _ranking++)
                {
                    var ranker = displayingRankers[_ranking];
                    if (ranker.uid == AccountManager.Instance.uid)
                    {
                        findIndex = count;
                        break;
                    }
                    count++;
                }
            }

            if (findIndex == 0)
            {
                displayingRankers = displayingRankers.GetRange(0, maxCount);
            }
            else if (findIndex == displayingRankers.Count - 1)
            {
                displayingRankers = displayingRankers.GetRange(displayingRankers.Count - maxCount, maxCount);
            }
            else
            {
                // Centres the user where possible: with 10 rankers, maxCount 3 and the user at 5
                // the start is min(max(5-1,0),7)=4, giving entries 4 to 6; a findIndex of -1
                // clamps to 0 and keeps the first three.
                displayingRankers = displayingRankers.GetRange(Math.Min(Math.Max(findIndex - (maxCount / 2), 0), displayingRankers.Count - maxCount), maxCount);
            }
        }
        return displayingRankers;
    }

    /// <summary>
    /// Wraps the signed-in user's info in a ContestRanking so a user without an entry can still be
    /// listed.
    /// </summary>
    public ContestRanking CreateMyBaseContestRanking()
    {
        ContestRanking me = new ContestRanking(AccountManager.Instance.userInfo);
        return me;
    }

    List<ContestPlace> placePanels = new List<ContestPlace>();

    #region Open & Close
    public void Open()
    {
        // Slides the panel to x 0 over 0.2 seconds and plays the page sound only when it is not
        // already there; the buttons swap so only Close is offered.
        var rectTransform = transform.GetComponent<RectTransform>();
        if(rectTransform.anchoredPosition.x != 0.0f)
        {
            rectTransform.DOAnchorPosX(0.0f, 0.2f);
            SoundHelper.PlayEffect(SoundHelper.FX_ID.PAGE_MOVE, false, 1.0f);
        }        
        openButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
    }

    public void Close()
    {
        // The reverse of Open: the panel moves left by its own width.
        var rectTransform = transform.GetComponent<RectTransform>();
        if (rectTransform.anchoredPosition.x != -rectTransform.sizeDelta.x)
        {
            rectTransform.DOAnchorPosX(-rectTransform.sizeDelta.x, 0.2f);
            SoundHelper.PlayEffect(SoundHelper.FX_ID.PAGE_MOVE, false, 1.0f);
        }        
        openButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);
    }
    #endregion

    public void MoreButtonClicked()
    {
        PopupManager.Instance.PopupShow("Pop_ContestMore", false, null, 0.6f);
    }

    public void LiveButtonClicked()
    {
        ApplicationFlowManager.Instance.OpenLiveContest();
    }

    [SerializeField] float topUIWebScale = 0.63f;
    [SerializeField] float bottomUIWebScale = 0.73f;    


    /// <summary>
    /// Trims placePanels to length, destroying row objects beyond it; rows below length are kept
    /// for reuse.
    /// </summary>
    void ResizePlacePanels(int length)
    {
        if (placePanels.Count > length)
        {
            for (int count = length, icount = placePanels.Count; count < icount; count++)
            {
                Destroy(placePanels[count].gameObject);
            }
            placePanels.RemoveRange(length, placePanels.Count - length);
        }
    }

    /// <summary>
    /// Returns the row for uid at placePanels[index]; callers go in rising index order, so earlier
    /// slots are settled. Example: panels [A,B,C] and C asked for at index 0 gives [C,A,B]; an
    /// unknown uid gets a new self or other row inserted at index, and displaced rows drift past
    /// the end for ResizePlacePanels to destroy.
    /// </summary>
    ContestPlace PreparePlacePanel(int index, string uid)
    {
        var foundIndex = placePanels.FindIndex(x => x.UserInfo.uid == uid);
        if(foundIndex == -1)
        {
            GameObject contestPlaceObject;
            if (uid == AccountManager.Instance.uid)
            {
                contestPlaceObject = Instantiate(contestPlaceSelfPrefab);              
            }
            else
            {
                contestPlaceObject = Instantiate(contestPlaceOtherPrefab);
            }            
            placePanels.Insert(index, contestPlaceObject.GetComponent<ContestPlace>());
        }
        else if (foundIndex != index)
        {
            var placeObj = placePanels[foundIndex];
            placePanels.RemoveAt(foundIndex);
            placePanels.Insert(index, placeObj);
        }
        return placePanels[index];
    }    
}
