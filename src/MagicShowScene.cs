/*
 * Slot scene with an animated skin and a symbol-transform feature. When the round reports
 * transforms, ShowWildEffect plays effects on trigger symbols that meet their counts. It then
 * places clone symbols over the listed cells while a transform effect plays on the originals.
 * transformedSymbols marks converted cells so that triggers and new transforms skip them.
 * DestroyWildSymbol fades the clones and clears the marks once neither transforms nor free spins
 * are active.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

struct Point {
    public int x;
    public int y;
    public Point(int px, int py) { x = px; y = py; }
}

public class MagicShowScene : GameScene {
	private const float WildMakeDuration = 2f;

	public Animator skinAnimator;
	public GameObject symbolTransformEffect;

	GameObject wildSymbolPanel;

	protected override void InitSlot()
	{
		base.InitSlot();
		// Container for the clones, so DestroyWildSymbol can detach them all in one call.
		wildSymbolPanel = new GameObject("WildSymbols");
		wildSymbolPanel.transform.SetParent(effectPanel.transform, true);
	}

	protected override void SpinStartCall()
	{
		base.SpinStartCall();
        skinAnimator.SetTrigger("Start");
	}

	protected override IEnumerator EndSpin()
	{
		skinAnimator.SetTrigger("Stop");
		return base.EndSpin();
	}

	protected override IEnumerator ShowWildEffect()
	{
		if (slotMachine.symbolTransformOn) {
			bool trigger = false;

			List<GameObject> triggerSymbols = new List<GameObject>();
			foreach (var t in slotMachine.symbolTransform.triggers) {
				triggerSymbols.AddRange(FindTransformTrigger(t.symbol, t.count));
			}

			// Waits HitWildEffectDuration minus 0.5 seconds, so the transforms begin before the
			// hit effect's full length has passed.
			if (triggerSymbols.Count > 0) {
				foreach (var o in triggerSymbols) {
					var symbol = o.GetComponent<NewSymbol> ();
					symbol.PlayEffect(HitWildEffectDuration);

					var soundEffect = FindSymbolHitSoundEffect(symbol.type);
					if (soundEffect != null) {
						SoundManager.Instance.PlayClip(soundEffect, loop: false, vol: 1, retain: false);
					}
				}

				trigger = true;
				yield return new WaitForSeconds(HitWildEffectDuration - 0.5f);
			}

			// Transforms run only if at least one trigger met its count.
			if (trigger) {
				List<int> playingSounds = new List<int>();
				foreach (var transform in slotMachine.symbolTransform.transforms) {
					var row = transform["y"];
					var col = transform["x"];
					var toSymbol = transform["symbol"];

					// Cells already converted are skipped, and playingSounds limits each target
					// symbol's sound to once per pass.
					if (transformedSymbols[col][row] == null) {
						MakeWildSymbol(row, col, reelLines[col].GetVisibleTile(row), toSymbol);

						if (!playingSounds.Contains(toSymbol)) {
							var soundEffect = FindSymbolHitSoundEffect(toSymbol);
							if (soundEffect != null) {
								SoundManager.Instance.PlayClip(soundEffect, loop: false, vol: 1, retain: false);
								playingSounds.Add(toSymbol);
							}
						}
					}
				}
				
				yield return new WaitForSeconds(WildMakeDuration);
			}
		}

		yield return null;
    }

	/// <summary>
	/// Collects untransformed cells showing targetSymbol across all reels; with a needCount of 3
	/// and only 2 matches it returns an empty list, so that trigger adds nothing.
	/// </summary>
	List<GameObject> FindTransformTrigger(int targetSymbol, int needCount) {
		List<GameObject> m = new List<GameObject>();

		int hits = 0;
		for (int col = 0; col < slotMachine.totalReel; ++col) {
			for (int row = 0; row < slotMachine.totalLine[col]; ++row) {
				if (transformedSymbols[col][row] == null && GetCurrentReelSymbol(row, col) == targetSymbol) {
					m.Add(reelLines[col].GetVisibleTile(row));
					++hits;
				}
			}
		}
		if (hits < needCount) {
			m.Clear();
		}

		return m;
	}

	void MakeWildSymbol(int row, int col, GameObject original, int newSymbolType) {
		// clone sprite
		var s = original.GetComponent<NewSymbol>();
		transformedSymbols[col][row] = s;
		var before = s.GetCurrentSprite();
		var after = s.GetSprite(newSymbolType);

		// The clone, not the original, carries the new symbol; Vector3.back moves it to lower z by
		// hitSymbolForwardOffset.
		var clone = Instantiate(symbolPrefab, original.transform.position, Quaternion.identity) as GameObject;
		clone.transform.SetParent(wildSymbolPanel.transform, true);
		clone.transform.Translate(Vector3.back * hitSymbolForwardOffset);

		// Storing the clone marks the cell converted; the clone stays hidden until
		// ShowTransformEffect calls back.
		transformedSymbols[col][row] = clone.GetComponent<NewSymbol>();
		transformedSymbols[col][row].type = newSymbolType;
		clone.SetActive(false);

		// play transform effect
		StartCoroutine(ShowTransformEffect(original, before, after, delegate {
			clone.SetActive(true);
		}));
	}

	/// <summary>
	/// Hides the original for WildMakeDuration while the effect animates between the two sprites,
	/// then shows it again, destroys the effect and runs the callback that reveals the clone.
	/// </summary>
	IEnumerator ShowTransformEffect(GameObject original, Sprite start, Sprite end, Action endCallback = null) {
		GameObject symbolEffect = Instantiate(symbolTransformEffect, original.transform.position, Quaternion.identity) as GameObject;
		SymbolTransformAnimator controller = symbolEffect.GetComponent<SymbolTransformAnimator>();
		controller.startSymbol = start;
		controller.endSymbol = end;

		original.SetActive(false);

		yield return new WaitForSeconds(WildMakeDuration);

		original.SetActive(true);

		Destroy(symbolEffect);

		if (endCallback != null) {
			endCallback();
		}
	}

	void DestroyWildSymbol() {
		// Detaches the clones from the panel first, then fades each one and destroys it 0.25
		// seconds later, clearing its cell.
		wildSymbolPanel.transform.DetachChildren();

		for (int col = 0; col < slotMachine.totalReel; ++col) {
			for (int row = 0; row < slotMachine.totalLine[col]; ++row) {
				if (transformedSymbols[col][row] != null) {
					StartCoroutine(DestroySymbolInternal(transformedSymbols[col][row]));
					transformedSymbols[col][row] = null;
				}
			}
		}
	}

	IEnumerator DestroySymbolInternal(NewSymbol symbol) {
        symbol.PlayAnimation("FadeOut");
		yield return new WaitForSeconds(0.25f);
		Destroy(symbol.gameObject);
	}

	protected override IEnumerator PreEndShow()
	{
		// Clones stay while transforms or free spins continue; the 0.25-second wait matches the
		// fade.
		if (!slotMachine.symbolTransformOn && !slotMachine.freeSpinOn) {
			DestroyWildSymbol();
			yield return new WaitForSeconds(0.25f);
		}
	}
}
