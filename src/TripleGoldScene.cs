/*
 * Adds this slot's visual and sound effects to the GameScene flow. Before the end-of-spin logic
 * runs, it keeps transformedSymbols in step with the spin. When a spin has hit info, it lights a
 * backlight and plays a high or low hit sound. On a jackpot it plays a glow, lights the backlight
 * for its tier, waits, then shows a result panel with a callback that credits the win. PreEndShow
 * and OnEndJackpotEffect turn these effects back off.
 */
using UnityEngine;
using System.Collections;


public class TripleGoldScene : GameScene
{
	[SerializeField]
	private GameObject payLineHitEffect;
	[SerializeField]
	private Animator jackpotHitGlowAnimator;
	[SerializeField]
	private Animator[] jackpotPrizeAnimator;
	[SerializeField]
	private GameObject[] jackpotBacklight;
	[SerializeField]
	private SlotBacklight defaultBacklight;

	private const string SoundEffectName_HitHigh = "hit_high";
	private const string SoundEffectName_HitLow = "hit_low";
	private const string SoundEffectName_Jackpot = "jackpot";

	protected override void UpdateBetLabels()
	{
		base.UpdateBetLabels();

		// After the base labels update, sets Show on each prize animator, skipping null entries.
		if (jackpotPrizeAnimator != null)
		{
			for (int i = 0; i < jackpotPrizeAnimator.Length; i++)
			{
				if(jackpotPrizeAnimator[i] != null)
				{
					jackpotPrizeAnimator[i].SetBool("Show", true);
				}
			}
		}
	}

	/// <summary>
	/// Keeps transformedSymbols in step with the spin result before the base end-of-spin runs: it
	/// clears all cells, then fills in transformed cells when transforms are on.
	/// </summary>
	protected override IEnumerator EndSpin()
	{
		if (slotMachine.symbolTransformOn)
		{
			for (int ir = 0; ir < slotMachine.totalReel; ++ir)
			{
				for (int il = 0; il < slotMachine.totalLine[ir]; ++il)
					transformedSymbols[ir][il] = null;
			}
			foreach (var t in slotMachine.symbolTransform.transforms)
			{
				int line = t["y"];
				int reel = t["x"];
				// Cells were cleared above, so each transformed cell takes its symbol from this spin.
				if (transformedSymbols[reel][line] == null)
					transformedSymbols[reel][line] = reelLines[reel].GetVisibleTile(line).GetComponent<NewSymbol>();
			}
		}
		else
		{
			// With transforms off, every cell is cleared so no symbol from an earlier spin stays
			// marked.
			for (int ir = 0; ir < slotMachine.totalReel; ++ir)
			{
				for (int il = 0; il < slotMachine.totalLine[ir]; ++il)
				{
					if (transformedSymbols[ir][il] != null)
						transformedSymbols[ir][il] = null;
				}
			}
		}

		// There is no yield in this method, so the symbol bookkeeping runs when EndSpin is called,
		// before the base coroutine is started.
		return base.EndSpin();
	}

	protected override void OnStartShow ()
	{
		base.OnStartShow();
		
		if (slotMachine.hasHitInfo)
		{
			if (payLineHitEffect != null)
				payLineHitEffect.SetActive(true);

			bool niceWin = IsNiceWin();

			// A nice win shows the backlight at full strength, any other win at 0.4.
			if (defaultBacklight != null)
				defaultBacklight.Show(niceWin ? 1 : 0.4f);
			AudioClip source = FindSoundEffect(niceWin ? SoundEffectName_HitHigh : SoundEffectName_HitLow);
			
			if (source != null)
				SoundManager.Instance.PlayClip(source, false);
		}
	}

	protected override IEnumerator PreEndShow ()
	{
		if (payLineHitEffect != null)
			payLineHitEffect.SetActive(false);
		if (defaultBacklight != null)
			defaultBacklight.Hide();
		yield break;
	}

	protected override IEnumerator ShowJackpotEffect ()
	{
		if (jackpotInfo.coin > 0 )
		{
			if (jackpotHitGlowAnimator != null && jackpotHitGlowAnimator.runtimeAnimatorController != null && jackpotHitGlowAnimator.HasState(0, Animator.StringToHash("Hit")))
				jackpotHitGlowAnimator.Play("Hit", -1, 0f);

			string resultResouceName = SoundEffectName_Jackpot;
			if (jackpotBacklight != null && jackpotBacklight.Length > 0)
			{
				int lightIndex = 0;
				// An unknown type keeps index 0 and the default jackpot resource name.
				switch (jackpotInfo.type)
				{
				case "mega":
					lightIndex = 0;
					resultResouceName = "mega";
					break;
				case "major":
					lightIndex = 1;
					resultResouceName = "major";
					break;
				case "minor":
					lightIndex = 2;
					resultResouceName = "minor";
					break;
				case "mini":
					lightIndex = 3;
					resultResouceName = "mini";
					break;
				}
				
				jackpotBacklight[lightIndex].SetActive(true);
			}


			// This clip is the jackpot sound for every tier.
			AudioClip symbolHitSound = FindSoundEffect(SoundEffectName_Jackpot);
			if (symbolHitSound != null)
				SoundManager.Instance.PlayClip(symbolHitSound, false);

			// 애니메이션 빨리돌아서
			yield return new WaitForSeconds(3f);
			// The callback credits the jackpot win, refreshes the accumulated jackpot info and
			// resumes announcements. Without a jackpot, the last two run at once.
			ShowResultRenewPanel(resultResouceName, () =>
			    {
					AddCredit(slotMachine.jackpotWinCoins);
					
					GetAccumulatedJackpotInfo();

					PopupManager.Instance.ResumeAnnounce();
				});
		}
		else {

			GetAccumulatedJackpotInfo();
			PopupManager.Instance.ResumeAnnounce();
		}
	}

	protected override void OnEndJackpotEffect()
	{
		base.OnEndJackpotEffect();
		if (jackpotHitGlowAnimator != null && jackpotHitGlowAnimator.runtimeAnimatorController != null && jackpotHitGlowAnimator.HasState(0, Animator.StringToHash("Stop")))
			jackpotHitGlowAnimator.Play("Stop", -1, 0f);

		foreach(var lamp in jackpotBacklight)
			lamp.SetActive(false);
	}

	bool IsNiceWin()
	{
		float niceRate = WinCoinGrade.GetWinRate(WinCoinGrade.WinGrade.Nice);

		var winCoins = slotMachine.totalWin;
		var betCoins = slotMachine.totalBet;

		// A bet of 1000 with a nice rate of 5 sets the threshold at 5000, so a 5000 win counts as
		// nice.
		var niceWin = (long)(betCoins * (niceRate));
		
		return winCoins >= niceWin;
	}
}
