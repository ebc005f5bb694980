/*
 * Confirms deleting a mail: the first popup parameter, unboxed as an int, goes to
 * MailManager.RemoveMail, and the popup closes either way.
 */
using UnityEngine;

public class PopUp_MailDelete : PopUpCommon
{
    public void OkBt()
    {
        if( PopParametas != null)
        {
            MailManager.Instance.RemoveMail((int)PopParametas[0]);
        }
        ClosePopup();
    }
}
