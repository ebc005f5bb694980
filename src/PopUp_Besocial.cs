/*
 * Holds the social buttons. It opens the store rating page, the fan page, or blank mail and SMS
 * composers through URLs, and shares or invites through FacebookManager using localized share
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopUp_Besocial : PopUpCommon
{
    [SerializeField]
    GameObject Bt_Mail;
    void OnEnable()
    {
    }

    public static void Rate()
    {
        Application.OpenURL("market://details?id=com.ralrania.ssl");
    }

    public void BeFan()
    {
        Application.OpenURL("https://www.facebook.com/example-fan-page");
    }

    public void ShareGame()
    {
        FacebookManager.Instance.ShareWithFriends(DisplayTextUtil.FindDisplayText("share_app_title"),
            DisplayTextUtil.FindDisplayText("share_app_msg"),
            "http://cdn.example/share/06game.jpg");
    }
    public void Facebook()
    {
        FacebookManager.Instance.InviteFriends(null);
    }

    public void Mail()
    {
        // The mailto and sms URIs are handed to the OS with the recipient, subject and body all
        // left blank.
        Application.OpenURL("mailto: ?subject= &body= ");
    }

    public void Sms()
    {
        Application.OpenURL("sms: ?subject= &body= ");
    }
}
