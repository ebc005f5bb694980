/*
 * Shows one reel symbol by keeping an inactive instance of every prefab in symbolPrefabs and
 * activating only the one at the current type index. Animation requests go to that instance's
 * GeneralSymbol, and switching type hides the old instance and replays its last state name on the
 * new one. Hit effects run as a coroutine that plays Hit, waits, then returns to Idle and fires
 * the caller's callback, with isIdle false while an effect runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewSymbol : MonoBehaviour
{
	public GameObject[] symbolPrefabs;

	public GameObject symbolLayer { get { return _currentObject.symbolContainer; } }
	public GameObject effectLayer { get { return _currentObject.effect; } }

	GeneralSymbol[] allSymbols;

	public bool isIdle { get; set;}
	public bool weakType { get; set;}

	protected int _symbolCount;

	int _type;
	public int type
	{
		get { return _type; }
		set
		{
			// Out-of-range values such as -1 pick a random type instead of being rejected.
			if(value < 0 || value >= _symbolCount) value = UnityEngine.Random.Range(0, _symbolCount);
			_type = value;
			AdjustType();
		}
	}

	void Awake()
	{
		_symbolCount = symbolPrefabs.Length;
		_type = UnityEngine.Random.Range(0, _symbolCount);
		allSymbols = new GeneralSymbol[_symbolCount];
		isIdle = true;
		weakType = true;
	}
	
	void Start () 
	{
		// Instances are created here rather than in Awake, so an AdjustType call before Start
		// finds null entries and shows nothing.
		for(int i=0; i<_symbolCount; i++)
		{
			GameObject symbolPrefab = symbolPrefabs[i];
			GameObject symbol = GameObject.Instantiate<GameObject>(symbolPrefab);
			symbol.SetActive(false);
			symbol.transform.SetParent(transform, false);
			allSymbols[i] = symbol.GetComponent<GeneralSymbol>();
		}

		AdjustType();
	}

	void OnDestroy()
	{
		if(allSymbols != null)
		{
			for(int i=0; i<_symbolCount; i++)
			{
				if(allSymbols[i])
				{
					Destroy(allSymbols[i]);
					allSymbols[i] = null;
				}
			}
		}
	}

	public void StartSpin()
	{
		StopAllCoroutines();
		
		isIdle = true;
		PlayAnimation("Stop");
	}

	public void Activate()
	{
		// A symbol playing an effect (isIdle false) is not activated; when Active ends, EndSpin
		// returns it to Idle.
		if(!isIdle) return;
		PlayAnimation("Active", EndSpin);
	}

	public void EndSpin()
	{
		PlayAnimation("Idle");
	}

	public void PlayEffect(float duration, System.Action callback = null)
	{
		_effectEndCallback = callback;
		StartCoroutine(ShowEffect(duration));

		isIdle = false;
	}

	public void StopEffect()
	{
		StopAllCoroutines();
		CompleteEffect();
	}

	public virtual void PlayAnimation(string name, System.Action callback = null)
	{
		if (_currentObject != null)
		{
			_currentObject.SetStateName(name, callback);
		}
	}

	public void TransformTo(int type, GameObject hidingObj = null)
	{
		if (hidingObj != null) hidingObj.SetActive(false);
		Animator _symbolAnimator = GetComponent<Animator>();
		// With a Transform state on this object's own Animator, the new type is stored now and
		// shown once that clip's length has passed; otherwise the current symbol plays Transform
		// and the type setter runs on its completion.
		if (_symbolAnimator != null && _symbolAnimator.HasState(0, Animator.StringToHash("Transform")))
		{
			_type = type;
			_symbolAnimator.Play("Transform", 0, 0);
			_symbolAnimator.Update(0);
			StartCoroutine(DelayAction(_symbolAnimator.GetCurrentAnimatorStateInfo(0).length, () =>
			{
		   		if(hidingObj != null) hidingObj.SetActive(true);
		   		AdjustType();
			}));
		}
		else
		{
			PlayAnimation("Transform", () =>
			{
		   		if(hidingObj != null) hidingObj.SetActive(true);
		   		this.type = type;
			});
		}
	}

	public void TransformSymbol()
	{
		AdjustType();
	}

	public void Remove()
	{
		PlayAnimation("Hide", () => 
		{
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// The previous instance's state name carries over, so a symbol swapped mid-animation keeps its
	/// state; with no previous instance it starts at Idle.
	/// </summary>
	protected virtual void AdjustType()
	{
		string stateName = "Idle";
		if(_currentObject)
		{
			stateName = _currentObject.stateName;
			_currentObject.gameObject.SetActive(false);
		}

		_currentObject = allSymbols[_type];
		if(_currentObject)
		{
			_currentObject.gameObject.SetActive(true);
			PlayAnimation(stateName);
		}

		weakType = false;
		if (_reservedSymbolAttach != null)
		{
			AttachToSymbol(_reservedSymbolAttach);
		}
	}

	System.Action _effectEndCallback;

	IEnumerator ShowEffect(float duration)
	{
		PlayAnimation("Hit");
		yield return new WaitForSeconds(duration);
		CompleteEffect();
	}

	void CompleteEffect()
	{
		PlayAnimation("Idle");
		if(_effectEndCallback != null)
		{
			_effectEndCallback();
			_effectEndCallback = null;
		}

		isIdle = true;
	}

	protected IEnumerator DelayAction(float dTime, System.Action callback)
	{
		yield return new WaitForSeconds(dTime);
		callback();
	}

	public Sprite GetCurrentSprite()
	{
		return _currentObject.GetSprite();
	}

	public Sprite GetSprite(int type)
	{
		return allSymbols[type].GetSprite();
	}

	public GameObject GetSymbolPrefab(int type)
	{
		return symbolPrefabs[type];
	}
	
	public Sprite GetSymbolSprite(int type)
	{
		return symbolPrefabs[type].GetComponentInChildren<SpriteRenderer>().sprite;
	}

	/// <summary>
	/// A child offered before any instance is active is held and reparented by the next AdjustType.
	/// </summary>
	public void AttachToSymbol(GameObject child)
	{
		if (_currentObject != null)
		{
			child.transform.SetParent(symbolLayer.transform, false);
			_reservedSymbolAttach = null;
		}
		else
		{
			_reservedSymbolAttach = child;
		}
	}

	GeneralSymbol _currentObject;

	GameObject _reservedSymbolAttach = null;
}
