/*
 * Quits the application or closes the popup.
 */
using UnityEngine;

public class PopUp_Quit : PopUpCommon
{
    public void Quit()
    {

        Application.Quit();
    }

    public void Cancel()
    {
        ClosePopup();
    }
}
