/*
 * Slot scene that follows double-wild symbols along pay lines as the reels stop, lights a backdrop
 * for each reel they reach, and reports which reels count as fever reels. InitSlot turns the 2-D
 * pay-line table into payLineIndex. SpinStartCall clears ExpectedPayLine, and HitSymbolCheck then
 * narrows it reel by reel, called from both CheckFeverReel and CallBackWhenStopReel, which also
 * sets symbol depth. On a jackpot, double-wild tiles play a hit animation, the payout panel waits
 * for other popups, and OnEndJackpotEffect stops those effects.
 */
using System.Collections;
using UnityEngine;
using SlotMachineInfo.Symbol;
using System.Collections.Generic;

public class DazzlingCoin : GameScene
{
    [SerializeField]
    AudioClip[] SlotSpinBGSound;
    [SerializeField]
    AudioClip[] WildSound;    

    int reelID;    
    Dictionary<int, int[]> payLineIndex = new Dictionary<int, int[]>();
    [SerializeField]
    Animator reelBackGroup;

    /// <summary>
    /// Maps a symbol name to the pay lines that have held that symbol on every reel checked so far
    /// this spin; HitSymbolCheck grows it on reel 0 and narrows it on later reels.
    /// </summary>
    Dictionary<string, List<int>> ExpectedPayLine = new Dictionary<string, List<int>>();

    [SerializeField]
    AudioClip feverSound;

    protected override void InitSlot()
    {
        base.InitSlot();
        //동일라인 체크 3개배열을 1개 배열로 변경
        for (int i = 0; i < slotMachine.payLineCount; ++i)
        {
            int[] line = new int[slotMachine.totalReel];

            for (int reel = 0; reel < slotMachine.totalReel; ++reel)
            {
                line[reel] = slotMachine.payLine[i, reel];
            }
            // Dictionary.Add throws on a key already present, so this loop relies on InitSlot
            // running once per instance.
            payLineIndex.Add(i, line);
        }
    }

    protected override void SpinStartCall()
    {
        base.SpinStartCall();
        // Without this clear, lines found on the previous spin would carry into the reel-0 check
        // and the later narrowing.
        ExpectedPayLine.Clear();
        reelID = -1;
        reelBackGroup.Play("Idle");
    }

