using UnityEngine;

public class SpinGaugeSpriteRender : MonoBehaviour 
{
    /// <summary>
    /// 게이지 UI 이미지
    /// </summary>
    [SerializeField]
    Transform gaugeFillImage;
    /// <summary>
    /// 채우는 속도
    /// </summary>
    [SerializeField]
    float fillSpeed;
    /// <summary>
    /// 게이지 최대값
    /// </summary>
    [SerializeField]
    float maxGauge;

    /// <summary>
    /// 상단 표시될 장식 뚜껑
    /// </summary>
    [SerializeField]
    Transform gaugeUpCover;

    /// <summary>
    /// 게이지 시퀀스 효과에 출력되는 파티클
    /// </summary>
    [SerializeField]
    ParticleSystem gaugeParticle;
    /// <summary>
    /// 최대 라이프 시간 값
    /// </summary>
    [SerializeField]
    float maxParticleLifeTime;

    /// <summary>
    /// 게이지 링 스프라이트 (커버 위치 설정용)
    /// </summary>
    [SerializeField]
    SpriteRenderer gaugeSprite;

    /// <summary>
    /// 게이지 피버 라이트
    /// </summary>
    [SerializeField]
    GameObject gaugeLight;

    /// <summary>
    /// 목표 크기
    /// </summary>
    private float DestSize;
    /// <summary>
    /// 현재 강조 적용 크기
    /// </summary>
    private float CurSize;
    /// <summary>
    /// 진행 방향
    /// -1   감소
    /// 0    정지
    /// 1    증가
    /// </summary>
    private int Direction;
    /// <summary>
    /// 크기에 비례한 채우는 속도 값
    /// </summary>
    private float fillSpeedBySize;

    /// <summary>
    /// 최초 호출 메서드
    /// </summary>
    void Start()
    {
        // This captures only the first frame's deltaTime, so after this the fill speed is a fixed
        // amount per frame.
        fillSpeed *= Time.deltaTime;
        InitGauge();
    }
    /// <summary>
    /// 게이지 초기화 메서드
    /// </summary>
    public void InitGauge()
    {
        gaugeFillImage.localScale = new Vector2(gaugeFillImage.localScale.x, 0);
    }
    /// <summary>
    /// 매 프레임마다 갱신되는 메서드
    /// </summary>
    void Update()
    {
        if (Direction == 0)
        {
            // 움직이지 않음 == 0
            return;
        }
        else if (Direction == -1)
        {
            // 감소
            CurSize -= fillSpeedBySize;
            // Clamping to the target stops the gauge from overshooting and ends the motion.
            if (CurSize < DestSize)
            {
                CurSize = DestSize;
                Direction = 0;
            }
        }
        else if (Direction == 1)
        {
            // 증가
            CurSize += fillSpeedBySize;
            if (CurSize > DestSize)
            {
                CurSize = DestSize;
                Direction = 0;
            }
        }
        // 이펙트 용 UI 이미지 위치 변경
        gaugeFillImage.localScale = new Vector2(gaugeFillImage.localScale.x, CurSize);
        // The cover follows the top of the sprite's world bounds, plus 0.1.
        gaugeUpCover.localPosition = new Vector2(gaugeUpCover.localPosition.x, gaugeSprite.bounds.max.y + 0.1f);
    }
    /// <summary>
    /// 게이지 표시 판 변경 메서드
    /// </summary>
    /// <param name="_setGauge">변경할 수치</param>
    public void SetGauge(float _setGauge)
    {
        if (_setGauge <= 0.0f)
        {
            // 게이지를 0 이하로 설정하면 게이지를 0으로 바로 비운다
            DestSize = 0.0f;
        }
        else
        {
            // 게이지를 채운다
            DestSize = (_setGauge * maxGauge) / 100.0f;
        }
        // 현재 상황과 목표 상황을 비교하여 방향 설정
        Direction = 0;
        if (CurSize > DestSize)
        {
            Direction = -1;
        }
        else if (CurSize < DestSize)
        {
            Direction = 1;
        }
        // 크기에 비례하여 속도 계산
        fillSpeedBySize = fillSpeed * Mathf.Abs(CurSize - DestSize);
        ParticleGauge(_setGauge);
    }
    /// <summary>
    /// 파티클 갱신 메서드
    /// </summary>
    /// <param name="_rate">게이지 비율</param>
    private void ParticleGauge(float _rate)
    {
        if(gaugeParticle != null)
        {
            // Particle lifetime grows with the percentage; 50 gives half of maxParticleLifeTime.
            gaugeParticle.startLifetime = maxParticleLifeTime * (_rate * 0.01f);
        }
    }
    /// <summary>
    /// 게이지가 최대가 되었을 때 게이지 효과를 발동시키는 메서드
    /// </summary>
    public void StartGaugeFullEffect()
    {
        gaugeLight.SetActive(false);
        // Off then on restarts the light's effects.
        gaugeLight.SetActive(true);
    }
    /// <summary>
    /// 게이지가 최대가 된 상태가 끝났을 때 게이지 효과를 끝내는 메서드
    /// </summary>
    public void EndGaugeFullEffect()
    {
        gaugeLight.SetActive(false);
    }
    public void DebugFunc()
    {
        SetGauge(30.0f);
    }
    public void DebugSetFunc()
    {
        SetGauge(60.0f);
    }
}
