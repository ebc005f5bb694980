/*
 * Slot scene that hands its bonus to a LuckyWheelBonusControl and lights HitInfoShowObj entries
 * for wins. On bonus start it pauses the reels, finds the row holding symbol 0 on each reel, and
 * runs SwitchObjectPosition swaps on those tiles; the last swap's callback starts the wheel. The
 * wheel's callbacks play music, show the result panel and credit coins. When the wheel leaves, a
 * second swap runs whose callback restores the scene in OnEndBonusGame. SpinRowID ties the start
 * swaps, end swaps and reset together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LuckyWheelSwitchObject;

public class LuckyWheelWannaBell : GameScene
{
    private int _rId;

    [SerializeField] LuckyWheelBonusControl BonusControl;
    [SerializeField] List<HitInfoShowObj> HitLists = new List<HitInfoShowObj>();
    /// <summary>
    /// True while the random lighting is not repeating, so StartSpin knows to restart it.
    /// </summary>
    private bool IsHitInvokeStop = true;

    /// <summary>
    /// One row per reel, -1 when none; sized for three reels, so totalReel must not exceed 3.
    /// </summary>
    private int[] SpinRowID = {-1,-1,-1};
    [SerializeField] List<SwitchObjectPosition> SwitchObjects = new List<SwitchObjectPosition>();

    /// <summary>
    /// HitLists indices shown for the last wins, hidden at the next spin.
    /// </summary>
    private List<int> RewardIdList = new List<int>();


    #region Button MainScene Functions...
    protected override void OnStart()
    {
        base.OnStart();

        // Wired once here; BonusEndCallBack leads to ChangeEndSpinText, which ends the bonus.
        BonusControl.BonusStartCallBack = StartBonusWheelRotation;
        BonusControl.BonusWheelSpinEndCallBack = WheelSpinEndCallBack;
        BonusControl.BonusWheelSpinStartCallBack = WheelSpinStartCallBack;
        BonusControl.BonusEndCallBack = ChangeEndSpinText;
    }

    protected override void OnStartShow()
    {
        base.OnStartShow();
        // With hit info present, stops the random lighting so the win entries stay as shown.
        if(slotMachine.hasHitInfo)
        {
            CancelInvoke("RandomHitListLighting");
            for (int i = 0; i < HitLists.Count; ++i )
            {
                HitLists[i].SpiningStop();
            }
            IsHitInvokeStop = true;
        }
    }

    public override void StartSpin()
    {
        // Only from WAIT: hides the last win highlights and restarts the 1.8-second random
        // lighting if it is stopped.
        if (reelState.State == ReelState.STATE.WAIT)
        {
            for (int i = 0; i < RewardIdList.Count; ++i )
            {
                HitLists[RewardIdList[i]].Hide();
            }
            if (IsHitInvokeStop == true)
            {
                InvokeRepeating("RandomHitListLighting", 0, 1.8f);
                IsHitInvokeStop = false;
            }
        }

        base.StartSpin();
    }

    void RandomHitListLighting()
    {
        // Redraws until the index differs from the previous pick, so one entry never lights twice
        // in a row; _rId starts at 0, so the first pick is never index 0.
        while (true)
        {
            int rand = UnityEngine.Random.Range(0, HitLists.Count);
            if (_rId != rand)
            {
                _rId = rand;
                break;
            }
        }
        HitLists[_rId].SpiningShow();
    }
    #endregion


    #region Bonus Start.
    protected override void StartBonusGame()
    {
        base.StartBonusGame();

        reelState.Pause();

        
        // The highest row index holding symbol 0 is kept; a reel without one stays -1.
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            SpinRowID[i] = -1;
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (slotMachine.reelSymbol[i][j] == 0)
                    SpinRowID[i] = j;
            }
        }

        ChangeStartSpinText();


        // Hides the main panel during the bonus; OnEndBonusGame shows it again.
        activatePanelCallback(false);
        SoundHelper.PlayEffect(SoundHelper.FX_ID.BONUS_FX);
    }


    #endregion

    #region Bonus End.
    protected override void OnEndBonusGame()
    {
        // Restores the tiles only if real rows were recorded, then clears them.
        if (SpinRowID[0] != -1)
        {
            OffSwitchAction();
            SpinRowID[0] = SpinRowID[1] = SpinRowID[2] = -1;
        }

        ContestManager.Instance.RequestContestRoom();
        // Returns to the state saved before the bonus, then resumes the reels paused in
        // StartBonusGame.
        gameState = BackUpGameState;

        slotMachine.bonusGameOn = false;
        activatePanelCallback(true);

        reelState.Resume();

        UpdateButtonStatus();

    }
    #endregion


    void ChangeStartSpinText()
    {
        // The swaps start 0, 0.5 and 1 second apart; only the third carries StartBonus, so the
        // wheel begins 0.5 s after that swap's animation end.
        SwitchObjects[0].StartSwitchAction(reelLines[0].GetVisibleTile(SpinRowID[0]), 0f, 0, null);
        SwitchObjects[1].StartSwitchAction(reelLines[1].GetVisibleTile(SpinRowID[1]), 0.5f, 0, null);
        SwitchObjects[2].StartSwitchAction(reelLines[2].GetVisibleTile(SpinRowID[2]), 1f, 0, BonusControl.StartBonus);
    }

    void ChangeEndSpinText()
    {
        // With no recorded rows there are no tiles to swap, so the bonus ends at once.
        if (SpinRowID[0] == -1)
        {
            OnEndBonusGame();
            return;
        }
        // All three tiles swap to entry 1 together; the third's callback ends the bonus, and its
        // OffSwitchAction then restores the tiles.
        SwitchObjects[0].StartSwitchAction(reelLines[0].GetVisibleTile(SpinRowID[0]), 0f, 1, null);
        SwitchObjects[1].StartSwitchAction(reelLines[1].GetVisibleTile(SpinRowID[1]), 0f, 1, null);
        SwitchObjects[2].StartSwitchAction(reelLines[2].GetVisibleTile(SpinRowID[2]), 0f, 1, OnEndBonusGame);
    }

    void OffSwitchAction()
    {
        SwitchObjects[0].StartSwitchAction(reelLines[0].GetVisibleTile(SpinRowID[0]), 0f, -1, null);
        SwitchObjects[1].StartSwitchAction(reelLines[1].GetVisibleTile(SpinRowID[1]), 0f, -1, null);
        SwitchObjects[2].StartSwitchAction(reelLines[2].GetVisibleTile(SpinRowID[2]), 0f, -1, null);
    }

    #region For LuckyWheel Call Back..
    void StartBonusWheelRotation()
    {
        SoundManager.Instance.PlayMusic(backgroundMusicFreeGame);
    }

    void WheelSpinStartCallBack()
    {
    }

    /// <summary>
    /// Stores the payout on the slot machine and shows the result panel one second later.
    /// </summary>
    void WheelSpinEndCallBack(long _bonusReward, long _resultCredit)
    {
        slotMachine.bonusWinCoins = _bonusReward;
        StartCoroutine(DelayShowResultPanel(1f, _bonusReward));
    }

    IEnumerator DelayShowResultPanel( float _delay, long _coins )
    {
        yield return new WaitForSeconds(_delay);
        // Closing the panel sends the wheel into its exit path and adds the coins.
        ShowResultPanel("bonusgame", delegate
            {
                BonusControl.EndBonus();
                AddCredit(_coins);
            });
    }
    #endregion


    protected override void ShowSymbolEffectOnPayLine(float duration, string rule, int lineId, int symbol, int count = 0, bool rightMost = false)
    {
        base.ShowSymbolEffectOnPayLine( duration, rule, lineId, symbol, count, rightMost);
        // Rebuilt on each payline effect; rewardId 2 is skipped, and any other value must be a
        // valid HitLists index.
        RewardIdList.Clear();
        if(slotMachine.hitInfo.Count > 0)
        {
            for (int i = 0; i < slotMachine.hitInfo.Count; ++i)
            {
                if (slotMachine.hitInfo[i].ContainsKey("rewardId"))
                {
                    int RewardId = (int)slotMachine.hitInfo[i]["rewardId"];
                    if(RewardId == 2)
                    {
                        continue;
                    }
                    else
                    {
                        RewardIdList.Add(RewardId);
                        HitLists[RewardId].Show();
                    }
                }
            }
        }
    }

    #region Debug..
    /// <summary>
    /// Runs the start swaps on row 0 of every reel without the reel pause and state changes of
    /// StartBonusGame; the third swap still starts the wheel.
    /// </summary>
    public void StartBonusGame_Debug()
    {
        SpinRowID[0] = 0;
        SpinRowID[1] = 0;
        SpinRowID[2] = 0;
        ChangeStartSpinText();
    }
    #endregion
}
