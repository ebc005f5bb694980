/*
 * Confirmation popup: LogOut calls AccountManager.Logout and then loads the Login scene, while
 * Cancel only closes.
 */
using UnityEngine.SceneManagement;

public class PopUp_LogOut : PopUpCommon
{
    public void LogOut()
    {
        AccountManager.Instance.Logout();
        SceneManager.LoadScene("Login");
    }

    public void Cancel()
    {
        ClosePopup();
    }
}
