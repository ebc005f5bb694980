using System.Collections;
using UnityEngine;

/// <summary>
/// 네온7 슬롯머신 클래스
/// </summary>
public class NeonSeven : GameScene
{
    /// <summary>
    /// NEON 효과 그룹
    /// </summary>
    [SerializeField]
    Animator neonGroup;

    /// <summary>
    /// 슬롯머신태그용 베팅금액 텍스트
    /// </summary>
    [SerializeField]
    TextMesh slotMachineBet;
    /// <summary>
    /// 슬롯머신태그용 총 베팅금액 텍스트
    /// </summary>
    [SerializeField]
    TextMesh slotMachineTotalbet;
    /// <summary>
    /// 슬롯머신태그용 유저 코인 텍스트
    /// </summary>
    [SerializeField]
    TextMesh slotMachineCredit;
    /// <summary>
    /// 슬롯머신태그용 당첨금액 텍스트
    /// </summary>
    [SerializeField]
    TextMesh slotMachineWin;

    /// <summary>
    /// 스핀 시 무작위로 재생할 BGM 목록
    /// </summary>
    [SerializeField]
    AudioClip[] SlotSpinBGSound;
    /// <summary>
    /// 녹색 액자 애니메이터
    /// </summary>
    [SerializeField]
    Animator greenFrame;

    /// <summary>
    /// 잭팟 발견시 효과음
    /// </summary>
    [SerializeField]
    AudioClip jackpotSymbolEffectSound;
    /// <summary>
    /// 잭팟 진입시 효과음
    /// </summary>
    [SerializeField]
    AudioClip jackpotEnterEffectSound;
    /// <summary>
    /// 잭팟 심볼 체크용 개수
    /// </summary>
    int findJackpotSymbolCount;
    /// <summary>
    /// 잭팟 심볼 체크용 리스트
    /// </summary>
    System.Collections.Generic.List<NewSymbol> jackPotList = new System.Collections.Generic.List<NewSymbol>();

