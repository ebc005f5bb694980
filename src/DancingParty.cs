/*
 * Slot scene with a wild transformation show: when a spin carries a symbol transform,
 * PreOverallHitEffect marks each reel column named by the transform entries and plays a timed
 * sequence on the reels and on one DancingParty_DanceEffect per marked column. While it runs,
 * onTransform blocks skipping hit effects, and normal hit flashes on marked columns stay
 * suppressed. The column effects are switched off again at PreEndShow or before the next spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SlotMachineInfo.Symbol;

public class DancingParty : GameScene
{
    private const string SoundEffectName_Transform = "wildactor";

    /// <summary>
    /// Indexed by reel column, so it needs one entry for every column a transform can mark.
    /// </summary>
    [SerializeField] private DancingParty_DanceEffect[] Special_Symbols;             //변환모드 Wild 효과

    private Animation am;
    private bool onTransform = false;
    /// <summary>
    /// One flag per reel column in the five-reel layout; cleared and refilled each time a transform
    /// plays.
    /// </summary>
    bool[] wildColArray = new bool[5];

    #region Symbol Transform

    protected override IEnumerator PreEndShow()
    {
        // 1. 변신
        if (slotMachine.symbolTransformOn)
        {
            OffSpecialSymbols();
            yield return new WaitForSeconds(0.5f);
        }
    }
    public override void StartSpin()
    {
        if (reelState.State == ReelState.STATE.WAIT && slotMachine.symbolTransformOn)
        {
            OffSpecialSymbols();
        }
        base.StartSpin();
    }
    protected override void SkipHitEffect()
    {
        // Keeps the transform sequence from being cut short by a skip.
        if (onTransform)
            return;

        base.SkipHitEffect();
    }

    protected override IEnumerator PreOverallHitEffect()
    {
        if (slotMachine.symbolTransformOn)
        {
            onTransform = true;
            for(int _wildArrayId=0; _wildArrayId<wildColArray.Length; _wildArrayId++)
            {
                wildColArray[_wildArrayId] = false;                
            }
            int _curXindex = -1;
            // Each transform entry's "x" is the reel column that becomes wild.
            foreach (var wildinfo in slotMachine.symbolTransform.transforms)
            {
                if (_curXindex != wildinfo["x"])
                {
                    wildColArray[wildinfo["x"]] = true;
                }
            }

            // The waits add up to 4.8 seconds: 0.8 for the wild flash, 0.6 for the P1 and P2
            // flash, 0.9 for the text spread, 0.3 for the ready pose and 2.2 for the dance.
            WildEffectStep_one();
            yield return new WaitForSeconds(0.8f);                  
            
            //1-2 CameraSmoke
            WildEffectStep_one_sub();
            yield return new WaitForSeconds(0.6f);

            //1-3 SmokeEffect
            AudioClip symbolHitSound = FindSoundEffect(SoundEffectName_Transform);
            if (symbolHitSound != null)
            {
                SoundManager.Instance.PlayClip(symbolHitSound, false, 1.0f);
            }

            // 2. 특수심볼 슬라이딩
            WildEffectStep_two();
            yield return new WaitForSeconds(0.9f);                        

            // 3. 특수심볼 표시
            WildEffectStep_three();
            yield return new WaitForSeconds(0.3f);

            WildEffectStep_four();
            yield return new WaitForSeconds(2.2f);
                       
        }
        // Cleared also when no transform ran, so skipping is allowed again.
        onTransform = false;
    }

    void WildEffectStep_two()
    {
        for(int _idx=0; _idx<wildColArray.Length; _idx++)
        {
            if (wildColArray[_idx])
                ShowSpecialWildEffect(_idx);
        }
    }
    void WildEffectStep_one()
    {
        // Flashes every visible WILD2 symbol on every reel for 2.2 seconds.
        for (int reelId = 0; reelId < slotMachine.totalReel; reelId++)
        {
            for (int rowId = 0; rowId < slotMachine.totalLine[reelId]; rowId++)
            {
                if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(rowId, reelId), SlotMachineInfo.Symbol.Symbol.WILD2))
                {
                    reelLines[reelId].PlayEffect(rowId, 2.2f, Color.white);
                }
            }
        }
    }

    void WildEffectStep_one_sub()
    {
        for (int reelId = 0; reelId < slotMachine.totalReel; reelId++)
        {
            for (int rowId = 0; rowId < slotMachine.totalLine[reelId]; rowId++)
            {
                if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(rowId, reelId), SlotMachineInfo.Symbol.Symbol.P1)
                 || SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(rowId, reelId), SlotMachineInfo.Symbol.Symbol.P2))
                {
                    reelLines[reelId].PlayEffect(rowId, 0.8f, Color.white);
                }
            }
        }
    }

    void WildEffectStep_three()
    {
        for (int _idx = 0; _idx < wildColArray.Length; _idx++)
        {
            if (wildColArray[_idx])
                ReadySpecialSymbol(_idx);
        }
    }

    void WildEffectStep_four()
    {
        for (int _idx = 0; _idx < wildColArray.Length; _idx++)
        {
            if (wildColArray[_idx])
                ShowSpecialSymbol(_idx);
        }
    }

    #region 특수기능
    
    protected override void ShowSymbolEffect(int row, int col, float duration, Color color)
    {
        // Marked columns are covered by the dance effect, so their normal hit flash is skipped.
        if (slotMachine.symbolTransformOn && wildColArray[col])
            return;

        reelLines[col].PlayEffect(row, duration, color, -hitSymbolForwardOffset);
    }

    private void ShowSpecialWildEffect(int _reelId)
    {
        Special_Symbols[_reelId].transform.position = reelLines[_reelId].transform.position;
        int CurReelYindex = reelLines[_reelId].GetSymbolIndex(5, 6);
        float CurReelLine = reelLines[_reelId].GetVisibleTile(CurReelYindex).transform.position.y;
        // Aligns the effect with the reel and spreads its text rows from the chosen tile's height,
        // one symbol height plus gap apart.
        Special_Symbols[_reelId].SpreadWildText(new Vector2(Special_Symbols[_reelId].transform.position.x, CurReelLine), CurReelYindex, (symbolHeight + symbolVerticalGap), 0.3f);
    }

    private void ReadySpecialSymbol(int _reelId)
    {
        Special_Symbols[_reelId].ReadyEffect();
    }

    private void ShowSpecialSymbol(int _reelId)
    {
        Special_Symbols[_reelId].StartEffect();
    }

    private void OffSpecialSymbols()
    {
        // Ends the effect on every column, marked or not.
        for (int i = 0; i < Special_Symbols.Length; i++)
        {
            Special_Symbols[i].EndEffect();
        }
    }

    #endregion

    #endregion

}
