/*
 * Base popup whose Close shares first when the toggle is on, then destroys its parent object;
 * subclasses override Share.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharablePopup : MonoBehaviour {

    [SerializeField]
    protected Toggle shareToggle;

    public virtual void Close()
    {
        if (shareToggle != null && shareToggle.isOn)
        {
            Share();
        }

        Destroy(transform.parent.gameObject);
    }

    protected virtual void Share()
    {
    }
}
