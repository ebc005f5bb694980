using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 장미 그룹에 필요한 내용을 캡슐화한 컴포넌트
/// </summary>
public class RoseGarden_Roses : MonoBehaviour 
{
    /// <summary>
    /// 현재 장미가 가진 꽃잎 등급
    /// </summary>
    private int gradeId = 1;
     /// <summary>
    /// 다음 상태 요구 비율
    /// </summary>
    [SerializeField]
    float bloomGrade;
    /// <summary>
    /// 최소 등급 요구 비율
    /// </summary>
    [SerializeField]
    float miniGrade;
    /// <summary>
    /// 블루밍 파티클
    /// </summary>
    [SerializeField]
    ParticleSystem bloomParticle;
    /// <summary>
    /// 최대 상태 여부
    /// </summary>
    private bool isMax;

    /// <summary>
    /// 배경 장미 목록
    /// </summary>
    [SerializeField]
    List<RoseGarden_Bg_Rose> roseList = new List<RoseGarden_Bg_Rose>();

    /// <summary>
    /// 랜덤 장미 흔들기 회수 최대값
    /// </summary>
    [SerializeField]
    int randomRoseCountMax = 2;
    /// <summary>
    /// 랜덤 장미 흔들기 회수 최소값
    /// </summary>
    [SerializeField]
    int randomRoseCountMin = 1;

    /// <summary>
    /// 최초 호출 메서드
    /// </summary>
    void Awake()
    {
        ResetBloomRate();
    }
    /// <summary>
    /// 장미 꽃잎의 등급 검출 메서드
    /// </summary>
    /// <param name="_rate">최대 게이지</param>
    /// <param name="_grade">등급</param>
    /// <returns>검출된 등급</returns>
    int CheckBloomGrade(float _rate, int _grade)
    {
        // 비율이 0이면 초기화
        if(_rate == 0)
        {
            // A rate of 0 resets to grade 1; isMax is not changed here.
            return 1;
        }
        int curGrade = _grade;
        float curRate = bloomGrade * curGrade;
        // The grade rises by at most one step per call, even if the rate jumps past several
        // thresholds.
        if (_rate >= curRate)
        {
            ++curGrade;
            // 100% 초과 시 최대 상태
            if(bloomGrade * curGrade > 100.0f)
            {
                isMax = true;
            }
        }
        return curGrade;
    }
    /// <summary>
    /// 장미 스케일 비율 초기화 메서드
    /// </summary>
    private void ResetBloomRate()
    {
        // 장미의 상태 초기화
        gradeId = 1;
        isMax = false;
        // 장미의 스케일을 초기화
        float scaleRate = miniGrade * 0.01f;
        for (int i = 0; i < roseList.Count; ++i)
        {
            roseList[i].UpdateRoseScale(scaleRate, true);
        }
    }
    /// <summary>
    /// 장미 비율 설정 메서드
    /// </summary>
    /// <param name="_rate">비율</param>
    public void SetRosesBloomRate(float _rate)
    {
        // 최대 상태 종료 체크
        if (isMax)
        {
            // While at max, exactly 100 is ignored; any other rate clears max and is evaluated.
            if (_rate == 100.0f)
            {
                return;
            }
            else
            {
                isMax = false;
            }
        }
        // 변경된 비율에 맞는 레이팅된 블로밍 비율 검출
        int bg = CheckBloomGrade(_rate, gradeId);
        // 다른 레이팅 상태라면 변경
        if (bg != gradeId)
        {
            // 장미가 큰 비율로 성장할 때 마다 파티클 효과 출력
            bloomParticle.Stop();
            bloomParticle.Play();
            // The scale is stretched from miniGrade to 100. For example, with miniGrade 40,
            // bloomGrade 25 and bg 2: 40 + 50*60/100 = 70, so the scale rate is 0.7.
            float newRate = (miniGrade + bloomGrade * bg * (100.0f - miniGrade) / 100.0f);
            float nRate = newRate / 100.0f;
            // 조정된 비율로 장미의 스케일을 변경시킴
            for (int i = 0; i < roseList.Count; ++i)
            {
                roseList[i].UpdateRoseScale(nRate, false);
            }
            // 장미의 상태 변경
            gradeId = bg;
        }
    }
    /// <summary>
    /// 블러썸 시간에 무작위 장미를 흔드는 메서드
    /// </summary>
    public void ShakeRandomRoseAtBlossomTime()
    {
        // Unity's int Range leaves out the upper bound, so with the defaults 1 and 2 the count is
        // always 1.
        int setCount = UnityEngine.Random.Range(randomRoseCountMin, randomRoseCountMax);
        int startOffset = UnityEngine.Random.Range(1, 4);
        int endOffset = UnityEngine.Random.Range(3, 8);
        int roseCount = roseList.Count;
        for(int i = 0; i < setCount; i++)
        {
            // Indexes step from startOffset (1 to 3) by endOffset (3 to 7); the loop stops at the
            // first index past the list end.
            int randomRose = startOffset + (endOffset * i);
            if(randomRose >= roseCount)
            {
                return;
            }

            roseList[randomRose].ShakeRose();
        }
    }
}
