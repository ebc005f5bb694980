/*
 * Adds a free-game multiplier to the slot scene. During free spins, each wild on the visible reels
 * gets a short effect, and the multiplier label animates when the machine's multiplier rises above
 * the last shown value. The label appears shortly after the free-game start effect begins. It is
 * hidden and reset to 1 when the free-game result panel's callback runs.
 */
using UnityEngine;
using System.Collections;
using SlotMachineInfo;
using System.Collections.Generic;

public class ChicagoGangsters : GameScene
{
    [SerializeField]
    private GameObject wildEffect;

    [SerializeField]
    private GameObject MultiplierBG;

    [SerializeField]
    private TextMesh MultiText;

    /// <summary>
    /// Highest multiplier already shown this free game; 1 means none yet.
    /// </summary>
    private int multiPlierCount;

    protected override void InitSlot()
    {
        base.InitSlot();

        MultiText.gameObject.SetActive(false);
        MultiplierBG.SetActive(false);
        multiPlierCount = 1;
    }

    protected override IEnumerator EndSpin()
    {
        if (gameState == GAME_STATE.ST_GAME_FREE)
        {
            bool isWild = false;

            // Walks each reel column and every visible row in it, starting one effect coroutine
            // per wild, so several wilds animate at once.
            for (int ic = 0; ic < slotMachine.totalReel; ++ic)
            {
                for (int ir = 0; ir < slotMachine.totalLine[ic]; ++ir)
                {
                    if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(ir, ic), SlotMachineInfo.Symbol.Symbol.WILD))
                    {
                        isWild = true;

                        NewSymbol wildSymbol = reelLines[ic].GetVisibleTile(ir).GetComponent<NewSymbol>();

                        StartCoroutine(FreeWildSymbol(wildSymbol));
                    }
                }
            }

            if (isWild)
            {
                AudioClip soundEffect = FindSoundEffect("multiplier");

                if (soundEffect != null)
                {
                    SoundManager.Instance.PlayClip(soundEffect, false);
                }

                // The 1.5 s wait matches how long FreeWildSymbol keeps each effect alive.
                yield return new WaitForSeconds(1.5f);
            }

            // Plays the rise animation only on an increase. E.g. with 2 shown and the machine at
            // 3, it plays and stores 3; if the machine stays at 3 next spin, the idle animation
            // plays.
            if (multiPlierCount < slotMachine.multiplier)
            {
                multiPlierCount = slotMachine.multiplier;

                MultiText.GetComponent<Animator>().Play("MultiPlierTextAni", -1, 0f);

                MultiText.text = slotMachine.multiplier.ToString();
            }
            else
            {
                MultiText.GetComponent<Animator>().Play("MultiPlierTextIdle", -1, 0f);
            }
        }

        AutoSpinCount = slotMachine.autoSpin;

        // Stops coroutines collected during the spin and empties the list so the next spin starts
        // with none.
        foreach (Coroutine routine in stoppableCoroutine)
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }
        }

        stoppableCoroutine.Clear();

        topUI.UpdateLevelExp(levelUpInfo);

        yield return new WaitForSeconds(HitEffectDelay);

        StartPostSpinEffect();
    }

    private IEnumerator FreeWildSymbol(NewSymbol wildSymbol)
    {
        GameObject effect = null;

        effect = Instantiate<GameObject>(wildEffect);

        effect.transform.SetParent(wildSymbol.transform, false);

        if (effect.GetComponent<Animator>() != null)
        {
            effect.GetComponent<Animator>().Play("WildMultiAction", -1, 0f);
        }

        yield return new WaitForSeconds(1.5f);

        if (effect != null)
        {
            Destroy(effect);
        }
    }

    protected override IEnumerator ShowFreeGameStartEffect()
    {
        StartCoroutine(StartEnableMultiPlier());
        // StartCoroutine returns at the reveal's first yield, so the multiplier reveal runs
        // alongside the base effect instead of delaying it.
        return base.ShowFreeGameStartEffect();
    }

    protected override void OnEndFreeGame()
    {
        slotMachine.freeGameTotal = 0;

        if (updateMessageTextCallback != null)
        {
            updateMessageTextCallback(string.Empty);
        }

        if (updateFreeGameCallback != null)
        {
            updateFreeGameCallback(-1, slotMachine.freeGameTotal);
        }

        gameState = BackUpGameState;

        ShowResultPanel("freegame", () =>
        {
            // Credit, exit and multiplier reset wait until the result panel's callback runs.
            AddCredit(slotMachine.totalWinCoins);
            topUI.exitEnable = true;
            ResetMultiPlier();
        }
        );
    }

    private IEnumerator StartEnableMultiPlier()
    {
        MultiText.text = slotMachine.multiplier.ToString();
        yield return new WaitForSeconds(1.3f);
        MultiText.gameObject.SetActive(true);
        MultiplierBG.SetActive(true);
    }

    private void ResetMultiPlier()
    {
        MultiText.text = slotMachine.multiplier.ToString();
        MultiText.gameObject.SetActive(false);
        MultiplierBG.SetActive(false);
        multiPlierCount = 1;
    }
}
