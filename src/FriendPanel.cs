/*
 * Fills one row of the friend ranking. SetFriendInfo writes the name, score and rank texts and
 * classifies the row as Self, Using, Unusing or Empty. That type then decides hover highlighting
 * and what a click does: a Using row sends a gift once NextGiftTime has passed, and an Unusing row
 * sends an invite. Each panel subscribes UpdateUsingPanel to the ranked-friend update event in
 * Awake, so the gift button's enabled state is re-evaluated, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class FriendPanel : UserPanel, IPointerEnterHandler, IEventSystemHandler, IPointerClickHandler, IPointerExitHandler
{
	public enum TYPE { Self, Using, Unusing, Empty }

	public GameObject mouseOverPanel;

	[SerializeField]
	private Text scoreText;

	[SerializeField]
	private Text rankingText;

	[SerializeField]
	private Button actionButton;

	[SerializeField]
	private Button removeButton;

	/// <summary>
	/// Friend shown in this row, null for an empty row. ClickedActionButton and UpdateUsingPanel
	/// read it.
	/// </summary>
	private FriendInfo userInfo;

	public TYPE panelType { get; private set; }

	public FriendInfo GetUserInfo { get { return userInfo; } }

	/// <summary>
	/// The hover panel and remove button stay hidden until a friend is assigned.
	/// </summary>
	private void Awake()
	{
		if (mouseOverPanel != null) mouseOverPanel.SetActive(false);
		if (removeButton != null) removeButton.gameObject.SetActive(false);

		AccountManager.Instance.friendInfo.OnRankedFriendUpdated += UpdateUsingPanel;
	}

	private void OnDestroy()
	{
		if (AccountManager.CurrentInstance != null)
		{
			AccountManager.CurrentInstance.friendInfo.OnRankedFriendUpdated -= UpdateUsingPanel;
		}
	}

	public void OnPointerEnter(PointerEventData data)
	{
		if (mouseOverPanel != null)
		{
			// Only rows of other friends highlight, never the player's own row or an empty one.
			if (panelType == TYPE.Using || panelType == TYPE.Unusing)
			{
				mouseOverPanel.SetActive(true);
			}
		}
	}

	public void OnPointerExit(PointerEventData data)
	{
		if (mouseOverPanel != null)
		{
			mouseOverPanel.SetActive(false);
		}
	}

	/// <summary>
	/// A click anywhere on the panel acts like the action button.
	/// </summary>
	public void OnPointerClick(PointerEventData data)
	{
		ClickedActionButton();
	}

	public void SetPanelType(TYPE type)
	{
		panelType = type;
	}

	public void SetFriendInfo(FriendInfo info)
	{
		SetUserInfo(info);
		userInfo = info;

		// Hover state is cleared on every reassignment, so a reused panel does not keep an old
		// highlight.
		if (mouseOverPanel != null) mouseOverPanel.SetActive(false);

		if (info == null)
		{
			if (nameText != null) nameText.text = string.Empty;
			if (scoreText != null) scoreText.gameObject.SetActive(false);
			if (rankingText != null) rankingText.gameObject.SetActive(false);
			if (actionButton != null) actionButton.enabled = false;
			if (removeButton != null) removeButton.gameObject.SetActive(false);

			SetPanelType(TYPE.Empty);
		}
		else
		{
			if (scoreText != null)
			{
				// The score follows the list's sortType: 1 shows topWin, 2 contestFirstWin, 3
				// level and 4 coins. Any other value leaves the previous text.
				switch (AccountManager.Instance.friendInfo.sortType)
				{
				case 1:
					scoreText.text = DisplayTextUtil.MakeSimpleExponentialText(info.topWin);
					break;
				case 2:
					scoreText.text = DisplayTextUtil.MakeSimpleExponentialText(info.contestFirstWin);
					break;
				case 3:
					scoreText.text = DisplayTextUtil.MakeSimpleExponentialText(info.level);
					break;
				case 4:
					scoreText.text = DisplayTextUtil.MakeSimpleExponentialText(info.coins);
					break;
				}

				// Visibility depends on coins, whichever value was written above.
				scoreText.gameObject.SetActive(info.coins > 0);
			}

			if (rankingText != null)
			{
				// A rank appears only for a level above 1 and a ranking above 0.
				if (info.level > 1)
				{
					rankingText.text = info.ranking.ToString();
					rankingText.gameObject.SetActive(info.ranking > 0);
				}
				else
				{
					rankingText.gameObject.SetActive(false);
				}
			}

			if (actionButton != null) actionButton.enabled = true;
			if (removeButton != null) removeButton.gameObject.SetActive(true);

			string id = AccountManager.Instance.userId;
			// The own-row check comes first, so the player's entry never becomes Using or Unusing,
			// even when its state is 2.
			if (!string.IsNullOrEmpty(id) && info.userId.CompareTo(id) == 0)
			{
				SetPanelType(TYPE.Self);
			}
			else if (info.state == 2)
			{
				SetPanelType(TYPE.Using);
				UpdateUsingPanel();
			}
			else
			{
				SetPanelType(TYPE.Unusing);
			}
		}
	}

	/// <summary>
	/// Self and Empty rows do nothing. A Using row sends a gift only once its NextGiftTime has been
	/// reached.
	/// </summary>
	public void ClickedActionButton()
	{
		if (panelType == TYPE.Using)
		{
			if (DateTimeUtil.currentTime >= userInfo.NextGiftTime)
			{
				AccountManager.Instance.friendInfo.SendGift(userInfo);
			}
		}
		else if (panelType == TYPE.Unusing)
		{
			AccountManager.Instance.friendInfo.InviteFriend(userInfo);
		}
	}

	/// <summary>
	/// Enables the action button only when the gift time has passed. Rows of any other type are
	/// left as they are.
	/// </summary>
	private void UpdateUsingPanel()
	{
		if (panelType == TYPE.Using && actionButton != null)
		{
			actionButton.enabled = (DateTimeUtil.currentTime >= userInfo.NextGiftTime);
		}
	}
}
