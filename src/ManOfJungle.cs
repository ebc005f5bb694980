/*
 * Slot scene that lays copies of wild symbols over reel cells during free games. InitSlot adds a
 * WildSymbols container under the effect panel. PreEndShow either adds copies for the cells the
 * machine reports as transformed, or fades all copies out when the next reels are not free-game
 * reels. transformedSymbols tracks the copy for each reel and row, and a cell that already holds
 * one is not covered twice, so copies stay across free spins.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Man of jungle.
/// </summary>
public class ManOfJungle : GameScene {

	[SerializeField]
	private GameObject transformEffect;

	private GameObject wildSymbolPanel;

	protected override void InitSlot() {

		base.InitSlot();

		wildSymbolPanel = new GameObject("WildSymbols");
		wildSymbolPanel.transform.SetParent(effectPanel.transform, true);



	}

	protected override IEnumerator PreEndShow() {



		// Leaving free games removes every copy. The 0.25 second wait matches the fade time in
		// DestroySymbolInternal.
		if (!slotMachine.nextReelType.Equals("freeGame")) {
			DestroyWildSymbol ();
			yield return new WaitForSeconds(0.25f);
		} else if( slotMachine.symbolTransformOn ) {

			CreateWildSymbol();

			yield return new WaitForSeconds (0.1f);

		}



	}

	void CreateWildSymbol() {

		foreach (var transforms in slotMachine.symbolTransform.transforms) {

			// Entries give the reel as x and the row as y. transformedSymbols is indexed by reel
			// first.
			int y = transforms ["y"];
			int x = transforms ["x"];
			int symbol = transforms ["symbol"];

			if (transformedSymbols [x] [y] == null) {

				MakeWildSymbol (y, x, reelLines[x].GetVisibleTile(y), symbol);

			}

		}

	}



	void MakeWildSymbol (int row, int col ,GameObject original, int newSymbolType) {

		// The copy starts at the visible tile's position, offset along Vector3.back by
		// hitSymbolForwardOffset, and keeps that world position when parented.
		GameObject symbol = (GameObject)Instantiate ( symbolPrefab, 
		                                             original.transform.position +
		                                             Vector3.back*hitSymbolForwardOffset, 
		                                             Quaternion.identity);
		symbol.transform.SetParent (wildSymbolPanel.transform, true);

		transformedSymbols [col] [row] =  symbol.GetComponent<NewSymbol>();
		transformedSymbols [col] [row].type = newSymbolType;

		GameObject effect = Instantiate (transformEffect);

		transformedSymbols [col] [row].AttachToSymbol (effect);

	}

	void DestroyWildSymbol() {

		for (int r = 0; r < slotMachine.totalReel; r++) {

			for (int l = 0; l < slotMachine.totalLine [r]; l++) {

				if (transformedSymbols[r][l] != null) {
					StartCoroutine (DestroySymbolInternal (transformedSymbols[r][l]));
					// The cell is cleared at once, while the fade coroutine still holds the
					// symbol.
					transformedSymbols[r][l] = null;
				}

			}
		}

	}

	IEnumerator DestroySymbolInternal(NewSymbol symbol) {

		symbol.PlayAnimation ("FadeOut");

		yield return new WaitForSeconds (0.25f);

		Destroy (symbol.gameObject);

	}

}
