using UnityEngine;
using System;

/// <summary>
/// 컬럼 심볼
/// </summary>
public class ColumnSymbol : NewSymbol
{
    //지정 심볼 번호
    private const int P1_RESYMBOL = 11;
    private const int P2_RESYMBOL = 12;
    private const int P3_RESYMBOL = 13;
    private const int P4_RESYMBOL = 14;
    /// <summary>
    /// 보틀 애니매이션 이름
    /// </summary>
    [SerializeField]
    string[] ColumnAnimationName;
    /// <summary>
    /// 보틀 Hit 효과 오브젝트
    /// </summary>
    [SerializeField]
    private GameObject hitEffect;
    /// <summary>
    /// 오브젝트 애니매이션, 재사용 메모리 보존용 필드
    /// </summary>
    private Animator animator = null;
    /// <summary>
    /// 최초 호출 메서드
    /// </summary>
    void Awake()
    {
        // Runs before any symbol is shown, so the symbol count is in place on first use.
        _symbolCount = 15;
        isIdle = true; // always idle for display 
        hitEffect.SetActive(false);
        // 현재 오브젝트에 배정된 애니매이터 컴포넌트 검색
        animator = GetComponent<Animator>();
    }
    /// <summary>
    /// 시작 시 호출 메서드
    /// </summary>
    void Start()
    {
        
    }
    /// <summary>
    /// 애니메이션 출력 시 수행할 작업 정의
    /// </summary>
    /// <param name="name">애니메이션 이름</param>
    /// <param name="callback">콜백 메서드</param>
    public override void PlayAnimation(string name, Action callback = null)
    {
        // The hit effect is shown only for Hit and hidden for every other animation.
        hitEffect.SetActive(name.Equals("Hit"));
        // 매개변수 이름이 기본적으로 제공되는 유형일 때
        switch (name)
        {
            case "Hit":
            case "Active":
                // Only types 11 to 14 map into ColumnAnimationName; other types would index
                // outside its range.
                name = ColumnAnimationName[type - P1_RESYMBOL];
                break;
            // 기본적으로 주어진 유형이면 그대로 수행
        }

        // 에니메이션 state 검사, 존재한다면 재생
        if (animator.HasState(0, Animator.StringToHash(name)))
        {
            // 애니메이터 오브젝트를 재생
            animator.Play(name, 0, 0);
            animator.Update(0f);
            if (callback != null)
            {
                // The animator is updated after Play so the length read here is the new state's length.
                StartCoroutine(DelayAction(animator.GetCurrentAnimatorStateInfo(0).length, callback));
            }
        }
    }
    protected override void AdjustType()
    {
    }
    /// <summary>
    /// 보틀 사라지는 에니메이션 종료 후 운영 함수
    /// </summary>
    public void ColumnFadeOutCompleted()
    {
        this.gameObject.SetActive(false);
    }
}
