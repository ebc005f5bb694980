/*
 * Runs the lobby's bottom bar. On Start it scales the panel and friend list for the screen through
 * the base class's resolution helpers, and it hooks the mail counter into AccountManager until
 * OnDestroy. The friend list slides out: contentExpanded tracks its state, and OnFriendsTabUpdated
 * tweens the panel's Y anchor up by the list's scaled height or back to NormalPositionY.
 * FaceBookPanelShow pairs that toggle with the button cover. The tournament show and hide calls
 * flip the content and the back button and report the panel path to ApplicationFlowManager. The
 * other handlers open popups or set the friend sort key.
 */
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class LobbyBottomPanel : UiResolutionSizeCheck
{
	public LobbyScene LinkLobbyScene;
    private RectTransform containerRectTransform;
    private bool contentExpanded;
    private const float NormalPositionY = 1f;
    private const float MinimumExpandedPositionY = 1f;
    private const float PaddingBottom = 17f;

	[SerializeField] Transform tournamentsContent;
	[SerializeField] Transform miniGamesContent;
	[SerializeField] Transform giftsContent;
	[SerializeField] Transform friendsContent;

	[SerializeField] RectTransform PanelTr;

	[SerializeField] GameObject GiftBt;
	[SerializeField] GameObject FriendBt;

	[SerializeField] float ResolutionWorkRate = 1.28f;

	/// <summary>
	/// Scale returned for friendsContent in Start; multiplies the friend list height when sliding
	/// the panel up.
	/// </summary>
	float friendTrRate = 1f;

	[SerializeField] UiButtonUserBase TopWinTab = null;
	[SerializeField] UiButtonUserBase LeaderTab = null;
	[SerializeField] UiButtonUserBase BalanceTab = null;
	[SerializeField] UiButtonUserBase LevelTab = null;

	[SerializeField] Text NewMailCount = null;
	[SerializeField] GameObject NewMailCount_Parent = null;

	[SerializeField] GameObject DailySpinBt = null;

    [SerializeField] TopUI lobbyTopPanel = null;

	[SerializeField] Button liveContestButton=null;
	[SerializeField] Button lobbyButton = null;

	[SerializeField] GameObject Bt_Cover;

    public System.Action ShowBonusSpinDelegate = null;

	void Start () 
	{
		containerRectTransform = GetComponent<RectTransform>();

        if (friendsContent == null)
        {
            friendsContent = transform.FindChild("FriendListCanvas");
        }
        
		float rate = Resolution_Tr_Rate(ResolutionWorkRate);

		// Example with rate 0.9: the size uses 1.28 * 0.9 = 1.152 after the rate change. With rate
		// 1 or more, the size uses 1.28 directly.
		if(rate < 1.0f)
		{
			Resolution_Change_Rate(ResolutionWorkRate, PanelTr);
			Resolution_Change_Tr_Size(ResolutionWorkRate * rate, PanelTr);
		}
		else
		{
			Resolution_Change_Tr_Size(ResolutionWorkRate, PanelTr);
		}

		friendTrRate = Resolution_Change_Rate (ResolutionWorkRate, friendsContent);

		// Replaces any handler already set; OnDestroy resets it to null.
		SingletonPattern.Singleton<AccountManager>.Instance.RefreshLobbyMailCount = RefreshNewMailCount;
	}

	void OnDestroy()
	{
		if(SingletonPattern.Singleton<AccountManager>.CurrentInstance != null)
		{
			SingletonPattern.Singleton<AccountManager>.Instance.RefreshLobbyMailCount = null;
		}
	}

	void RefreshNewMailCount(int _count)
	{
		NewMailCount.text = _count.ToString();

		// The text is updated even for zero, but the badge is hidden then.
		if (_count > 0)
		{
			NewMailCount_Parent.SetActive(true);
		}
		else
		{
			NewMailCount_Parent.SetActive(false);
		}
	}

    public void OnFriendsTabUpdated()
    {
		// Without a friend list only the flag flips, so the cover state in FaceBookPanelShow still
		// alternates.
		if (friendsContent == null)
		{
			contentExpanded = !contentExpanded;
			return;
		}

        if (contentExpanded)
        {
            contentExpanded = false;

            // Collapsing leaves friendsContent active; only the panel moves back.
            containerRectTransform.DOAnchorPosY(NormalPositionY, 0.25f);
        }
        else
        {
            contentExpanded = true;

			friendsContent.gameObject.SetActive(true);

            var sizeDelta = friendsContent.gameObject.GetComponent<RectTransform>().sizeDelta.y;

			// Example: a list 300 high with friendTrRate 0.8 gives 1 + 240 = 241.
			float friendOnLobbyPos = NormalPositionY + sizeDelta * friendTrRate;

            containerRectTransform.DOAnchorPosY(friendOnLobbyPos, 0.25f);
        }
    }

    /// <summary>
    /// This toggles, so a second call collapses the list again.
    /// </summary>
    public void OnShowFaceBookFriends()
    {
		FaceBookPanelShow();
    }

    public void OnHideFaceBookFriends()
    {
        // Forcing true makes the following toggle collapse, so this always ends collapsed with the
        // cover off.
        contentExpanded = true;

        FaceBookPanelShow();
    }

	public void OnLeaderBoardClick()
	{
		PopupManager.Instance.PopupShow("LeaderBoardPopup", false, null, 0.6f);
	}

	public void OnGiftClick()
	{
		PopupManager.Instance.PopupShow("Pop_SendGift", false, null, 0.6f);

		OnHideFaceBookFriends();
	}

    public void OnTournamentShow()
    {
		if (tournamentsContent == null)
			return;

		// Acts only when hidden, so repeated calls do not register the panel again; the flow
		// manager gets the panel path and the name of OffTournamentShow.
		if (!tournamentsContent.gameObject.activeSelf)
		{
			tournamentsContent.gameObject.SetActive(true);
			lobbyTopPanel.SetBackButtonVisible(true);

			OnHideFaceBookFriends();

			SingletonPattern.Singleton<ApplicationFlowManager>.Instance.ShowGameObject("Canvas/LobbyBottomPanel", "OffTournamentShow");
		}
    }

	public void OffTournamentShow()
	{
		if (tournamentsContent == null)
			return;

		if (tournamentsContent.gameObject.activeSelf)
		{
			tournamentsContent.gameObject.SetActive(false);
			lobbyTopPanel.SetBackButtonVisible(false);

			// Uses the same path as the ShowGameObject call in OnTournamentShow.
			SingletonPattern.Singleton<ApplicationFlowManager>.Instance.HideGameObject("Canvas/LobbyBottomPanel");
		}
	}

	private void FaceBookPanelShow()
    {
        OnFriendsTabUpdated();

		// The cover is shown exactly while the friend list is expanded.
		if (contentExpanded)
			Bt_Cover.SetActive(true);
		else
			Bt_Cover.SetActive(false);
    }

    /// <summary>
    /// The flag is not read; this always opens the bonus spin.
    /// </summary>
    public void CheckDailyBonusOn(bool _isOn)
    {
        OnDailyBonusClick();
    }

    public void OnDailyBonusClick()
    {
        ShowBonusSpinDelegate();
    }

    public void LeaderBoardButtonClicked()
    {
		PopupManager.Instance.PopupShow("LeaderBoardPopup", false, null, 0.6f);
    }

    public void OnLobbyBackButtonCLicked()
    {
	}
	#region Sort TopFriend
	public void OnTopWinSort()
	{
		// Sort keys: 1 top win, 2 leader, 3 level, 4 balance.
		SingletonPattern.Singleton<AccountManager>.Instance.friendInfo.SetSortFriends(1);
	}

	public void OnLeaderSort()
	{
		SingletonPattern.Singleton<AccountManager>.Instance.friendInfo.SetSortFriends(2);
	}

	public void OnLevelSort()
	{
		SingletonPattern.Singleton<AccountManager>.Instance.friendInfo.SetSortFriends(3);
	}

	public void OnBalanceSort()
	{
		SingletonPattern.Singleton<AccountManager>.Instance.friendInfo.SetSortFriends(4);
	}
    #endregion
}
