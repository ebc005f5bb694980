/*
 * Runs the result popup that a slot machine shows after a spin, counting the won coins up on
 * screen with matching animations and sounds. ShowSlotResult stores the type and amount, then
 * sends win types into a chain of counters and jackpot types into a single count. In the win
 * chain, each counter's completion callback starts the next tier: normal, then nice, big, super
 * and mega. The chain stops at the tier that equals the result type. The amount shown is pushed to
 * the current game scene throughout. A first background click jumps to the final amount, a second
 * click or an auto-close plays the end animation, closes the popup and stops every sound it
 * started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUp_ResultRenew : PopUp_Result {

    /// <summary>
    /// Holds the Animator on this object, set in Awake; every Play call below uses its state names.
    /// </summary>
    private Animator thisAnimator;



    [SerializeField] private GameObject ClickBG;

    /// <summary>
    /// Seconds each counting stage lasts: normal counts up to the nice threshold, and each later
    /// duration covers that tier's stretch.
    /// </summary>
    [SerializeField] private float nomalwinCoinDuration;
    [SerializeField] private float niceCoinDuration;
    [SerializeField] private float bigAddCoinDuration;
    [SerializeField] private float superAddCoinDuration;
    [SerializeField] private float megaAddCoinDuration;

    /// <summary>
    /// Jackpot count durations; bell jackpots 5 to 9 reuse these through the shared cases in
    /// JackPotEffectStart.
    /// </summary>
    [SerializeField] private float miniJackpotDuration;
    [SerializeField] private float minorJackpotDuration;
    [SerializeField] private float majorJackpotDuration;
    [SerializeField] private float megaJackpotDuration;

    [SerializeField] private GameObject jackpotObject;
    [SerializeField] private GameObject[] winObject;
    [SerializeField] private GameObject textJackPotTag;
    /// <summary>
    /// Indexed by JackPotTag, so it needs at least nine sprites, one per index 0 to 8.
    /// </summary>
    [SerializeField] private Sprite[] text_tag;

    [SerializeField] private NumberSynchronizing JackpotCoinText;

    [SerializeField] private Image JackpotTextObj;
    /// <summary>
    /// JackpotTextImage and JackpotPanelImage are indexed by spriteNumber 0 to 2, so each needs at
    /// least three entries.
    /// </summary>
    [SerializeField] private Sprite[] JackpotTextImage;

    [SerializeField] private Image JackpotPanelObj;
    [SerializeField] private Sprite[] JackpotPanelImage;

    [SerializeField] private AudioClip niceWinSound;
    [SerializeField] private AudioClip bigWinSound;
    [SerializeField] private AudioClip superWinSound;
    [SerializeField] private AudioClip megaWinSound;
    [SerializeField] private AudioClip minijackpotSound;
    [SerializeField] private AudioClip minormajorjackpotSound;
    [SerializeField] private AudioClip megajackpotSound;
    [SerializeField] private AudioClip WinLoopSound;

    private AudioClip coinSound;
    private AudioClip coinSound2;

    /// <summary>
    /// Stays -1 until a looping win sound is started and its channel is stored here; ClearSound
    /// stops it only when it is not -1.
    /// </summary>
    private int loopSoundChannel = -1;
   
    /// <summary>
    /// nextCoin is the target of the counter now running, and each Start*Win callback compares
    /// against it; totalbet scales the tier thresholds and must be set through SetTotalBet before
    /// ShowSlotResult.
    /// </summary>
    private long nextCoin;
    private long totalbet;

    enum animationType
    {
        NORMAL_WIN,
        NICE_WIN,
        BIG_WIN,
        SUPUER_WIN,
        MEGA_WIN,
    }

    /// <summary>
    /// The tier whose start animation last played; BgClick reads it to avoid replaying that
    /// animation.
    /// </summary>
    private animationType aniType;

    GameScene currentGameScene;


    /// <summary>
    /// Caches the scene at wake time, so a popup that outlives a scene change keeps reporting to
    /// the old scene.
    /// </summary>
    private void Awake()
    {
        thisAnimator = GetComponent<Animator>();
        currentGameScene = GameScene.CurrentGameScene;
    }

    public void SetTotalBet(long _totalbet)
    {
        totalbet = _totalbet;
    }

    /// <summary>
    /// The result type must be one of the listed win or jackpot constants to start any effect; any
    /// other string only records the values and marks the scene as showing a result. The click
    /// count is reset here so BgClick's two-step behaviour starts over for each result.
    /// </summary>
    public override void ShowSlotResult(string type, long coins)
    {
        currentGameScene.SetIsResultPopup(true);
        ResultBgClickCount = 0;
        resultCoins = coins;
        resultType = type;


        // SetResultType is skipped while the object is inactive, so the close button is hidden
        // here only when the popup is already showing.
        if (gameObject.activeSelf)
        {
            SetResultType(type);
        }


        if (type == TYPE_NORMALWIN || type == TYPE_NICEWIN || type == TYPE_BIGWIN || type == TYPE_SUPERWIN || type == TYPE_MEGAWIN)
        {
            WinEffectStart();

        }
        else if (type == TYPE_JACKPOT || type == TYPE_MINIJACKPOT || type == TYPE_MINORJACKPOT || type == TYPE_MAJORJACKPOT || type == TYPE_MEGAJACKPOT
                || type == TYPE_BELLJACKPOT_5 || type == TYPE_BELLJACKPOT_6 || type == TYPE_BELLJACKPOT_7 || type == TYPE_BELLJACKPOT_8 || type == TYPE_BELLJACKPOT_9)
        {
            JackPotEffectStart();
        }
    }

    /// <summary>
    /// Shows the win visuals and the background click catcher for wins, or the jackpot visuals with
    /// no click catcher for jackpots, since each object follows the flag or its inverse.
    /// </summary>
    void SetActiveEffect(bool _isWin)
    {
        foreach(GameObject gameObject in winObject)
        {
            gameObject.SetActive(_isWin);
        }

        jackpotObject.SetActive(!_isWin);

        ClickBG.SetActive(_isWin);
    }

    void BellClassicJackPotEffectStart()
    {
        SetActiveEffect(false);
    }

    /// <summary>
    /// Maps a jackpot type to its tag sprite index. Mini to mega give 0 to 3 and bell 5 to 9 give 4
    /// to 8. Plain TYPE_JACKPOT and any unknown string fall to 0.
    /// </summary>
    private int JackPotTag(string _jackpotType)
    {

        int _result = 0;

        switch (_jackpotType)
        {
            case TYPE_MINIJACKPOT:
                _result = 0;
                break;

            case TYPE_MINORJACKPOT:
                _result = 1;
                break;

            case TYPE_MAJORJACKPOT:
                _result = 2;
                break;

            case TYPE_MEGAJACKPOT:
                _result = 3;
                break;

            case TYPE_BELLJACKPOT_5:
                _result = 4;
                break;

            case TYPE_BELLJACKPOT_6:
                _result = 5;
                break;

            case TYPE_BELLJACKPOT_7:
                _result = 6;
                break;

            case TYPE_BELLJACKPOT_8:
                _result = 7;
                break;

            case TYPE_BELLJACKPOT_9:
                _result = 8;
                break;

            default:
                _result = 0;
                break;

        }

        return _result;

    }

    /// <summary>
    /// Picks the animation, sound, duration and sprite set from the jackpot type, then counts from
    /// zero to resultCoins once, with no tier chain. Bell 5 and 6 share the mini look, bell 7 the
    /// minor, bell 8 the major and bell 9 the mega. Plain TYPE_JACKPOT hides the tag image.
    /// </summary>
    void JackPotEffectStart()
    {
        SetActiveEffect(false);


        int spriteNumber = 0;
        float duration = 0f;

        switch (resultType)
        {

            case TYPE_JACKPOT:
                textJackPotTag.SetActive(false);
                spriteNumber = 0;
                duration = miniJackpotDuration;
                thisAnimator.Play("jackpot_1");
                SoundEffectPlay(TYPE_JACKPOT);
                break;

            case TYPE_BELLJACKPOT_5:
            case TYPE_BELLJACKPOT_6:
            case TYPE_MINIJACKPOT:
                textJackPotTag.SetActive(true);
                spriteNumber = 0;
                duration = miniJackpotDuration;
                thisAnimator.Play("jackpot_1");
                SoundEffectPlay(TYPE_MINIJACKPOT);
                break;

            case TYPE_BELLJACKPOT_7:
            case TYPE_MINORJACKPOT:
                textJackPotTag.SetActive(true);
                spriteNumber = 1;
                duration = minorJackpotDuration;
                thisAnimator.Play("jackpot_2");
                SoundEffectPlay(TYPE_MINORJACKPOT);
                break;

            case TYPE_BELLJACKPOT_8:
            case TYPE_MAJORJACKPOT:
                textJackPotTag.SetActive(true);
                spriteNumber = 1;
                duration = majorJackpotDuration;
                thisAnimator.Play("jackpot_2");
                SoundEffectPlay(TYPE_MAJORJACKPOT);
                break;

            case TYPE_BELLJACKPOT_9:
            case TYPE_MEGAJACKPOT:
                textJackPotTag.SetActive(true);
                spriteNumber = 2;
                duration = megaJackpotDuration;
                thisAnimator.Play("jackpot_3");
                SoundEffectPlay(TYPE_MEGAJACKPOT);
                break;

        }

        // The tag sprite is set even when the tag is hidden for plain TYPE_JACKPOT, which then
        // shows index 0.
        textJackPotTag.GetComponent<Image>().sprite = text_tag[JackPotTag(resultType)];
        JackpotTextObj.sprite = JackpotTextImage[spriteNumber];
        JackpotPanelObj.sprite = JackpotPanelImage[spriteNumber];

        // A zero or negative amount skips counting and completes at once through
        // CoinNumberChanged(0), which meets resultCoins <= 0.
        if (resultCoins > 0)
        {
            JackpotCoinText.ResetNumberText(0);
            JackpotCoinText.SetNumberText(resultCoins, duration, CoinNumberChanged);
        }
        else
        {
            CoinNumberChanged(0);
        }

    }

    /// <summary>
    /// Starts every win at the normal stage. A normal win counts straight to resultCoins. A higher
    /// win counts only to the nice threshold and hands over to StartNiceWin, which carries the
    /// chain on.
    /// </summary>
    void WinEffectStart()
    {
        aniType = animationType.NORMAL_WIN;


        SetActiveEffect(true);

        thisAnimator.Play("win_start");

        if(resultCoins > 0)
        {
            CoinText.ResetNumberText(0);
            if (resultType == TYPE_NORMALWIN)
            {
                CoinText.SetNumberText(resultCoins, nomalwinCoinDuration, CoinNumberChanged);
            }
            else
            {
                // For example, with a nice rate of 5 and totalbet 100, the first counter targets
                // 500, and StartNiceWin runs when it reaches 500.
                nextCoin = NextWinCoinFromType(TYPE_NORMALWIN);
                CoinText.SetNumberText(nextCoin, nomalwinCoinDuration, StartNiceWin);
            }
        }
        else
        {
            CoinNumberChanged(0);
        }
    }

    /// <summary>
    /// Returns the threshold of the tier after the given one: the next grade's win rate times
    /// totalbet. The rate is cast to long before the multiply. A mega win, or a type with no case,
    /// yields resultCoins.
    /// </summary>
    long NextWinCoinFromType(string type)
    {
        long coin = resultCoins;

        switch (type)
        {
            case TYPE_NORMALWIN:
                coin = (long)WinCoinGrade.GetWinRate(WinCoinGrade.WinGrade.Nice) * totalbet;
                break;

            case TYPE_NICEWIN:
                coin = (long)WinCoinGrade.GetWinRate(WinCoinGrade.WinGrade.Big) * totalbet;
                break;

            case TYPE_BIGWIN:
                coin = (long)WinCoinGrade.GetWinRate(WinCoinGrade.WinGrade.Super) * totalbet;
                break;

            case TYPE_SUPERWIN:
                coin = (long)WinCoinGrade.GetWinRate(WinCoinGrade.WinGrade.Mega) * totalbet;
                break;

            case TYPE_MEGAWIN:
                coin = resultCoins;
                break;
        }

        return coin;
    }

    /// <summary>
    /// Acts only when the counter reports exactly nextCoin; any other value just updates the
    /// scene's coin. If nice is the final tier, it counts on to resultCoins, or completes at once
    /// when the amount equals the threshold. Otherwise it targets the big threshold and chains to
    /// StartBigWin.
    /// </summary>
    void StartNiceWin(long _coin)
    {
        if(_coin == nextCoin)
        {
            SoundEffectPlay(TYPE_NICEWIN);

            aniType = animationType.NICE_WIN;
            thisAnimator.Play("winnice_start");

            if (resultType == TYPE_NICEWIN)
            {
                if(resultCoins == nextCoin)
                {
                    CoinNumberChanged(resultCoins);
                }
                else
                {
                    CoinText.SetNumberText(resultCoins, niceCoinDuration, CoinNumberChanged);
                }
            }
            else
            {
                nextCoin = NextWinCoinFromType(TYPE_NICEWIN);
                CoinText.SetNumberText(nextCoin, niceCoinDuration, StartBigWin);
            }
            
        } 
        currentGameScene.SetCurrentPopupCoin(_coin);
    }

    /// <summary>
    /// Same step as StartNiceWin one tier up: ends at big or chains on to the super threshold and
    /// StartSuperWin.
    /// </summary>
    void StartBigWin(long _coin)
    {
        if (_coin == nextCoin)
        {
            SoundEffectPlay(TYPE_BIGWIN);

            aniType = animationType.BIG_WIN;
            thisAnimator.Play("winbig_start");

            if (resultType == TYPE_BIGWIN)
            {
                if (resultCoins == nextCoin)
                {
                    CoinNumberChanged(resultCoins);
                }
                else
                {
                    CoinText.SetNumberText(resultCoins, bigAddCoinDuration, CoinNumberChanged);
                }
            }
            else
            {
                nextCoin = NextWinCoinFromType(TYPE_BIGWIN);
                CoinText.SetNumberText(nextCoin, bigAddCoinDuration, StartSuperWin);
            }

        }
        currentGameScene.SetCurrentPopupCoin(_coin);
    }

    /// <summary>
    /// Same step for super: ends at super or chains on to the mega threshold and StartMegaWin.
    /// </summary>
    void StartSuperWin(long _coin)
    {
        if (_coin == nextCoin)
        {
            SoundEffectPlay(TYPE_SUPERWIN);

            aniType = animationType.SUPUER_WIN;
            thisAnimator.Play("winsuper_start");

            if (resultType == TYPE_SUPERWIN)
            {
                if (resultCoins == nextCoin)
                {
                    CoinNumberChanged(resultCoins);
                }
                else
                {
                    CoinText.SetNumberText(resultCoins, superAddCoinDuration, CoinNumberChanged);
                }
            }
            else
            {
                nextCoin = NextWinCoinFromType(TYPE_SUPERWIN);
                CoinText.SetNumberText(nextCoin, superAddCoinDuration, StartMegaWin);
            }
        }
        currentGameScene.SetCurrentPopupCoin(_coin);
    }

    /// <summary>
    /// Last tier, with no further chain. If the result type were not mega, this would only play the
    /// mega start and leave the counter at the mega threshold.
    /// </summary>
    void StartMegaWin(long _coin)
    {
        if (_coin == nextCoin)
        {
            SoundEffectPlay(TYPE_MEGAWIN);

            aniType = animationType.MEGA_WIN;
            thisAnimator.Play("winmega_start");

            if (resultType == TYPE_MEGAWIN)
            {
                if (resultCoins == nextCoin)
                {
                    CoinNumberChanged(resultCoins);
                }
                else
                {
                    CoinText.SetNumberText(resultCoins, megaAddCoinDuration, CoinNumberChanged);
                }
            }
        }
        currentGameScene.SetCurrentPopupCoin(_coin);
    }

 
    /// <summary>
    /// Completion check shared by all counters and by BgClick. Once the reported value reaches
    /// resultCoins, it arms the close button and, with auto-close on, schedules EndAction after 3
    /// seconds. Every call pushes the value to the scene.
    /// </summary>
    public override void CoinNumberChanged(long coin)
    {
        if (resultCoins <= coin)
        {
            if (AccountManager.Instance.IsAutoClosePopUp == true)
            {
                StartCoroutine(EndAction(3f));                
            }
            StartCoroutine(ActivateCloseButton());
        }

        currentGameScene.SetCurrentPopupCoin(coin);
    }

    /// <summary>
    /// Overrides the base type setup so that only the close button is hidden; visuals are chosen
    /// later by the effect methods.
    /// </summary>
    protected override void SetResultType(string _type)
    {
        closeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the popup: it hides the close button and clears the share flag before waiting. It plays
    /// the end animation for the result's tier, and jackpot types have none, so their visuals stay
    /// as they are. It then waits 0.5 seconds, closes, resets the scene's popup state and coin, and
    /// stops all sounds.
    /// </summary>
    IEnumerator EndAction(float _delay = 0)
    {
        closeButton.gameObject.SetActive(false);
    	IsShare = false;
        yield return new WaitForSeconds(_delay);
        switch (resultType)
        {
            case TYPE_NORMALWIN:
                thisAnimator.Play("win_end");
                break;

            case TYPE_NICEWIN:
                thisAnimator.Play("winnice_end");
                break;

            case TYPE_BIGWIN:
                thisAnimator.Play("winbig_end");
                break;

            case TYPE_SUPERWIN:
                thisAnimator.Play("winsuper_end");
                break;

            case TYPE_MEGAWIN:
                thisAnimator.Play("winmega_end");
                break;

        }

        yield return new WaitForSeconds(0.5f);
        ClosePopup();
        currentGameScene.SetIsResultPopup(false);
        currentGameScene.SetCurrentPopupCoin(0);
        
        ClearSound();
    }

    /// <summary>
    /// Stops the looping win channel, both coin effects and the jackpot clips. Resetting
    /// isCoinEffectSound lets the next result start the coin effect again.
    /// </summary>
    private void ClearSound()
    {
        if (loopSoundChannel != -1)
        {
            SoundManager.Instance.StopChannel(loopSoundChannel);
        }

        if (coinSound != null)
        {
            SoundHelper.StopEffect(coinSound);
            coinSound = null;
        }

        if (coinSound2 != null)
        {
            SoundHelper.StopEffect(coinSound2);
            coinSound2 = null;
        }
        isCoinEffectSound = false;

        if (minijackpotSound != null)
        {
            SoundManager.Instance.StopClip(minijackpotSound);
        }

        if (minormajorjackpotSound != null)
        {
            SoundManager.Instance.StopClip(minormajorjackpotSound);
        }

        if (megajackpotSound != null)
        {
            SoundManager.Instance.StopClip(megajackpotSound);
        }
    }

	/// <summary>
	/// The first click fills CoinText with resultCoins at once and plays the final tier's start
	/// animation unless aniType shows it already played, in which case its sound is skipped too.
	/// Jackpot types play no sound here. The unconditional CoinNumberChanged then arms closing. A
	/// second click closes after 1 second; later clicks do nothing because the count stays at 1.
	/// </summary>
	public override void BgClick()
    {
        if (ResultBgClickCount == 0)
        {
            CoinText.ResetNumberText(resultCoins);

            bool isPlaySound = true;

            switch (resultType)
            {
                case TYPE_NORMALWIN:
                    CoinNumberChanged(resultCoins);
                    break;

                case TYPE_NICEWIN:
                    if (aniType != animationType.NICE_WIN) {
						thisAnimator.Play("winnice_start");
					} else {
						isPlaySound = false;
					}
                    CoinNumberChanged(resultCoins);
                    break;

                case TYPE_BIGWIN:
                    if (aniType != animationType.BIG_WIN) {
						thisAnimator.Play("winbig_start");
					} else {
						isPlaySound = false;
					}
                    CoinNumberChanged(resultCoins);
                    break;

                case TYPE_SUPERWIN:
                    if (aniType != animationType.SUPUER_WIN) {
						thisAnimator.Play("winsuper_start");
					} else {
						isPlaySound = false;
					}
                    CoinNumberChanged(resultCoins);
                    break;

                case TYPE_MEGAWIN:
                    if (aniType != animationType.MEGA_WIN) {
						thisAnimator.Play("winmega_start");
					} else {
						isPlaySound = false;
					}
                    break;
				default:
					isPlaySound = false;
					break;
            }

            if(isPlaySound)
            {
                SoundEffectPlay(resultType);
            }
            
            CoinNumberChanged(resultCoins);

            // Notifies any listener set on the base class after the amount has been filled.
            if (Updatelistener != null)
            {
                Updatelistener();
            }

            ResultBgClickCount++;
        }
        else if (ResultBgClickCount == 1)
        {
            StartCoroutine(EndAction(1f));
        }
    }

    /// <summary>
    /// Closes almost at once through the same EndAction path, so sounds and scene state are reset
    /// as with a click.
    /// </summary>
    public void CloseResultPoup()
    {
        StartCoroutine(EndAction(0.1f));
    }

    /// <summary>
    /// One-shot mode stops the music and plays the clip for the tier, then starts the coin effect.
    /// A normal win has no clip here but still gets the coin effect. Loop mode plays WinLoopSound
    /// for tiers nice to mega and keeps its channel so ClearSound can stop it.
    /// </summary>
    void SoundEffectPlay(string type, bool isLoop = false)
    {
        if (!isLoop)
        {
            
            switch (type)
            {
                case TYPE_NICEWIN:
                    SoundManager.Instance.ClearMusic();
                    SoundManager.Instance.PlayClip(niceWinSound, isLoop);
                    break;

                case TYPE_BIGWIN:
                    SoundManager.Instance.ClearMusic();
                    SoundManager.Instance.PlayClip(bigWinSound, isLoop);
                    break;

                case TYPE_SUPERWIN:
                    SoundManager.Instance.ClearMusic();
                    SoundManager.Instance.PlayClip(superWinSound, isLoop);
                    break;

                case TYPE_MEGAWIN:
                    SoundManager.Instance.ClearMusic();
                    SoundManager.Instance.PlayClip(megaWinSound, isLoop);
                    break;

                case TYPE_JACKPOT:
                case TYPE_MINIJACKPOT:
                    SoundManager.Instance.ClearMusic();
                    SoundManager.Instance.PlayClip(minijackpotSound, isLoop);
                    break;

                case TYPE_MINORJACKPOT:
                case TYPE_MAJORJACKPOT:
                    SoundManager.Instance.ClearMusic();
                    SoundManager.Instance.PlayClip(minormajorjackpotSound, isLoop);
                    break;

                case TYPE_MEGAJACKPOT:
                    SoundManager.Instance.ClearMusic();
                    SoundManager.Instance.PlayClip(megajackpotSound, isLoop);

                    break;
            }
            StartCoroutine(CoinEffectSound());

        }
        else
        {
            switch (type)
            {
                case TYPE_NICEWIN:
                case TYPE_BIGWIN:
                case TYPE_SUPERWIN:
                case TYPE_MEGAWIN:
                    loopSoundChannel = SoundManager.Instance.PlayClip(WinLoopSound, isLoop);
                    break;
            }
        }
        
    }
    

    // - : sound effect
    bool isCoinEffectSound = false;
    /// <summary>
    /// Starts two looping coin effects half a second apart. The flag stops a second tier from
    /// stacking more copies, and the references are kept so ClearSound can stop them.
    /// </summary>
    IEnumerator CoinEffectSound()
    {
        if (!isCoinEffectSound)
        {
            isCoinEffectSound = true;
            coinSound = SoundHelper.PlayEffect(SoundHelper.FX_ID.WIN_COIN, true);
            yield return new WaitForSeconds(0.5f);

            coinSound2 = SoundHelper.PlayEffect(SoundHelper.FX_ID.WIN_COIN, true);
        }
    }

    public void NiceLoopAnimationStart()
    {

    }

    public void BigLoopAnimationStart()
    {

    }

    /// <summary>
    /// Starts the win loop sound only when super is the final tier, so a super stage on the way to
    /// mega adds no loop here.
    /// </summary>
    public void SuperLoopAnimationStart()
    {
        if (resultType == TYPE_SUPERWIN)
        {
            SoundEffectPlay(resultType, true);
        }
    }

    public void MegaLoopAnimationStart()
    {
        if (resultType == TYPE_MEGAWIN)
        {
            SoundEffectPlay(resultType, true);
        }
    }

    #region Share

    /// <summary>
    /// IsShare is set before ClosePopupCall reads it, and EndAction clears it afterwards, so the
    /// share happens once for this close.
    /// </summary>
    public override void ShareClosePopup()
    {
        IsShare = true;
        ClosePopupCall();

        StartCoroutine(EndAction(1));
    }

    /// <summary>
    /// Builds the shared post from the result type: super, mega, and every jackpot type have
    /// localized text and an image link. Other types leave title, message and link null, and they
    /// are still passed on.
    /// </summary>
    protected override void ClosePopupCall()
    {
        if (IsShare)
        {
            string title = null;
            string message = null;
            string s3Url = null;
            switch(resultType)
            {
                case TYPE_SUPERWIN:
                    title = DisplayTextUtil.FindDisplayText("share_super_title");
                    message = MakeShareMessage("share_super_msg");
                    s3Url = "http://media-host.example/share/02superwin.jpg";
                    break;
                case TYPE_MEGAWIN:
                    title = DisplayTextUtil.FindDisplayText("share_mega_title");
                    message = DisplayTextUtil.FindDisplayText("share_mega_msg");
                    s3Url = "http://media-host.example/share/03megarwin.jpg";
                    break;
                case TYPE_BELLJACKPOT_5:
                case TYPE_BELLJACKPOT_6:
                case TYPE_BELLJACKPOT_7:
                case TYPE_BELLJACKPOT_8:
                case TYPE_BELLJACKPOT_9:
                case TYPE_MINIJACKPOT:
                case TYPE_MINORJACKPOT:
                case TYPE_MAJORJACKPOT:
                case TYPE_MEGAJACKPOT:
                case TYPE_JACKPOT:
                    title = DisplayTextUtil.FindDisplayText("share_jackpot_title");
                    message = MakeShareMessage("share_jackpot_msg");
                    s3Url = "http://media-host.example/share/05jackpot.jpg";
                    break;
            }

            FacebookManager.Instance.ShareWithFriends(title, message, s3Url); 
        }
    }

    /// <summary>
    /// Fills the localized format with the last machine type as {0} and the comma-formatted win as
    /// {1}; for example, a win of 1234567 is formatted with 0 as its second argument to InsertComma
    /// before it is inserted.
    /// </summary>
    protected string MakeShareMessage(string strId)
    {
        String format = "";
        String machineName = "";

        format = DisplayTextUtil.FindDisplayText(strId);
        machineName = AccountManager.Instance.lastMachineType;

        return String.Format(format, machineName, DisplayTextUtil.InsertComma((resultCoins).ToString(), 0));
    }

    #endregion

}
