/*
 * Switches a symbol's visual layers by state name: each state owns an array of layer objects, and
 * only the current state's layers are active. Awake turns the inspector's layer references into
 * child instances. After that, every assignment to state re-runs UpdateLayers, even when the value
 * is unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class SymbolEffectController : MonoBehaviour
{
	private string _state = "Stop";
	public string state				//Stop, Idle, Hit, Active
	{
		set
		{
			_state = value;
			UpdateLayers();
		}
		get { return _state; }
	}

	public GameObject[] stopLayers;		//Stop 상태
	public GameObject[] idleLayers;		//Idle 상태
	public GameObject[] hitLayers;		//Hit 상태, 조금 화려해짐
	public GameObject[] activeLayers;	//Bonus 상태, 가장 화려함

	static Dictionary<string, int> qt;

	void Awake()
	{
		GameObject layer, child;
		Transform transform;

		int i = 0;
		for (; i < stopLayers.Length; i++)
		{
			layer = stopLayers[i];
			// An existing child with the layer's name is reused. Otherwise the layer is cloned,
			// given the same name so later searches find it rather than a "(Clone)" name, and
			// parented without keeping world position.
			transform = this.transform.FindChild(layer.name);
			if (transform == null)
			{
				child = GameObject.Instantiate(layer);
				child.name = layer.name;
				transform = child.transform;
				transform.SetParent(this.transform, false);
			}

			// The array now holds the child instance, which is what UpdateLayers toggles.
			stopLayers[i] = transform.gameObject;
		}
		for (i = 0; i < idleLayers.Length; i++)
		{
			layer = idleLayers[i];
			transform = this.transform.FindChild(layer.name);
			if (transform == null)
			{
				child = GameObject.Instantiate(layer);
				child.name = layer.name;
				transform = child.transform;
				transform.SetParent(this.transform, false);
			}
			
			idleLayers[i] = transform.gameObject;
		}
		for (i = 0; i < hitLayers.Length; i++)
		{
			layer = hitLayers[i];
			transform = this.transform.FindChild(layer.name);
			if (transform == null)
			{
				child = GameObject.Instantiate(layer);
				child.name = layer.name;
				transform = child.transform;
				transform.SetParent(this.transform, false);
			}
			
			hitLayers[i] = transform.gameObject;
		}
		for (i = 0; i < activeLayers.Length; i++)
		{
			layer = activeLayers[i];
			transform = this.transform.FindChild(layer.name);
			if (transform == null)
			{
				child = GameObject.Instantiate(layer);
				child.name = layer.name;
				transform = child.transform;
				transform.SetParent(this.transform, false);
			}
			
			activeLayers[i] = transform.gameObject;
		}

		UpdateLayers();
	}

	void UpdateLayers()
	{
		// Every child is switched off first, including any not listed in a layer array; an
		// unrecognised state leaves all of them off.
		foreach (Transform children in transform)
		{
			children.gameObject.SetActive(false);
		}
		
		bool soundOn = SoundManager.Instance.soundOn;

		AudioSource audioSource = null;
		switch (state)
		{
		case "Stop":
			foreach (GameObject layer in stopLayers)
			{
				layer.SetActive(true);
			}
			break;
		case "Idle":
			foreach (GameObject layer in idleLayers)
			{
				layer.SetActive(true);
			}
			break;
		case "Hit":
			foreach (GameObject layer in hitLayers)
			{
				layer.SetActive(true);
			}
			break;
		case "Active":
			foreach (GameObject layer in activeLayers)
			{
				// The search includes inactive objects because the layer is still off at this
				// point; only the first AudioSource found per layer follows the sound setting.
				audioSource = layer.GetComponentInChildren<AudioSource>(true);
				if (audioSource != null)
				{
					audioSource.enabled = soundOn;
				}
				layer.SetActive(true);
			}
			break;
		}
	}
}
