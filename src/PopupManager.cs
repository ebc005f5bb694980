/*
 * Shows, stacks and queues popups loaded from "Common/" prefabs, plus a loading overlay, through
 * Instance. Each popup is wrapped in an empty parent object, cached by name for reuse and given
 * the parameter list from the latest PopupShow call. At most one popup is current: a new one shown
 * with _isVisible pushes the current one onto a stack, otherwise it waits in a queue, and hiding
 * the current one restores the newest still-active stacked popup before any queued one. Some popup
 * names first post a server request under the loading overlay and open half a second after the
 * reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// 팝업과 메세지를 요청하는 요청자 클래스
public class PopupManager : MonoBehaviour
{
    // 사용할 팝업 부모 객체
    [SerializeField]
    RectTransform PopStackParent = null;
    /// <summary>
    /// Holds the wrapper of the current popup and of newly made popups; wrappers of stacked popups
    /// are moved under PopStackParent and back here when they return.
    /// </summary>
    [SerializeField]
    RectTransform PopParent = null;
    /// <summary>
    /// Parent of the loading popup and of the service notice object made in Awake, so neither takes
    /// part in the stack or queue.
    /// </summary>
    [SerializeField]
    RectTransform PopPacketParent = null;
    /// <summary>
    /// Dimming cover behind popups; looked up by name on first use if unassigned, shown whenever a
    /// popup is shown and hidden once none remains.
    /// </summary>
    [SerializeField]
    GameObject PopBackCover = null;

    // 팝업에서 사용할 파라메터
    List<object> PopUpParam = null;

    /// <summary>
    /// Popups that arrived while another was current; each sits inactive until dequeued.
    /// </summary>
    Queue PopUpQ = new Queue();  // 팝업 대기열
    /// <summary>
    /// Popups covered by a newer one, newest on top; a popped entry that is destroyed or
    /// deactivated is skipped.
    /// </summary>
    Stack PopUpStack = new Stack(); // 활성화 팝업 스택
    /// <summary>
    /// Maps a popup name to its cached instance; only that instance is reused, and only it is
    /// deactivated rather than destroyed on hide.
    /// </summary>
    Dictionary<string, GameObject> PopUpDictionary = new Dictionary<string, GameObject>(); // 류일성 팝업객체를 보관하기 위한 딕셔너리

    public GameObject CurShowPopUp { get; private set; }    // 현재 실행중인 팝업

    PopUp_Loading LoadingPopUp = null;  // 로딩 팝업 (내부 체크를 위해 예외 처리함)
    /// <summary>
    /// Ids of callers waiting on the loading popup; it stays visible until the set is empty, and a
    /// repeated id counts once.
    /// </summary>
    HashSet<string> loadingPopupObjects = new HashSet<string>();        // 로딩 팝업이 필요한 곳 id를 표현하기 위해

    public RectTransform ParentTransform { get { return PopParent; } }

    // 인스턴스
    static PopupManager _instance = null;
    /// <summary>
    /// Set in Awake, so the last manager to wake wins; cleared only by the instance that owns it.
    /// </summary>
    public static PopupManager Instance { get { return _instance; } }

    void Awake()
    {
        _instance = this;
        RectTransform rectTransform = GetComponent<RectTransform>();
        // With the bottom anchor at 0, the bottom offset is reset to 0 so the panel reaches its
        // parent's bottom edge.
        if( rectTransform.anchorMin.y == 0f )
        {
            rectTransform.offsetMin = new Vector2( rectTransform.offsetMin.x, 0f );
        }

        float standard = 1.5f;
        Camera cam = Camera.main;
        // Screens narrower than 3:2 get both popup parents scaled by aspect/1.5 after rounding the
        // aspect to two decimals, e.g. 1280x1024 gives 1.25, then 1.25/1.5 ≈ 0.833; wider screens
        // keep scale 1.
        float radio = cam.pixelRect.width / cam.pixelRect.height;
        if( radio < standard )
        {
            string strTemp = radio.ToString( "N2" );
            radio = float.Parse( strTemp );
            radio /= standard;

            PopParent.localScale = Vector3.one * radio;
            PopStackParent.localScale = Vector3.one * radio;
        }

        // Creates the service notice object under PopPacketParent, so that field must be assigned
        // before Awake.
        VaildateServiceNotice();
    }

    void OnDestroy()
    {
        if ( _instance == this )
        {
            _instance = null;
        }
    }


    // 일반적인 안내 팝업 *********************************************
    public void PopupNotice(int _code, string _message)
    {
        // Parameters go to NoticePopup in the order message, code; _isVisible makes it stack over
        // any current popup.
        List<object> paramList = new List<object> { _message, _code };
        PopupShow("NoticePopup", true, paramList, 0.6f);
    }

    public void PopupMessage(string _message)
    {
        List<object> paramList = new List<object> { _message };
        PopupShow("NoticePopup", true, paramList, 0.6f);
    }

    public void PopupMessageDialog(string _message, string _okText, Action _okFunction, string _cancelText, Action _cancelFunction)
    {
        // Passed to the popup as PopParametas in this order: message, ok label, ok action, cancel
        // label, cancel action.
        List<object> paramList = new List<object> { _message, _okText, _okFunction, _cancelText, _cancelFunction };
        PopupShow("NoticePopup", true, paramList, 0.6f);
    }

    /// <summary>
    /// 아래 OnPopupResult 델리게이트와 결합해서 바톤터치 처럼 사용하도록 하는 함수
    /// </summary>
    /// <param name="_popname"></param>
    /// <returns></returns>
    public GameObject PopupResultShow(string _popname, float _popupSize = 0.6f)
    {
        // Skips the server-data check and does not set PopUpParam, so the popup receives whatever
        // list the last PopupShow stored; it always stacks over a current popup, and with nothing
        // else open the back cover is transparent.
        GameObject showPopUp = null;

        showPopUp = MakePopUp(_popname, PopParent);
        ShowPopUp(showPopUp, true, false);

        SetSubParentSize(showPopUp, _popupSize);

        return showPopUp;
    }

    GameObject PopupSubParentSetting(GameObject _popup)
    {
        // The wrapper takes the popup's name and sits at local origin with unit scale; stacking
        // moves this wrapper, and hiding a non-cached popup destroys it.
        GameObject subParen = new GameObject(_popup.name);
        subParen.AddComponent<RectTransform>();

        _popup.transform.SetParent(subParen.transform, false);
        subParen.transform.localPosition = Vector3.zero;
        subParen.transform.localScale = Vector3.one * 1f;

        return subParen;
    }

    // 팝업 보여주기
    // _isVisible : 팝업을 스택에 쌓아둔다. 이전 팝업이 완성상영되면 팝업이 보여진다.
    public void PopupShow(string _popname, bool _isVisible = false, List<object> _param = null, float _popupSize = 0.6f)
    {
        // Stored before the check so a popup deferred for server data still gets these parameters
        // when MakePopUp runs after the reply, unless another PopupShow replaces them first.
        PopUpParam = _param;

        // 서버 통신이 필요한 팝업이면 해당 플래그를 true로 변경.
        // 서버 통신이 끝난 후  ShowLoadingPopUp() 함수 처리가 필요하다.
        if ( CheckNeedPacketData( _popname ) )
            return;

        Show( _popname, _isVisible, _popupSize );
    }

    private void SetSubParentSize(GameObject _popup, float _popupSize)
    {
    }

    // 팝업 숨기기
    public void PopupHideRemoveQ(string _nexpopname = null)
    {
        // 대기중인 팝업이 열릴 수도 있기 때문에 모조리 다 제거
        PopUpQ.Clear();
        PopUpStack.Clear();

        // This deactivates the popup itself, so its wrapper stays active for reuse.
        CurShowPopUp.SetActive(false);
        CurShowPopUp = null;

        // 다음 팝업이 있으면 팝업을 표현한다.
        if (_nexpopname != null)
        {
            // CurShowPopUp is now null, so the next popup is shown directly instead of queued.
            PopupShow(_nexpopname);
        }
        else
        {
            // With no current popup this only runs ShowNextPopUp, which finds empty collections
            // and hides the back cover.
            HidePopUp();
        }
    }

    public void PopupHide(GameObject _popup, string _nexpopname = null)
    {
        // Clears CurShowPopUp only when _popup is the current one.
        HidePopUp(_popup);

        // 다음 팝업이 있으면 팝업을 표현한다.
        if (_nexpopname != null)
        {
            // Uses _isVisible false, so if another popup is still current the named one is queued
            // behind it.
            PopupShow(_nexpopname);
        }
        else
        {
            // 현재 보여주고 있는 팝업이 없으면 이전 스택이나 큐를 확인해서 보여준다.
            ShowNextPopUp();
        }
    }

    // 스택, 큐 등을 체크하지 않고 바로 팝업을 보여준다.
    void Show(string _popname, bool _isVisible = false, float _popupSize = 0.6f)
    {
        // Used after a server reply so the popup opens without requesting its data again.
        GameObject showPopUp = null;

        showPopUp = MakePopUp(_popname, PopParent);

        SetSubParentSize(showPopUp, _popupSize);

        ShowPopUp(showPopUp, _isVisible);
    }

    private GameObject GetPopBackCover()
    {
        // GameObject.Find only finds active objects, so an unassigned cover must be active when
        // first looked up.
        if (PopBackCover == null) PopBackCover = GameObject.Find("PopBackCover");
        return PopBackCover;
    }


    // 현재 팝업이 존재하면 쌓아두고, 아니면 팝업을 보여준다.
    void ShowPopUp(GameObject curPop, bool _isVisible = false, bool _isBackCover = true)
    {
        // _isVisible settles the clash: true pushes the current popup and moves its wrapper under
        // PopStackParent, false parks the new popup inactive in the queue and returns without
        // touching the cover.
        if (CurShowPopUp != null)
        {
            if (_isVisible)
            {
                PopUpStack.Push(CurShowPopUp);
                CurShowPopUp.transform.parent.SetParent(PopStackParent);
            }
            else
            {
                curPop.SetActive(false);
                PopUpQ.Enqueue(curPop);
                return;
            }
        }

        // Runs while CurShowPopUp still refers to any pushed popup, so the cover stays dimmed
        // whenever something else is open.
        SetBackCoverColor(_isBackCover);

        CurShowPopUp = curPop;
        // Re-parents the wrapper under PopParent in case it was last left under PopStackParent.
        CurShowPopUp.transform.parent.SetParent(PopParent);
        CurShowPopUp.SetActive(true);

        //트윈 효과 추가
        PopUpCommon popUpCommon = CurShowPopUp.GetComponent<PopUpCommon>();
        if (popUpCommon != null)
        {
            popUpCommon.StartPopUp();
        }

        GetPopBackCover().SetActive(true);
    }

    /// <summary>
    /// 팝업의 배경색을 변경하기위해 생성
    /// 기존의 형식을 유지하고자 파라미터값에 따라 다르게 처리해 주었음
    /// 입력되지 않은 경우 true로 판단해서 그대로 동작하도록 설정
    /// </summary>
    /// <param name="_isBackCover"></param>
    public void SetBackCoverColor(bool _isBackCover)
    {
        // Dims to 41% black unless the caller asks for no cover and nothing is current, queued or
        // stacked; then the cover is made fully transparent.
        if (_isBackCover || CurShowPopUp != null || PopUpQ.Count > 0 || PopUpStack.Count > 0)
        {
            GetPopBackCover().GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.41f);
        }
        else
        {
            GetPopBackCover().GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        }
    }

    // 팝업창 없애기
    void HidePopUp()
    {
        // Hides the current popup, then promotes the next one from the stack or queue.
        HidePopUp(CurShowPopUp);
        // Q에 저장된 팝업 보여주기
        ShowNextPopUp();
    }

    void HidePopUp(GameObject popup)
    {
        if (popup != null)
        {
            // Relies on popup.name being a dictionary key, which MakePopUp registers for each name
            // it instantiates.
            if (PopUpDictionary[popup.name] == popup)
            {
                // The cached instance is only deactivated, keeping it and its wrapper for reuse;
                // extra instances made while it was busy lose their wrapper.
                popup.SetActive(false);
            }
            else
            {
                UnityEngine.Object.Destroy(popup.transform.parent.gameObject);
            }
            if (popup == CurShowPopUp)
            {
                CurShowPopUp = null;
            }
        }
    }

    // 팝업 숨기고 이전 팝업 보여주기
    void ShowNextPopUp()
    {
        // Stack entries win over the queue; destroyed or inactive stacked popups, such as ones
        // hidden while covered, are dropped and the next is popped.
        bool isRecallPopUp = false;
        while (CurShowPopUp == null && PopUpStack.Count > 0)
        {
            CurShowPopUp = PopUpStack.Pop() as GameObject;
            if (CurShowPopUp == null || CurShowPopUp.activeSelf == false)
            {
                CurShowPopUp = null;
                continue;
            }
            isRecallPopUp = true;
        }
        // Queued popups are taken as they are, without the destroyed or inactive check used for
        // the stack.
        while (CurShowPopUp == null && PopUpQ.Count > 0)
        {
            CurShowPopUp = PopUpQ.Dequeue() as GameObject;
        }

        if (CurShowPopUp != null)
        {
            CurShowPopUp.transform.parent.SetParent(PopParent);
            CurShowPopUp.SetActive(true);

            PopUpCommon popUpCommon = CurShowPopUp.GetComponent<PopUpCommon>();
            // A popup returning from the stack gets RecallPopUp, a dequeued one StartPopUp; both
            // expect a PopUpCommon component.
            if (isRecallPopUp)
            {
                popUpCommon.RecallPopUp();
            }
            else
            {
                popUpCommon.StartPopUp();
            }

            // 팝업 오브젝트를 가장 앞쪽으로 보내기 위해.
            {
                // A popup at sibling index 0 under its wrapper is moved to index 1; any higher
                // index is left alone.
                int index = CurShowPopUp.transform.GetSiblingIndex();
                if (index <= 0)
                {
                    index = 1;
                    CurShowPopUp.transform.SetSiblingIndex(index);
                }
            }
        }
        else
        {
            // 남은 팝업 없는 경우 비활성화 시킨다.
            GetPopBackCover().SetActive(false);
        }
    }

    // 팝업 생성
    GameObject MakePopUp(string _popname, Transform _parent)
    {
        GameObject popup = null;
        GameObject subParent = null;

        // The cached instance is reused only when alive and not current, queued or stacked; a busy
        // one forces a second instance so one object never appears twice.
        if ( PopUpDictionary.ContainsKey(_popname) )
        {
            GameObject memorypop = PopUpDictionary[_popname];
            // 유니티가 지저분한게 오브젝트가 삭제되면 컬렉션의 오브젝트들에 모두 null.이 시전된다.
            if (memorypop == null)
            {
                // Dropping the stale entry lets the fresh instance below be registered under this
                // name.
                PopUpDictionary.Remove(_popname);
            }
            else if (memorypop == CurShowPopUp ||
                PopUpQ.Contains(memorypop) ||
                PopUpStack.Contains(memorypop))
            {
                memorypop = null;
            }

            if (memorypop != null)
            {
                popup = memorypop;
            }
        }

        if (popup == null)
        {
            // 팝업 만들기
            GameObject popPrefab = UserResourceLoad.PrefabLoad("Common/", _popname);
            if (popPrefab == null)
                return null;

            popup = Instantiate(popPrefab);
            popup.name = _popname;
            subParent = PopupSubParentSetting(popup);
            // Passing false keeps local layout values, so the wrapper fits the parent instead of
            // keeping a world position.
            subParent.transform.SetParent(_parent, false);

            // 팝업을 다시 사용하기 위해 딕셔너리에 저장해 둔다.
            if (!PopUpDictionary.ContainsKey(_popname))
            {
                PopUpDictionary.Add(_popname, popup);
            }
        }

        
        if (popup != null)
        {
            // 팝업에 파라메터 저장
            popup.GetComponent<PopUpCommon>().PopParametas = PopUpParam;
        }

        return popup;
    }

    public bool IsExist(string _popname)
    {
        // True only when the cached instance for the name is current, queued or stacked; false
        // when never made, destroyed, or cached but idle.
        if ( PopUpDictionary.ContainsKey(_popname) )
        {
            GameObject memorypop = PopUpDictionary[_popname];
            if( memorypop == null )
            {
                return false;
            }
            else if( memorypop == CurShowPopUp ||
                PopUpQ.Contains(memorypop) ||
                PopUpStack.Contains(memorypop))
            {
                return true;
            }
        }

        return false;
    }


    // 서버에서 데이터를 받아와야 표시할수 있는 팝업 ***********************************

    string CallEndRequestPopName = null;

    // 각 팝업이 필요로 하는 서버 데이터를 체크해서 요청한다.
    bool CheckNeedPacketData(string _nowPopUp)
    {
        // Cleared on every PopupShow, so a second PopupShow before a pending reply arrives drops
        // the earlier pending name and that popup is not opened.
        CallEndRequestPopName = null;

        // 서버에서 보상 테이블 데이터를 얻어온다.
        if (_nowPopUp == "Pop_VIP" || _nowPopUp == "Pop_Benefit")
        {
            // VIP and benefit popups request the table only when TableManager says the current
            // grade needs it; the vault popup requests every time.
            if (SingletonPattern.Singleton<TableManager>.Instance.NeedVipTableRequest(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade))
            {
                RequestVipTable(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade, -1);
                CallEndRequestPopName = _nowPopUp;
            }
        }
        else if (_nowPopUp == "Pop_Vault")
        {
            RequestVaultTabel(SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade, -1);
            CallEndRequestPopName = _nowPopUp;
        }

        if (CallEndRequestPopName != null)
        {
            // Returning true stops PopupShow; the popup opens later from LoadingPopDelayClose.
            ShowLoadingPopUp("packetdata", 0.7f);
            return true;
        }

        return false;
    }

    public void ShowLoadingPopUp(string _id, float _alpha = 0.7f)
    {
        // Goes through MakePopUp for caching but never through ShowPopUp, so it never becomes
        // current, queued or stacked and the cached instance is reused.
        LoadingPopUp = MakePopUp("Pop_Loading", PopPacketParent).GetComponentInChildren<PopUp_Loading>();
        LoadingPopUp.PopUpLoading_SetAlpha(_alpha);
        LoadingPopUp.gameObject.SetActive(true);
        loadingPopupObjects.Add(_id);
    }

    public void HideLoadingPopUp(string _id = null)
    {
        // A null or empty id drops every waiter; otherwise the overlay stays until the last id
        // goes, e.g. show "a", show "b", hide "a" keeps it, hide "b" hides it.
        if (string.IsNullOrEmpty(_id))
            loadingPopupObjects.Clear();
        else
            loadingPopupObjects.Remove(_id);

        if (LoadingPopUp != null && loadingPopupObjects.Count == 0)
            LoadingPopUp.gameObject.SetActive(false);
    }

    // 로딩 팝업을 숨긴다.
    public void HideLoadingPopUp_afterPacket(JsonData data)
    {
        // On success the table is stored before the delayed close opens the popup; any other code
        // loads the Login scene.
        int code = (int)data["code"];
        if (code == WWWResult.SUCCESS)
        {
            // 패킷으로 얻어온 데이터를 각 팝업들에게 전해준다.
            SetPacketData(data);
            if (LoadingPopUp != null)
            {
                StartCoroutine(LoadingPopDelayClose(0.5f));
            }
        }
        else
        {
            SceneManager.LoadScene("Login");
        }
    }

    // 지정된 키의 유저 데이터를 요청할 때에 로딩 팝업을 노출.
    public void ShowLoadingPopUpWithUserData(List<string> _keys, float _alpha = 0.7f)
    {
        ShowLoadingPopUp("packetdata", _alpha);
        RequestGetUserData(_keys, HideLoadingPopUp_UserData);
    }

    // 유저 데이터 요청 받았을 때에 로딩 팝업을 숨긴다.
    void HideLoadingPopUp_UserData(JsonData _data)
    {
        int code = (int)_data["code"];
        if (code == WWWResult.SUCCESS)
        {
            SingletonPattern.Singleton<AccountManager>.Instance.ParseUserData(_data["data"]);
        }
        // Closes even on failure; user data is parsed only on success.
        StartCoroutine(LoadingPopDelayClose(0.5f));
    }

    IEnumerator LoadingPopDelayClose(float _delayTime)
    {
        // Waits, removes the "packetdata" waiter, then opens any pending popup with Show, so it is
        // queued rather than stacked if another popup is current.
        yield return new WaitForSeconds(_delayTime);
        HideLoadingPopUp("packetdata");
        if (CallEndRequestPopName != null)
        {
            Show(CallEndRequestPopName);
            CallEndRequestPopName = null;
        }
    }


    // 각 서버 패킷으로 얻어온 데이터를 각 팝업들에게 전해준다.
    void SetPacketData(JsonData _data)
    {
        // The pending name from CheckNeedPacketData picks which table this reply fills.
        if (CallEndRequestPopName == "Pop_VIP"
            || CallEndRequestPopName == "Pop_Benefit" )
        {
            SingletonPattern.Singleton<TableManager>.Instance.SetVipTable(_data);
        }

        else if (CallEndRequestPopName == "Pop_Vault")
        {
            SingletonPattern.Singleton<TableManager>.Instance.SetVaultTable(_data);
        }
    }

    void RequestVipTable(int _startLv, int _endLv)
    {
        var parameters = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (parameters == null) return;

        // -1 means no bound and leaves the parameter out; both callers here pass -1 for the end
        // level.
        if (_startLv != -1)
        {
            parameters.Add("start_level", _startLv);
        }
        if (_endLv != -1)
        {
            parameters.Add("end_level", _endLv);
        }
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VIP_TABLE, parameters, HideLoadingPopUp_afterPacket);
    }

    void RequestVaultTabel(int _startLv, int _endLv)
    {
        var parameters = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (parameters == null) return;

        if (_startLv != -1)
        {
            parameters.Add("start_level", _startLv);
        }
        if (_endLv != -1)
        {
            parameters.Add("end_level", _endLv);
        }
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VAULT_TABLE, parameters, HideLoadingPopUp_afterPacket);
    }

    void RequestGetUserData(List<string> _keys, WWWManager.DelegateFunction _callback)
    {
        var parameters = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (parameters == null) return;

        object keys = null;
        if (_keys != null)
        {
            // Keys are serialised to JSON and read back as a List<string>; a null list leaves
            // "keys" out.
            keys = JsonMapper.ToObject<List<string>>(JsonMapper.ToJson(_keys));
        }

        if (keys != null)
        {
            parameters.Add("keys", keys);
        }

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_USER_DATA
                                                , parameters
                                                , _callback);
    }

    #region NoticePanel_Jackpot
    JackpotNoticePanel jacpotNoticePanel;
    JackpotNoticePanel JacpotNoticePanel
    {
        get
        {
            // Found by name on first access and cached; while the panel is missing or inactive
            // each call searches again and the notice methods do nothing.
            if (jacpotNoticePanel == null)
            {
                GameObject noticeObj = GameObject.Find("JackpotNoticePanel");
                if (noticeObj != null)
                {
                    jacpotNoticePanel = noticeObj.GetComponent<JackpotNoticePanel>();
                }
            }

            return jacpotNoticePanel;
        }
    }

    public void PauseAnnounce(string slotId)
    {
        if (JacpotNoticePanel != null)
        {
            JacpotNoticePanel.Pause( slotId );
        }
    }

    public void ResumeAnnounce()
    {
        if (JacpotNoticePanel != null)
        {
            JacpotNoticePanel.Resume();
        }
    }

    public void ReceivedWinNotice(JackpotNotice.NoticeData data)
    {
        if (JacpotNoticePanel != null)
        {
            // Win notices are added only when the account has jackpot announcements on.
            if( SingletonPattern.Singleton<AccountManager>.Instance.IsJackPotAnnounceOn )
            {
                JacpotNoticePanel.Add( data );
            }
        }
    }
    #endregion

    #region NoticePanel_ServiceCenter
    ServiceNoticePanel _serviceNoticePanel;

    void VaildateServiceNotice()
    {
        // Created once, under PopPacketParent, outside the popup stack and queue.
        if (_serviceNoticePanel == null)
        {
            var serviceNoticeObj = new GameObject("ServiceNotice");
            serviceNoticeObj.transform.SetParent(PopPacketParent, false);
            _serviceNoticePanel = serviceNoticeObj.AddComponent<ServiceNoticePanel>();
        }
    }

    public static void ReceivedServiceNotice(string msg)
    {
        // Forwards to the static ServiceNoticePanel.Add, so no manager instance is needed.
        ServiceNoticePanel.Add(msg);
    }
    #endregion
}
