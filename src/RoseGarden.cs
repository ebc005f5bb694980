using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 로즈가든 슬롯머신 클래스
/// </summary>
public class RoseGarden : GameScene
{
    /// <summary>
    /// 왼쪽 장미를 조정할 클래스
    /// </summary>
    [SerializeField]
    RoseGarden_Roses LeftRoses;
    /// <summary>
    /// 오른쪽 장미를 조정할 클래스
    /// </summary>
    [SerializeField]
    RoseGarden_Roses RightRoses;
    /// <summary>
    /// 로즈가든 게이지 값을 조정할 클래스
    /// </summary>
    [SerializeField]
    SpinGaugeSpriteRender RoseGardenSpinGauge;
    /// <summary>
    /// 로즈가든 게이지 효과 파티클 시스템
    /// </summary>
    [SerializeField]
    ParticleSystem burningParticle;
    /// <summary>
    /// 로즈가든 게이지를 채우는 사운드
    /// </summary>
    [SerializeField]
    AudioClip burningSound;
    /// <summary>
    /// 로즈가든 글씨 효과 오브젝트
    /// </summary>
    [SerializeField]
    GameObject blossomEffect;
    /// <summary>
    /// 노멀/보너스 스테이지 배경
    /// </summary>
    [SerializeField]
    GameObject[] BackGround;

