/*
 * On Start, puts startSymbol and endSymbol into the SpriteRenderers of startObject and endObject,
 * skipping an object without one; both objects must be assigned.
 */
using UnityEngine;
using Spine.Unity;

public class SymbolTransformAnimator : MonoBehaviour
{
    public Sprite startSymbol;
    public Sprite endSymbol;
    public GameObject startObject;
    public GameObject endObject;

	// Use this for initialization
	void Start ()
    {
        SpriteRenderer renderer = startObject.GetComponent<SpriteRenderer>();
        if (renderer)
        {
            renderer.sprite = startSymbol;
        }

        renderer = endObject.GetComponent<SpriteRenderer>();
        if (renderer)
        {
            renderer.sprite = endSymbol;
        }
    }
}
