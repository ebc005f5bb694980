/*
 * Lets the player choose Facebook friends to invite from a grid that reuses a fixed set of cells.
 * OnEnable asks for the friends permission if it is missing; once the permission is there,
 * UpdateLayout builds the cells. Scroll events move the cells and bind them to entries in
 * NowShowUserList. SelectableFriendInfo carries each friend's selected flag, and selectCount
 * counts the selections, capped at SelectionLimit. OnSendInvite gathers the selected ids from the
 * full UserList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps each friend's selection on the data object itself, so the flag survives when cells are
/// reused for other friends.
/// </summary>
public class SelectableFriendInfo : FriendInfo
{
    public bool selected;

    public SelectableFriendInfo() { }

    public SelectableFriendInfo(FriendInfo info)
        : base(info) { }
}

public class PopUp_Invite : PopUpCommon
{
    #region Editor Params
    /// <summary>
    /// Number of cell objects made once and bound to different friends while scrolling.
    /// </summary>
    [SerializeField] private int ReusableCellCount = 20;
    [SerializeField] private int SelectionLimit = 50;
    [SerializeField] private int ColumnCount = 2;
    [SerializeField] private Text SearchName;
    [SerializeField] private RectTransform ContentRect;
    [SerializeField] private UiFriendInfo InviteInfoObj;
    [SerializeField] private Toggle SelectAllToggle;
    [SerializeField] private GameObject ConnectFrame;
    [SerializeField] private GameObject DisConnectFrame;
    #endregion
    private float cellHeight;
    /// <summary>
    /// cellOffset is the index in panelList of the cell showing the first visible row; itemOffset
    /// is that row's first index in NowShowUserList.
    /// </summary>
    private int cellOffset;
    private int itemOffset;
	private int selectCount;
    /// <summary>
    /// UserList holds every friend, and NowShowUserList holds the current view. After a search both
    /// lists share the same objects, so a selection made in one shows in the other.
    /// </summary>
    private List<SelectableFriendInfo> UserList = new List<SelectableFriendInfo>();
    private List<SelectableFriendInfo> NowShowUserList = new List<SelectableFriendInfo>();
    private List<UiFriendInfo> panelList = new List<UiFriendInfo>();

    private void OnEnable()
    {
        // Without the permission, ConnectFrame stays hidden until the permission callback answers;
        // with it, the cells are rebuilt on each enable.
        if( !FacebookManager.Instance.HasFriendsPermission() ) {
            FacebookManager.Instance.UseFriendshipPermission( OnFacebookPermission );
	        ConnectFrame.SetActive( false );
        }
        else
        {
            UpdateLayout();
        }
    }

    private void UpdateLayout()
    {
        ConnectFrame.SetActive(true);
        Vector2 objSize = InviteInfoObj.GetRectTr.sizeDelta;
        for ( int i = 0; i < ReusableCellCount; i++ ) {
            UiFriendInfo temp = GameObject.Instantiate( InviteInfoObj.gameObject ).GetComponent<UiFriendInfo>();
            temp.GetRectTr.SetParent( ContentRect );
            // Cell i goes to column i % ColumnCount and row i / ColumnCount; with 2 columns, cell
            // 5 sits at (width, -2 × height).
            temp.GetRectTr.localPosition = new Vector3( objSize.x * ( i % ColumnCount ), -objSize.y * ( i / ColumnCount ), 0);
            temp.GetRectTr.localScale = Vector3.one;
            panelList.Add( temp );
            temp.SelectedStateChanged += SelectFriend;
        }

        cellHeight = objSize.y;
        SetInviteContents();
        RefreshList();
    }

    protected override void ClosePopupCall()
    {
        // Destroys the cells and forgets them, so the next UpdateLayout builds a fresh set;
        // ScrollValueChanged returns early while none exist.
        foreach ( Transform child in ContentRect ) {
            GameObject.Destroy( child.gameObject );
        }
        panelList.Clear();
    }

	public void SelectAll( bool _isOn )
	{
		if ( _isOn ) {
			// Select-all stops once the limit is reached: with a limit of 50 and 45 already
			// chosen, only the next 5 unselected visible friends are added.
			for ( int i = 0; i < NowShowUserList.Count && selectCount < SelectionLimit; i++ ) {
				if ( NowShowUserList[i].selected != _isOn ) {
					NowShowUserList[i].selected = _isOn;
					selectCount++;
				}
			}
		} else {
			// Clearing goes only through the visible friends, so selections hidden by a search
			// stay and are still counted.
			for ( int i = 0; i < NowShowUserList.Count; i++ ) {
				if ( NowShowUserList[i].selected ) {
					selectCount--;
				}
				NowShowUserList[i].selected = _isOn;
			}
			// Clearing lowers the count only by the visible friends that were cleared.
		}

		RefreshList();
	}

	private void SelectFriend( UiFriendInfo target )
    {
        SelectableFriendInfo info = target.GetFriendPanel.GetUserInfo as SelectableFriendInfo;
        // Acts only when the cell's state differs from the stored flag, so repeated events for the
        // same state change nothing.
        if (info.selected != target.IsSelected)
        {
            if (info.selected)
            {
                selectCount--;
            }
            else
            {
                // A new selection past the limit is refused: the cell is switched back off and the
                // stored flag and count stay as they were.
                if (selectCount >= SelectionLimit)
                {
                    PopupManager.Instance.PopupMessage( "You have selected exceeded number of friends." );
                    target.IsSelected = false;
                    return;
                }

                selectCount++;
            }
            
            info.selected = target.IsSelected;
        }
    }
    
    public void SearchFriends()
    {
        string keyword = SearchName.text;
        List<FriendInfo> result = new List<FriendInfo>();
        for (int i = 0; i < UserList.Count; i++ )
        {
            FriendInfo user = UserList[i];
            // The match is a case-insensitive substring test; an empty keyword matches everyone.
            // The results are the same SelectableFriendInfo objects, which ShowFriends casts back.
            if (user.name.IndexOf(keyword, System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                result.Add(user);
            }
        }
        ShowFriends(result, false);
    }

    private void SetInviteContents()
    {
    }

    private void SetupFriendList()
    {
    }

    private void ShowFriends( List<FriendInfo> GameUserList, bool _isListChange = true )
    {
        Vector2 objSize = InviteInfoObj.GetRectTr.sizeDelta;

        // Rows round up, so 5 friends in 2 columns need 3 rows; the content height is set to match
        // and scrolling goes back to the top.
        int rowCount = Mathf.CeilToInt( (float)GameUserList.Count / (float)ColumnCount );
        ContentRect.anchoredPosition = Vector2.zero;
        ContentRect.sizeDelta = new Vector2( ContentRect.sizeDelta.x, objSize.y * rowCount );

        if ( _isListChange )
            UserList.Clear();

        NowShowUserList.Clear();
        cellOffset = 0;
        itemOffset = 0;
        // The count restarts at zero only when the list is replaced; a search keeps the selections.
        if ( _isListChange )
            selectCount = 0;

        SelectableFriendInfo userTemp;
        for (int i = 0; i < GameUserList.Count; i++)
        {
            if ( _isListChange ) {
                userTemp = new SelectableFriendInfo(GameUserList[i]);
                UserList.Add(userTemp);
            } else {
                userTemp = GameUserList[i] as SelectableFriendInfo;
            }

            NowShowUserList.Add(userTemp);
        }
    }

    public void ScrollValueChanged(Vector2 pos)
    {
        if ( panelList.Count == 0 ) {
            return;
        }

        // Overscroll above the top is clamped to 0. With cellHeight 100, y 250, 2 columns and 20
        // cells: topLine 2, itemOffset 4, cellOffset 4.
        float undelayPos = Mathf.Max( 0, ContentRect.anchoredPosition.y );
        int topLine = Mathf.FloorToInt( undelayPos / cellHeight );
        itemOffset = topLine * ColumnCount;
        cellOffset = itemOffset % ReusableCellCount;
        
        int row = topLine;
        int cell = cellOffset;
        // Goes round the cells row by row from cellOffset, placing each at y = -cellHeight × row.
        // In the example, cells 4 and 5 go to row 2, up to 18 and 19 at row 9, then cells 0 and 1
        // to row 10 and cells 2 and 3 to row 11.
        for ( int i = 0; i < ReusableCellCount; row++ ) {
            RectTransform temp;
            for ( int j = 0; j < ColumnCount && i < ReusableCellCount; i++, j++ ) {
                temp = panelList[cell + j].GetRectTr;
                temp.anchoredPosition = new Vector2( temp.anchoredPosition.x, -cellHeight * row );
            }
            cell = ( cell + ColumnCount ) % ReusableCellCount;
        }
        
        RefreshList();
    }

    private void RefreshList()
    {
        SelectableFriendInfo fInfo;
        UiFriendInfo cell;
        for ( int i = 0; i < ReusableCellCount; i++ ) {
            // Uses the same wrap as the layout: cell (cellOffset + i) shows item itemOffset + i,
            // and cells past the end of the list are hidden.
            cell = panelList[(cellOffset + i) % ReusableCellCount];

            if ( itemOffset + i < NowShowUserList.Count ) {
                fInfo = NowShowUserList[itemOffset + i];
                cell.gameObject.SetActive( true );
                cell.SetFriendInfo( fInfo, fInfo.selected );
            } else {
                cell.gameObject.SetActive( false );
            }
        }
    }
    
    public void OnSendInvite()
    {
        List<string> inviteList = new List<string>();
        // Collects selections from the full list, including friends the current search hides.
        foreach ( SelectableFriendInfo user in UserList ) {
            if (!user.selected)
                continue;
            inviteList.Add(user.userId);
        }
        AccountManager.Instance.friendInfo.InviteFriends(inviteList.ToArray() );
    }

	public void OnNextBt()
    {
        SceneManager.LoadScene("Login");
    }

    private void OnFacebookPermission( bool success )
    {
        // When the permission is refused, DisConnectFrame is shown and ConnectFrame stays hidden.
        if( success ) {
            UpdateLayout();
        } else {
            DisConnectFrame.SetActive( true );
        }
    }
}
