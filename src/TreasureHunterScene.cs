/*
 * Extends GameScene with this machine's jackpot presentation and symbol transforms. Once slot info
 * loads, it builds a grid of wild multiplier and jackpot symbol ids that is painted onto the reels
 * partway through the jackpot start effect. After a spin, server-sent symbol transforms replace
 * visible symbols. During a jackpot game, wilds on a winning payline get an extra effect, and the
 * end-trigger symbol plays its effect when the jackpot game ends. The start effect schedules
 * sound, particles, the THJackpotController tile animation, fades and the reel repaint on fixed
 * delays.
 */
using System.Collections;
using UnityEngine;
using SlotMachineInfo;
using Symbol = SlotMachineInfo.Symbol;

public class TreasureHunterScene : GameScene
{
    private const string SoundEffectName_JackpotTrigger = "jackpottrigger";

    [SerializeField]
    private GameObject JackPotParticles;

    [SerializeField]
    private SpriteRenderer SlotSkinSprite;

    /// <summary>
    /// Indexed [line, reel] as three lines by five reels, so ChangeReelSymbolsWithJackpot needs at
    /// most three lines per reel and at most five reels.
    /// </summary>
    private int[,] jackpotPrepareSymbols;

    protected override void OnSlotMachineInfoSuccess()
    {
        base.OnSlotMachineInfoSuccess();

        int x2 = Symbol.Symbol.GetSymbolWithName(Symbol.Symbol.WILD_X2).id;
        int x3 = Symbol.Symbol.GetSymbolWithName(Symbol.Symbol.WILD_X3).id;
        int x4 = Symbol.Symbol.GetSymbolWithName(Symbol.Symbol.WILD_X4).id;
        int x5 = Symbol.Symbol.GetSymbolWithName(Symbol.Symbol.WILD_X5).id;
        int jp = Symbol.Symbol.GetSymbolWithName(Symbol.Symbol.JACKPOT).id;

        // The middle line is all jackpot; the outer lines read x2, x3, jackpot, x4, x5 from reel 0
        // to reel 4.
        jackpotPrepareSymbols = new int[,] {
            {x2, x3, jp, x4, x5},
            {jp, jp, jp, jp, jp},
            {x2, x3, jp, x4, x5}
        };

        SlotSkinSprite.material.color = new Color(1, 1, 1, 1.0f);
    }

    protected override void OnSpinSuccess()
    {
        base.OnSpinSuccess();

        // Binding
        if (slotMachine.symbolTransformOn)
        {
            foreach (var transform in slotMachine.symbolTransform.transforms)
            {
                // Each transform entry names its reel as x, its row as y and the new symbol id;
                // reelLines is indexed by reel.
                int y = transform["y"];
                int x = transform["x"];

                reelLines[x].SetVisibleSymbol(y, transform["symbol"]);
            }
        }
    }

    protected override void ShowSymbolEffectOnPayLine(float duration, string rule, int lineId, int symbol, int count = 0, bool rightMost = false)
    {
        base.ShowSymbolEffectOnPayLine(duration, rule, lineId, symbol, count, rightMost);

        if (gameState == GAME_STATE.ST_GAME_JACKPOT)
        {
            // payLine[lineId, i] gives the row the payline crosses on reel i; wild symbols at
            // those spots get an extra effect.
            for (int i = 0; i < slotMachine.totalReel; ++i)
            {
                int line = slotMachine.payLine[lineId, i];
                if(Symbol.Symbol.IsWildSymbol(GetCurrentReelSymbol(line, i)))
                {
                    ShowSymbolEffect(line, i, duration, Color.clear);
                }
            }
        }
    }

    protected override IEnumerator ShowJackpotEffect()
    {
        if (slotMachine.isJackpot)
        {
            // The credit, jackpot refresh and announcement resume happen in the panel callback;
            // without a jackpot win they happen at once.
            yield return new WaitForSeconds(0.5f);
            ShowResultRenewPanel(jackpotInfo.type, () =>
            {
                AddCredit(slotMachine.jackpotWinCoins);

                GetAccumulatedJackpotInfo();
                PopupManager.Instance.ResumeAnnounce();
            });
        }
        else
        {
            GetAccumulatedJackpotInfo();
            PopupManager.Instance.ResumeAnnounce();
        }

        // This part runs once ShowResultRenewPanel returns, and only when the jackpot game has
        // finished while the scene is still in the jackpot state.
        if (gameState == GAME_STATE.ST_GAME_JACKPOT && !slotMachine.jackpotGameOn)
        {
            NewSymbol jackpotEndSymbol = FindJackpotEndSymbol();

            if (jackpotEndSymbol)
            {
                jackpotEndSymbol.PlayEffect(HitEffectDuration);
                // Waits out the end-trigger effect, so the coroutine finishes only after it plays.
                yield return new WaitForSeconds(HitEffectDuration);
            }
        }
    }