    /// <summary>
    /// 슬롯머신 초기화 시 수행할 작업 정의
    /// </summary>
    protected override void InitSlot()
    {
        // The normal background is set before base initialization, so the stage starts in its
        // normal look.
        ChangeBackGround(true);
        base.InitSlot();
        Vector3 campos = Camera.main.transform.position;
        // Only x is moved to follow the camera; y is offset by the camera and z stays as it was.
        blossomEffect.transform.position = new Vector3(campos.x, campos.y + blossomEffect.transform.position.y, blossomEffect.transform.position.z);
    }
    /// <summary>
    /// 시작 시 수행할 작업 정의
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        // Set after base.OnStart so this value replaces whatever the base class sets.
        hitSymbolForwardOffset = 2.0f;
    }
    /// <summary>
    /// 메인 배경 변경 메서드
    /// </summary>
    /// <param name="_isNormal">노멀 버전 여부</param>
    private void ChangeBackGround(bool _isNormal)
    {
        if (_isNormal)
        {
            BackGround[0].SetActive(true);
            BackGround[1].SetActive(false);
        }
        else
        {
            BackGround[0].SetActive(false);
            BackGround[1].SetActive(true);
        }
    }
    /// <summary>
    /// 보너스 이펙트 표시 시 수행할 작업 정의
    /// </summary>
    protected override IEnumerator ShowBonusEffect()
    {
        RoseGardenSpinGauge.SetGauge(slotMachine.BurningTime.gauge);
        LeftRoses.SetRosesBloomRate(slotMachine.BurningTime.gauge);
        RightRoses.SetRosesBloomRate(slotMachine.BurningTime.gauge);
        return base.ShowBonusEffect();
    }
    /// <summary>
    /// 보너스 게임 진입 시 수행할 작업 정의
    /// </summary>
    protected override void GlobalShadeInDark()
    {
        base.GlobalShadeInDark();
        ChangeBackGround(false);
    }
    /// <summary>
    /// 보너스 게임 종료 시 수행할 작업 정의
    /// </summary>
    protected override void OnEndFreeGame()
    {
        base.OnEndFreeGame();
        ChangeBackGround(true);
    }
    /// <summary>
    /// 블러썸 연출 텍스트 재생 메서드
    /// </summary>
    /// <returns>대기 코루틴</returns>
    IEnumerator PlayBlossomTextEffect()
    {
        SoundManager.Instance.ClearMusic();
        // The machine stays marked busy until PlayBlossomParticle sets isIdle back to true after
        // its delay.
        slotMachine.isIdle = false;

        blossomEffect.SetActive(false);
        // Turning the object off and on restarts its animation even if it is already active.
        blossomEffect.SetActive(true);
        // 블러썸 연출 시작 시 화면 전체 페이드 처리
        Fade(0.8f, 0.5f);
        // 연출을 위해 대기 후 불타는 효과음 및 파티클 시작
        yield return PlayBlossomParticle(4.2f);
        // 버닝 타임 시작
        StartBurningTime();
        // Started by name so EndBurningTime can stop it with StopCoroutine by that same string.
        StartCoroutine("ShakeRandomRosesAtBlossomTime", 1.0f);
    }
    /// <summary>
    /// 블러썸 이펙트 재생 및 대기하는 코루틴 반복자
    /// </summary>
    /// <param name="_delay">대기 시간</param>
    /// <returns>반복자</returns>
    IEnumerator PlayBlossomParticle(float _delay)
    {
        yield return new WaitForSeconds(_delay);

        // 파티클과 불꽃음 재생(Burning..)
        burningParticle.Play();
        SoundManager.Instance.PlayClip(burningSound, true, 1f, false);

        RoseGardenSpinGauge.StartGaugeFullEffect();

        FadeIn();
        slotMachine.isIdle = true;
    }
    /// <summary>
    /// 블러썸 시간이 되면 장미를 흔드는 코루틴 반복자
    /// </summary>
    /// <param name="_delay">대기 시간</param>
    /// <returns>반복자</returns>
    IEnumerator ShakeRandomRosesAtBlossomTime(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        LeftRoses.ShakeRandomRoseAtBlossomTime();
        RightRoses.ShakeRandomRoseAtBlossomTime();
        // The coroutine restarts itself by name, so roses keep shaking every _delay seconds until
        // stopped by name.
        StartCoroutine("ShakeRandomRosesAtBlossomTime", _delay);
    }
    /// <summary>
    /// 버닝 타임 종료 메서드
    /// </summary>
    protected override void EndBurningTime()
    {
        // The full-gauge light is turned off only when the particle was still playing.
        if (burningParticle.isPlaying)
        {
            burningParticle.Stop();
            RoseGardenSpinGauge.EndGaugeFullEffect();
        }
        SoundManager.Instance.StopClip(burningSound);

        StopCoroutine("ShakeRandomRosesAtBlossomTime");

        // Gauge and roses go back to zero when burning time ends.
        RoseGardenSpinGauge.SetGauge(0);
        LeftRoses.SetRosesBloomRate(0);
        RightRoses.SetRosesBloomRate(0);
        base.EndBurningTime();
    }
    /// <summary>
    /// 버닝 효과 보여주기 메서드
    /// </summary>
    protected override void ShowBurningEffect()
    {
        if(slotMachine.BurningTime != null)
        {
            RoseGardenSpinGauge.SetGauge(slotMachine.BurningTime.gauge);
            LeftRoses.SetRosesBloomRate(slotMachine.BurningTime.gauge);
            RightRoses.SetRosesBloomRate(slotMachine.BurningTime.gauge);
        }
    }
    /// <summary>
    /// 버닝 효과 숨기기 메서드
    /// </summary>
    protected override void HideBurningEffect()
    {
        RoseGardenSpinGauge.SetGauge(0);
        LeftRoses.SetRosesBloomRate(0);
        RightRoses.SetRosesBloomRate(0);
    }
    /// <summary>
    /// 스핀 종료 수행 코루틴 반복자
    /// </summary>
    /// <returns>반복자</returns>
    protected override IEnumerator PreEndShow()
    {
        // Blossom plays only when burning time has just begun: the server says burning is on and
        // this client is not yet in burning time.
        if (slotMachine.BurningTime.isBurningTime && !isBurningTime)
        {
            yield return PlayBlossomTextEffect();
        }
    }
    private void OnDestroy()
    {
        if (SoundManager.IsAlive)
        {
            // Looping burning sound and the coin effect are stopped here, since they are not
            // stopped with the scene otherwise.
            SoundManager.Instance.StopClip(burningSound);
            if (coinSoundEffect != null)
            {
                SoundHelper.StopEffect(coinSoundEffect);
                coinSoundEffect = null;
            }
            SoundManager.Instance.ClearMusic();
        }
    }
    /// <summary>
    /// wild 심볼의 x2 표시를 켜거나 끄는 메서드
    /// </summary>
    /// <param name="_enable">활성화 여부</param>
    void ChangeWildSymbol(bool _enable)
    {
        for (int reelIndex = 0; reelIndex < slotMachine.totalReel; reelIndex++)
        {
            for (int i = 0; i < slotMachine.totalLine[reelIndex]; i++)
            {
                // 0 ~ totalLine[reelIndex] 까지의 리엘에 맞는 심볼 'wild' 항목 찾기
                if (SlotMachineInfo.Symbol.Symbol.IsEqual(GetCurrentReelSymbol(i, reelIndex), SlotMachineInfo.Symbol.Symbol.WILD))
                {
                    // 해당 심볼을 갖는 심볼 오브젝트 받기
                    NewSymbol hsc = reelLines[reelIndex].GetVisibleTile(i).GetComponent<NewSymbol>();
                    Transform wildX2Trans = hsc.effectLayer.transform.FindChild("wild_x2");
                    if (wildX2Trans)
                    {
                        wildX2Trans.gameObject.SetActive(_enable);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 페이라인 심볼 효과 표시 후 wild x2 표시를 갱신하기 위해 오버라이딩
    /// </summary>
    /// <param name="duration">재생 기간</param>
    /// <param name="rule">규약, Left or Right</param>
    /// <param name="lineId">페이라인 식별자</param>
    /// <param name="symbol">페이라인을 검출한 심볼</param>
    /// <param name="count">심볼 개수</param>
    /// <param name="rightMost">오른쪽 끝 여부</param>
    protected override void ShowSymbolEffectOnPayLine(float duration, string rule, int lineId, int symbol, int count = 0, bool rightMost = false)
    {
        base.ShowSymbolEffectOnPayLine(duration, rule, lineId, symbol, count, rightMost);
        // free game 일때만 wild 연출 x2
        ChangeWildSymbol(gameState == GAME_STATE.ST_GAME_FREE);
    }
}