    protected override IEnumerator ShowJackpotEffect()
    {
        if (slotMachine.isJackpot)
        {
            // Every visible double-wild tile gets the hit animation, 0.1 s apart, before the
            // payout panel opens.
            for (int j = 0; j < slotMachine.totalReel; j++)
            {
                for (int i = 0; i < slotMachine.totalLine[j]; i++)
                {
                    if (Symbol.IsEqual(GetCurrentReelSymbol(i, j), Symbol.WILD_DOUBLE))
                    {
                        yield return new WaitForSeconds(0.1f);
                        NewSymbol jackpotSymbol = reelLines[j].GetVisibleTile(i).GetComponent<NewSymbol>();
                        jackpotSymbol.PlayAnimation("JackpotHit", null);
                    }
                }
            }

            // Waits for any result popup to close, then one more second, so the jackpot panel
            // doesn't open on top of it.
            while (isShowResultPopup)
            {
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(1.0f);
            // Credit is added only in the panel's callback, after which the accumulated jackpot
            // info is refreshed and queued announcements resume.
            ShowResultRenewPanel(jackpotInfo.type, () =>
            {
                AddCredit(slotMachine.jackpotWinCoins);
                GetAccumulatedJackpotInfo();
                PopupManager.Instance.ResumeAnnounce();
            });

        }
        else
        {
            // Without a jackpot the same refresh and resume run at once.
            GetAccumulatedJackpotInfo();
            PopupManager.Instance.ResumeAnnounce();
        }
        yield return null;
    }    
   
    protected override void OnEndJackpotEffect()
    {
        // Stops the effects that ShowJackpotEffect started on the same double-wild tiles before
        // the base cleanup.
        for (int j = 0; j < slotMachine.totalReel; j++)
        {
            for (int i = 0; i < slotMachine.totalLine[j]; i++)
            {
                if (Symbol.IsEqual(GetCurrentReelSymbol(i, j), Symbol.WILD_DOUBLE))
                {
                    NewSymbol jackpotSymbol = reelLines[j].GetVisibleTile(i).GetComponent<NewSymbol>();
                    jackpotSymbol.StopEffect();
                }
            }
        }
        base.OnEndJackpotEffect();
    }

    //Check All Reels
    protected override bool[] CheckFeverReel()
    {
        // Entry g is true when the double-wild check on reel g-1 succeeded, and entry 0 is always
        // false. Example: wilds continue a line on reels 0 and 1 but not on reel 2, so four reels
        // give false, true, true, false.
        bool[] isFeverReel = new bool[slotMachine.totalReel];

        int i;
        bool isFever=false;

        for (int g = 0; g < slotMachine.totalReel; g++)
        {
            //g == reelID from top to bottom
            isFeverReel[g] = false;

            for (i = 0; i < slotMachine.totalLine[g]; ++i)
            {
                // Runs once if the reel has any rows and copies the previous reel's result before
                // this reel is checked.
                isFeverReel[g] = isFever;//이전릴과 같은지 확인합니다
                break;
            }

            for (i = 0; i < slotMachine.totalLine[g]; ++i)
            {    
                    // This call still adds to or narrows ExpectedPayLine, which
                    // CallBackWhenStopReel also uses.
                    isFever = HitSymbolCheck(g, Symbol.WILD_DOUBLE, false);
                if (isFever)
                {
                    break;
                }
            }

        }

        

        return isFeverReel;
    }
        
    /// <summary>
    /// Returns true when findSymbol on this reel sits on a pay line that already held it on every
    /// earlier reel. Reel 0 starts the list of lines; later reels narrow it or drop the key.
    /// Reels must be checked in order from 0.
    /// </summary>
    bool HitSymbolCheck(int _reelID, string findSymbol, bool _isAnimation = false)
    {
        bool isSame=false;
        //First
        if (_reelID == 0)
        {
            // Reel 0 records every pay line whose row here holds the symbol; for example, the
            // symbol in row 1 adds each j with payLine[j,0] == 1.
            for (int i = 0; i < slotMachine.totalLine[_reelID]; ++i)
            {
                if (Symbol.IsEqual(GetCurrentReelSymbol(i, _reelID), findSymbol))
                {
                    bool play = false;
                    for (int j = 0; j < slotMachine.payLineCount; ++j)
                    {
                        if (slotMachine.payLine[j, _reelID] == i)
                        {
                            if (!ExpectedPayLine.ContainsKey(findSymbol))
                            {
                                List<int> list = new List<int>();
                                list.Add(j);
                                ExpectedPayLine.Add(findSymbol, list);
                            }
                            else
                            {
                                ExpectedPayLine[findSymbol].Add(j);
                            }

                            // The backdrop and wild sound fire at most once per matching row;
                            // WildSound needs an entry for each reel index.
                            if (_isAnimation && !play)
                            {
                                string animName = "ReelBack_" + (_reelID + 1);
                                reelBackGroup.Play(animName);
                                if (WildSound != null)
                                    SoundManager.Instance.PlayClip(WildSound[_reelID], false);
                                play = true;
                            }
                            isSame = true;
                        }
                    }
                    
                }
            }//for (int i = 0; i < slotMachine.totalLine[_reelID]; ++i)
        }
        else
        {
            bool existed = false;
            for (int i = 0; i < slotMachine.totalLine[_reelID]; ++i)
            {
                if (Symbol.IsEqual(GetCurrentReelSymbol(i, _reelID), findSymbol))
                {
                    existed = true;
                }
            }

            //if the symbol is not on this reel, we don't have to consider existing pay line
            if (existed == true)
            {                
                if (ExpectedPayLine.ContainsKey(findSymbol))
                {
                    // Lines whose row on this reel does not hold the symbol cannot continue.
                    ExpectedPayLine[findSymbol].RemoveAll(index => !Symbol.IsEqual(GetCurrentReelSymbol(payLineIndex[index][_reelID], _reelID), findSymbol));
                }
                // Returns true when a surviving line passes through a matching row. If the key is
                // absent because the symbol was never on reel 0, or was removed earlier, the
                // result stays false.
                for (int i=0; i< slotMachine.totalLine[_reelID]; i++)
                {
                    if (Symbol.IsEqual(GetCurrentReelSymbol(i, _reelID), findSymbol))
                    {
                        List<int> sameSymbolList = new List<int>();

                        //if the symbol was not found previously, we also don't have to consider existing pay lines
                        if (ExpectedPayLine.ContainsKey(findSymbol))
                        {                            
                            bool play = false;
                            foreach (int index in ExpectedPayLine[findSymbol])
                            {
                                if (payLineIndex[index][_reelID] == i)
                                {
                                    if (_isAnimation && !play)
                                    {
                                        string animName = "ReelBack_" + (_reelID + 1);
                                        reelBackGroup.Play(animName);
                                        if (WildSound != null)
                                            SoundManager.Instance.PlayClip(WildSound[_reelID], false);
                                        play = true;
                                    }
                                    isSame = true;
                                }                             
                            }
                        }                        
                    }                    
                }
            }
            else if(ExpectedPayLine.ContainsKey(findSymbol))
            {
                // A reel without the symbol ends every line, so the key is removed and later reels
                // return false.
                ExpectedPayLine.Remove(findSymbol);
                
            }

        }
        return isSame;
    }

    protected override AudioClip MusicForSpin()
    {
        // Random.Range with ints excludes the upper bound, so index runs from 0 to Length-1; the
        // array needs at least one clip.
        int index = Random.Range(0, SlotSpinBGSound.Length);
        return SlotSpinBGSound[index];
    }

    protected override IEnumerator EndSpin()
    {
        // Fades the spin music over one second and resets the backdrop before handing back the
        // base coroutine.
        SoundManager.Instance.StopMusic(1.0f);
        reelBackGroup.Play("Idle");
        return base.EndSpin();
    }

    public override void CallBackWhenStopReel(int _reelID)
    {
        base.CallBackWhenStopReel(_reelID);

        // Rows get rising z starting at -0.1 in steps of 0.01, so rows 0, 1 and 2 sit at -0.1,
        // -0.09 and -0.08.
        float tempDepth = -0.1f;

        // Runs the double-wild check with backdrop animation and sound for the reel that just
        // stopped.
        HitSymbolCheck(_reelID, Symbol.WILD_DOUBLE, true);         
        for (int i = 0; i < slotMachine.totalLine[_reelID]; ++i)
        {            
            NewSymbol uiSymbol = reelLines[_reelID].GetVisibleTile(i).GetComponent<NewSymbol>();
            uiSymbol.symbolLayer.transform.localPosition = new Vector3(uiSymbol.symbolLayer.transform.localPosition.x, uiSymbol.symbolLayer.transform.localPosition.y, tempDepth);
            tempDepth += 0.01f;
        }
    }

    protected override IEnumerator DelayStopLine(float dTime, int line, bool fever)
    {
        // A zero or negative delay stops the reel without waiting.
        if (dTime > 0.0f)
            yield return new WaitForSeconds(dTime);

        // CheckSpinEnd is passed as the reel's completion callback, together with the fever sound.
        reelLines[line].Stop(fever, CheckSpinEnd, feverSound);
    }

    protected override void ShowSymbolEffect(int row, int col, float duration, Color color)
    {
        // A symbol transformed in this cell plays the effect itself; otherwise the reel plays it
        // on that row. transformedSymbols is indexed [col][row].
        if (transformedSymbols[col][row] == null)
            reelLines[col].PlayEffect(row, duration, color);
        else
            transformedSymbols[col][row].PlayEffect(duration);
    }
}
