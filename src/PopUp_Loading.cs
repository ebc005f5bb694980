/*
 * Loading popup whose background can be faded: PopUpLoading_SetAlpha sets it to white with the
 * given alpha, replacing any earlier tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp_Loading : PopUpCommon
{
    [SerializeField]
    private Image           PopUpLoading_Bg;
   
    public void PopUpLoading_SetAlpha( float _alpha )
    {
        PopUpLoading_Bg.color = new Color( 1.0f, 1.0f, 1.0f, _alpha );
    }
}
