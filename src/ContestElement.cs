/*
 * Fills one contest card in the tournament list. Refresh takes a contest record and the shared
 * prefabs, builds a slot thumbnail under thumbnailPanel, and writes the prize, time, player count
 * and joined-state styling. It resolves the contest's machine from the first slot id and keeps it
 * in machine, which StartGame later hands to the scene loader, so Refresh must run before
 * StartGame. When the machine has a jackpot, Refresh also stores the jackpot counter in
 * jackpotText so the owning list can update it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 예선 Element
/// </summary>
public class ContestElement : MonoBehaviour
{
	[SerializeField] private Text prizeText;					// 참가 상금 Text
	[SerializeField] private ContestTimeStatus timePanel;		// 예선 시간, 상태 표시
	[SerializeField] private Text playerText;					// 참가자수/참가제한수 Text
    [SerializeField] private GameObject rankingPanel;           // 참가자 랭킹 패널
    [SerializeField] private GameObject thumbnailPanel;         // slot thumbnail panel

    // 참가중 표현
    [SerializeField] private Image backImage;                   // 배경 Image
    [SerializeField] private Image lightImage;                  // Light Image
    [SerializeField] private Image timeImage;                   // Time Image
    [SerializeField] private Image peopleImage;                 // People Image

    [SerializeField] private Sprite defaultBackground;          // 기본 배경
    [SerializeField] private Sprite defaultPanelLight;          // 기본 Light
    [SerializeField] private Sprite defaultTimeIcon;            // 기본 Time Icon
    [SerializeField] private Sprite defaultPeopleIcon;          // 기본 People Icon
    [SerializeField] private Color defaultPrizeColor;           // 기본 Prize Color

    [SerializeField] private Sprite myBackground;				// 참가 상태 배경
    [SerializeField] private Sprite myPanelLight;				// 참가 상태 Light
    [SerializeField] private Sprite myTimeIcon;					// 참가 상태 Time Icon
    [SerializeField] private Sprite myPeopleIcon;				// 참가 상태 People Icon
    [SerializeField] private Color myPrizeColor;				// 참가 상태 Prize Color

    MachineShortInfo machine;                                   // 선택한 슬롯
    NumberSynchronizing contestJackpotText;

    /// <summary>
    /// Exposes the jackpot counter set by Refresh. It stays null until Refresh creates a jackpot
    /// panel, and the tournament list reads it right after Refresh to register the counter for
    /// jackpot updates.
    /// </summary>
    public NumberSynchronizing jackpotText
    {
        get
        {
            return contestJackpotText;
        }
        set
        {
            contestJackpotText = value;
        }
    }

    /// <summary>
    /// 예선 정보 표시 갱신
    /// </summary>
    public void Refresh(ContestRoomDetails _ongoingContest, GameObject _openToAllImage, GameObject _JackpotPanel, GameObject _defaultPrefab)
    {
        // opened and closed are Unix seconds. contestTime is the whole span and contestLeftTime is
        // what remains: with opened 1000, closed 4600 and now 3000, the span is one hour and 1600
        // s are left. contestLeftTime turns negative once the contest has closed.
        DateTime startTime = DateTimeUtil.UnixTimeSecondsToDateTime(_ongoingContest.opened);
        DateTime endTime = DateTimeUtil.UnixTimeSecondsToDateTime(_ongoingContest.closed);
        DateTime currentTime = DateTimeUtil.currentTime;
        TimeSpan contestTime = endTime - startTime;
        TimeSpan contestLeftTime = endTime - currentTime;

        // Only the first slot id is used, so slotIds must hold at least one entry.
        string concatSlotId = _ongoingContest.slotIds[0];
        machine = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetMachineInfo(concatSlotId);

        // Thumbnail
        bool availableScene = SingletonPattern.Singleton<SceneLoader>.Instance.IsAvailableScene(machine.id);

        // The lobby prefab is tried only when the scene is available. A missing scene or a failed
        // load both fall back to the passed default prefab.
        GameObject orgMachinePrefab = null;
        if (availableScene) orgMachinePrefab = UserResourceLoad.PrefabLoad("Lobby/", machine.id);
        if (orgMachinePrefab == null) orgMachinePrefab = _defaultPrefab;

        GameObject machinePrefab = (GameObject)Instantiate(orgMachinePrefab);
        RectTransform RTransform = machinePrefab.GetComponent<RectTransform>();
        // Centre anchors and pivot with a zero position place the thumbnail in the middle of the
        // panel; SetParent with false keeps these local values.
        RTransform.anchorMin = Vector2.one * 0.5f;
        RTransform.anchorMax = Vector2.one * 0.5f;
        RTransform.pivot = Vector2.one * 0.5f;
        RTransform.anchoredPosition = Vector2.zero;
        RTransform.SetParent(thumbnailPanel.transform, false);

        bool available = !(machine.isDeveloping);

        // RoomButton is used only to apply the level, availability and open-to-all state to the
        // thumbnail. The last argument is true when the scene is unavailable.
        RoomButton rb = machinePrefab.GetComponent<RoomButton>();
        rb.CheckSlotLevel(machine.minLevel, available, machine.isOpenToAll, !availableScene);

        // 개발중일경우 선택 버튼 막음
        if (machine.isDeveloping)
        {
            GetComponent<Button>().enabled = false;

        }
        else
        {
            GetComponent<Button>().enabled = true;
        }

        // Removed after CheckSlotLevel, so the thumbnail keeps the applied state but not the
        // component. Unity performs the destroy at the end of the frame.
        Destroy(machinePrefab.GetComponent<RoomButton>());

        if (machine.isOpenToAll && _openToAllImage != null)
        {
            GameObject openToAllImage = (GameObject)Instantiate(_openToAllImage);
            openToAllImage.transform.SetParent(machinePrefab.transform, false);
        }

        if (!string.IsNullOrEmpty(machine.jackpot) && _JackpotPanel != null)
        {
            GameObject jackpotPanel = (GameObject)Instantiate(_JackpotPanel);
            jackpotPanel.transform.SetParent(machinePrefab.transform, false);
            // Raises the jackpot panel 50 units above its prefab position inside the thumbnail.
            jackpotPanel.transform.localPosition = new Vector3(jackpotPanel.transform.localPosition.x, jackpotPanel.transform.localPosition.y + 50, jackpotPanel.transform.localPosition.z);
            contestJackpotText = jackpotPanel.GetComponentInChildren<NumberSynchronizing>();
            // The counter gets twice the manager's update term; RefreshContestJackpotPrize in the
            // tournament list passes the same value on later updates.
            contestJackpotText.SetNumberText(machine.jackpotPrize, SingletonPattern.Singleton<SlotMachineManager>.Instance.jackpotPrizeUpdateTerm * 2);
        }

        prizeText.text = DisplayTextUtil.InsertComma(_ongoingContest.prizePool.ToString(), 1);		// prize
        timePanel.Setup(contestLeftTime, contestTime, Color.green);                                 // time refill
        playerText.text = string.Format("{0}/{1}", _ongoingContest.playerCount, _ongoingContest.playerLimit);  // 참가자 수 / 참가 제한 수

        // Joined contests get the my* sprites and colour and show the player's ranking. All others
        // reset to the defaults, so the card shows the right state whichever branch ran before.
        if (_ongoingContest.IsContestJoined())
        {
            backImage.sprite = myBackground;
            lightImage.sprite = myPanelLight;
            timeImage.sprite = myTimeIcon;
            peopleImage.sprite = myPeopleIcon;
            prizeText.color = myPrizeColor;

            rankingPanel.SetActive(true);
            Text myRankingText = rankingPanel.GetComponentInChildren<Text>();
            myRankingText.text = _ongoingContest.myRanking.ToString();       // 참가자 본인 랭킹
        }
        else
        {
            backImage.sprite = defaultBackground;
            lightImage.sprite = defaultPanelLight;
            timeImage.sprite = defaultTimeIcon;
            peopleImage.sprite = defaultPeopleIcon;
            prizeText.color = defaultPrizeColor;

            rankingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the machine cached by the latest Refresh.
    /// </summary>
    public void StartGame()
    {
        SingletonPattern.Singleton<SceneLoader>.Instance.SelectSlotMachine(machine);
    }
}
