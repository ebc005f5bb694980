/*
 * Runs a lucky-wheel bonus round. The camera moves up and zooms to the wheel, a tap asks the
 * server for a result, and the wheel spins to the matching slot. Later the camera zooms and moves
 * back. Each stage starts the next from a tween completion or from Update, in this order:
 * MoveUpCam, ChangeCamSize, Update, EndCamSize, then SpinWheel, RequestBonusGame, TurnWheel,
 * Spinning, WheelSpinEnd. EndBonus sets IsZoomIn, so the same ChangeCamSize and EndCamSize path
 * leads to MoveDownCam and EndBonusGame. bonusStageResult holds the server reply that both the
 * spin and the final highlight read.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class LuckyWheelBonusControl : MonoBehaviour
{


    


    /// <summary>
    /// Owner hooks, each invoked only when set: after the zoom-in finishes, at spin start, at spin
    /// end with payout and remaining coins, and after the camera has returned.
    /// </summary>
    public Action BonusStartCallBack;
    public Action BonusWheelSpinStartCallBack;
    public Action<long, long> BonusWheelSpinEndCallBack;
    public Action BonusEndCallBack;

    /// <summary>
    /// False while entering the bonus view, true while leaving it; ChangeCamSize and EndCamSize
    /// branch on it.
    /// </summary>
    private bool IsZoomIn = false;
    /// <summary>
    /// Set only once the wheel is ready to spin. TurnWheel clears it so a second server reply
    /// cannot start a second spin.
    /// </summary>
    private bool IsWheelEnd = false;

    [SerializeField] RayObject WheelButton;
    [SerializeField] GameObject ClickArrow;

    [SerializeField] Transform Wheel;
    [SerializeField] Camera MainCamera;

    [SerializeField] AudioClip roulettePinSound;

    [SerializeField] float BonusYpos;
    [SerializeField] float BonusYposMobile;
    /// <summary>
    /// Camera Y and orthographic size are captured on entry so the exit path can restore them.
    /// </summary>
    private float NormalYpos;
    [SerializeField] float MoveSpeed;

    [SerializeField] float BonusCamSize;
    [SerializeField] float BonusCamSizeMobile;
    private float NormalCamSize;
    [SerializeField] float SizeChangeSpeed;

    /// <summary>
    /// The tween drives CamSize toward ToCamSize, and while IsCamSizeChange is set, Update copies
    /// CamSize into the camera until the two match.
    /// </summary>
    private float CamSize;
    private float ToCamSize;
    private bool IsCamSizeChange = false;

    [SerializeField] float WheelDuration;
    [SerializeField] float WheelAngle;

    /// <summary>
    /// Reward values in wheel order; the slot at index i sits at 18 times i degrees.
    /// </summary>
    [SerializeField] List<long> BonusValues = new List<long>();
    [SerializeField] AnimationCurve ac;
    [SerializeField] Transform BrightBody;
    [SerializeField] FadeInOutObject BriteSprite;

    LuckWheelBonusResult bonusStageResult;


    #region Bonus Game Start...
    /// <summary>
    /// Resets the stage flags and hides the tap arrow before the camera moves, so a round can start
    /// again after an earlier one.
    /// </summary>
    public void StartBonus()
    {
        IsZoomIn = false;
        IsWheelEnd = false;
        ClickArrow.SetActive(false);
        StartAction();
    }

    void StartAction()
    {
        MoveUpCam();
    }
    #endregion

    #region Bonus Game End..
    public void EndBonus()
    {
        PopupManager.Instance.ResumeAnnounce();
        IsZoomIn = true;
        ChangeCamSize();
    }

    /// <summary>
    /// Runs the camera move-up after _delay seconds, without the flag reset that StartBonus does.
    /// </summary>
    IEnumerator StartBonusWithDelay(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        StartAction();
    }
    #endregion

    void MoveUpCam()
    {
        // Stores the current Y before moving so MoveDownCam can return to it; the zoom starts only
        // when this move finishes.
        NormalYpos = MainCamera.transform.localPosition.y;
        MainCamera.transform.DOLocalMoveY(BonusYposMobile, MoveSpeed).OnComplete(ChangeCamSize);
    }

    void MoveDownCam()
    {
        MainCamera.transform.DOLocalMoveY(NormalYpos, MoveSpeed).OnComplete(EndBonusGame);
    }

    /// <summary>
    /// Entering, it records the camera's size and tweens from it to the bonus size; leaving, it
    /// tweens from the bonus size back to the stored one. The tween only changes CamSize, and
    /// Update pushes it into the camera.
    /// </summary>
    void ChangeCamSize()
    {
        IsCamSizeChange = true;

        float endValue;
        if (IsZoomIn == true)
        {
            endValue = NormalCamSize;
            CamSize = BonusCamSizeMobile;
        }
        else
        {
            NormalCamSize = MainCamera.orthographicSize;
            endValue = BonusCamSizeMobile; 
            CamSize = NormalCamSize; 
        }

        DOTween.To(() => CamSize, x => CamSize = x, endValue, SizeChangeSpeed).SetEase(Ease.Linear);
        ToCamSize = endValue;
    }

    void Update()
    {
        if (IsCamSizeChange == false)
            return;

        MainCamera.orthographicSize = CamSize;
        // An exact match with the target ends the change; the flag is cleared first, so EndCamSize
        // runs once per change.
        if (CamSize == ToCamSize)
        {
            IsCamSizeChange = false;
            EndCamSize();
        }
    }

    void EndCamSize()
    {
        if (IsZoomIn == true)
        {
            MoveDownCam();
        }
        else
        {   
            if ( BonusStartCallBack != null )
                BonusStartCallBack();

            // The wheel is now ready, and a tap reaches SpinWheel.
            IsWheelEnd = true;
            WheelButton.ClickDelegate = SpinWheel;
            ClickArrow.SetActive(true);
        }
    }

    void EndBonusGame()
    {
        if ( BonusEndCallBack != null )
            BonusEndCallBack();

        BriteSprite.StopFadeInOut();
        // Sets the highlight to the negated slot angle of the reward; for example, index 3 gives
        // 54 degrees and a z of -54.
        float resultAngle = FindResultAngle( bonusStageResult.reward ); 
        BrightBody.eulerAngles = new Vector3 (0f, 0f,( resultAngle) * -1f);
    }

    void SpinWheel( GameObject touchObject )
    {
        // Announcements stay paused during the request; they resume on a failed reply or in
        // EndBonus.
        PopupManager.Instance.PauseAnnounce(AccountManager.Instance.lastMachineType);
        // Cleared before the request so repeated taps do not send more requests.
        WheelButton.ClickDelegate = null;
        ClickArrow.SetActive(false);
        RequestBonusGame();
    }

    void TurnWheel()
    {
        if (IsWheelEnd == false)
            return;

        IsWheelEnd = false;

        float ResultAngle = FindResultAngle( bonusStageResult.reward );  
        // This is how far the wheel must turn from its current z to reach the slot: slot 54 with z
        // 90 gives -36. Subtracting WheelAngle adds extra travel. With a WheelAngle of 1440 the
        // spin covers -1476 degrees, ending at -1386, which equals 54 modulo 360 if the curve ends
        // at 1.
        float angle = ResultAngle - Wheel.eulerAngles.z;

        BrightBody.eulerAngles = new Vector3 (0f, 0f,( angle ) * -1f);
        StartCoroutine(Spinning(WheelDuration, angle - WheelAngle));
    }

    /// <summary>
    /// Each frame sets the wheel to startAngle plus angle times the curve value at the elapsed
    /// fraction, so the curve sets the easing and how much of angle is covered.
    /// </summary>
    IEnumerator Spinning(float time, float angle)
    {
        if (BonusWheelSpinStartCallBack != null)
            BonusWheelSpinStartCallBack();

        int pinSoundChannel = -1;

        float timer = 0f;
        float startAngle = Wheel.eulerAngles.z;

        // Slot index used for the tick sound; a change between frames means an 18-degree boundary
        // was crossed. For example, an angle of -100 gives round(5.56) = 6, and 6 % 20 = 6.
        int currentIndex = IndexFromAngle(startAngle);
        while (timer < time)
        {
            float nextAngle = startAngle + ac.Evaluate(timer / time) * angle;
            Wheel.eulerAngles = new Vector3(0f,0f, nextAngle);

            int nextIndex = IndexFromAngle(nextAngle);
            if (currentIndex != nextIndex)
            {
                // The first crossing plays the clip and keeps its channel; later crossings replay
                // that channel, which is stopped after the loop.
                if (pinSoundChannel >= 0)
                {
                    SoundManager.Instance.PlayChannel(pinSoundChannel);
                }
                else
                {
                    pinSoundChannel = SoundManager.Instance.PlayClip(roulettePinSound, loop: false, vol: 2f, retain: true);
                }
                currentIndex = nextIndex;
            }

            timer += Time.deltaTime;
            yield return 0;
        }

        if (pinSoundChannel >= 0)
        {
            SoundManager.Instance.StopChannel(pinSoundChannel);
        }

        WheelSpinEnd();
    }

    void WheelSpinEnd()
    {
        // Passes reward times bettingCost (5 and 1000 give 5000) and the server's remaining coins.
        if (BonusWheelSpinEndCallBack != null)
            BonusWheelSpinEndCallBack(bonusStageResult.reward * bonusStageResult.bettingCost, bonusStageResult.remainCoins);

        IsWheelEnd = true;
        BriteSprite.StartFadeInOutForever();
        // The button stays inert after the spin; the round continues only through EndBonus.
        WheelButton.ClickDelegate = null;
        if (bonusStageResult.dailyMission != null)
        {
            DailyMissionManager.Instance.UpdateDailyMission(bonusStageResult.dailyMission);
        }
    }

    void RequestBonusGame()
    {
        Dictionary<string, object> parameters = AccountManager.Instance.CreateSessionParameter();
        // No request is sent when CreateSessionParameter returns null.
        if (parameters == null)
            return;

        WWWManager.Instance.RequestPost(WWWManager.URL_BONUS_GAME, parameters, RequestBonusGameCallback);
    }

    void RequestBonusGameCallback(JsonData _jsonResultData)
    {
        // Only a success code parses the data object and spins; any other code restores the tap
        // and arrow so the player can ask again.
        int code = (int)_jsonResultData["code"];
        if (code == WWWResult.SUCCESS)
        {
            ParseBonusStageResult(_jsonResultData["data"].ToJson());
        }
        else
        {   
            PopupManager.Instance.ResumeAnnounce();
            WheelButton.ClickDelegate = SpinWheel;
            ClickArrow.SetActive(true);
        }
    }

    void ParseBonusStageResult(string _jsonResultString)
    {
        bonusStageResult = JsonMapper.ToObject<LuckWheelBonusResult>(_jsonResultString);


        TurnWheel();
    }

    float FindResultAngle(long _result)
    {
        // Linear search; a reward missing from BonusValues yields 0, the same angle as the first
        // slot.
        for (int i = 0; i < BonusValues.Count; ++i)
        {
            if (_result == BonusValues[i])
            {
                return 18 * i;
            }
        }
        return 0;
    }

    int IndexFromAngle(float _angle)
    {
        // C# keeps the sign in %, so positive angles give zero or negative indices; Spinning only
        // compares indices for change.
        return Mathf.RoundToInt(-_angle / 18) % 20;
    }

    /// <summary>
    /// LitJson fills this from the reply's data object, so property names must match the JSON keys;
    /// winCoins is not read in this class.
    /// </summary>
    public class LuckWheelBonusResult
    {
        public long reward { get; set; }
        public long bettingCost { get; set; }
        public long winCoins { get; set; }
        public long remainCoins { get; set; }
        public DailyMission.DailyMissionData dailyMission { get; set; }
    }
}
