/*
 * Toggles a symbol by activating or deactivating one assigned object.
 */
using UnityEngine;

public class ToggleOnOffSymbol : ToggleSymbol
{
    [SerializeField]
    private GameObject activeObject;

    public override void ToggleOn()
    {
        activeObject.SetActive(true);
    }

    public override void ToggleOff()
    {
        activeObject.SetActive(false);
    }


}