    protected override void OnEndJackpotGame()
    {
        base.OnEndJackpotGame();

        JackPotParticles.SetActive(false);
        SlotSkinSprite.material.color = new Color(1f, 1f, 1f, 1f);
    }

    protected override void StartJackpotGameStartEffect()
    {
        SoundManager.Instance.ClearMusic();

        ShowJackpotStartAnimation();

        // Timeline from this call: fade out and text at 1.0 s, reel repaint at 4.2 s, fade in at
        // 4.5 s, end of the start effect at 5.0 s, and jackpotEffect.Stop at 5.5 s from
        // ShowJackpotStartAnimation. The repaint falls between the fade out and the fade in.
        StartCoroutine(DelayAction(1.0f, FadeOut));
        StartCoroutine(DelayAction(1.0f, ShowJackpotTextEffect));
        StartCoroutine(DelayAction(4.2f, ChangeReelSymbolsWithJackpot));
        StartCoroutine(DelayAction(4.5f, FadeIn));

        StartCoroutine(DelayAction(5.0f, OnEndJackpotGameStartEffect));

        // Alpha 1.5 marks the jackpot start; OnSlotMachineInfoSuccess and OnEndJackpotGame set it
        // to 1.
        SlotSkinSprite.material.color = new Color(1.0f, 1.0f, 1.0f, 1.5f);
    }

    private void ShowJackpotStartAnimation()
    {
        AudioClip clip = FindSoundEffect(SoundEffectName_JackpotTrigger);
        if (clip != null)
        {
            SoundManager.Instance.PlayClip(clip, false, 1.0f);
        }

        JackPotParticles.SetActive(true);

        jackpotEffect.isSuccess = true;
        // The true argument finds the controller even on an inactive object; it receives the
        // trigger positions and uses up to three.
        THJackpotController controller = jackpotEffect.gameObject.transform.GetComponentInChildren<THJackpotController>(true);
        if (controller)
        {
            controller.Play(FindJackpotSymbols());
        }

        StartCoroutine(DelayAction(5.5f, () => { jackpotEffect.Stop(); }));
        StartBurningTime();
    }

    private NewSymbol FindJackpotEndSymbol()
    {
        // Scans reel by reel with lines in increasing order, and returns the first end-trigger
        // tile, or null when none is visible.
        for (int i = 0; i < slotMachine.totalReel; i++)
        {
            for (int j = 0; j < slotMachine.totalLine[i]; j++)
            {
                if (Symbol.Symbol.IsEqual(GetCurrentReelSymbol(j, i), Symbol.Symbol.JACKPOT_ENDTRIGGER))
                {
                    return reelLines[i].GetVisibleTile(j).GetComponent<NewSymbol>();
                }
            }
        }

        return null;
    }

    private Vector3[] FindJackpotSymbols()
    {
        System.Collections.Generic.List<Vector3> symbols = new System.Collections.Generic.List<Vector3>();
        for (int i = 0; i < slotMachine.totalReel; i++)
        {
            for (int j = 0; j < slotMachine.totalLine[i]; j++)
            {
                int symbol = GetCurrentReelSymbol(j, i);
                // Any of the three trigger kinds counts. Positions are in world space and in
                // reel-then-line order, which decides which map tile each one gets.
                if (Symbol.Symbol.IsEqual(symbol, Symbol.Symbol.JACKPOT_TRIGGER1) ||
                    Symbol.Symbol.IsEqual(symbol, Symbol.Symbol.JACKPOT_TRIGGER2) ||
                    Symbol.Symbol.IsEqual(symbol, Symbol.Symbol.JACKPOT_TRIGGER3))
                {
                    symbols.Add(reelLines[i].GetVisibleTile(j).transform.position);
                }
            }
        }

        return symbols.ToArray();
    }

    private void ChangeReelSymbolsWithJackpot()
    {
        for (int reel = 0; reel < slotMachine.totalReel; ++reel)
        {
            for (int line = 0; line < slotMachine.totalLine[reel]; ++line)
            {
                reelLines[reel].SetVisibleSymbol(line, jackpotPrepareSymbols[line, reel]);
            }
        }
    }

    #region FuncOfTest
    protected override void StartBurningTime()
    {
        // Burning time is tracked here and reported to updateJackpotGameCallBack, as true on start
        // and false on end.
        isBurningTime = true;

        if (updateJackpotGameCallBack != null)
        {
            updateJackpotGameCallBack.Invoke(true);
        }
    }

    protected override void EndBurningTime()
    {
        isBurningTime = false;

        if (updateJackpotGameCallBack != null)
        {
            updateJackpotGameCallBack.Invoke(false);
        }
    }
    #endregion

    protected override void SpinStartCall()
    {
        base.SpinStartCall();

        // While burning time lasts, every spin that is not a free spin reports it again after the
        // base start logic.
        if (isBurningTime && !slotMachine.freeSpinOn)
        {
            if (updateJackpotGameCallBack != null)
            {
                updateJackpotGameCallBack.Invoke(true);
            }

        }
    }
}
