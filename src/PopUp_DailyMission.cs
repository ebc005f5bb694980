/*
 * Drives a daily-mission popup with up to three tabs: mission, lottery and info. Awake caches the
 * tab buttons and panels and hides all of them. StartPopUp then shows the tabs named in the popup
 * parameters, or all three when there are none, and shows the panel of the first visible tab whose
 * toggle is on. From then on a coroutine keeps asking DailyMissionManager for the lottery prize
 * pool, waiting longer between requests each time. The loop stops when the manager reports null
 * data. The new-lottery badge follows the account's count and is cleared when the lottery panel
 * opens.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopUp_DailyMission : PopUpCommon
{
    public const int TAB_MISSION = 0;
    public const int TAB_LOTTERY = 1;
    public const int TAB_INFO = 2;

    /// <summary>
    /// The wait between prize-pool requests starts here and grows by jackpotPrizeUpdateTermVel
    /// after each request, up to jackpotPrizeUpdateTermMax: the waits are 2, 4, 6, 8 and 10
    /// seconds, then 10 seconds from then on.
    /// </summary>
    private const float jackpotPrizeUpdateTermBase = 2F;
    private const float jackpotPrizeUpdateTermMax = 10F;
    private const float jackpotPrizeUpdateTermVel = 2F;
    
    #region Inspector Field
    /// <summary>
    /// Badge whose child Text shows how many new lottery entries there are; it is hidden when the
    /// count is zero or less.
    /// </summary>
    [SerializeField] private GameObject newLotteryCount = null;
    #endregion

    #region Private Field
    private GameObject missionTab;
    private GameObject lotteryTab;
    private GameObject infoTab;
    private GameObject missionPanel;
    private GameObject lotteryPanel;
    private GameObject infoPanel;
    private Coroutine prizePoolChecker;
    /// <summary>
    /// Only this initializer sets the starting value, so a later StartPopUp on the same instance
    /// keeps the longer wait reached before.
    /// </summary>
    private float jackpotPrizeUpdateTerm = jackpotPrizeUpdateTermBase;
    #endregion

    void Awake()
    {
        // The child paths are fixed; if one is missing, FindChild returns null and the .gameObject
        // access throws.
        missionTab = transform.FindChild ("Body/MissionTabButton").gameObject;
        lotteryTab = transform.FindChild ("Body/LotteryTabButton").gameObject;
        infoTab = transform.FindChild ("Body/FaqTabButton").gameObject;

        missionPanel = transform.FindChild ("Body/Frame/MissionPanel").gameObject;
        lotteryPanel = transform.FindChild ("Body/Frame/LotteryPanel").gameObject;
        infoPanel = transform.FindChild ("Body/Frame/InfoPanel").gameObject;

        // Everything starts hidden, so StartPopUp only has to switch on the tabs it wants.
        HideAll ();
    }

	public override void StartPopUp ()
	{
		base.StartPopUp ();
        // Each parameter is unboxed as an int and should match a TAB_ constant; ShowTab ignores
        // any other number.
        if (PopParametas != null)
        {
            foreach (var pop in PopParametas)
            {
                ShowTab((int)pop);
            }
        }
        else
        {
            ShowTab(TAB_MISSION);
            ShowTab(TAB_LOTTERY);
            ShowTab(TAB_INFO);
        }

        // This must come after the ShowTab calls because it decides by activeSelf.
        SelectDefaultTab ();
        // Subscribed here and removed in ClosePopupCall, so each start and close pair adds and
        // removes one handler.
        DailyMissionManager.Instance.OnLotteryPrizePool += PrizePoolErrorCheck;
        // The coroutine restarts itself, and each restart replaces this field, so the field always
        // holds the newest run for PrizePoolErrorCheck to stop.
        prizePoolChecker = StartCoroutine( CheckPrizePool() );
	}
    void OnEnable()
    {
        // 새로운 복권 카운트 갱신
        UpdateLotteryCount( AccountManager.Instance.newLotteryCount );
    }

    protected override void ClosePopupCall()
    {
        DailyMissionManager.Instance.OnLotteryPrizePool -= PrizePoolErrorCheck;

        // Toggles the tab group to the mission button on close, so the next SelectDefaultTab can
        // find the mission toggle on.
        TabButtonGroup tab_buttons = transform.FindChild("Body").GetComponent<TabButtonGroup>();
        ToggleButton missionButton = missionTab.GetComponent<ToggleButton>();
        tab_buttons.ToggleButton(missionButton);
    }

	private void HideAll()
	{
		missionTab.SetActive (false);
		lotteryTab.SetActive (false);
		infoTab.SetActive (false);
		missionPanel.SetActive (false);
		lotteryPanel.SetActive (false);
		infoPanel.SetActive (false);
	}

	private void ShowTab(int index)
	{
        // An index that matches no TAB_ constant falls through and changes nothing.
        switch (index)
		{
		case TAB_MISSION:
			missionTab.SetActive (true);
			break;
		case TAB_LOTTERY:
			lotteryTab.SetActive (true);
			break;
		case TAB_INFO:
			infoTab.SetActive (true);
			break;
		}
    }

	/// <summary>
	/// Only the mission and lottery tabs are considered, and the lottery tab only when the mission
	/// tab is hidden. If the chosen tab's toggle is off, no panel is changed.
	/// </summary>
	private void SelectDefaultTab()
	{
		if (missionTab.activeSelf)
		{
			ToggleButton toggle = missionTab.GetComponent<ToggleButton> ();
			if (toggle.IsOn ())
			{
				missionPanel.SetActive (true);
				lotteryPanel.SetActive (false);
				infoPanel.SetActive (false);
            }
        }
        else if( lotteryTab.activeSelf)
		{
			ToggleButton toggle = lotteryTab.GetComponent<ToggleButton> ();
			if (toggle.IsOn ())
			{
				missionPanel.SetActive (false);
				lotteryPanel.SetActive (true);
				infoPanel.SetActive (false);
			}
		}
	}

    public void SelectLotteryTab()
    {
        // Does nothing when StartPopUp did not show the lottery tab; otherwise it asks the
        // toggle's own button group to switch to it.
        if (lotteryTab.activeSelf)
        {
            ToggleButton toggle = lotteryTab.GetComponent<ToggleButton>();
            toggle.buttonGroup.ToggleButton(toggle);
        }
    }

	public void ToggleMissionPanel(bool isOn)
	{
		missionPanel.SetActive (isOn);
	}

	public void ToggleLotteryPanel(bool isOn)
	{
		lotteryPanel.SetActive (isOn);

        // Opening the panel clears the badge here and asks AccountManager to reset its count, so a
        // later OnEnable shows no stale badge.
        if( isOn )
        {
            UpdateLotteryCount(0);
            AccountManager.Instance.ResetNewLotteryCount();
        }
    }

    public void ToggleInfoPanel(bool isOn)
    {
        infoPanel.SetActive(isOn);
    }

	private void UpdateLotteryCount( int count )
    {
        // With no badge assigned, nothing happens. For a zero or negative count the badge is
        // hidden and its text is left as it was.
        if ( newLotteryCount != null )
        {
            bool isActive = count > 0;
            if (isActive)
            {
                Text txtCount = newLotteryCount.transform.GetComponentInChildren<Text>();
                txtCount.text = count.ToString();
            }
            newLotteryCount.SetActive(isActive);
        }
    }

    /// <summary>
    /// Each run sends one request, waits for the current term, lengthens the term, then starts a
    /// new copy of itself instead of looping.
    /// </summary>
    IEnumerator CheckPrizePool()
    {
        DailyMissionManager.Instance.RequestLotteryPrizePool();

        yield return new WaitForSeconds(jackpotPrizeUpdateTerm);

        if( jackpotPrizeUpdateTerm < jackpotPrizeUpdateTermMax)
        {
            jackpotPrizeUpdateTerm = Mathf.Min(jackpotPrizeUpdateTerm + jackpotPrizeUpdateTermVel, jackpotPrizeUpdateTermMax);
        }
        prizePoolChecker = StartCoroutine(CheckPrizePool());
    }

    private void PrizePoolErrorCheck(DailyMission.DailyMissionData missionData)
    {
        // Only null data is taken as an error and stops the pending run; any other result lets the
        // requests go on.
        if (missionData == null)
            StopCoroutine(prizePoolChecker);
    }

}
