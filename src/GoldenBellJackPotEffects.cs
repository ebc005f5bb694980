/*
 * Drives looping fade effects for a jackpot. StartShineEffect activates the group, starts the bell
 * and pay effects at one index and starts all default effects; StopAllEffects stops that same set.
 * The index is kept between the two calls, so a stop targets the most recent start. Indexes past a
 * list's end are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoldenBellJackPotEffects : MonoBehaviour
{
    [SerializeField]    private GameObject jackPotEffectGroup;
    [SerializeField]    private List<FadeInOutObject> jackPotBellEffects; // 실린더 뒷쪽 종모양 광선 이펙트
    [SerializeField]    private List<FadeInOutObject> jackPotPayEffects; // 실린더 앞쪽 PORTNUMBER 하이라이트 이펙트
    [SerializeField]    private List<FadeInOutObject> jackPotDefaultEffects; // 실린더 앞쪽 JACKPOT Text부분 하이라이트 이펙트
    private System.Action JackPotEffectEndCallBack; //이펙트 재생 종료 후 실행할 함수
    private int CurPayLineIndex;

    #region jackPotBell Group/ Ray Back FrontJackpotHighlight

    public void StartShineEffect(int _effectId, System.Action _effectEndCallBack = null)
    {
        jackPotEffectGroup.SetActive(true);

        // Only the upper bound is checked, so callers must pass a non-negative id;
        // ClassicGameScene filters out -1 before calling.
        if (_effectId < jackPotBellEffects.Count)
        {
            jackPotBellEffects[_effectId].StartFadeInOutForever();
        }
        if (_effectId < jackPotPayEffects.Count)
        {
            jackPotPayEffects[_effectId].StartFadeInOutForever();
        }

        JackPotEffectEndCallBack = _effectEndCallBack;
        CurPayLineIndex = _effectId;

        DefaulShinetEffect();
    }

    public void StopAllEffects()
    {
        // Returns early when the group is already inactive, so stopping twice, or before any
        // start, does nothing.
        if (!jackPotEffectGroup.activeSelf)
        {
            return;
        }

        jackPotEffectGroup.SetActive(false);

        if (CurPayLineIndex < jackPotBellEffects.Count)
        {
            jackPotBellEffects[CurPayLineIndex].StopFadeInOut();
        }
        if (CurPayLineIndex < jackPotPayEffects.Count)
        {
            jackPotPayEffects[CurPayLineIndex].StopFadeInOut();
        }

        for (int i = 0; i < jackPotDefaultEffects.Count; i++)
        {
            jackPotDefaultEffects[i].StopFadeInOut();
        }
    }


    // 기본 하이라이트 효과 재생
    private void DefaulShinetEffect()
    {
        for (int i = 0; i < jackPotDefaultEffects.Count; i++)
        {
            jackPotDefaultEffects[i].StartFadeInOutForever();
        }
    }

    private void EndEffectCallBack()
    {
        if (JackPotEffectEndCallBack != null)
        {
            JackPotEffectEndCallBack();
        }
    }

    #endregion
}
