/*
 * Extends GameScene with jackpot and fever-reel behaviour for a machine that uses bonus symbols.
 * On a jackpot it shades the slot, starts the bonus symbol highlights and the golden bell shine,
 * waits half a second, then opens the result panel, whose callback credits the jackpot coins,
 * refreshes the accumulated jackpot info and resumes announcements. OnEndJackpotEffect stops the
 * shine before the base handling runs. Bonus symbol highlights replace the base per-symbol effect,
 * and fever reels turn on once a weighted bonus symbol count reaches four.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

using SlotMachineInfo.Symbol;

public class ClassicGameScene : GameScene
{
    // golden bell jackpot image 값 연출을 위한 Effect
    [SerializeField]    private GoldenBellJackPotEffects GoldenBellJackPotEffectManager;

	protected override IEnumerator ShowJackpotEffect()
	{
		if (slotMachine.isJackpot)
		{
			if (slotShade) { slotShade.SetActive(true); } // SlotMachine과 코인, Bet 올라가는 박스등 뒤에 Shade.
			StartJackpotEffect();
			yield return new WaitForSeconds(0.5f);
			// Coins are credited inside the callback handed to the panel, not before the panel
			// opens.
			ShowResultRenewPanel(jackpotInfo.type, () =>
			{
				AddCredit(slotMachine.jackpotWinCoins);
				GetAccumulatedJackpotInfo();
				PopupManager.Instance.ResumeAnnounce();
			}); // Animator를 기반으로 transform(position,rotation, localScale, opacity)을 보간하며 결과창을 Open한다.
		}
		else
		{
			// Without a jackpot, only the jackpot info refresh and the announcement resume happen,
			// and nothing is credited.
			GetAccumulatedJackpotInfo();
			PopupManager.Instance.ResumeAnnounce();
		}

		yield return null;
    }

    protected override void OnEndJackpotEffect()
    {
        // The null check lets scenes without an effect manager still reach the base end handling.
        if (GoldenBellJackPotEffectManager != null)
        {   GoldenBellJackPotEffectManager.StopAllEffects();
        }
        base.OnEndJackpotEffect();
    }

    void ShowJackPotSymbolIfJackpot()
    {
        // 잭팟 타입이 Null 이면 잭팟 심볼 이펙트를 출력하지 않음
        if (jackpotInfo.type == null)
        {
           return;
        }

        // A set, so each distinct bonus symbol is passed on once even when it sits in several
        // cells.
        HashSet<int> bonusSymbols = new HashSet<int>();
        for (int r = 0; r < slotMachine.totalReel; r++)
        {
            var maxLines = slotMachine.totalLine[r];
            for (int l = 0; l < maxLines; l++)
            {
                if (SlotMachineInfo.Symbol.Symbol.IsBonusSymbol(slotMachine.reelSymbol[r][l]))
                {
                    bonusSymbols.Add(slotMachine.reelSymbol[r][l]);
                }
            }
        }

        foreach (var bonus in bonusSymbols)
        {
            ShowSymbolEffectOnSlot(HitEffectDuration, bonus);
        }
    }
    // Jackpot (Bonus Symbol) Symbol Animation
    protected override void ShowSymbolEffectOnSlot(float duration, int symbol)
    {
        // For any bonus symbol, every visible cell that holds a bonus symbol is lit in white, not
        // only the cells that hold this exact symbol; other symbols use the base effect.
        if (SlotMachineInfo.Symbol.Symbol.IsBonusSymbol(symbol) == true)
        {
            /// 잭팟 (Bonus Symbol 출력)
            for (int r = 0; r < slotMachine.totalReel; r++)
            {
                var maxLines = slotMachine.totalLine[r];
                for (int l = 0; l < maxLines; l++)
                {
                    if (SlotMachineInfo.Symbol.Symbol.IsBonusSymbol(GetCurrentReelSymbol(l, r)) == true)
                    {
                        ShowSymbolEffect(l, r, duration, Color.white);  /// 잭팟
                    }

                }
            }
        }
        else
        {
            base.ShowSymbolEffectOnSlot(duration, symbol);
        }


    }

    void StartJackpotEffect()
    {
        // The bonus symbol highlight and the shine both run only when the manager is assigned.
        if (GoldenBellJackPotEffectManager != null)
        {
            ShowJackPotSymbolIfJackpot();
        // Show jackpot effect
        var jackpotEffectIndex = jackpotNumberTextManager.GetJackPotSlotIndexByName(jackpotInfo.type);
           // -1 means the jackpot type matches no jackpot text name, so no shine starts.
           if (jackpotEffectIndex != -1)
        { 
                GoldenBellJackPotEffectManager.StartShineEffect(jackpotEffectIndex);
            }
        }
    }


    protected override bool[] CheckFeverReel()
    {
        bool[] feverReelOn = base.CheckFeverReel();

        // Running weighted count across reels: BONUS1 adds 1, BONUS2 adds 2 and BONUS3 adds 3.
        int bonusSymbolCnt = 0;
        // The last reel is not counted, since no reel follows it that could be turned on.
        for (int r = 0; r < slotMachine.totalReel - 1; r++)
        {
            for (int l = 0; l < slotMachine.totalLine[r]; l++)
            {
                int showSymbol = GetCurrentReelSymbol(l, r);
                if (SlotMachineInfo.Symbol.Symbol.IsBonusSymbol(showSymbol) == true)
                {
                    if (SlotMachineInfo.Symbol.Symbol.IsEqual(showSymbol, SlotMachineInfo.Symbol.Symbol.BONUS1) == true)
                    {
                        bonusSymbolCnt++;
                    }
                    else if (SlotMachineInfo.Symbol.Symbol.IsEqual(showSymbol, SlotMachineInfo.Symbol.Symbol.BONUS2) == true)
                    {
                        bonusSymbolCnt += 2;
                    }
                    else if (SlotMachineInfo.Symbol.Symbol.IsEqual(showSymbol, SlotMachineInfo.Symbol.Symbol.BONUS3) == true)
                    {
                        bonusSymbolCnt += 3;
                    }
                }
            }
            // Checked after each reel, so once the total reaches 4 every later reel is marked; a
            // BONUS3 on reel 0 and a BONUS1 on reel 1 reach 4 after reel 1 and turn on reel 2
            // onward. The count is never reset, so later reels mark the same reels again.
            if (bonusSymbolCnt >= 4)
            {
                for (int j = r + 1; j < slotMachine.totalReel; j++)
                {
                    feverReelOn[j] = true;
                }
            }
        }

        return feverReelOn;
    }
}
