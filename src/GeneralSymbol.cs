/*
 * Drives one symbol's visual state: a caller passes a state name and optional completion callback,
 * and the name is played either by a child SymbolAniComponent, which is handed OnCompleteAnimation
 * to call, or by a child Animator, where completion is timed by a coroutine that waits out the
 * clip's length. The same name is copied to a child SymbolEffectController when one exists. Child
 * components are looked up in Start, so a state set before then does nothing at first and is
 * replayed there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GeneralSymbol : MonoBehaviour
{
	Animator _symbolAnimator;
	SymbolAniComponent symbolAni;
	SymbolEffectController _effectController;
	
	System.Action animationCompleteCallback;
	
	public float animationLength { get; private set;}
	public string stateName { get; private set; }

	public void SetStateName(string name, System.Action _completeCallback = null)
	{
		stateName = name;
		animationCompleteCallback = _completeCallback;
		UpdateSymbolState();
	}

	void UpdateSymbolState()
	{
		PlaySybolAni(stateName);
		if(_effectController) _effectController.state = stateName;
	}
	
	void PlaySybolAni(string _stateName)
	{
		if (symbolAni != null)
		{
			symbolAni.SetAnimationCompleteCallback(OnCompleteAnimation);
			symbolAni.Play(_stateName);
			return;
		}

		animationLength = 0;
		if(_symbolAnimator && _symbolAnimator.runtimeAnimatorController != null)
		{
			int state = Animator.StringToHash(_stateName);
			if(_symbolAnimator.HasState(0, state))
			{
				_symbolAnimator.Play(_stateName, -1, 0);
				_symbolAnimator.Update(0);
				// Update(0) makes the Animator enter the new state now, so the state info read
				// here reports the new clip's length rather than the old one's.
				if(animationCompleteCallback != null) StartCoroutine(DelayAction(_symbolAnimator.GetCurrentAnimatorStateInfo(0).length, OnCompleteAnimation));
			}
			else
			{
				if(animationCompleteCallback != null) animationCompleteCallback();
				// A missing state completes at once and falls back to Stop when that state exists;
				// that call also replaces the stored callback with null.
				if(_symbolAnimator.HasState(0, Animator.StringToHash("Stop"))) SetStateName("Stop");
			}
		}
	}

	void OnCompleteAnimation()
	{
		if (animationCompleteCallback != null) 
			animationCompleteCallback();		
	}

	public GameObject symbolContainer { get { return transform.FindChild("Symbol").gameObject; } }
	public GameObject effect { get { return _effectController.gameObject; } }

	void Start () 
	{
		_symbolAnimator = GetComponentInChildren<Animator>();
		symbolAni = GetComponentInChildren<SymbolAniComponent>();
		_effectController = GetComponentInChildren<SymbolEffectController>();
		if(string.IsNullOrEmpty(stateName))	stateName = "Idle";
		else UpdateSymbolState();
	}

	public Sprite GetSprite()
	{
		return GetComponentInChildren<SpriteRenderer>().sprite;
	}
	
	protected IEnumerator DelayAction(float dTime, System.Action callback)
	{
		yield return new WaitForSeconds(dTime);
		callback();
	}
}
