/*
 * Shows a page of friends from AccountManager's friend list in a fixed set of FriendPanel slots,
 * and switches between a connect group, a permission group and a friends group by login and
 * permission state. Awake sets the layout. Start fills the slots and subscribes Refresh to the
 * ranked-friend update event, which OnDestroy removes after checking CurrentInstance for null. The
 * paging buttons move userOffset by one page of panels, and SetUserOffset clamps it and refills
 * every slot. The other buttons send gifts, invite, load the Login scene or ask for friend
 * permission, after which the friend list is fetched again behind a loading popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public class FriendListPanel : MonoBehaviour
{
	[SerializeField]
	private Image invitePanel;

	[SerializeField]
	private FriendPanel[] userPanel;

	[SerializeField]
	private GameObject friendsGroup;

	[SerializeField]
	private GameObject facebookConnectionGroup;

	[SerializeField]
	private GameObject facebookPermissionGroup;

	/// <summary>
	/// Upper bound for paging forward: ClickedUnderRanking never moves the offset past displayCount
	/// minus the panel count.
	/// </summary>
	[SerializeField]
	private int displayCount = 21;
	/// <summary>
	/// Index of the friend shown in the first panel, kept between 0 and Count minus the panel count
	/// by SetUserOffset.
	/// </summary>
	private int userOffset;

	private void Awake()
	{
		this.UpdateLayout();
	}

	private void Start()
	{
		this.Refresh();
		AccountManager.Instance.friendInfo.OnRankedFriendUpdated += new Action(this.Refresh);
	}

	private void OnDestroy()
	{
		if (AccountManager.CurrentInstance != null)
		{
			AccountManager.CurrentInstance.friendInfo.OnRankedFriendUpdated -= new Action(this.Refresh);
		}
	}

	/// <summary>
	/// Exactly one group ends up active. Refresh reads friendsGroup.activeSelf afterwards, so this
	/// must run before that check.
	/// </summary>
	private void UpdateLayout()
	{
		if (!FacebookManager.Instance.IsLoggedIn)
		{
			this.facebookConnectionGroup.SetActive(true);
			this.facebookPermissionGroup.SetActive(false);
			this.friendsGroup.SetActive(false);
		}
		else if (!FacebookManager.Instance.HasFriendshipPermission())
		{
			this.facebookPermissionGroup.SetActive(true);
			this.facebookConnectionGroup.SetActive(false);
			this.friendsGroup.SetActive(false);
		}
		else
		{
			this.friendsGroup.SetActive(true);
			this.facebookConnectionGroup.SetActive(false);
			this.facebookPermissionGroup.SetActive(false);
		}
	}

	public void ClickedInviteFriends()
	{
		AccountManager.Instance.friendInfo.InviteFriends();
	}

	/// <summary>
	/// Collects the ids of every friend, other than the player's own entry, whose NextGiftTime has
	/// passed, and sends them in one batch. The batch is sent even when it is empty.
	/// </summary>
	public void ClickedSendGifts()
	{
		DateTime currentTime = DateTimeUtil.currentTime;
		FriendInfo self = AccountManager.Instance.friendInfo.self;
		List<string> list = new List<string>();
		foreach (FriendInfo current in AccountManager.Instance.friendInfo.FriendList)
		{
			// The object casts make this a reference comparison, so only the very instance held as
			// self is skipped.
			if ((object)current != (object)self)
			{
				if (currentTime >= current.NextGiftTime)
				{
					list.Add(current.userId);
				}
			}
		}
		AccountManager.Instance.friendInfo.SendGifts(list.ToArray());
	}

	/// <summary>
	/// Steps back one page. With 4 panels an offset of 6 becomes 2, and an offset of 2 becomes 0.
	/// </summary>
	public void ClickedUpperRanking()
	{
		this.SetUserOffset(Mathf.Max(0, this.userOffset - this.userPanel.Length));
	}

	/// <summary>
	/// Steps forward one page, capped at displayCount minus the panels. With 21 and 4 panels the
	/// cap is 17, so an offset of 16 becomes min(17, 20) = 17. SetUserOffset then clamps again to
	/// the real list size.
	/// </summary>
	public void ClickedUnderRanking()
	{
		int num = Mathf.Max(0, this.displayCount - this.userPanel.Length);
		this.SetUserOffset(Mathf.Min(num, this.userOffset + this.userPanel.Length));
	}

	public void ClickedFacebookConnection()
	{
		SceneManager.LoadScene("Login");
	}

	public void ClickedFacebookPermission()
	{
		FacebookManager.Instance.UseFriendshipPermission(new FacebookManager.BaseDelegate(this.OnFacebookPermission));
	}

	/// <summary>
	/// On failure nothing changes. On success OnFriendList is subscribed before the request is
	/// made, so the popup is hidden when the sync event arrives.
	/// </summary>
	private void OnFacebookPermission(bool success)
	{
		if (success)
		{
			this.UpdateLayout();
			PopupManager.Instance.ShowLoadingPopUp("friendlist", 0.7f);
			AccountManager.Instance.OnFriendSync += new Action(this.OnFriendList);
			AccountManager.Instance.GetFriendList();
		}
	}

	private void OnFriendList()
	{
		PopupManager.Instance.HideLoadingPopUp("friendlist");
		// Unsubscribes so the handler runs once for each permission request.
		AccountManager.Instance.OnFriendSync -= new Action(this.OnFriendList);
	}

	/// <summary>
	/// Clamps the offset and then fills each panel. With 10 friends and 4 panels an offset of 8
	/// becomes 6, and panels show entries 6 to 9. With 2 friends the limit is −2, so the offset
	/// becomes 0 and panels 2 and 3 get null, which makes them empty.
	/// </summary>
	private void SetUserOffset(int offset)
	{
		this.userOffset = offset;
		List<FriendInfo> friendList = AccountManager.Instance.friendInfo.FriendList;
		if (this.userOffset > friendList.Count - this.userPanel.Length)
		{
			this.userOffset = friendList.Count - this.userPanel.Length;
		}
		if (this.userOffset < 0)
		{
			this.userOffset = 0;
		}
		for (int i = 0; i < this.userPanel.Length; i++)
		{
			if (this.userOffset + i < friendList.Count)
			{
				this.userPanel[i].SetFriendInfo(friendList[this.userOffset + i]);
			}
			else
			{
				this.userPanel[i].SetFriendInfo(null);
			}
		}
	}

	private void Refresh()
	{
		this.UpdateLayout();
		// Panels are only refilled while the friends group is the one shown.
		if (this.friendsGroup.activeSelf)
		{
			this.SetUserOffset(this.userOffset);
		}
	}

	/// <summary>
	/// Coroutine that downloads an image from source and skips a null or empty URL. When there is
	/// no error and the size is above zero, it builds a sprite covering the whole texture with a
	/// centred pivot and enables the Image. Otherwise the Image is left untouched.
	/// </summary>
	private IEnumerator LoadTexture(Image dest, string source)
	{
		if (!string.IsNullOrEmpty(source))
		{
			WWW www = new WWW(source);
			yield return www;

			if (www.error == null && www.size > 0)
			{
				Texture2D tex = www.texture;
				dest.sprite = Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f));
				dest.enabled = true;
			}
		}

		yield break;
	}
}
