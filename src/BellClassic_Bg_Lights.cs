/*
 * Animates a list of fade lights on a timer. Update adds frame time and calls LightOn once
 * CurLightSpeed has passed. Normal mode cycles pattern 0 (lights fade in one by one), pattern 1
 * (all twinkle forever) and pattern 2 (lights fade out one by one), then wraps. Hit mode moves a
 * single highlight around the list. Start_LightOn switches mode and resets the timer, index and
 * fades.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BellClassic_Bg_Lights : MonoBehaviour {

    [SerializeField]
    private List<FadeInOutObject> Lights;

    [SerializeField]
    private float NormalLight_One_Speed;
    [SerializeField]
    private float NormalLight_Two_Speed;
    [SerializeField]
    private float NormalLight_Three_Speed;
    [SerializeField]
    private float HitLightSpeed;

    private bool IsHit = false;

    private float CurLightSpeed;
    private float TimeTick = 0;

    /// <summary>
    /// Next light to act on; the patterns reset it whenever they move on.
    /// </summary>
    private int light_Index;
    private int Normal_Light_Pattern_Id=0;

    // Use this for initialization
    void Start () {
        CurLightSpeed = NormalLight_One_Speed;
    }

    void Update()
    {
        TimeTick += Time.deltaTime;
        if (TimeTick >= CurLightSpeed)
        {
            LightOn();
        }
    }

    //----------------------------------------------------------------------------------------
    #region LightsBg Logic

    private void LightOn()
    {
        if (IsHit)
        {
            Hit_LightOn();
            // Hit mode sets the tick to the interval instead of 0, so after the first interval
            // LightOn runs every frame.
            TimeTick = CurLightSpeed;
        }else{
            Normal_LightOn();
            TimeTick = 0;
        }
    }

    private void Normal_LightOn()
    {
        // Pattern 0 advances the index after each light until Normal_Light_Pattern_one moves to
        // pattern 1. Pattern 1 holds the twinkle for its own interval and then moves to pattern 2.
        switch (Normal_Light_Pattern_Id)
        {
            case 0:
                Normal_Light_Pattern_one();
                light_Index++;
                break;

            case 1:
                NextNormalPattern();
            break;

            case 2:
                Normal_Light_Pattern_three();
                light_Index++;
            break;
        }
    }

    private void Hit_LightOn()
    {
        // Increments before lighting and wraps at the list end, so after Start_LightOn(true) the
        // first lit light is index 1 when there is more than one.
        light_Index++;
        if (light_Index >= Lights.Count)
        {
            light_Index = 0;
        }
        Lights[light_Index].StartFadeInOut(2, 1.0f);
    }
    #endregion
    //------------------------------------------------------------------
    #region External Connect Logic

    public void Start_LightOn(bool _isHit)
    {
        // Hit mode uses HitLightSpeed, and normal mode restarts at pattern 0 with that pattern's
        // interval.
        if (_isHit)
        {
            CurLightSpeed = HitLightSpeed;
        }
        else
        {
            Normal_Light_Pattern_Id = 0;
            CurLightSpeed = GetNormalPatternTime();
        }

        IsHit = _isHit;
        TimeTick = 0;
        light_Index = 0;

        // Stops every fade so the new mode starts from a quiet state.
        for (int i = 0; i < Lights.Count; ++i)
        {
            Lights[i].StopFadeInOut(false);
        }
    }

    // Normal 패턴에 따른 시간을 리턴한다.
    private float GetNormalPatternTime()
    {
        switch (Normal_Light_Pattern_Id)
        {
            case 1:
                return NormalLight_Two_Speed;

            case 2:
                return NormalLight_Three_Speed;

            default:
                return NormalLight_One_Speed;
        }
    }
    #endregion
    //-------------------------------------------------------------
    #region Light Pattern Logic

    // 순차상승
    private void Normal_Light_Pattern_one()
    {
        // Once every light has faded in, switches to pattern 1 and starts its twinkle in the same
        // step.
        if (light_Index >= Lights.Count)
        {
            NextNormalPattern();
            Normal_Light_Pattern_two();
        }
        else
        {
            Lights[light_Index].StopFadeInOut(false);
            Lights[light_Index].StartFadeInOut(1, 1.0f);
        }
    }

    // 반짝반짝
    private void Normal_Light_Pattern_two()
    {
        for (int i = 0; i < Lights.Count; ++i)
        {
           Lights[i].StopFadeInOut(true);
           Lights[i].StartFadeInOutForeverWithSpeed(2, 0);
        }
    }

    // 순차 하강
    private void Normal_Light_Pattern_three()
    {
        // Once every light has faded out, moves on, and pattern 0 starts again.
        if (light_Index >= Lights.Count)
        {
            NextNormalPattern();
        }
        else
        {
            Lights[light_Index].StopFadeInOut(true);
            Lights[light_Index].StartFadeInOut(1, 0);
        }
    }

    // 다음 패턴으로 넘기고. 변수들 초기화 해준다.
    private void NextNormalPattern()
    {
        // Ids wrap within 0 to 2, and the timer and index are reset so the next pattern starts
        // fresh with its own interval.
        Normal_Light_Pattern_Id++;
        if (Normal_Light_Pattern_Id > 2)
        {
            Normal_Light_Pattern_Id = 0;
        }

        CurLightSpeed = GetNormalPatternTime();
        TimeTick = 0;
        light_Index = 0;
    }

    #endregion 
    //----------------------------------------------------------------

    #region debug
    public void Debug_normal()
    {
        Start_LightOn(false);
    }

    public void Debug_Hit()
    {
        Start_LightOn(true);
    }
    #endregion
}
