/*
 * Applies one uniform scale to every listed sub content transform whenever contentScale is set;
 * for example, setting 0.5 gives each a local scale of (0.5, 0.5, 0.5).
 */
using UnityEngine;

public class SubContentScaler : MonoBehaviour {

	//-----------------------------------
	// VARIABLE
	//-----------------------------------
	[SerializeField]
	Transform[] subContents;

	private float _contentScale = 0.0f;

	//-----------------------------------
	// GETTER & SETTER 
	//-----------------------------------
	public float contentScale {
		get { return this._contentScale; }
		set {
			this._contentScale = value;
			foreach(Transform subContent in subContents) {
				subContent.localScale = Vector3.one * this._contentScale;
			}
		}
	}
}
