/*
 * Shows a notice or error popup whose text and buttons come from the parameter list on the base
 * popup, chosen by how many entries that list holds. StartPopUp routes the list to one of two
 * Setup overloads. The error overload stores a code that ClosePopupCall checks when the popup
 * closes, sending session failures back to the Login scene. Button callbacks are added as
 * listeners in Setup and removed again in OnDisable, so a reused popup does not keep earlier
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NoticePopup : PopUpCommon
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text firstText;
    [SerializeField]
    private Text secondText;
    [SerializeField]
    private GameObject okButton;
    [SerializeField]
    private GameObject closeButton;

    private UnityAction okFunction;
    private UnityAction closeFunction;
    
    /// <summary>
    /// Set only by the error-code Setup. ClosePopupCall compares it with the session error codes
    /// and resets it to 0 after acting, so a later close does not load the scene again.
    /// </summary>
    private int errorCode;

    public override void StartPopUp()
    {
        base.StartPopUp();
        if (PopParametas == null)
            return;

        // The entry count selects the layout. 1 is a message with an OK button, 2 is a message
        // plus an error code, 5 leaves out the second line, and 6 gives both lines. Any other
        // count leaves the popup unchanged. Each entry must already have the type it is cast to,
        // or the cast throws.
        switch (PopParametas.Count)
        {
            case 1:
                Setup((string)PopParametas[0], null, "OK");
                break;
            case 2:
                Setup((string)PopParametas[0], (int)PopParametas[1]);
                break;
            case 5:
                Setup((string)PopParametas[0], null, (string)PopParametas[1], (System.Action)PopParametas[2], (string)PopParametas[3], (System.Action)PopParametas[4]);
                break;
            case 6:
                Setup((string)PopParametas[0], (string)PopParametas[1], (string)PopParametas[2], (System.Action)PopParametas[3], (string)PopParametas[4], (System.Action)PopParametas[5]);
                break;
            default:
                break;
        }
    }

    private void Setup(string _codeMessage, int _code)
    {
        errorCode = _code;
        firstText.text = string.Format("error {0}", _code);
        secondText.text = _codeMessage;
    }



    private void Setup(string _message1, string _message2 = null, string _yesText = null, System.Action _yesFunction = null, string _noText = null, System.Action _noFunction = null)
    {
        firstText.text = _message1;
        secondText.text = _message2;

        secondText.gameObject.SetActive(_message2 != null);

        if (_yesText != null)
        {
            okButton.GetComponentInChildren<Text>().text = _yesText;
        }
        okButton.SetActive(true);

        if (_yesFunction != null)
        {
            okFunction = new UnityAction(_yesFunction);
            okButton.GetComponent<Button>().onClick.AddListener(okFunction);
        }

        if (_noText != null)
        {
            closeButton.GetComponentInChildren<Text>().text = _noText;
            closeButton.SetActive(true);
        }

        if (_noFunction != null)
        {
            closeFunction = new UnityAction(_noFunction);
            closeButton.GetComponent<Button>().onClick.AddListener(closeFunction);
        }
    }

    protected override void ClosePopupCall()
    {
        if (errorCode == WWWResult.SESSION_INVALID || errorCode == WWWResult.SESSION_TIMEOUT)
        {
            errorCode = 0;
            SceneLoader.Instance.LoadScene("Login");
        }
    }

    /// <summary>
    /// 확인 버튼을 눌럿을때 팝업을 닫는 함수 호출
    /// </summary>
    public void OkButtonClicked()
    {
        ClosePopup();
    }

    // 버튼 클릭 이벤트 소멸자
    private void OnDisable()
    {
        if (okFunction != null)
        {
            okButton.GetComponent<Button>().onClick.RemoveListener(okFunction);
            okFunction = null;
        }
        if (closeFunction != null)
        {
            closeButton.GetComponent<Button>().onClick.RemoveListener(closeFunction);
            closeFunction = null;
        }
    }

}
