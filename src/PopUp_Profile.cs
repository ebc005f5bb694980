/*
 * Lets the player edit the emblem, portrait and nickname in a working copy of the account's user
 * info, then posts the changed fields to the server. StartPopUp builds that copy in _info, and
 * each edit writes to it and calls Refresh to redraw the user panel. OnClickEmblem and
 * OnClickPortrait toggle a selection panel filled with icons built from table data, and picking an
 * icon updates _info through OnSelectedEmblem or OnSelectedPortrait. Clear tears down whatever the
 * current edit mode built, so it runs before every mode switch. Save sends only the fields that
 * differ from the account, and its callback writes the server's reply back into the account before
 * closing.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

public class PopUp_Profile : PopUpCommon, IPointerClickHandler
{
    /// <summary>
    /// Records which editor is open; Clear reads it to decide what to tear down.
    /// </summary>
    private enum EDIT_MODE
    {
        NONE,
        PORTRAIT,
        EMBLEM,
        NICKNAME
    }

    private EDIT_MODE editMode = EDIT_MODE.NONE;

    /// <summary>
    /// Working copy that this popup edits; the account's own info changes only in
    /// OnUserProfileCallback after a successful save.
    /// </summary>
    private UserInfo _info;

    [SerializeField]
    private UserPanel Profile_User;
    [SerializeField]
    private GameObject selectingPanel;
    [SerializeField]
    private GameObject emblemPrefab;
    [SerializeField]
    private GameObject portraitPrefab;
    [SerializeField]
    private RectTransform contentTransform;
    [SerializeField]
    private InputField nicknameField;
    /// <summary>
    /// Nickname texts shorter than this are rejected by OnChangedNickname.
    /// </summary>
    [SerializeField]
    private int nicknameMinLength = 3;

    /// <summary>
    /// The icon marked as chosen in the open list is made non-interactable, so clicking it again
    /// does nothing.
    /// </summary>
    private UiAchieveEmblemIcon selectedEmblem = null;
    private UiAchieveEmblemIcon selectedPortrait = null;

    public override void StartPopUp()
    {
        base.StartPopUp();
        // Replaces _info with a new UserInfo built from the account's current info each time the
        // popup opens, so the edits below start from the account's state.
        _info = new UserInfo(SingletonPattern.Singleton<AccountManager>.Instance.userInfo);
        // Clear runs before Refresh to end any mode left over from the last time the popup was
        // shown.
        Clear();
        Refresh();
    }

    protected override void ClosePopupCall()
    {
        base.ClosePopupCall();
        Clear();
    }

    public void Clear()
    {
        // Each mode undoes only what its own opener built: nickname mode focused the input field,
        // and the list modes created icons under contentTransform.
        switch (editMode)
        {
            case EDIT_MODE.NICKNAME:
                nicknameField.DeactivateInputField();
                break;
            case EDIT_MODE.PORTRAIT:
            case EDIT_MODE.EMBLEM:
                // Destroys every child icon so the next list starts empty; Unity defers Destroy to
                // the end of the frame, so the children still exist during this frame.
                foreach (Transform v in contentTransform)
                {
                    Destroy(v.gameObject);
                }
                break;
            default:
                break;
        }
        // The mode reset and panel hide run for every mode, including NONE, so Clear is valid at
        // any time.
        editMode = EDIT_MODE.NONE;
        selectingPanel.SetActive(false);
    }

    public void Refresh()
    {
        Profile_User.SetUserInfo(_info);
        nicknameField.text = _info.name;
    }

    /// <summary>
    /// Any click that reaches this popup closes an open icon list; while the panel is hidden the
    /// click is ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (selectingPanel.activeSelf)
            Clear();
    }

    /// <summary>
    /// Toggles the emblem list: pressing again while it is open closes it, and any other mode is
    /// cleared before it opens.
    /// </summary>
    public void OnClickEmblem()
    {
        if (editMode != EDIT_MODE.EMBLEM)
        {
            Clear();
            editMode = EDIT_MODE.EMBLEM;
            ShowEmblemList();
        }
        else
            Clear();
    }

    void ShowEmblemList()
    {
        selectingPanel.SetActive(true);
        int num = 0;
        // Keys are copied into a list before the loop, and only entries with keep set become
        // icons.
        List<int> keys = new List<int>(SingletonPattern.Singleton<TableManager>.Instance.EmblemDic.Keys);
        Table.Emblem.Data data;
        foreach (int key in keys)
        {
            data = SingletonPattern.Singleton<TableManager>.Instance.EmblemDic[key];
            if (data.keep)
            {
                GameObject icon = Instantiate(emblemPrefab);
                icon.transform.SetParent(contentTransform, false);
                string cond = string.Empty;
                // An emblem tied to an achievement shows that achievement's title as its
                // condition; otherwise the condition stays empty.
                Table.Achievement.Table achievement = SingletonPattern.Singleton<TableManager>.Instance.FindAchievementByEmblem(data.id);
                if (achievement != null)
                    cond = achievement.title;
                
                UiAchieveEmblemIcon Icon = icon.GetComponent<UiAchieveEmblemIcon>();
                    
                Icon.SetEmblem(data.id, cond, data.imagePath, data.keep, (UiAchieveEmblemIcon _icon) => { OnSelectedEmblem(_icon); });
                // SetSelected marks the account's current emblem, while the check below marks the
                // working copy's; the two differ after an unsaved pick when the list is reopened.
                Icon.SetSelected(data.id == SingletonPattern.Singleton<AccountManager>.Instance.userInfo.emblem);

                if (data.id == _info.emblem)
                {
                    selectedEmblem = Icon;
                    Icon.SetInteractable(false);
                }

                // num counts the created icons for the height calculation.
                num++;
            }
        }

        GridLayoutGroup grid = contentTransform.GetComponent<GridLayoutGroup>();
        // Sizes the content to fit every row: 7 icons with constraintCount 3 give 3 rows, so
        // height is top plus bottom padding plus 3 cell heights plus 2 spacings.
        int row = Mathf.CeilToInt((float)num / (float)grid.constraintCount);
        float height = grid.padding.top + grid.padding.bottom + (grid.cellSize.y * row) + (grid.spacing.y * (row - 1));
        contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, height);
        // Scrolls the content back to its start.
        contentTransform.localPosition = Vector2.zero;
    }
    void OnSelectedEmblem(UiAchieveEmblemIcon _icon)
    {
        // Picking the icon that is already selected does nothing.
        if (_icon == selectedEmblem)
            return;

        if (selectedEmblem != null)
            selectedEmblem.SetInteractable(true);
        
        selectedEmblem = _icon;
        selectedEmblem.SetInteractable(false);

        // Only the working copy changes; the account keeps its emblem until Save succeeds.
        _info.emblem = _icon.emblemId;

        Refresh();
    }

    public void OnClickPortrait()
    {
        if (editMode != EDIT_MODE.PORTRAIT)
        {
            Clear();
            editMode = EDIT_MODE.PORTRAIT;
            ShowPortraitList();
        }
        else
            Clear();
    }

    void ShowPortraitList()
    {
        selectingPanel.SetActive(true);
        int num = 0;
        // For a user whose type is "facebook", a first icon with id 0 shows the profile picture
        // URL from FacebookManager, so portrait id 0 selects that picture.
        if (_info.type != null && _info.type.Equals("facebook"))
        {
            int fb_emblem = 0;            
            string picture = SingletonPattern.Singleton<FacebookManager>.Instance.GetProfilePictureUrl(_info.userId);
			
            GameObject icon = Instantiate(portraitPrefab);
            icon.transform.SetParent(contentTransform, false);
            UiAchieveEmblemIcon Icon = icon.GetComponent<UiAchieveEmblemIcon>();

			Icon.SetPortrait(fb_emblem, string.Empty, picture, true, (UiAchieveEmblemIcon _icon) => { OnSelectedPortrait(_icon); });
            Icon.SetSelected(fb_emblem == SingletonPattern.Singleton<AccountManager>.Instance.userInfo.portrait);

            if (fb_emblem == _info.portrait)
            {
                selectedPortrait = Icon;
                Icon.SetInteractable(false);
            }
            num++;
        }

        // Table portraits follow, filtered by keep like the emblems; num includes the picture icon
        // when it is present.
        List<int> keys = new List<int>(SingletonPattern.Singleton<TableManager>.Instance.PortraitDic.Keys);
        Table.Emblem.Data data;
        foreach (int key in keys)
        {
            data = SingletonPattern.Singleton<TableManager>.Instance.PortraitDic[key];
            if (data.keep)
            {
                GameObject icon = Instantiate(portraitPrefab);
                icon.transform.SetParent(contentTransform, false);
                UiAchieveEmblemIcon Icon = icon.GetComponent<UiAchieveEmblemIcon>();

                Icon.SetPortrait(data.id, data.title, data.imagePath, data.keep, (UiAchieveEmblemIcon _icon) => { OnSelectedPortrait(_icon); });
                Icon.SetSelected(data.id == SingletonPattern.Singleton<AccountManager>.Instance.userInfo.portrait);

                if (data.id == _info.portrait)
                {
                    selectedPortrait = Icon;
                    Icon.SetInteractable(false);
                }

                num++;
            }
        }

        // Same row and height formula as the emblem list, with the picture icon counted.
        GridLayoutGroup grid = contentTransform.GetComponent<GridLayoutGroup>();
        int row = Mathf.CeilToInt((float)num / (float)grid.constraintCount);
        float height = grid.padding.top + grid.padding.bottom + (grid.cellSize.y * row) + (grid.spacing.y * (row - 1));
        contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, height);
        contentTransform.localPosition = Vector2.zero;
    }
    void OnSelectedPortrait(UiAchieveEmblemIcon _icon)
    {
        if (_icon == selectedPortrait)
            return;

        if (selectedPortrait != null)
            selectedPortrait.SetInteractable(true);
        
        selectedPortrait = _icon;
        selectedPortrait.SetInteractable(false);

        // As with emblems, only _info changes until Save succeeds.
        _info.portrait = _icon.emblemId;

        Refresh();
    }

    /// <summary>
    /// Enters nickname mode, clearing any icon list first, and focuses the field; pressing again
    /// while already in the mode just refocuses it.
    /// </summary>
    public void OnClickNickname()
    {
        if (editMode != EDIT_MODE.NICKNAME)
        {
            Clear();
            editMode = EDIT_MODE.NICKNAME;
           
        }
        nicknameField.ActivateInputField();
    }

    /// <summary>
    /// Reads the field's own text; with the default minimum of 3, "ab" fails and Refresh resets the
    /// field from _info without storing anything.
    /// </summary>
    public void OnChangedNickname(string _nickname)
    {
        if (nicknameField.text.Length < nicknameMinLength)
        {
            Refresh();
            return;
        }
        _info.nickName = nicknameField.text;
    }

    public void Save()
    {
        // If the session parameters come back null, the save stops before any loading popup is
        // shown.
        Dictionary<string, object> sessionParameter = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (sessionParameter == null) return;

        // The loading popup is keyed "editprofile" so that the callback hides the same one.
        PopupManager.Instance.ShowLoadingPopUp("editprofile", 0.7f);

        // Only changed fields are added, so an unchanged profile still posts with just the session
        // parameters.
        if (_info.nickName != SingletonPattern.Singleton<AccountManager>.Instance.userInfo.nickName)
            sessionParameter.Add("nickName", _info.nickName);

        if (_info.emblem != SingletonPattern.Singleton<AccountManager>.Instance.emblem)
            sessionParameter.Add("emblemId", _info.emblem);

        if (_info.portrait != SingletonPattern.Singleton<AccountManager>.Instance.userInfo.portrait)
            sessionParameter.Add("portraitId", _info.portrait);

        // The server's reply is handled in OnUserProfileCallback.
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_USER_PROFILE, sessionParameter, OnUserProfileCallback);
    }

    void OnUserProfileCallback(LitJson.JsonData _data)
    {
        // The loading popup is hidden first, on success and failure alike.
        PopupManager.Instance.HideLoadingPopUp("editprofile");
        ResponseUtil res = new ResponseUtil(_data);
        if (res.IsSuccess)
        {
            // Each field is copied into the account only if the server returned it, so the account
            // takes the server's values rather than _info's.
            if(res.data.Keys.Contains("nickName"))
                SingletonPattern.Singleton<AccountManager>.Instance.userInfo.nickName = (string)res.data["nickName"];
            if(res.data.Keys.Contains("myEmblem"))
                SingletonPattern.Singleton<AccountManager>.Instance.emblem = (int)res.data["myEmblem"];
            if (res.data.Keys.Contains("myPortrait"))
                SingletonPattern.Singleton<AccountManager>.Instance.userInfo.portrait = (int)res.data["myPortrait"];

            ClosePopup();
        }
        else
        {

            // On failure the popup stays open with its edits and shows the server's message.
            PopupManager.Instance.PopupMessage(res.codeMessage);
        }
    }
}
