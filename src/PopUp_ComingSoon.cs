/*
 * Adds no behaviour beyond what PopUpCommon provides.
 */
using LitJson;
using UnityEngine;

public class PopUp_ComingSoon : PopUpCommon
{
    
}
