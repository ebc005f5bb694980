/*
 * Copies an inspector-set sorting layer name and order onto the assigned renderer when
 * ApplySortingOrder runs; without a renderer it does nothing.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CustomSortingObj : MonoBehaviour {

    [SerializeField]
    public Renderer objRenderer;

    [SerializeField]
    public string sortinglayer;

    [SerializeField]
    public int sortingID;

    public void ApplySortingOrder()
    {
        if (objRenderer != null)
        {
            objRenderer.sortingLayerName = sortinglayer;
            objRenderer.sortingOrder = sortingID;
        }
    }
}
