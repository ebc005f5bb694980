/*
 * Popup in which Connect loads the Login scene, but only when the account has a session. Later
 * hides the popup through PopupManager's queue.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

public class PopUp_FaceBookCon : PopUpCommon
{
    public void Connect()
    {
        if (AccountManager.Instance.hasSession == false)
            return;
        OnLogoutSuccess();
    }

    public void Later()
    {
        PopupManager.Instance.PopupHideRemoveQ();
    }

    private void LogoutCallback(JsonData data)
    {
        // On a success code the account is cleared and Login is loaded; the popup is hidden
        // whatever the code.
        int code = (int)data["code"];
        if (code == WWWResult.SUCCESS)
        {
            AccountManager.Instance.Clear();
            OnLogoutSuccess();
        }
        PopupManager.Instance.PopupHideRemoveQ();
    }

    void OnLogoutSuccess()
    {
        SceneManager.LoadScene("Login");
    }

}
