using UnityEngine;
using DG.Tweening;

/// <summary>
/// Store버튼
/// </summary>
public class StoreButton : MonoBehaviour
{
    /// <summary>
    /// 앱 스토어 링크
    /// </summary>
    [SerializeField]
    string AppStoreLink;

    /// <summary>
    /// 구글 스토어 링크
    /// </summary>
    [SerializeField]
    string GoogleStoreLink;

    void Awake()
    {
        // Hidden at startup; something else must activate it for it to show.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 앱스토어 버튼 눌림
    /// </summary>
    public void OnAppStoreButtonClick()
    {
        // The link is escaped first because it is embedded inside a single-quoted JavaScript
        // literal that the page evaluates.
        var _str = "window.open('" + EscapeJs(AppStoreLink) + "', '_blank');";
        Application.ExternalEval(_str);
    }
    /// <summary>
    /// 구글 스토어 버튼 눌림.
    /// </summary>
    public void OnGoogleButtonClick()
    {
        var _str = "window.open('" + EscapeJs(GoogleStoreLink) + "', '_blank');";
        Application.ExternalEval(_str);
    }

    /// <summary>
    /// 자바스크립트 문자열 안에 넣을 수 있도록 이스케이프
    /// </summary>
    static string EscapeJs(string _value)
    {
        if (string.IsNullOrEmpty(_value))
        {
            return _value;
        }

        // Backslashes have to be doubled first, otherwise the backslashes added for quotes and
        // newlines would be doubled as well.
        return _value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
    }

}