    /// <summary>
    /// 초기 스핀시 잭팟 심볼 체크 데이터 초기화 호출 메서드
    /// </summary>
    protected override void SpinStartCall()
    {
        base.SpinStartCall();
        // Reset per spin so the jackpot scan in CheckSpinEnd starts again from reel 0 with no
        // symbols left over from the previous spin.
        findJackpotSymbolCount = 0;
        jackPotList.Clear();
    }
    /// <summary>
    /// 스핀 완료 검사 메서드
    /// </summary>
    protected override void CheckSpinEnd()
    {
        // 모든 릴이 잠잠 해질 때 까지
        for (int i = 0; i < slotMachine.totalReel; i++)
        {
            // 잠잠해 질 때 까지 리턴 시킨다
            if (!reelLines[i].IsIdle)
            {
                // Returning here means CheckSpinEnd runs again on a later call; reels already idle
                // are revisited, but the count check keeps a reel from being counted twice.
                return;
            }
            #region Jackpot Check
            // The scan only follows an unbroken run: reel i is checked only when every reel before
            // it held a jackpot symbol, so a gap stops all later jackpot checks.
            if (this.findJackpotSymbolCount == i)
            {
                // 잭팟 심볼 찾기
                JackpotSymbolCheck(i);
            }
            else if (i > this.findJackpotSymbolCount && this.findJackpotSymbolCount >= 1 && !this.slotMachine.isJackpot)
            {
                // 잭팟 심볼을 찾고 잭팟 결과가 아닐 때 잭팟 심볼 idle 애니메이션 설정
                JackpotIdleAnimation();
            }
            #endregion
        }
        // Reached only once every reel is idle, so EndSpin starts a single time per completed
        // check.
        StartCoroutine(EndSpin()); // 스핀 종료 처리
    }
    /// <summary>
    /// 리엘 안에 잭팟 심볼 찾기
    /// </summary>
    /// <param name="_reelID">릴 번호</param>
    void JackpotSymbolCheck(int _reelID)
    {
        for (int i = 0; i < slotMachine.totalLine[_reelID]; i++)
        {
            // 0 ~ totalLine[_reelID] 까지의 리엘에 맞는 심볼 '잭팟' 항목 찾기
            if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(i, _reelID), SlotMachineInfo.Symbol.Symbol.JACKPOT))
            {
                // 해당 심볼을 갖는 심볼 오브젝트 받기
                NewSymbol psc = reelLines[_reelID].GetVisibleTile(i).GetComponent<NewSymbol>();
                // 심볼 재생 희망 애니매이션을 재생
                psc.PlayAnimation("NS_JackpotActive");
                // Kept so JackpotIdleAnimation can later move these same symbols back to Idle when
                // the run breaks.
                jackPotList.Add(psc);
                FindSymbolEffectSound();
                findJackpotSymbolCount++;
                // Only the first jackpot symbol on a reel is counted, so the count never goes
                // above the number of reels.
                break;
            }
        }
    }
    /// <summary>
    /// 잭팟 심볼 idle 애니메이션 처리
    /// </summary>
    void JackpotIdleAnimation()
    {
        if (jackPotList != null)
        {
            // 잭팟 심볼을 가지고 있는 오브젝트에 대해 Idle 애니메이션 출력
            foreach (NewSymbol symbol in jackPotList) { symbol.PlayAnimation("Idle"); }
        }
    }
    /// <summary>
    /// 심볼 찾기 효과음 출력
    /// </summary>
    void FindSymbolEffectSound()
    {
        if (jackpotSymbolEffectSound != null)
        {
            // Stopping first restarts the clip from the beginning when two reels find a jackpot
            // close together, so the sounds do not stack.
            SoundManager.Instance.StopClip(jackpotSymbolEffectSound);
            SoundManager.Instance.PlayClip(jackpotSymbolEffectSound, false, 1f, false);
        }
    }
    /// <summary>
    /// 잭팟 효과 내부 출력 코루틴
    /// </summary>
    /// <returns>반복자</returns>
    protected override IEnumerator ShowJackpotEffect()
    {
        if (slotMachine.isJackpot)
        {
            // 녹색 액자 애니매이션 시작
            greenFrame.Play("GreenNeon", -1, 0f);
            // The loop runs over reels 0 to findJackpotSymbolCount-1, the leading reels that took
            // part in the run; every jackpot symbol on those reels plays Hit, not just the first
            // one found.
            for (int rowIndex = 0; rowIndex < findJackpotSymbolCount; rowIndex++)
            {
                for (int i = 0; i < slotMachine.totalLine[rowIndex]; i++)
                {
                    // 해당 라인뿐만 아니라, 다른 라인도 체크
                    if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(i, rowIndex), SlotMachineInfo.Symbol.Symbol.JACKPOT))
                    {
                        // 혹시 다른 줄에 잭팟 심볼이 있을 수 있으므로 체크하여 재생
                        NewSymbol jackpotSymbol = reelLines[rowIndex].GetVisibleTile(i).GetComponent<NewSymbol>();
                        jackpotSymbol.PlayAnimation("Hit");
                    }
                }
            }
            // 팝업 보여주기 전 대기
            while (isShowResultPopup) {
                // Waits until any result popup already showing is closed, so the jackpot popup
                // does not overlap it.
                yield return new WaitForSeconds(0.1f);
            }
            // 잭팟 진입 효과음 출력
            if (jackpotEnterEffectSound != null)
            {
                SoundManager.Instance.PlayClip(jackpotEnterEffectSound, false, 1f, false);
            }
            yield return new WaitForSeconds(1.5f);
            // 잭팟 팝업을 보여준다
            ShowResultRenewPanel(jackpotInfo.type, () => {
                // Credits are added only after the jackpot popup finishes, through its callback.
                AddCredit(slotMachine.jackpotWinCoins); // 잭팟 코인 추가
                GetAccumulatedJackpotInfo(); // 누적 잭팟 정보 요청
                PopupManager.Instance.ResumeAnnounce();
            });
            if (neonGroup != null)
            {
                // 잭팟 타입 별 NEON 세븐 표시
                switch (jackpotInfo.type)
                {
                    case "mini":
                        neonGroup.Play("MiniNeon", -1, 0f);
                        break;
                    case "minor":
                        neonGroup.Play("MinorNeon", -1, 0f);
                        break;
                    case "major":
                        neonGroup.Play("MajorNeon", -1, 0f);
                        break;
                    case "mega":
                        neonGroup.Play("MegaNeon", -1, 0f);
                        break;
                }
            }
        }
        else
        {
            // 잭팟 보상이 없으면 팝업 보여주지 않는다
            GetAccumulatedJackpotInfo(); // 누적 잭팟 정보 요청
            // The announce is resumed even without a jackpot, so both branches leave the popup
            // manager in the same state.
            PopupManager.Instance.ResumeAnnounce();
        }
        yield return null;
    }
    /// <summary>
    /// 피버 릴 체크 메서드
    /// </summary>
    /// <returns>피버 릴 체크 결과 배열</returns>
    protected override bool[] CheckFeverReel()
    {
        // 스캐터와 보너스 심볼, 잭팟 심볼 체크용 변수
        int scatterCount = 0;
        int bonusCount = 0;
        int jackpotCount = 0;
        // 예상 심볼에 대해 릴마다 계산
        bool[][] checkFreeGame = CheckRewardExpectation("freeGame", true);
        bool[][] checkBonusGame = CheckRewardExpectation("bonusGame", true);
        // 릴 개수만큼 피버 릴 체크 배열 선언
        bool[] isFeverReels = new bool[slotMachine.totalReel];
        for (int reelIndex = 0; reelIndex < slotMachine.totalReel; reelIndex++)
        {
            isFeverReels[reelIndex] = false;
            // 줄 수 만큼 수행
            for (int lineIndex = 0; lineIndex < slotMachine.totalLine[reelIndex]; lineIndex++)
            {
                // 이전 리엘까지 체크한 심볼 개수로 피버 릴 여부 판별
                isFeverReels[reelIndex] = (scatterCount >= 2) || (bonusCount >= 2) || ((jackpotCount >= 1) && (jackpotCount >= reelIndex));
                // The break means this body runs once per reel; the loop only makes it depend on
                // the reel having at least one line.
                break;
            }
            // 줄 수 만큼 필요한 심볼을 체크함
            for (int lineIndex = 0; lineIndex < slotMachine.totalLine[reelIndex]; lineIndex++)
            {
                // A scatter or bonus counts only where CheckRewardExpectation marked that cell,
                // while jackpot symbols count everywhere.
                if (checkFreeGame[reelIndex][lineIndex] && SlotMachineInfo.Symbol.Symbol.IsScatterSymbol(GetCurrentReelSymbol(lineIndex, reelIndex)))
                {
                    scatterCount++;
                }
                if (checkBonusGame[reelIndex][lineIndex] && SlotMachineInfo.Symbol.Symbol.IsBonusSymbol(GetCurrentReelSymbol(lineIndex, reelIndex)))
                {
                    bonusCount++;
                }
                if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(lineIndex, reelIndex), SlotMachineInfo.Symbol.Symbol.JACKPOT))
                {
                    jackpotCount++;
                }
            }
        }
        return isFeverReels;
    }
    /// <summary>
    /// 잭팟 연출 종료 시 수행할 작업 정의
    /// </summary>
    protected override void OnEndJackpotEffect()
    {
        // 릴 개 수 만큼 검색하여 잭팟 심볼 백그라운드 이펙트 비활성화
        for (int reelIndex = 0; reelIndex < slotMachine.totalReel; reelIndex++)
        {
            for (int i = 0; i < slotMachine.totalLine[reelIndex]; i++)
            {
                // 0 ~ totalLine[reelIndex] 까지의 리엘에 맞는 심볼 '잭팟' 항목 찾기
                if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(i, reelIndex), SlotMachineInfo.Symbol.Symbol.JACKPOT))
                {
                    // 해당 심볼을 갖는 심볼 오브젝트 받기
                    NewSymbol psc = reelLines[reelIndex].GetVisibleTile(i).GetComponent<NewSymbol>();
                    psc.StopEffect();
                }
            }
        }
        // NEON 세븐 글씨판 및 그린 프레임 기본 애니매이션 설정
        neonGroup.Play("Idle", -1, 0f);
        greenFrame.Play("Idle", -1, 0f);
        base.OnEndJackpotEffect();
    }
    /// <summary>
    /// 슬롯머신태그용 베팅금과 총 베팅금액을 화면에 업데이트하는 메서드
    /// </summary>
    protected override void UpdateBetLabels()
    {
        base.UpdateBetLabels();
        if (slotMachine != null)
        {
            // 3자리마다 콤마 붙여서 표시
            string totalBet = DisplayTextUtil.InsertComma(slotMachine.totalBet.ToString(), 3);
            string bet = DisplayTextUtil.InsertComma(slotMachine.bet.ToString(), 3);
            slotMachineTotalbet.text = totalBet;
            slotMachineBet.text = bet;
        }
    }
    /// <summary>
    /// 슬롯머신태그용 코인 값을 변경하는 메서드
    /// </summary>
    /// <param name="coin">변경할 코인</param>
    protected override void SetCreditCoin(long coin)
    {
        base.SetCreditCoin(coin);
        // 콤마 붙여서 표시
        string credit = DisplayTextUtil.InsertComma(coin.ToString(), -1);
        slotMachineCredit.text = credit;
    }
    /// <summary>
    /// 슬롯머신태그용 당첨 금액을 설정하는 메서드
    /// </summary>
    /// <param name="coin">당첨 금액</param>
    protected override void UpdateWin(long coin)
    {
        base.UpdateWin(coin);
        string winCoin = DisplayTextUtil.InsertComma(coin.ToString(), -1);
        slotMachineWin.text = winCoin;
    }
    /// <summary>
    /// 스핀 시 가변하는 BGM을 제어하는 메서드
    /// </summary>
    /// <returns>재생할 오디오 클립</returns>
    protected override AudioClip MusicForSpin()
    {
        switch (gameState)
        {
            case GAME_STATE.ST_GAME_FREE: // 프리 게임 오디오 클립 체크
                if (backgroundMusicFreeGame != null)
                {
                    return backgroundMusicFreeGame;
                }
                break;
            case GAME_STATE.ST_GAME_JACKPOT: // 잭팟 게임 오디오 클립 체크
                if (backgroundMusicJackpotGame != null)
                {
                    return backgroundMusicJackpotGame;
                }
                break;
        }
        // The spin clip list must not be empty; Range(0, 0) returns 0 and the index would be out
        // of range.
        int r = UnityEngine.Random.Range(0, SlotSpinBGSound.Length);
        return SlotSpinBGSound[r];
    }
    /// <summary>
    /// 스핀 종료 수행 메서드
    /// </summary>
    /// <returns>지연 코루틴</returns>
    protected override IEnumerator EndSpin()
    {
        // 프리 게임이 아니면 음악 정지
        if (gameState != GAME_STATE.ST_GAME_FREE)
        {
            // During free games the music keeps playing between spins; otherwise it fades out and
            // playingMusic is cleared so the next spin picks a new track.
            SoundManager.Instance.StopMusic(0.2f);
            playingMusic = null;
        }
        return base.EndSpin();
    }
}
