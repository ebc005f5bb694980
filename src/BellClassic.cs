/*
 * Adds bell mechanics to the base slot GameScene. Once machine info arrives it prepares a grid of
 * jackpot symbol ids, and it swaps them into the reels when the jackpot game starts. During spins
 * it limits jackpot-range symbols per reel and reports multiplier and plus bell rewards as scatter
 * hits. It keeps the free-spin multiplier and count text in step and forwards the burning-time
 * gauge to BellClassic_JackPot for its bell display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class BellClassic : GameScene
{
    #region Attribute
    private const string SoundEffectName_SpecialBell = "specialbell";
    private const string SoundEffectName_JackpotBell = "jackpotbell";

    [SerializeField]
    private BellClassic_JackPot BellJackPotController;

    /// <summary>
    /// Snapshots taken when the free game darkens in, reset to 0 and 1 when it ends.
    /// </summary>
    private int FreeSpinCount = 0;
    private bool IsJackPotGameEnd = false;

    [SerializeField]
    private MultiplyAndPlusSpin FreeSpinMultiplyPlusValueText;

    private int FreeSpinMul = 1;


    /// <summary>
    /// Reel of the last jackpot-range symbol seen, paired with CurReelSymbol; both reset only when
    /// a spin starts from the STOP state.
    /// </summary>
    private int CurReelId = -1;

    /// <summary>
    /// Indexed [row, col], unlike the reel-major loops that read it.
    /// </summary>
    private int[,] jackpotPrepareSymbols;
    #endregion

    #region laguage

    protected override void OnSlotMachineInfoSuccess()
    {
        base.OnSlotMachineInfoSuccess();
        int reelCount = slotMachine.totalReel;
        int lineCount = slotMachine.maxLine;

        jackpotPrepareSymbols = new int[lineCount, reelCount];

        for (int col = 0; col < reelCount; ++col)
        {
            for (int row = 0; row < lineCount; ++row)
            {
                // Names are numbered column by column from 1: with lineCount 3, column 0 gets
                // jackpot1 to jackpot3 and column 1 gets jackpot4 to jackpot6.
                int symbol = (SlotMachineInfo.Symbol.Symbol.GetSymbolWithName(string.Format("jackpot{0}", (col * lineCount) + (row + 1))).id);
                jackpotPrepareSymbols[row, col] = symbol;
            }
        }
    }

    NewSymbol CurReelSymbol;
    public override void StartSpin()
    {
        if (reelState.State == ReelState.STATE.STOP)
        {
            CurReelId = -1;
            CurReelSymbol = null;
        }
        base.StartSpin();
    }

    protected override void OnFreeGame()
    {
        base.OnFreeGame();
        // Shows one less than slotMachine.freeGame here, while the plus-bell effect and
        // GlobalShadeInDark show the full value.
        FreeSpinMultiplyPlusValueText.ChangePlusText(slotMachine.freeGame - 1);
    }

    /// <summary>
    /// Symbol 하나씩 체크
    /// </summary>
    /// <returns></returns>
    protected override bool[][] CheckSpecialSymbolInternal()
    {
        // Jagged array [reel][line]; a cell is true when it holds a multiple bell or a plus bell.
        // GetCurrentReelSymbol takes the line first and then the reel.
        bool[][] specialSymbol = new bool[slotMachine.totalReel][];
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            specialSymbol[i] = new bool[slotMachine.totalLine[i]];
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                specialSymbol[i][j] = SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(j, i), SlotMachineInfo.Symbol.Symbol.MULTIPLE_BELL) || SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(j, i),SlotMachineInfo.Symbol.Symbol.PLUS_BELL);
            }
        }
        return specialSymbol;
    }

    protected override void ShowSymbolEffectOnSlot(float duration, int symbol)
    {
        // A multiple bell rotates the small bell with false and refreshes the multiplier; a plus
        // bell rotates it with true and refreshes the spin count.
        if (SlotMachineInfo.Symbol.Symbol.IsEqual(symbol, SlotMachineInfo.Symbol.Symbol.MULTIPLE_BELL))
        {
            FreeSpinMultiplyPlusValueText.SmallBellRotation(false);
            FreeSpinMultiplyPlusValueText.ChangeMultiplyText(slotMachine.multiplier);
        }
        else if (SlotMachineInfo.Symbol.Symbol.IsEqual(symbol, SlotMachineInfo.Symbol.Symbol.PLUS_BELL))
        {
            FreeSpinMultiplyPlusValueText.SmallBellRotation(true);
            FreeSpinMultiplyPlusValueText.ChangePlusText(slotMachine.freeGame);
        }
        base.ShowSymbolEffectOnSlot(duration, symbol);
    }

    public override void WillShowReelSymbol(int _reelId, NewSymbol _symbol, float _duration)
    {
        // Types 13 to 27 are limited. On reel 2 they become a random type from 0 to 9. On other
        // reels only the highest one seen in a row on the same reel keeps its type. Example on
        // reel 1: 15 then 20 sets the 15 to 0 and keeps 20; a later 14 is set to 0.
        if (_symbol.type >= 13 && _symbol.type <= 27)
        {
            if (_reelId == 2)
            {
                _symbol.type = UnityEngine.Random.Range(0, 10);
            }
            else
            {
                if (CurReelId != _reelId)
                {
                    // A new reel makes its first jackpot-range symbol the kept one.
                    CurReelSymbol = _symbol;
                }
                else if (CurReelSymbol != null)
                {
                    if (_symbol.type > CurReelSymbol.type)
                    {
                        CurReelSymbol.type = 0;
                        CurReelSymbol = _symbol;
                    }
                    else
                    {
                        _symbol.type = 0;
                    }
                }
                else
                {
                    CurReelSymbol = _symbol;
                }
                CurReelId = _reelId;
            }
        }
    }


    protected override void StartJackpotGameStartEffect()
    {
        // Timeline: clear music and fade out now, jackpot text at 0 s, fade in at 2 s, jackpot
        // action at 2.5 s.
        SoundManager.Instance.ClearMusic();
        // 일단 어둡게 -> 연출물 실행 -> 화면 밝게
        FadeOut();
        StartCoroutine(DelayAction(0, ShowJackpotTextEffect));
        StartCoroutine(DelayAction(2, FadeIn));
        StartCoroutine(DelayAction(2.5f, StartJackpotAction));
    }

    private void StartJackpotAction()
    {
        StartBurningTime();
        // OnEndJackpotGameStartEffect is handed on as the callback and runs when the bell intro
        // reports ready.
        BellJackPotController.StartJackPot(OnEndJackpotGameStartEffect);
        var ac = FindSoundEffect(SoundEffectName_JackpotBell);
        if (ac != null)
        {
            SoundManager.Instance.PlayClip(ac, false);
        }
        ChangeReelSymbolsWithJackpot();
    }

    private void ChangeReelSymbolsWithJackpot()
    {
        for(int reel = 0; reel< slotMachine.totalReel; ++reel)
        {
            for(int line = 0; line< slotMachine.totalLine[reel]; ++line)
            {
                // Reads the grid as [line, reel] to match how it was filled.
                reelLines[reel].SetVisibleSymbol(line, jackpotPrepareSymbols[line, reel]);
            }
        }
    }


    protected override void OnEndJackpotGame()
    {
        base.OnEndJackpotGame();
        BellJackPotController.EndJackPot();
    }

    protected override void ShowSymbolEffect(int row, int col, float duration, Color color)
    {
        // During the jackpot game, hit effects on reel 2 are skipped unless the burning-time count
        // is 5.
        if (gameState == GAME_STATE.ST_GAME_JACKPOT && col == 2 && slotMachine.BurningTime.count != 5)
        {
            return;
        }
        reelLines[col].PlayEffect(row, duration, color, -hitSymbolForwardOffset);
    }

    protected override void AddHitScatterInfoFromResultReward(List<Dictionary<string, object>> _hitInfo, SpinResult _result)
    {
        var rewards = _result.result.reward;
        for (int i = 0; i < rewards.Count; ++i)
        {
            // Each freeGame_multiple reward becomes a scatter hit with symbol 11, and each
            // freeGame_spinCount reward becomes one with symbol 12, both with lineId -1.
            if (rewards[i].type == "freeGame_multiple")
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                result.Add("ruleType", string.Empty);
                result.Add("lineId", -1);
                result.Add("symbol", 11);
                _hitInfo.Add(result);
            }
            if (rewards[i].type == "freeGame_spinCount")
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                result.Add("ruleType", string.Empty);
                result.Add("lineId", -1);
                result.Add("symbol", 12);
                _hitInfo.Add(result);
            }
        }
    }

    protected override void GlobalShadeInDark()
    {
        base.GlobalShadeInDark();
        FreeSpinMultiplyPlusValueText.StartFreeSpinTexts();

        // The counts are saved first and then written to both texts.
        FreeSpinCount = slotMachine.freeGame;
        FreeSpinMul = slotMachine.multiplier;
        FreeSpinMultiplyPlusValueText.ChangeMultiplyText(FreeSpinMul);
        FreeSpinMultiplyPlusValueText.ChangePlusText(FreeSpinCount);
    }

    protected override void OnEndFreeGame()
    {
        // Texts are hidden before the base end-of-free-game logic runs.
        FreeSpinMultiplyPlusValueText.HideFreeSpinTexts();
        base.OnEndFreeGame();

        FreeSpinCount = 0;
        FreeSpinMul = 1;
    }


    protected override void OnEndEssentialEffect()
    {
        if (slotMachine.BurningTime != null)
        {
            // Bells are updated from the gauge before the base class runs its end-of-effect step.
            BellJackPotController.HitJackPotBell(slotMachine.BurningTime.gauge);
        }
        base.OnEndEssentialEffect();
    }

    protected override void ShowBurningEffect()
    {
        // Shows bells only when burning-time data exists; hiding always clears every bell.
        if (slotMachine.BurningTime != null)
        {
            BellJackPotController.ShowJackPotBell(slotMachine.BurningTime.gauge);
        }
    }

    protected override void HideBurningEffect()
    {
        BellJackPotController.HideJackPotBell();
    }
    #endregion
}
