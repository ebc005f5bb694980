/*
 * Setting particleOrder copies one sorting order onto every Renderer on this object and its
 * children.
 */
using UnityEngine;

public class PopUpEffect : MonoBehaviour
{
    public int particleOrder
    {
        set
        {
			Renderer[] emitters = GetComponentsInChildren<Renderer>();
			foreach(Renderer emitter in emitters) {
				emitter.sortingOrder = value;
			}
        }
    }
    
	void Awake()
    {
		SubContentScaler scaler = GetComponent<SubContentScaler>();
        if(scaler != null) {
        }
    }
}
