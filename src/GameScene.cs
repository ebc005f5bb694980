/*
 * Runs one slot-machine screen on top of the Game base class. It builds the reel objects and
 * pay-line highlights from slotMachine, then carries each spin from the button press through the
 * server result, staggered reel stops, hit effects and win-coin counting, and hands over to free,
 * bonus or jackpot rounds or the next auto-spin. A ReelState value (WAIT, SYNC, SPIN, STOP, WIN,
 * SPECIAL, IDLE, PAUSE) decides what the spin button does and which panel controls the public
 * callbacks enable. The win display is built from three fields: accumulatedWinCoin, the target
 * winCoin, and increasingWinCoin, which Update ticks toward winCoin. Post-spin effects run in a
 * fixed order through SequencialCoroutine, and result popups pause reelState until their close
 * listener resumes it and calls AutoStartIfNeed.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameScene : Game
{
	/// <summary>
	/// Copied into spinDuration in OnStart; SpinStartCall waits this long after starting the reels
	/// before calling AutoStopSpin.
	/// </summary>
	public float SpinDuration = 0.5f;
	/// <summary>
	/// Seconds added between reel starts in StartSpinReels, so reels start one after another rather
	/// than together.
	/// </summary>
	public float ReelSpinTerm = 0.1f;
	/// <summary>
	/// Seconds added between reel stops in AutoStopSpin, on top of any fever loop time of a reel
	/// before it.
	/// </summary>
	public float ReelStopTerm = 0.4f;
	/// <summary>
	/// Wait in EndSpin between all reels stopping and the start of the post-spin effect chain.
	/// </summary>
	public float HitEffectDelay = 0.5f;
	/// <summary>
	/// Time each hit is shown in the first pass of ShowOverallHitEffect, and how long that pass
	/// waits before the chain moves on.
	/// </summary>
	public float HitEffectPreviewDuration = 3.0f;
	/// <summary>
	/// Time each single hit is shown, and waited on, in the endless ShowHitEffect loop.
	/// </summary>
	public float HitEffectDuration = 1.5f;
	public float HitScatterEffectDuration = 1.5f;
	public float HitWildEffectDuration = 1.5f;
	public float HitBonusEffectDuration = 1.5f;

	/// <summary>
	/// Indexed by (int)hitGrade in ChangeWinCoin callers, so every grade value must stay within
	/// these five entries; the value is the count-up time in seconds.
	/// </summary>
	protected float[] WinCoinDurations = new float[] { 2f, 3f, 5f, 7f, 9f };
	public float WinCoinDuration = 2f;
	/// <summary>
	/// Used only when FixedWinCoinSpeed is true: coins per tick become totalBet * WinCoinSpeed *
	/// WinCoinTerm.
	/// </summary>
	public float WinCoinSpeed = 1f;
	/// <summary>
	/// Length in seconds of one count-up tick; winCoinVelocity is measured in coins per tick of
	/// this length.
	/// </summary>
	public float WinCoinTerm = 0.05f;

	/// <summary>
	/// Passed negated to ClassicLine.PlayEffect for a hit symbol that has no transformed symbol on
	/// top of it.
	/// </summary>
	protected float hitSymbolForwardOffset = 1f;

	/// <summary>
	/// Delay before a graded (non-None) win shows its result popup; OnEndOverallHitEffect shows it
	/// at once if it is still pending.
	/// </summary>
	protected float WinResultPopupDelay = 1f;

	[SerializeField]
	protected ReelSettings[] reelSettings;
	public ColorTable colorTable;
	/// <summary>
	/// InitSlot turns this off when the machine has more pay lines than colorTable has highlight
	/// colors.
	/// </summary>
	public bool UseHighlightLine = true;
	[SerializeField]
	protected float HighlightZOffset;
    [SerializeField]
    protected int HighlightLayerOrder = 2;
	[SerializeField]
	protected float HighlightEndLength = 0.13f;
	protected bool FixedWinCoinSpeed = false;

    /// <summary>
    /// Extra symbol tiles built above the visible window of each reel; it also becomes the window
    /// offset in ReelSettings.
    /// </summary>
    public int upperAdd;
	/// <summary>
	/// Extra symbol tiles built below the visible window of each reel.
	/// </summary>
	public int underAdd = 1;
    public float symbolWidth = 1.28f;
    public float symbolHeight = 1.28f;
    public float symbolHorizontalGap = 0.02f;
    public float symbolVerticalGap = 0.02f;
    public GameObject symbolPrefab;
	public GameObject feverEffectPrefab;
    public GameObject highlightLinePrefab;
    public GameObject payTable;
    [SerializeField]
    protected bool IsClassicSlot;
    [SerializeField]
    private AnimationCurve reelStopBounce;

    protected GameObject slotShade;
    protected SpriteRenderer globalShadeSpriteRenderer;
	protected SpriteRenderer globalFreeSpinShadeSpriteRenderer;
    /// <summary>
    /// Spin-flow state read by the button handlers, UpdateButtonStatus, IsPlaying and the
    /// auto-start logic.
    /// </summary>
    protected ReelState reelState = new ReelState();
	protected GameObject effectPanel;
    protected JackpotEffect jackpotEffect;
    protected Mask slotMask;
	protected TextMesh mainTextEffect;

    [SerializeField] protected JackpotNumberTexts jackpotNumberTextManager;
    [SerializeField] protected GameObject[] preloadedFeverEffect;
    [SerializeField] protected Animator FreegameCover;

    /// <summary>
    /// Current play mode; free, bonus and jackpot rounds save the previous one through
    /// BackUpGameState and restore it when they end.
    /// </summary>
    protected GAME_STATE gameState = GAME_STATE.ST_GAME_BASE;
    private Stack GameState_Stack = new Stack();
    /// <summary>
    /// Reading pops and writing pushes, so each read consumes one saved state; a read with nothing
    /// saved makes Stack.Pop throw InvalidOperationException.
    /// </summary>
    protected GAME_STATE BackUpGameState
    {
        get
        {
            return (GAME_STATE)GameState_Stack.Pop();
        }
        set
        {
            GameState_Stack.Push(value);
        }
    }

    public bool IsPlaying
    {
        get
        {
            // True only while a slot request or reel animation is under way, not while waiting for
            // input or sitting idle after the effects.
            return slotMachine != null && !slotMachine.isIdle && reelState.State != ReelState.STATE.WAIT && reelState.State != ReelState.STATE.IDLE;
        }
    }

    /// <summary>
    /// Set by StartBurningTime and cleared by EndBurningTime; it blocks bet changes and selects the
    /// burning-time counter update in SpinStartCall.
    /// </summary>
    protected bool isBurningTime = false;
    /// <summary>
    /// Set when a stop arrives during SYNC, before the server result; OnSpinSuccess then calls
    /// AutoStopSpin once the state is SPIN.
    /// </summary>
    protected bool stopReserved = false;
    /// <summary>
    /// Set by SkipHitEffect so that AutoStartIfNeed starts the next spin; cleared at the end of
    /// AutoStartIfNeed.
    /// </summary>
    protected bool spinReserved = false;
    /// <summary>
    /// Local copy of the player's credit, kept in step with AccountManager by SetCreditCoin,
    /// AddCredit and SubCredit.
    /// </summary>
    protected long creditCoin = 0;

    /// <summary>
    /// Wins already settled in this round, taken from slotMachine.totalWinCoinsBase by
    /// AccumulateWinCoin; the display shows this plus increasingWinCoin.
    /// </summary>
    protected long accumulatedWinCoin = 0;
    /// <summary>
    /// The value currently shown while counting; Update raises it toward winCoin.
    /// </summary>
    protected long increasingWinCoin = 0;
	/// <summary>
	/// Target of the current count-up, set by ChangeWinCoin and reset to zero by AccumulateWinCoin.
	/// </summary>
	protected long winCoin = 0;

	/// <summary>
	/// Time gathered since the last whole tick of the count-up; Update keeps the unspent fraction
	/// so short frames still add up.
	/// </summary>
	protected float winCoinTimer;
	/// <summary>
	/// Counts down between WinCoinIncreasingListener calls while the win is counting.
	/// </summary>
	protected float winCoinJumpTimer;

    protected float spinDuration;

    protected string reelType = "base";
	protected string ruleType = "base";

    /// <summary>
    /// One ClassicLine per reel, built in InitSlot and indexed by reel number.
    /// </summary>
    protected ClassicLine[] reelLines;

    [SerializeField]
    protected HighlightLineContainer highlightLineContainer;
    /// <summary>
    /// Coins added per WinCoinTerm tick, set by ChangeWinCoin and never below one.
    /// </summary>
    protected long winCoinVelocity = 1;

	/// <summary>
	/// Coroutines that a stop or the end of a spin must cancel: the auto-stop timer and the
	/// staggered reel stops.
	/// </summary>
	protected List<Coroutine> stoppableCoroutine = new List<Coroutine>();
	/// <summary>
	/// One entry per reel and visible row; a non-null entry is a symbol shown over the reel and
	/// takes the place of the server symbol in GetCurrentReelSymbol, and a reel whose rows all hold
	/// one is not spun.
	/// </summary>
	protected NewSymbol[][] transformedSymbols;

    private GameObject normalwin;

    /// <summary>
    /// Whether SkipHitEffect may act; OnStartShow clears it when there are hits, and the result
    /// popup or the normal-win banner sets it again.
    /// </summary>
    private bool skipPossible = true;

    //배팅 방법 변경에 대한 콜백.
    public ActivatePanelCallback activatePanelCallback;
    /// <summary>
    /// Called with (bet enabled, auto enabled, spin enabled) by UpdateButtonStatus.
    /// </summary>
    public EnablePanelCallback enablePanelCallback;
    public UpdateNumberCallback updateOwnCoinsCallback;
    public UpdateNumberCallback updateBetLinesCallback;
    public UpdateNumberCallback updateBetCoinsCallback;
    public UpdateNumberCallback updateTotalBetCoinsCallback;
    public UpdateNumberCallback updateWinCoinsCallback;
    public UpdateNumberCallback updateAutoSpinButtonCallback;
    public UpdateNumberCallback updateSpecialGameCallback;
    public UpdateSpinCountCallback updateFreeGameCallback;
    public UpdateJackpotGameCallback updateJackpotGameCallBack;
    public UpdateBoolCallback updateSpinButtonCallback;
    public UpdateStringCallback updateMessageTextCallback;
   
    /// <summary>
    /// Lets StopSpin act only once per spin; SpinStartCall clears it.
    /// </summary>
    protected bool spinStopLocked = false;

    [SerializeField]
    protected TopUI topUI;

    public AudioClip backgroundMusic;
	public AudioClip backgroundMusicFreeGame;
	public AudioClip backgroundMusicJackpotGame;
	public AudioClip reelStopSound;
    /// <summary>
    /// Clip last started by PlayMusicForSpin, so a spin in the same mode does not restart the
    /// music.
    /// </summary>
    protected AudioClip playingMusic = null;
    protected Coroutine stopMusicCoroutine = null;
    /// <summary>
    /// Looping coin sound started by ChangeWinCoin and stopped when the count reaches winCoin or
    /// the scene is destroyed.
    /// </summary>
    protected AudioClip coinSoundEffect = null;
    public SoundEffectInfo[] gameSoundEffects;

    /// <summary>
    /// Grade of the last result, set in OnStartShow; None means no popup, and the win counts up on
    /// screen with the normal-win banner.
    /// </summary>
    protected WinCoinGrade.WinGrade hitGrade  = WinCoinGrade.WinGrade.None;

    /// <summary>
    /// Pending DelayResultPopup coroutine; ShowWinResultPopup clears it when it runs.
    /// </summary>
    protected Coroutine resultPopupSchedule = null;
    /// <summary>
    /// Pending DelayAction that ends the hit effect once counting finishes; a closing result popup
    /// cancels it and runs ReserveStopHitEffect itself.
    /// </summary>
    protected Coroutine winCoinWaiting = null;
	/// <summary>
	/// Handle of the jackpot polling coroutine started by GetAccumulatedJackpotInfo.
	/// </summary>
	protected Coroutine autoUpdateAccumulatedjackpot = null;
   
    protected int autoSpinCount;
    /// <summary>
    /// Setting it also pushes the new count to the auto-spin button, refreshes the panel through
    /// UpdateButtonStatus, and reapplies the screen-sleep setting.
    /// </summary>
    protected int AutoSpinCount
    {
		get
		{
			return autoSpinCount;
		}

		set
		{
			autoSpinCount = value;
			
			if ( updateAutoSpinButtonCallback != null )
			{
				updateAutoSpinButtonCallback( autoSpinCount );
			}

			UpdateButtonStatus ();

            ApplyScreenLockSetting();
        }
    }

    /// <summary>
    /// Coin value shown by the open result popup, set through SetCurrentPopupCoin; Update makes the
    /// on-screen count follow it while the popup shows.
    /// </summary>
    private long resultPoupCurrentCoin;

    /// <summary>
    /// True while a result popup counts; Update, WaitIsResultPopup, WaitForCoinUpdate and
    /// ShowJackpotEffect all wait on or follow it.
    /// </summary>
    protected bool isShowResultPopup = false;

    [SerializeField]
	protected float MobileCamYoffset;

    [SerializeField]
    protected float MobileCamSize = 4f;

    /// <summary>
    /// Alpha the free-spin shade fades to at the start of a free game.
    /// </summary>
    protected float GlobalShadeAlphaValue = 1f;

    [SerializeField]
    private GameObject[] NotForMobile;

	/// <summary>
	/// When true, finishing the win count adds the shown coins to credit through CoinMoveEffect;
	/// DelayRefreshTopCredit clears it.
	/// </summary>
	protected bool IsTopUiCoinRefresh = false;

    public event Action WinCoinIncreasingListener;

    public event Action<long> WinCoinMoveStartListener;

    public event Action OnUpdateGame;

	//배팅 가능 상황(베이스 게임 && 스핀 중이 아닌 경우)
	protected bool BettingCostChangeEnable
	{
		get
		{
			// Any running auto-spin, unfinished spin, non-base mode, burning time, or pending
			// jackpot, bonus, free game or free spin blocks bet changes.
			if( AutoSpinCount > 0 || !slotMachine.isIdle || gameState != GAME_STATE.ST_GAME_BASE ||
			    isBurningTime || slotMachine.jackpotGameOn || slotMachine.bonusGameOn || slotMachine.freeGame > 0 || slotMachine.freeSpinOn ||
			    (slotMachine.BurningTime != null && slotMachine.BurningTime.isBurningTime) )
				return false;

			return true;
		}
	}

	public static GameScene CurrentGameScene {
		get {
			// Searches only the root objects of the active scene; a GameScene on a child object is
			// not found, and null comes back when the scene is not loaded or has no roots.
			Scene currentScene = SceneManager.GetActiveScene();
			GameScene returnScene;
			if( currentScene.isLoaded && currentScene.rootCount > 0 ) {
				GameObject[] rootObjects = currentScene.GetRootGameObjects();
				for( int i = 0; i < rootObjects.Length; ++i ) {
					// The assignment is tested through Unity's object-to-bool conversion, so the
					// first root that carries a GameScene is returned.
					if( returnScene = rootObjects[i].GetComponent<GameScene>() ) {
						return returnScene;
					}
				}
			}
			return null;
		}
	}

	void OnDestroy(){
		// Work happens only while the SoundManager singleton still exists.
		if(SoundManager.IsAlive)
		{
			if(coinSoundEffect != null)
			{
	            SoundHelper.StopEffect(coinSoundEffect);
				coinSoundEffect = null;
			}
			SoundManager.Instance.ClearMusic();
		}
	}

    protected override void OnStart()
    {
		// Falls back to the object named SlotTopPanel when no TopUI was assigned.
		if(topUI == null)
		{
			topUI = GameObject.Find("SlotTopPanel").GetComponent<TopUI>();
		}
		if(payTable)
		{
			payTable.SetActive(false);
		}

        // Also registers OnUserCreditValueChanged with topUI, so outside credit changes reach
        // creditCoin.
        ResetCredit(SingletonPattern.Singleton<AccountManager>.Instance.credit);
        UpdateBetLabels();
        // spinDuration is the working copy used by SpinStartCall, so SpinDuration may be changed
        // without touching a spin already started.
        spinDuration = SpinDuration;
    }

    protected override void OnSlotMachineInfoSuccess()
    {
        // InitSlot must run before InitBetting and the AutoSpinCount reset, since both end in
        // UpdateButtonStatus and label updates that read the reels and the machine.
        InitSlot();
        InitBetting();
        AutoSpinCount = 0;
		// Sends the bet labels a second time half a second later.
		StartCoroutine (TotalbetUpdateDaly());

		SingletonPattern.Singleton<AccountManager>.Instance.slotType = slotMachine.type;
		SingletonPattern.Singleton<AccountManager>.Instance.slotVersion = slotMachine.version;

		GetAccumulatedJackpotInfo();
    }

	IEnumerator TotalbetUpdateDaly()
    {
        yield return new WaitForSeconds(0.5f);
        UpdateBetLabels();
    }
	/// <summary>
	/// Starts a polling loop: each call stops the previous timer, asks the base for jackpot data,
	/// and schedules RequestJackpotData, which calls back here after 10 seconds. Nothing happens
	/// without a jackpotNumberTextManager.
	/// </summary>
	protected void GetAccumulatedJackpotInfo()
	{
		if( jackpotNumberTextManager != null )
		{
			CancelAutoUpdateAccumulatedjackpot();

			base.GetAccumulatedJackpotInfo();
			autoUpdateAccumulatedjackpot = StartCoroutine (RequestJackpotData (10.0f));
		}
	}
	IEnumerator RequestJackpotData(float _delay)
	{
		yield return new WaitForSeconds (_delay);
		GetAccumulatedJackpotInfo ();
	}
	/// <summary>
	/// Stops the polling loop; SpinStartCall and OnBonusGame call it, and ShowJackpotEffect and
	/// OnEndBonusGame start it again.
	/// </summary>
	protected void CancelAutoUpdateAccumulatedjackpot()
	{
		if (autoUpdateAccumulatedjackpot != null)
		{
			StopCoroutine (autoUpdateAccumulatedjackpot);
		}
	}

    protected override void SpinStartCall()
    {
        PlayMusicForSpin();
        // SYNC marks the wait for the server result; a stop pressed now only reserves itself.
        reelState.SetState(ReelState.STATE.SYNC);
		slotMachine.StartSpin();
        // StartSpinReels returns how many reels began to spin.
        bool success = StartSpinReels() > 0;
        UpdateButtonStatus();

        SetNorMalWinActive(false);

        spinStopLocked = false;
        skipPossible = true;

        // With no spinning reel the delay is zero, so DelayAction calls AutoStopSpin at once while
        // the state is still SYNC; that only sets stopReserved, and OnSpinSuccess carries the stop
        // out.
        stoppableCoroutine.Add(StartCoroutine(DelayAction(success ? spinDuration : 0.0f, AutoStopSpin)));

		CancelAutoUpdateAccumulatedjackpot();
		PopupManager.Instance.PauseAnnounce(slotMachine.type);
		///////////////////////////////////////////
		//갱신 체크.
		if(gameState == GAME_STATE.ST_GAME_FREE)
		{
			if( updateFreeGameCallback != null )
			{
				updateFreeGameCallback( slotMachine.freeGame, slotMachine.freeGameTotal );
			}
		}
		else if( isBurningTime )
		{
			if( !slotMachine.freeSpinOn )
			{
				if( updateSpecialGameCallback != null )
				{
					// Burning-time count minus one is passed, the count left after this spin.
					updateSpecialGameCallback( slotMachine.BurningTime.count - 1 );
				}
			}
		}
    }

    protected override void OnSpin()
    {
		///////////////////////////////////////////
		//차감되는 크레딧 갱신
		if( !slotMachine.freeSpinOn && !IsBabySpin() )
		{
			//freegame 마지막 게임 진행 중일 때 차감되는 경우가 있어서 체크하도록 함.
			SubCredit( slotMachine.totalBet );
			topUI.VaultSaveAni ();
		}

		///////////////////////////////////////////
		//당첨 영역 클리어
		ClearWinCoin();
    }

    /// <summary>
    /// Returns the number of reels started. Example with three reels where reel 1 is fully covered
    /// by transformed symbols: reel 0 starts after 0 seconds, reel 2 after ReelSpinTerm (0.1), and
    /// 2 is returned.
    /// </summary>
    protected virtual int StartSpinReels()
    {
        int result = 0;
        float duration = 0f;
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            bool needSpin = false;
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (transformedSymbols[i][j] == null)
                {
                    needSpin = true;
                    break;
                }
            }
            if (needSpin)
            {
                reelLines[i].Spin(duration);
                duration += ReelSpinTerm;
                ++result;
            }
        }
        return result;
    }

    protected override void OnSpinSuccess()
    {
        ///////////////////////////////////////////
        //릴 스핀 스테이트 변경
        reelState.SetState(ReelState.STATE.SPIN);

        ///////////////////////////////////////////
        //히트 정보 갱신
        base.OnSpinSuccess();

        // Highlight flags for visible symbols that may lead to a jackpot, free or bonus game,
        // computed with the current ruleType.
        bool[][] specialSymbol = CheckSpecialSymbol();
		// The free-game choice mode is picked only by this exact nextReelType string.
		slotMachine.isFreeGameChoiceState = (slotMachine.nextReelType == "freeGame_choice");
		for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            // Each reel is given the server's stop index and the symbol for every visible row, so
            // it lands on the result.
            reelLines[i].SetVisibleIndex(slotMachine.ReelIndex(i));
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                reelLines[i].SetVisibleSymbol(j, slotMachine.ReelSymbol(j, i), specialSymbol[i][j]);
            }
        }

        if (stopReserved)
        {
            AutoStopSpin();
        }

        UpdateButtonStatus();
    }

	protected override void OnSpinSuccess_Hit_Check()
	{
		// Without hit info no coins move, so the credit refresh is decided by
		// UpdateCreditWhenNoneHit, which is false in this class.
		if(!slotMachine.hasHitInfo)
		{
			//hit 정보가 없을 때 충전을 갱신한다.
			//(coinMove를 하지 않는다.)
			IsTopUiCoinRefresh = UpdateCreditWhenNoneHit();
		}
	}

    protected override void OnFreeGame()
    {
        AccumulateWinCoin();
    }
    protected override void OnJackpotGame()
    {
        AccumulateWinCoin();
		///////////////////////////////////////////
		//차감되는 크레딧 갱신
		//JackPot 이벤트 도중 첫번재 spin이 들어가는 경우.
		//릴 멈춘 후에는 차감되지 않으므로 해당 조건을 넣어준다.
		if(!slotMachine.freeSpinOn && !IsBabySpin()){
			SubCredit( slotMachine.totalBet );
			topUI.VaultSaveAni ();
		}
    }

    protected override void OnBonusGame()
    {
        AccumulateWinCoin();
		CancelAutoUpdateAccumulatedjackpot();
    }

	protected override void OnAccumulatedJackpotInfoSuccess()
	{
		if (jackpotNumberTextManager != null && jackpotInfo != null)
		{
			int index = 0;
			string jackpotType;
			// Progressive amounts are multiplied by totalBet when the jackpot data says so,
			// otherwise by 1.
			long multiplyFactor = jackpotInfo.progressiveJackpotDataIsMultiplier ? slotMachine.totalBet : 1;
			// Fills jackpot texts by index until GetJackPotTextName returns null, so a manager
			// with three names gets indexes 0, 1 and 2.
			while((jackpotType = jackpotNumberTextManager.GetJackPotTextName(index)) != null)
			{
				jackpotNumberTextManager.SetJackPotTextByIndex(jackpotInfo.ProgressiveJackpotStack( jackpotType ), multiplyFactor, index);
				++index;
			}
		}
	}

    void Awake()
    {
        // Hidden at start; OnStartShow shows it when there are hits and OnEndShow hides it again.
        slotShade = GameObject.Find("SlotShade"); // You should put it to all slot
		if (slotShade) {
			slotShade.SetActive (false);
		}

		effectPanel = GameObject.Find("EffectPanel");
        GameObject go;
        if (go = GameObject.Find("JackpotEffect"))
            jackpotEffect = go.GetComponent<JackpotEffect>();

        if (go = GameObject.Find("SlotMask"))
        {
            // Kept inactive until InitSlot has built the reels, then turned on.
            go.SetActive(false);
            slotMask = go.GetComponent<Mask>();
        }
		if ( go = GameObject.Find ("WinCoinText") ) {
			mainTextEffect = go.GetComponent<TextMesh> ();
		}

		// A GlobalShade is made from the prefab when the scene lacks one; the fades work on its
		// SpriteRenderer.
		if((go = GameObject.Find("GlobalShade")) == null)
		{
			GameObject pref = UserResourceLoad.PrefabLoad(string.Empty, "GlobalShade");
			go = (GameObject)GameObject.Instantiate(pref);
            go.name = pref.name;
		}
		globalShadeSpriteRenderer = go.GetComponent<SpriteRenderer>();
        
        // The normal-win banner is made here and hidden until ShowNormalWinEffect shows it.
        if (normalwin == null)
        {
            GameObject normalwinpref = UserResourceLoad.PrefabLoad(string.Empty, "NormalWin");
            normalwin = GameObject.Instantiate(normalwinpref);
            SetNorMalWinActive(false);
        }
    }
       
    protected virtual void InitSlot()
    {
        GameObject background = GameObject.Find("SlotBack");
        // The children of SlotBack are sorted by name below and read as background tiles in
        // row-major order: row j of reel i is tiles[j * totalReel + i].
        GameObject[] tiles = new GameObject[background.transform.childCount];
        for (int i = 0; i < tiles.Length; ++i)
        {
            tiles[i] = background.transform.GetChild(i).gameObject;
        }
        System.Array.Sort(tiles, delegate (GameObject a, GameObject b)
        {
            return a.name.CompareTo(b.name);
        });
        GameObject symbolContainer = GameObject.Find("ReelObjects");
        int totalReel = slotMachine.totalReel, totalLines;
        float reelGap = symbolWidth + symbolHorizontalGap, lineGap = symbolHeight + symbolVerticalGap;

        reelLines = new ClassicLine[totalReel];
        transformedSymbols = new NewSymbol[slotMachine.totalReel][];
        for(int i = 0; i < totalReel; ++i)
        {
        	transformedSymbols[i] = new NewSymbol[slotMachine.totalLine[i]];
        }
        for (int i = 0; i < totalReel; ++i)
        {
            GameObject reel = new GameObject("Line" + i);
            reel.transform.SetParent(symbolContainer.transform);
            // The offset uses integer division: with 5 reels, (5 - 1) / 2 = 2 puts reels at -2 to
            // 2 gaps; with 4 reels, (4 - 1) / 2 = 1 puts them at -1 to 2.
            reel.transform.localPosition = new Vector3((i - (totalReel - 1) / 2) * reelGap, 0f, 0f);
            reel.transform.localScale = Vector3.one;
            ClassicLine line = reel.AddComponent<ClassicLine>();
			GameObject feverEffect = null;
			// A preloaded fever effect for this reel is used first; otherwise one is made from
			// feverEffectPrefab and hidden.
			if (preloadedFeverEffect != null && preloadedFeverEffect.Length > i)
				feverEffect = preloadedFeverEffect[i];
			if (feverEffect == null && feverEffectPrefab != null)
			{
				feverEffect = (GameObject)Instantiate (feverEffectPrefab);
				feverEffect.transform.SetParent (effectPanel.transform, true);
				// The prefab's own x and y are shifted by the reel's world x and the container's
				// world y.
				feverEffect.transform.position = new Vector3 (feverEffect.transform.position.x + reel.transform.position.x, feverEffect.transform.position.y + symbolContainer.transform.position.y, feverEffect.transform.position.z);
				feverEffect.name = "fever";
				feverEffect.SetActive (false);
			}
            // Tiles per reel are the visible rows plus the extras above and below, e.g. 3 rows
            // with upperAdd 0 and underAdd 1 gives 4.
            totalLines = slotMachine.totalLine[i] + upperAdd + underAdd;
            ReelSettings settings;
            if (reelSettings != null && reelSettings.Length > 0)
            {
                settings = reelSettings[i];
            }
            else
            {
                settings = new ReelSettings();
            }
            // These fields are written into the ReelSettings object itself, so an assigned
            // settings entry is changed in place.
            settings.size = totalLines;
            settings.windowSize = slotMachine.totalLine[i];
            settings.windowOffset = upperAdd;
            settings.elementSizeMax = SlotMachineInfo.Symbol.Symbol.largestSymbolSize;
            settings.elementHeight = symbolHeight;
            settings.elementGap = symbolVerticalGap;

            if (reelStopBounce != null && reelStopBounce.length > 0)
            {
                settings.stopBounceCurve = reelStopBounce;
            }

            line.Init(feverEffect, settings);
            // Every reel starts with the base sheet; OnEndEssentialEffect swaps sheets when
            // nextReelType changes.
            line.SetSymbolSheet(slotMachine.virtualReels["base"][i].reel, slotMachine.virtualReels["base"][i].spin);
            
            line.ReelIndex = i;
            line.ReelSpinStopCallBack = CallBackWhenStopReel;
            reelLines[i] = line;

            // Background tiles are added only when SlotBack has children; then it needs visible
            // rows times reels of them.
            if (tiles.Length > 0)
            {
                for (int j = 0; j < slotMachine.totalLine[i]; ++j)
                {
                    line.AddBackTile(tiles[j * slotMachine.totalReel + i]);
                }
            }
            for (int j = 0; j < totalLines; ++j)
            {
                GameObject symbol = (GameObject)Instantiate(symbolPrefab);
                symbol.transform.SetParent(reel.transform);
                // Tile y = ((rows - 1) / 2 + upperAdd - j) gaps; with 3 rows and upperAdd 0, tiles
                // sit at 1, 0, -1 and -2 gaps, so the last one is below the window.
                symbol.transform.localPosition = new Vector3(0f, ((slotMachine.totalLine[i] - 1) * 0.5f + upperAdd - j) * lineGap, 0f);
                symbol.transform.localScale = Vector3.one;
				line.AddTile(symbol);
            }
        }

        if (UseHighlightLine && slotMachine.payLineCount > colorTable.highlightLineColors.Length)
        {
            UseHighlightLine = false;
        }

        if (UseHighlightLine)
        {
            GameObject highlights = new GameObject("PayLines");
            float baseX = symbolContainer.transform.localPosition.x, baseY = symbolContainer.transform.localPosition.y;
            int lines = slotMachine.payLineCount, reels = slotMachine.totalReel;
            for (int i = 0; i < lines; ++i)
            {
                List<Vector3> positions = new List<Vector3>();
                // The first point takes reel 0's row and sits half a reel gap plus
                // HighlightEndLength left of reel 0.
                int j = 0, lineIndex = slotMachine.payLine[i, j];
                positions.Add(new Vector3(baseX + (j - (totalReel - 1) / 2 - 0.5f) * reelGap - HighlightEndLength, baseY + ((slotMachine.totalLine[j] - 1) * 0.5f - lineIndex) * lineGap, 0));
                for (; j < reels; ++j)
                {
                    lineIndex = slotMachine.payLine[i, j];
                    positions.Add(new Vector3(baseX + (j - (totalReel - 1) / 2) * reelGap, baseY + ((slotMachine.totalLine[j] - 1) * 0.5f - lineIndex) * lineGap, 0));
                }
                // The end point sits half a gap plus HighlightEndLength right of the last reel;
                // with 5 reels x is (5 - 3 + 0.5) = 2.5 gaps, at the row of the last reel.
                positions.Add(new Vector3(baseX + (reels - (totalReel + 1) / 2 + 0.5f) * reelGap + HighlightEndLength, baseY + ((slotMachine.totalLine[j - 1] - 1) * 0.5f - lineIndex) * lineGap, 0));
                GameObject highlight = (GameObject)Instantiate(highlightLinePrefab);
                highlight.transform.SetParent(highlights.transform);
                Color color = colorTable.highlightLineColors[i];
                LineRenderer lineRenderer = highlight.GetComponent<LineRenderer>();
                // Line i takes color i from colorTable, which is why the check above needs at
                // least one color per pay line.
                lineRenderer.SetColors(color, color);
                lineRenderer.sortingOrder = HighlightLayerOrder;
                HighlightLineTag tag = highlight.GetComponent<HighlightLineTag>();
                // Each highlight carries its pay-line id and points; PlayEffect in
                // ShowSymbolEffectOnPayLine picks it by lineId.
                tag.lineId = i;
                tag.positions = positions.ToArray();
            }
            highlightLineContainer = highlights.AddComponent<HighlightLineContainer>();
            highlights.transform.SetParent(effectPanel.transform);
            highlights.transform.localPosition = new Vector3(0f, 0f, HighlightZOffset);
        }

        if (slotMask)
        {
            slotMask.gameObject.SetActive(true);
        }

        // The camera is set here, before MobileSlotSetting and the banner's vertical alignment
        // that reads the camera y.
        Camera.main.orthographicSize = MobileCamSize;
        Camera.main.transform.position = new Vector3(0, MobileCamYoffset, -10);

        MobileSlotSetting();

        if(normalwin != null)
            normalwin.transform.position = new Vector3(normalwin.transform.position.x, Camera.main.transform.position.y, normalwin.transform.position.z);
    }

    protected virtual void MobileSlotSetting()
    {
        // Objects listed in NotForMobile are turned off; a null list does nothing.
        if(NotForMobile == null) return;
        for (int i = 0; i < NotForMobile.Length; i++)
        {
             NotForMobile[i].SetActive(false);
        }   
    }

    /// <summary>
    /// Given as ReelSpinStopCallBack to each reel; a set reelStopSound is played at 0.5 instead of
    /// the per-reel sound from SoundHelper.
    /// </summary>
    public virtual void CallBackWhenStopReel(int _reelID)
    {
        if( reelStopSound != null )
        {
            SoundManager.Instance.PlayClip( reelStopSound, false, 0.5f );
        }else{
            SoundHelper.PlayReelStopEffect(_reelID, slotMachine.totalReel, IsClassicSlot);
        }
    }

    protected virtual void InitBetting()
    {
        if (slotMachine != null)
        {
			// Picks a starting bet from the current credit and the account's last betting coin.
			slotMachine.BestBet( creditCoin, SingletonPattern.Singleton<AccountManager>.Instance.lastBettingCoin);
            UpdateBetLabels();
        }
    }
    protected virtual void UpdateBetLabels()
    {
        if (slotMachine != null)
        {
            if (updateBetLinesCallback != null)
            {
                updateBetLinesCallback(slotMachine.lines);
            }
            if (updateBetCoinsCallback != null)
            {
                updateBetCoinsCallback(slotMachine.bet);
            }
            if (updateTotalBetCoinsCallback != null)
            {
                updateTotalBetCoinsCallback(slotMachine.totalBet);
            }

			// Jackpot texts are refreshed too, since their multiplier may be totalBet.
			OnAccumulatedJackpotInfoSuccess();

			if (BabySpinEnableListener != null)
			{
				BabySpinEnableListener(IsBabySpin());
			}
        }
    }
    
    /// <summary>
    /// The spin button is disabled only while reels spin or stop, and left as is in PAUSE; the
    /// panel gets bet permission from BettingCostChangeEnable and auto and spin permission from the
    /// state.
    /// </summary>
    protected virtual void UpdateButtonStatus()
    {
        if (updateSpinButtonCallback != null)
        {
            switch (reelState.State)
            {
                case ReelState.STATE.SPIN:
                case ReelState.STATE.STOP:
                    updateSpinButtonCallback(false);
                    break;
                case ReelState.STATE.WAIT:
                case ReelState.STATE.SYNC:
                case ReelState.STATE.WIN:
                case ReelState.STATE.SPECIAL:
                case ReelState.STATE.IDLE:
                    updateSpinButtonCallback(true);
                    break;
                case ReelState.STATE.PAUSE:
                    break;
            }
        }
        if (enablePanelCallback != null)
        {
            bool auto = BettingCostChangeEnable;
            bool spin;
            switch (reelState.State)
            {
                case ReelState.STATE.WAIT:
					// Auto-spin may be chosen only with no auto-spins left and outside a free
					// game.
					auto = ( AutoSpinCount == 0 && gameState != GAME_STATE.ST_GAME_FREE);
                    spin = true;
                    break;
                case ReelState.STATE.SPIN:
                case ReelState.STATE.STOP:
                    auto = false;
                    // During SPIN or STOP the button stays usable as a stop until a stop has been
                    // reserved.
                    spin = !stopReserved;
                    break;
                case ReelState.STATE.WIN:
                case ReelState.STATE.IDLE:
                    auto = AutoSpinCount == 0 && gameState != GAME_STATE.ST_GAME_FREE && slotMachine.isIdle;
                    spin = true;
                    break;
                // SYNC, SPECIAL and PAUSE disable auto and spin on the panel.
                default:
                    auto = false;
                    spin = false;
                    break;
            }
            enablePanelCallback(BettingCostChangeEnable, auto, spin);
        }
    }
    
    protected virtual void SetCreditCoin(long coin)
    {
        creditCoin = coin;

        if (updateOwnCoinsCallback != null)
        {
            updateOwnCoinsCallback(creditCoin);
        }
    }
    protected virtual void ClearWinCoin()
    {
        // Same as AccumulateWinCoin, and also cancels any pending credit refresh from the last
        // round.
        AccumulateWinCoin();

		IsTopUiCoinRefresh = false;
    }
    protected virtual void AccumulateWinCoin()
    {
        // The display becomes the round's base total with nothing counting; a free game round
        // keeps adding to it this way.
        accumulatedWinCoin = slotMachine.totalWinCoinsBase;
        winCoin = 0;
        SetIncreasingWinCoin(0);
    }
    /// <summary>
    /// Sets a new count target. With duration 0 the shown value jumps to coin. Otherwise, e.g. from
    /// 0 to 1000 over 2 s with WinCoinTerm 0.05: velocity = 1000 / 2 * 0.05 = 25 coins a tick, and
    /// Update counts from there.
    /// </summary>
    protected virtual void ChangeWinCoin(long coin, float duration = 0)
    {
        // A target already shown does nothing, so no coin sound starts for it.
        if (increasingWinCoin == coin) return;
        winCoin = coin;
        if (duration == 0) increasingWinCoin = coin;
        else
        {
            if (FixedWinCoinSpeed)
            {
                // With a fixed speed the count time ignores the amount: totalBet 100, WinCoinSpeed
                // 1, WinCoinTerm 0.05 gives 5 coins a tick.
                winCoinVelocity = Convert.ToInt64(slotMachine.totalBet * WinCoinSpeed * WinCoinTerm);
            }
            else
            {
                winCoinVelocity = Convert.ToInt64((winCoin - increasingWinCoin) / duration * WinCoinTerm);
            }
            // A small win would round to 0 coins a tick and never close its gap: at least one coin a tick.
            winCoinVelocity = System.Math.Max(1, winCoinVelocity);
            winCoinTimer = 0;

			// The coin sound plays quieter at 0.4 when a graded popup also plays.
			if(hitGrade == WinCoinGrade.WinGrade.None)
			{
				coinSoundEffect = SoundHelper.PlayEffect( SoundHelper.FX_ID.COIN_UP, true, 0.8f );
			}
			else
			{
				coinSoundEffect = SoundHelper.PlayEffect( SoundHelper.FX_ID.COIN_UP, true, 0.4f );
			}
        }
        // Refreshes the display even when the value has not moved yet; the count itself happens in
        // Update.
        SetIncreasingWinCoin(increasingWinCoin);
    }
    protected virtual void SetIncreasingWinCoin(long coin)
    {
		// Only a real change goes on to the end-of-count handling below; the display and text are
		// refreshed either way.
		bool changed = (increasingWinCoin != coin);

        increasingWinCoin = coin;

		///////////////////////////////////////////
		//갱신 코드.
	    UpdateWin(accumulatedWinCoin + increasingWinCoin);

		if (mainTextEffect) {
			// The big win text shows the running count only for ungraded wins above zero.
			if ( hitGrade == WinCoinGrade.WinGrade.None && increasingWinCoin > 0 )
				mainTextEffect.text = DisplayTextUtil.InsertComma( increasingWinCoin.ToString() );
			else
				mainTextEffect.text = string.Empty;
		}

		if( changed == false )
			return;

		// The count has reached a positive target: credit moves, the coin sound stops, and the
		// normal-win banner plays its end unless a result popup is open.
		if ( increasingWinCoin > 0 && increasingWinCoin == winCoin ) 
		{
			//코인 갱신 종료
			WinCoinMoveAndTopUiUpdateEffect();

			if(coinSoundEffect != null)
			{
	            SoundHelper.StopEffect(coinSoundEffect);
				coinSoundEffect = null;
			}

			//노멀윈 증가 애니메이션 종료.
			if (normalwin != null && !isShowResultPopup)
            {
				TextMesh norMalWinCoinText = normalwin.transform.FindChild("coinText").GetComponent<TextMesh>();
				norMalWinCoinText.text = DisplayTextUtil.InsertComma(increasingWinCoin.ToString());

                normalwin.GetComponent<Animator>().Play("normal_end", -1);
                // EndNormalWinEffect hides the banner one second later.
                StartCoroutine(EndNormalWinEffect());
            }
		}
    }

	protected virtual void UpdateWin(long coin)
	{
		if( updateWinCoinsCallback != null )
		{
			// The callback receives accumulatedWinCoin + increasingWinCoin read from the fields.
			updateWinCoinsCallback( accumulatedWinCoin + increasingWinCoin );
		}
	}

	protected virtual float RemainedWinCoinChangingTime()
    {
        // Seconds left = coins left * WinCoinTerm / winCoinVelocity, e.g. 500 * 0.05 / 25 = 1
        // second.
        if (winCoin == increasingWinCoin) return 0;
        else return (winCoin - increasingWinCoin) * WinCoinTerm / winCoinVelocity;
    }

    protected virtual void PlayMusicForSpin()
    {
        // A music stop reserved at the end of the last spin is cancelled before it can run.
        if(stopMusicCoroutine != null)
        {
            StopCoroutine(stopMusicCoroutine);
            stopMusicCoroutine = null;
        }

        AudioClip spinClip = MusicForSpin();
        // Music restarts only when the clip for this mode differs from the one playing.
        if (spinClip != null && spinClip != playingMusic) //처음 스핀 하는 경우나, 싱글통 죽지 않고 돌아오는 경우... System 종료 등등. 체크 해야 하는 내용.
        {
            SoundManager.Instance.PlayMusic(spinClip);
            playingMusic = spinClip;
        }
    }
    /// <summary>
    /// Free and jackpot modes use their own clip when set, otherwise backgroundMusic.
    /// </summary>
    protected virtual AudioClip MusicForSpin()
    {
        switch (gameState)
        {
            case GAME_STATE.ST_GAME_FREE:
                if (backgroundMusicFreeGame != null)
                    return backgroundMusicFreeGame;
                else
                    return backgroundMusic;
            case GAME_STATE.ST_GAME_JACKPOT:
                if (backgroundMusicJackpotGame != null)
                    return backgroundMusicJackpotGame;
                else
                    return backgroundMusic;
            default:
                return backgroundMusic;
        }
    }

    void StopMusicReservation()
    {
        // Reserved at the end of each spin; the next PlayMusicForSpin cancels it if it has not run
        // yet.
        stopMusicCoroutine = StartCoroutine(StopMusic());
    }

	public event Action<bool> BabySpinEnableListener;
	
    protected virtual IEnumerator StopMusic()
    {
        // WaitForSeconds(0) still waits until a later frame, then passes 5.0f to StopMusic and
        // forgets the playing clip so the next spin starts it again.
        yield return new WaitForSeconds(0);
        SoundManager.Instance.StopMusic(5.0f);
        playingMusic = null;
    }

    protected virtual IEnumerator EndSpin()
    {        
        // The auto-spin count shown is taken from the machine's own count after the spin.
        AutoSpinCount = slotMachine.autoSpin;
        // Reel-stop coroutines left over from AutoStopSpin are cancelled now that every reel is
        // idle.
        foreach (Coroutine routine in stoppableCoroutine)
        {
            if (routine != null) StopCoroutine(routine);
        }
        stoppableCoroutine.Clear();

        topUI.UpdateLevelExp(levelUpInfo);
		
        yield return new WaitForSeconds(HitEffectDelay);

        StartPostSpinEffect();
    }

	private IEnumerator WaitIsResultPopup()
	{
		while (isShowResultPopup)
			yield return new WaitForSeconds(0.1f);
		yield return null;
	}

    /// <summary>
    /// Queues the post-spin chain in order: overall hits, popup wait, wild, scatter, bonus and
    /// jackpot effects, coin wait, end of spin, then the repeating hit display. ShowHitEffect loops
    /// with no end when there are hits, so the chain passes it only through the Skip or Cancel of
    /// SequencialCoroutine.
    /// </summary>
    protected virtual void StartPostSpinEffect()
    {
        updateSpinButtonCallback(!slotMachine.isAuto);
        SequencialCoroutine coroutine = SequencialCoroutine.Instance();
        coroutine.AppendCallback(OnStartShow);
        coroutine.AppendEnumerator(ShowOverallHitEffect);
        coroutine.AppendCallback(OnEndOverallHitEffect);
		coroutine.AppendEnumerator(WaitIsResultPopup);
		coroutine.AppendEnumerator(ShowWildEffect);
        coroutine.AppendCallback(OnEndWildEffect);
		coroutine.AppendEnumerator(ShowScatterEffect);
        coroutine.AppendCallback(OnEndScatterEffect);
		coroutine.AppendEnumerator(ShowBonusEffect);
        coroutine.AppendCallback(OnEndBonusEffect);
        coroutine.AppendEnumerator(ShowJackpotEffect);
		coroutine.AppendEnumerator(WaitIsResultPopup);
		coroutine.AppendCallback(OnEndJackpotEffect);
		//클래식 코인 갱신 완료 대기.
		coroutine.AppendEnumerator( WaitForCoinUpdate );
		coroutine.AppendCallback(OnEndEssentialEffect);
		coroutine.AppendEnumerator(ShowHitEffect);
        coroutine.AppendCallback(OnEndHitEffect);
    }
    protected virtual void OnStartShow()
    {
        // The grade is taken from the whole-number ratio of win to bet, e.g. a win of 350 on a bet
        // of 100 passes 3 to WinCoinGrade.Check.
        hitGrade = WinCoinGrade.Check(slotMachine.totalWin / slotMachine.totalBet);
        if (slotMachine.hasHitInfo)
        {
			if( slotShade )
				slotShade.SetActive(true);

            // Skipping is held back until the popup or normal-win banner sets skipPossible again.
            skipPossible = false;
        }
        else if(BabySpinEnableListener != null)
        {
			BabySpinEnableListener(IsBabySpin());
        }

        // WIN lets the spin button skip the effects.
        reelState.SetState(ReelState.STATE.WIN);
        UpdateButtonStatus();
    }
    /// <summary>
    /// Skips the running step of the effect chain and reserves the next spin, which OnEndShow
    /// starts; it is ignored when a spin is already reserved or skipping is held back. An ungraded
    /// count jumps straight to its target.
    /// </summary>
    protected virtual void SkipHitEffect()
    {
        if (spinReserved || !skipPossible) return;
        spinReserved = true;

        StopSymbolEffect();

        SequencialCoroutine.Instance().Skip();

        if(hitGrade == WinCoinGrade.WinGrade.None)
            SetIncreasingWinCoin(winCoin);
    }
    /// <summary>
    /// Run after the count time has passed, or when a popup closes while this was pending; it ends
    /// the effects and shows the final coins.
    /// </summary>
    void ReserveStopHitEffect()
    {
        winCoinWaiting = null;
        StopHitEffect();
        SetIncreasingWinCoin(winCoin);
    }
    /// <summary>
    /// Cancels the whole effect chain and runs OnEndShow, which moves to WAIT and may start the
    /// next spin.
    /// </summary>
    protected virtual void StopHitEffect()
    {
        StopSymbolEffect();

        SequencialCoroutine.Instance().Cancel();

        StartCoroutine(OnEndShow());
    }
    protected virtual void OnEndOverallHitEffect()
    {
        // A popup still waiting on WinResultPopupDelay is stopped and shown at once, so it is
        // never skipped.
        if (resultPopupSchedule != null)
        {
            StopCoroutine(resultPopupSchedule);
            ShowWinResultPopup();
        }

        // SPECIAL blocks the spin button's skip and the panel while wild, scatter, bonus and
        // jackpot effects run.
        reelState.SetState(ReelState.STATE.SPECIAL);
        UpdateButtonStatus();
    }
    protected virtual void OnEndHitEffect()
    {
        StartCoroutine(OnEndShow());
    }
    protected virtual void OnEndWildEffect()
    {

    }
    protected virtual void OnEndScatterEffect()
    {
        // The free-game counter is refreshed after scatters, which can award more free games.
        if (gameState == GAME_STATE.ST_GAME_FREE && updateFreeGameCallback != null)
        {
            updateFreeGameCallback(slotMachine.freeGame, slotMachine.freeGameTotal);
        }
    }
    protected virtual void OnEndBonusEffect()
    {

    }
    protected virtual void OnEndJackpotEffect()
    {

    }
	/// <summary>
	/// Waits for an open result popup only when a special round has just ended: a free game with no
	/// games left, or a jackpot game no longer on.
	/// </summary>
	private IEnumerator WaitForCoinUpdate()
	{
		//스페셜게임 여부.
		bool _isSpecialGame = false;

		if(gameState == GAME_STATE.ST_GAME_FREE)
		{
			if( slotMachine.freeGame == 0 )
				_isSpecialGame = true;
		}
		else if( gameState == GAME_STATE.ST_GAME_JACKPOT)
		{
			if(	slotMachine.jackpotGameOn == false )
				_isSpecialGame = true;
		}

		if( _isSpecialGame == true )
		{
			while(isShowResultPopup)
				yield return new WaitForSeconds(0.1f);
			yield return null;
		}
	}
    protected virtual void OnEndEssentialEffect()
    {
        // IDLE keeps the button as a skip while slotMachine.EndSpin closes the spin on the
        // machine.
        reelState.SetState(ReelState.STATE.IDLE);
		slotMachine.EndSpin ();

        if (OnUpdateGame != null)
        {
            OnUpdateGame();
        }

		SingletonPattern.Singleton<ContestManager>.Instance.RequestContestRoom();
		if(dailyMissionInfo != null)
		{
			SingletonPattern.Singleton<DailyMissionManager>.Instance.UpdateDailyMission( dailyMissionInfo );
			dailyMissionInfo = null;
		}
        
        // Ends of free, jackpot and burning rounds are handled only when no free spin follows.
        if (!slotMachine.freeSpinOn)
        {
            if (gameState == GAME_STATE.ST_GAME_FREE)
            {
                if (slotMachine.freeGame == 0)
                    OnEndFreeGame();
            }
			else if (gameState == GAME_STATE.ST_GAME_JACKPOT)
            {
                if(slotMachine.jackpotGameOn == false)
                    OnEndJackpotGame();
            }

			if( isBurningTime )
			{
				if( !slotMachine.BurningTime.isBurningTime)
					EndBurningTime();
			}
        }        

        UpdateButtonStatus();
        
        string spinType = slotMachine.nextReelType;
        // When the server names a different reel type, each reel takes that type's symbol sheet if
        // the machine has one; ruleType follows the next rule type either way.
        if (!spinType.Equals(reelType))
        {
            reelType = spinType;
            VirtualReel[] reels;
            if (slotMachine.virtualReels.TryGetValue(reelType, out reels))
            {
                for (int i = 0; i < slotMachine.totalReel; ++i)
                {
                    reelLines[i].SetSymbolSheet(reels[i].reel, reels[i].spin);
                }
            }
        }
        ruleType = slotMachine.nextRuleType;

        StopMusicReservation();
        
        // With a next game due and hits shown, the hit loop is ended for it: after the remaining
        // count time, or at once when counting is done.
        if (NeedAutoStart() && slotMachine.hasHitInfo)
        {
            float remainTime = RemainedWinCoinChangingTime();
            if (remainTime > 0) winCoinWaiting = StartCoroutine(DelayAction(remainTime, ReserveStopHitEffect)); //hit이 있을 때, win에 있을 때 skip하면 win을 종료한 후 spin.
            else StopHitEffect(); //hit은 있지만 win은 끝난 경우 && 첫 시작일 때, win 종료 후 spin.
        }
    }

	protected virtual bool WinCoinMoveAndTopUiUpdateEffect()
	{
		///////////////////////////////////////////
		//카운트가 오른 결과 코인을 추가해주도록 변경..
		if(IsTopUiCoinRefresh)
		{
			// Credit gains the settled wins plus this count's target, and the result says whether
			// a move started.
			CoinMoveEffect(accumulatedWinCoin + winCoin);
			return true;
		}
		return false;
	}
	protected void CoinMoveEffect( long _credit )
	{
		// The flag is checked again since CoinMoveEffect is protected and may be called directly.
		if(IsTopUiCoinRefresh)
		{
			if( WinCoinMoveStartListener != null)
			{
				WinCoinMoveStartListener( _credit );
			}

			// Even a zero delay waits until a later frame before the credit is added and the flag
			// cleared.
			StartCoroutine( DelayRefreshTopCredit( 0, _credit ) );
		}
	}
	
	private IEnumerator DelayRefreshTopCredit( float _delay, long _credit )
	{
		yield return new WaitForSeconds (_delay);
		AddCredit(_credit);
		IsTopUiCoinRefresh = false;
		if (mainTextEffect) {
			mainTextEffect.text = string.Empty;
		}
	}

    protected virtual IEnumerator OnEndShow()
    {
        // isPaused is passed as a method, so the wait checks it every frame until the reels are
        // not paused.
        yield return new WaitWhile(reelState.isPaused);
        // Returning here stops a second run: OnEndHitEffect and StopHitEffect can both start this,
        // and the first already set WAIT.
        if (!slotMachine.isIdle || reelState.State == ReelState.STATE.WAIT)
            yield break;

        winCoinWaiting = null;
        SetIncreasingWinCoin(winCoin);

		if( slotShade )
			slotShade.SetActive(false);

        // The reels stay paused while PreEndShow runs, so derived scenes can play effects before
        // WAIT.
        reelState.Pause();
        yield return StartCoroutine(PreEndShow());
        reelState.Resume();

        reelState.SetState(ReelState.STATE.WAIT);
        UpdateButtonStatus();
        
        // When credit can't cover the bet and nothing free or baby follows, the shop popup with a
        // lower-bet choice appears; otherwise the next game starts if one is due.
        if (slotMachine.totalBet > creditCoin)
        {
            if (!slotMachine.freeSpinOn && slotMachine.freeGame == 0 && !slotMachine.bonusGameOn && !IsBabySpin() && !slotMachine.isFreeGameChoiceState)
                NeedMoreCreditAtEnd();
            else
                AutoStartIfNeed();
        }
        else
        {
            AutoStartIfNeed();
        }
    }

    protected virtual IEnumerator PreEndShow()
    {
        yield break;
    }

    /// <summary>
    /// With dTime zero or less the callback runs inside the StartCoroutine call itself, before it
    /// returns.
    /// </summary>
    protected IEnumerator DelayAction(float dTime, Action callback)
    {
        if (dTime > 0) yield return new WaitForSeconds(dTime);
        callback();
    }
    protected virtual IEnumerator DelayStopLine(float dTime, int line, bool fever)
    {
        if (dTime > 0) yield return new WaitForSeconds(dTime);
        // CheckSpinEnd is passed to each reel stop, so the last reel to stop starts EndSpin.
        reelLines[line].Stop(fever, CheckSpinEnd);
    }

    protected IEnumerator DelayResultPopup(float dTime)
    {
        yield return new WaitForSeconds(dTime);
        ShowWinResultPopup();
    }

    protected virtual IEnumerator PreOverallHitEffect()
    {
        yield break;
    }
    protected virtual IEnumerator ShowOverallHitEffect()
    {
        // Derived scenes can play an opening effect before the wins show.
        yield return StartCoroutine(PreOverallHitEffect());

        if (hitGrade != (WinCoinGrade.WinGrade.None))
        {
                // Graded wins get a popup after WinResultPopupDelay; ungraded wins above zero get
                // the banner and a count lasting the grade's WinCoinDurations entry.
                resultPopupSchedule = StartCoroutine(DelayResultPopup(WinResultPopupDelay));
        }
        else if (slotMachine.totalWin > 0)
        {
                StartCoroutine(ShowNormalWinEffect());
                ChangeWinCoin(slotMachine.totalWin, WinCoinDurations[(int)hitGrade]);
        }
        
        if (slotMachine.hasHitInfo)
        {
            int bestHitSymbol = int.MaxValue;
            long bestHitValue = 0;

            bool containsFiveOfAKind = false;

            for (int i = 0; i < slotMachine.hitInfo.Count; ++i)
            {
                // The casts below need the exact boxed types: string, int, int, int and long; any
                // other type throws InvalidCastException.
                Dictionary<string, object> info = slotMachine.hitInfo[i];
                String ruleType = (String)info["ruleType"];
                int lineId = (int)info["lineId"];
                int symbol = (int)info["symbol"];
                int length = (int)info["count"];
                long coins = (long)info["value"];
                bool rightMost = false;
                if( info.ContainsKey("rightMost") )
                {
                    rightMost = (bool)info["rightMost"];
                }

                // A lineId of zero or more lights that pay line; a negative one lights the symbol
                // wherever it sits.
                if (lineId >= 0)
                {
                    ShowSymbolEffectOnPayLine(HitEffectPreviewDuration, ruleType, lineId, symbol, length, rightMost);
                    if( length == 5 )
                    {
                        containsFiveOfAKind = true;
                    }
                }
                else
                {
                    ShowSymbolEffectOnSlot(HitEffectPreviewDuration, symbol);
                }

                // The best hit pays most, with the lower symbol id on a tie; if every hit pays 0,
                // the lowest symbol id wins since 0 equals the starting value.
                if (coins > bestHitValue || (coins == bestHitValue && symbol < bestHitSymbol))
                {
                    bestHitSymbol = symbol;
                    bestHitValue = coins;
                }
            }
            AudioClip symbolHitSound = FindSymbolHitSoundEffect( bestHitSymbol );
            if( symbolHitSound != null )
            {
                //없으면 말고...
	            SoundManager.Instance.PlayClip( symbolHitSound, false, 1.0f );
            }

			StartCoroutine(ShowAddHitEffect());
            
			// Set after the effects start, so the credit moves when the count reaches its target.
			IsTopUiCoinRefresh = UpdateCreditWhenHitEffect();

			yield return new WaitForSeconds(HitEffectPreviewDuration );
		}
		yield return null;
	}

    protected virtual IEnumerator ShowAddHitEffect()
	{
		yield return null;
	}

	protected virtual bool UpdateCreditWhenHitEffect()
	{
        //누적되는 코인을 보여줄 때 freegame일 경우 코인 갱신을 할 필요가 없다.
        if ( gameState != GAME_STATE.ST_GAME_FREE )
		{
			return true;
		}

		return false;
    }
	protected virtual bool UpdateCreditWhenNoneHit()
	{
		return false;
	}

    protected void ResetCredit(long _credit)
    {
        SetCreditCoin(_credit);
        // From here on, credit changes reported by topUI go through OnUserCreditValueChanged.
        topUI.UserCreditDelegate = OnUserCreditValueChanged;
        topUI.UpdateCredit(creditCoin);
    }

    protected void AddCredit(long _coin)
    {
        // The account is changed first, then the local copy and the top panel, with the baby-spin
        // state sent out again.
        SingletonPattern.Singleton<AccountManager>.Instance.AddCredit(_coin, false);
        SetCreditCoin(creditCoin + _coin);
        topUI.UpdateCredit(creditCoin);
		if (BabySpinEnableListener != null)
		{
			BabySpinEnableListener(IsBabySpin());
		}
    }
    protected void SubCredit(long _coin)
    {
        SingletonPattern.Singleton<AccountManager>.Instance.SubCredit(_coin, false);
        // Only the local copy and the panel change here; the baby-spin listener is not told.
        SetCreditCoin(creditCoin - _coin);
        topUI.UpdateCredit(creditCoin);
    }
    void OnUserCreditValueChanged(long variation)
    {
        // topUI reports a difference, not a new total, so it is added to creditCoin.
        SetCreditCoin(creditCoin + variation);
        topUI.UpdateCredit(creditCoin);
        if (BabySpinEnableListener != null)
        {
            BabySpinEnableListener(IsBabySpin());
        }
    }

    protected virtual IEnumerator ShowHitEffect()
    {
        if (slotMachine.hasHitInfo)
        {
            // Cycles through every hit one at a time for as long as the chain is not skipped or
            // cancelled.
            while (true)
            {
                for (int i = 0; i < slotMachine.hitInfo.Count; ++i)
                {
                    Dictionary<string, object> info = slotMachine.hitInfo[i];
                    String ruleType = (String)info["ruleType"];
                    int lineId = (int)info["lineId"];
                    int symbol = (int)info["symbol"];
                    int length = (int)info["count"];
                    bool rightMost = false;
                    if( info.ContainsKey("rightMost") )
                    {
                        rightMost = (bool)info["rightMost"];
                    }
                    if (lineId >= 0)
                    {
                        ShowSymbolEffectOnPayLine(HitEffectDuration, ruleType, lineId, symbol, length, rightMost);
                    }
                    else
                    {
                        ShowSymbolEffectOnSlot(HitEffectDuration, symbol);
                    }
                    yield return new WaitForSeconds(HitEffectDuration);
                }
            }
        }
        else
		{
        	yield return null;
       	}
    }
    protected virtual IEnumerator ShowWildEffect()
    {
        yield break;
    }

    protected virtual void WildPathEffectEnd()
    {

    }

    protected virtual IEnumerator ShowScatterEffect()
    {
        if (slotMachine.hitScatterInfo != null && slotMachine.hitScatterInfo.Count > 0)
        {
            for (int i = 0; i < slotMachine.hitScatterInfo.Count; ++i)
            {
                Dictionary<string, object> info = slotMachine.hitScatterInfo[i];
                String ruleType = (String)info["ruleType"];
                int lineId = (int)info["lineId"];
                int symbol = (int)info["symbol"];

                // A lineId above zero uses the pay line; zero or below lights every matching
                // symbol on the slot.
                if (lineId > 0)
                {
                    ShowSymbolEffectOnPayLine(HitScatterEffectDuration, ruleType, lineId, symbol);
                }
                else
                {
                    ShowSymbolEffectOnSlot(HitScatterEffectDuration, symbol);
                }

                // Each scatter hit plays its symbol's sound, when one is set, and waits
                // HitScatterEffectDuration before the next.
                AudioClip symbolHitSound = FindSymbolHitSoundEffect( symbol );
                if( symbolHitSound != null )
                {
                    //없으면 말고...
	                SoundManager.Instance.PlayClip( symbolHitSound, false, 1.0f );
                }
                yield return new WaitForSeconds(HitScatterEffectDuration);
            }
        }
        yield return null;
    }
    protected virtual IEnumerator ShowBonusEffect()
    {
        if (slotMachine.hitBonusInfo != null && slotMachine.hitBonusInfo.Count > 0)
        {
            for (int i = 0; i < slotMachine.hitBonusInfo.Count; ++i)
            {
                Dictionary<string, object> info = slotMachine.hitBonusInfo[i];
                String ruleType = (String)info["ruleType"];
                int lineId = (int)info["lineId"];
                int symbol = (int)info["symbol"];

                // Same as scatters, with bonus info and HitBonusEffectDuration, and a lineId of
                // zero or more uses the pay line.
                if (lineId >= 0)
                {
                    ShowSymbolEffectOnPayLine(HitBonusEffectDuration, ruleType, lineId, symbol);
                }
                else
                {
                    ShowSymbolEffectOnSlot(HitBonusEffectDuration, symbol);
                }

                AudioClip symbolHitSound = FindSymbolHitSoundEffect( symbol );
                if( symbolHitSound != null )
                {
                    //없으면 말고...
	                SoundManager.Instance.PlayClip( symbolHitSound, false, 1.0f );
                }
                yield return new WaitForSeconds(HitBonusEffectDuration);
            }
        }
        yield return null;
    }
	protected virtual IEnumerator ShowJackpotEffect()
	{
		// A jackpot waits for any open popup and half a second more, then shows its panel; credit
		// is added and polling restarts only when that panel closes.
		if (slotMachine.isJackpot)
		{
			while(isShowResultPopup)
				yield return new WaitForSeconds(0.1f);

			//Jackpot이펙트 출력시 당첨 됬던 화면 출력을 위해 잠시 기다려준다.
			yield return new WaitForSeconds(0.5f);

			ShowResultRenewPanel( jackpotInfo.type, () =>{
				AddCredit(slotMachine.jackpotWinCoins);
				GetAccumulatedJackpotInfo();
                PopupManager.Instance.ResumeAnnounce();
			} );
		}
		else
		{
			// Without a jackpot, jackpot polling and announcements resume as soon as this step
			// runs.
			GetAccumulatedJackpotInfo ();
            PopupManager.Instance.ResumeAnnounce();
        }
		yield return null;
	}
    protected virtual void ClearHighlight()
    {
        // Hides highlights 0 to payLineCount.
        if (highlightLineContainer)
            highlightLineContainer.SetVisible(false, 0, slotMachine.payLineCount);
    }

    public virtual void OnSpinButton()
    {
        // WAIT starts a spin, SPIN and STOP stop it, WIN and IDLE skip the effects, and the other
        // states ignore the press.
        switch (reelState.State)
        {
            case ReelState.STATE.WAIT:
                StartSpin();
                break;
            case ReelState.STATE.SYNC:
                break;
            case ReelState.STATE.SPIN:
            case ReelState.STATE.STOP:
                StopSpin();
                break;
            case ReelState.STATE.WIN:
            case ReelState.STATE.IDLE:
                SkipHitEffect();
                break;
            case ReelState.STATE.SPECIAL:
            case ReelState.STATE.PAUSE:
                break;
        }
    }
    ///<summary>지속되는 게임이 없을 때 Spin 실행</summary>
    public virtual void StartSpin()
    {
        //if jackpot or free or bonus, start each game
        if (slotMachine.isIdle && reelState.State == ReelState.STATE.WAIT)
        {
            //의도된 bug fix : 베팅금이 100일때 90이 남아있으면 Spin 버튼이 비활성화되지 않는 문제
			if( (slotMachine.totalBet <= creditCoin) || IsBabySpin())
            {
                // A pending jackpot round starts before any ordinary spin; a baby spin passes the
                // credit check even when credit is below the bet.
                if (slotMachine.jackpotGameOn)
                {
                    StartJackpotGame();
                }
                else
                {
                    Spin();
                }
            }
            else
            {
                // Opens the cash shop and stops auto-spin.
                NeedMoreCreditAtStart();
            }
        }
    }

    protected virtual void StartFreeGame()
    {
        // Later free games call FreeSpin directly; only the first one saves the mode, clears the
        // win and plays the intro.
        if (gameState == GAME_STATE.ST_GAME_FREE)
        {
            FreeSpin();
            return;
        }

        if ( updateFreeGameCallback != null)
        {
            updateFreeGameCallback(slotMachine.freeGame, slotMachine.freeGameTotal);
        }

        BackUpGameState = gameState;
        ClearWinCoin();
        gameState = GAME_STATE.ST_GAME_FREE;

        //freegame 진행 중엔 스테이지용 생존권 사용불가
        topUI.exitEnable = false;
        // The reels stay paused until OnEndFreeGameStartEffect resumes them after the intro.
        reelState.Pause();
        UpdateButtonStatus();
        StartCoroutine(ShowFreeGameStartEffect());
    }

	protected virtual void GlobalShadeInDark(){
		if(globalFreeSpinShadeSpriteRenderer != null){
			// The free-spin shade becomes fully transparent black.
			globalFreeSpinShadeSpriteRenderer.color = new Color(0, 0,
				0, 0);
        }
    }

	/// <summary>
	/// Intro timeline: 0.3 s before the sound and text, 1 s while the shade fades in, 1.45 s for
	/// the cover, 1 s after; FreeSpin starts about 3.75 s in.
	/// </summary>
	protected virtual IEnumerator ShowFreeGameStartEffect()
    {
		SoundManager.Instance.ClearMusic ();
        yield return new WaitForSeconds(0.3f);
		SoundHelper.PlayEffect(SoundHelper.FX_ID.FREESPIN_FX);
        
		GameObject prefab = UserResourceLoad.PrefabLoad(string.Empty, "FreeSpinText");
        GameObject freeSpinText = Instantiate(prefab);
		if(FreegameCover == null){
			GameObject fCover = UserResourceLoad.PrefabLoad(string.Empty, "Freegame_cover");
			FreegameCover = GameObject.Instantiate (fCover).GetComponent<Animator> ();
		}

		if(globalFreeSpinShadeSpriteRenderer == null){
			GameObject fshadeCover = UserResourceLoad.PrefabLoad(string.Empty, "GlobalShade");
			globalFreeSpinShadeSpriteRenderer = GameObject.Instantiate (fshadeCover).GetComponent<SpriteRenderer> ();
			globalFreeSpinShadeSpriteRenderer.name = "Freespin_black_cover";
		}



		if (EffectTextParent == null) {
			EffectTextParent = new GameObject ();
			EffectTextParent.transform.SetParent (effectPanel.transform, true);
		} 
		EffectTextParent.transform.localScale = Vector3.one;

        Vector3 cameraPosition = Camera.main.transform.position;
        freeSpinText.transform.position = new Vector3(cameraPosition.x, cameraPosition.y, freeSpinText.transform.position.z);
		freeSpinText.transform.SetParent(EffectTextParent.transform, true);

        TextMesh spinCountText = freeSpinText.GetComponentInChildren<TextMesh>();
        if (spinCountText != null)
        {
            // The text shows how many free games were won.
            spinCountText.text = slotMachine.freeGame.ToString();
        }

		globalFreeSpinShadeSpriteRenderer.DOFade (GlobalShadeAlphaValue, 0.8f).SetEase (Ease.Linear);
		yield return new WaitForSeconds(1);
		FreegameCover.gameObject.SetActive(true);
		FreegameCover.Play("coverOff",-1,0.0f);
		GlobalShadeInDark ();
		yield return new WaitForSeconds(1.45f);

        Destroy(freeSpinText);
		FreegameCover.gameObject.SetActive(false);
		yield return new WaitForSeconds(1);

        OnEndFreeGameStartEffect();
    }

    protected virtual void OnEndFreeGameStartEffect()
    {
        reelState.Resume();
        UpdateButtonStatus();
        FreeSpin();
    }

    protected virtual void OnEndFreeGame()
    {
        slotMachine.freeGameTotal = 0;
        if (updateMessageTextCallback != null)
        {
            updateMessageTextCallback("");
        }
        if (updateFreeGameCallback != null)
        {
            // -1 is sent as the free-game count and the total, cleared above, as the second value.
            updateFreeGameCallback(-1, slotMachine.freeGameTotal);
        }
        // Pops the mode saved by StartFreeGame; free game winnings are credited and the lobby exit
        // is allowed again when the result panel closes.
        gameState = BackUpGameState;
        ShowResultPanel( "freegame", () => {
			AddCredit(slotMachine.totalWinCoins);
			topUI.exitEnable = true;
		} );
    }


    protected virtual void StartBonusGame()
    {
        // The mode is saved only on the first bonus game; later calls go straight to BonusGame.
        if (gameState == GAME_STATE.ST_GAME_BONUS)
        {
            BonusGame();
            return;
        }
        BackUpGameState = gameState;
        gameState = GAME_STATE.ST_GAME_BONUS;
        UpdateButtonStatus();
        BonusGame();
    }

    protected virtual void OnEndBonusGame()
    {
		SingletonPattern.Singleton<ContestManager>.Instance.RequestContestRoom ();
		GetAccumulatedJackpotInfo ();
        gameState = BackUpGameState;
        // The bonus result panel shows slotMachine.bonusWinCoins, see GetResultWinCoins.
        ShowResultPanel("bonusgame");
    }

    protected virtual void StartJackpotGame()
    {
        if (gameState == GAME_STATE.ST_GAME_JACKPOT)
        {
            JackpotGame();
            return;
        }
        BackUpGameState = gameState;
        ClearWinCoin();
        gameState = GAME_STATE.ST_GAME_JACKPOT;

        // The reels stay paused through the jackpot intro until OnEndJackpotGameStartEffect.
        reelState.Pause();
        UpdateButtonStatus();
        StartJackpotGameStartEffect();
    }

    /// <summary>
    /// Intro timeline: fade out at once, text at 0.3 s and gone 2 s after, fade in at 2.5 s, reels
    /// resumed at 3.0 s.
    /// </summary>
    protected virtual void StartJackpotGameStartEffect()
    {
        SoundManager.Instance.ClearMusic();
        FadeOut();
        StartCoroutine(DelayAction(0.3f, ShowJackpotTextEffect));
        StartCoroutine(DelayAction(2.5f, FadeIn));
        StartCoroutine(DelayAction(3.0f, OnEndJackpotGameStartEffect));
    }

    protected virtual void ShowJackpotTextEffect()
    {
		SoundHelper.PlayEffect(SoundHelper.FX_ID.JACKPOT_FX);
		if (EffectTextParent == null) {
			EffectTextParent = new GameObject ();
			EffectTextParent.transform.SetParent (effectPanel.transform, true);
		} 
		EffectTextParent.transform.localScale = Vector3.one;
		GameObject textEffectPrefab = UserResourceLoad.PrefabLoad(string.Empty, "JackpotText");
        GameObject jackpotText = GameObject.Instantiate(textEffectPrefab);
        Vector3 cameraPosition = Camera.main.transform.position;
        jackpotText.transform.position = new Vector3(cameraPosition.x, cameraPosition.y, jackpotText.transform.position.z);
		jackpotText.transform.SetParent(EffectTextParent.transform, true);
        StartCoroutine(DelayAction(2.0f, () =>
        {
            Destroy(jackpotText);
        }));
    }

    protected virtual void OnEndJackpotGameStartEffect()
    {
        reelState.Resume();
        UpdateButtonStatus();
    }

    protected virtual void OnEndJackpotGame()
    {
        SoundManager.Instance.StopMusic(5.0f);
        // Clearing this flag ends the jackpot round; the saved mode is then popped back.
        slotMachine.jackpotGameOn = false;
        gameState = BackUpGameState;
    }

    protected virtual void StartBurningTime()
    {
        isBurningTime = true;
        if (updateSpecialGameCallback != null)
        {
            // The full burning-time count is sent when it starts; SpinStartCall later sends it
            // minus one.
            updateSpecialGameCallback(slotMachine.BurningTime.count);
        }
    }
    protected virtual void EndBurningTime()
    {
        isBurningTime = false;
        if (updateSpecialGameCallback != null)
        {
            // -1 is sent when burning time ends.
            updateSpecialGameCallback(-1);
        }
    }
    protected virtual void ShowBurningEffect()
    {

    }
    protected virtual void HideBurningEffect()
    {

    }

    /// <summary>
    /// Continuous rules light the first count reels of the line, or every reel from the right when
    /// rightMost is set; other rules light each line position whose current symbol matches.
    /// </summary>
    protected virtual void ShowSymbolEffectOnPayLine(float duration, string rule, int lineId, int symbol, int count = 0, bool rightMost = false)
    {
        Color color = Color.white;
        if (highlightLineContainer != null)
        {
            if (colorTable != null)
                color = colorTable.highlightLineColors[lineId];
            highlightLineContainer.PlayEffect(lineId, duration);
        }
        if (rule.CompareTo("ContinuousHit") == 0 || rule.CompareTo("WaysContinuousHit") == 0)
        {
            if( rightMost )
            {
                for (int i = slotMachine.totalReel - 1; i >= 0; --i)
                {
                    ShowSymbolEffect(slotMachine.payLine[lineId, i], i, duration, color);
                }
            }
            else
            {
                for (int i = 0; i < count; ++i)
                {
                    ShowSymbolEffect(slotMachine.payLine[lineId, i], i, duration, color);
                }
            }
        }
        else
        {
            int lineIndex;
            for (int i = 0; i < slotMachine.totalReel; ++i)
            {
                lineIndex = slotMachine.payLine[lineId, i];
                if (GetCurrentReelSymbol(lineIndex, i) == symbol)
                {
                    ShowSymbolEffect(lineIndex, i, duration, color);
                }
            }
        }
    }

    /// <summary>
    /// Lights every visible position on the slot that shows this symbol, in white.
    /// </summary>
    protected virtual void ShowSymbolEffectOnSlot(float duration, int symbol)
    {
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (GetCurrentReelSymbol(j, i) == symbol)
                {
                    ShowSymbolEffect(j, i, duration, Color.white);
                }
            }
        }
    }

    /// <summary>
    /// A transformed symbol plays its own effect; otherwise the reel plays it on that row, pulled
    /// forward by hitSymbolForwardOffset.
    /// </summary>
    protected virtual void ShowSymbolEffect(int row, int col, float duration, Color color)
    {
        if(transformedSymbols[col][row] == null)
        {
            reelLines[col].PlayEffect(row, duration, color, -hitSymbolForwardOffset);
        }
        else
        {
            transformedSymbols[col][row].PlayEffect(duration);
        }
    }

    /// <summary>
    /// Stops the pay-line highlights, every reel effect and every transformed symbol effect.
    /// </summary>
    protected virtual void StopSymbolEffect()
    {
        if (highlightLineContainer != null)
        {
            highlightLineContainer.StopEffect();
        }
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            reelLines[i].StopEffect();
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
            	if(transformedSymbols[i][j] != null)
            	{
            		transformedSymbols[i][j].StopEffect();
            	}
            }
        }
    }

	/// <summary>
	/// Timeline: fade out, 0.2 s, the effect at the camera centre for 3 s, fade in, then the effect
	/// is destroyed 0.2 s later.
	/// </summary>
	protected virtual IEnumerator ShowFiveOfAKindEffect()
	{
		FadeOut ();
		yield return new WaitForSeconds (0.2f);

		GameObject prefab = UserResourceLoad.PrefabLoad(string.Empty, "5OfaKind");
		GameObject effect = Instantiate(prefab);
		Vector3 cameraPosition = Camera.main.transform.position;
		effect.transform.position = new Vector3(cameraPosition.x, cameraPosition.y, effect.transform.position.z);

		yield return new WaitForSeconds (3.0f);

		FadeIn ();
		yield return new WaitForSeconds (0.2f);
		Destroy (effect);
	}

    protected void Fade(float endValue, float duration)
    {
		// Fades the global shade to the given alpha with a linear DOTween tween.
		globalShadeSpriteRenderer.DOFade (endValue, duration).SetEase (Ease.Linear);
    }
    protected void FadeOut()
    {
        // Fades the shade to half alpha over 0.5 s; FadeIn returns it to zero.
        Fade(0.5f,0.5f);
    }
    protected void FadeIn()
    {
        Fade(0.0f, 0.5f);
    }
    protected bool NextGameReserved()
    {
        // True when auto-spin, a free spin, a bonus game, or a free game still counting in base or
        // free mode is waiting.
        if (slotMachine.isAuto || slotMachine.freeSpinOn || slotMachine.bonusGameOn || ((gameState == GAME_STATE.ST_GAME_BASE || gameState == GAME_STATE.ST_GAME_FREE) && slotMachine.freeGame > 0))
            return true;
        return false;
    }
    protected virtual bool NeedAutoStart()
    {
        // Also counts a jackpot round due from outside jackpot mode, a reserved spin and the
        // free-game choice, and so decides whether the hit loop is ended for the next game.
        if (slotMachine.isAuto ||
                (gameState != GAME_STATE.ST_GAME_JACKPOT && slotMachine.jackpotGameOn) ||
                    slotMachine.freeSpinOn || slotMachine.bonusGameOn ||
                        ((gameState == GAME_STATE.ST_GAME_BASE || gameState == GAME_STATE.ST_GAME_FREE) && slotMachine.freeGame > 0) ||
                            spinReserved || slotMachine.isFreeGameChoiceState)
            return true;
        return false;
    }

    protected void AutoStartIfNeed()
    {
        // Returns before clearing spinReserved, so a reserved spin survives until the state
        // reaches WAIT.
        if (reelState.State != ReelState.STATE.WAIT) return; // already started
        // Order of priority: free spin, bonus game, free game, free-game choice, jackpot round,
        // auto-spin, then a reserved spin.
        if (slotMachine.freeSpinOn) ///freeSpin
        {     
            Respin();
        }
        else if (slotMachine.bonusGameOn) ///bonusGame
        {
            StartBonusGame();
        }
        else if (slotMachine.freeGame > 0)///freegame
        {
            StartFreeGame();
        }
        else if (slotMachine.isFreeGameChoiceState) // freegame choice
        {
            StartFreeGameChoice();
        }
        else if (slotMachine.jackpotGameOn) ///jackpotGame
        {
            AutoSpinIfNeed_JackPot();
        }
        else if (slotMachine.isAuto)
        {
            StartSpin();
        }
        else if (spinReserved)
        {
            StartSpin();
        }
        spinReserved = false;
    }

    /// <summary>
    /// 프리버드 결정 후 하는 작업
    /// </summary>
    protected virtual void StartFreeGameChoice()
    {

    }

    protected virtual void AutoSpinIfNeed_JackPot()
    {
        // The jackpot round starts from base mode, on auto-spin, or with a reserved spin.
        if (gameState == GAME_STATE.ST_GAME_BASE || slotMachine.isAuto || spinReserved) //jackpot is triggered before respin
        {
            StartJackpotGame();
        }
    }

    /// <summary>
    /// Stops the reels one by one. Example with five spinning reels, ReelStopTerm 0.4 and reel 2 on
    /// fever with feverLoopDuration 2: the stops come at 0, 0.4, 0.8, 3.2 and 3.6 s.
    /// </summary>
    protected void AutoStopSpin()
    {
        if (reelState.State == ReelState.STATE.SYNC)
        {
            // Before the server result the stop is only reserved; OnSpinSuccess carries it out.
            stopReserved = true;
            return;
        }

        stopReserved = false;

        if (reelState.State != ReelState.STATE.SPIN) return;

        reelState.SetState(ReelState.STATE.STOP);
        UpdateButtonStatus();

        foreach (Coroutine routine in stoppableCoroutine)
        {
            if (routine != null) StopCoroutine(routine);
        }
        stoppableCoroutine.Clear();

        // Fever reels are computed from the result before any reel stops.
        bool[] feverReels = CheckFeverReel();
        float duration = 0;
        bool fever;
        bool spinning = false;
        
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            if (!reelLines[i].IsIdle)
            {
                fever = feverReels[i];
                spinning = true;
                stoppableCoroutine.Add(StartCoroutine(DelayStopLine(duration, i, fever)));
                duration += ReelStopTerm;
                if (fever)
                    duration += reelLines[i].feverLoopDuration;
            }
        }
        // With every reel already idle no stop callback will come, so EndSpin starts here.
        if (!spinning)
            StartCoroutine(EndSpin());
    }

    /// <summary>
    /// Each reel calls this when it stops; only the call that finds every reel idle starts EndSpin.
    /// </summary>
    protected virtual void CheckSpinEnd()
    {
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            if (!reelLines[i].IsIdle) return;
        }
        StartCoroutine(EndSpin());
    }

    void Update()
    {
        // On auto-spin this tries to spin every frame; StartSpin itself checks the WAIT state.
        if (slotMachine != null && slotMachine.isIdle && slotMachine.isAuto)
        {
            StartSpin();
        }

        /////////////////
        //win coin jump effect
        if (increasingWinCoin < winCoin)
        {
            if(isShowResultPopup)
            {
                // While a popup counts, the display follows the popup's coin value, up to winCoin.
                long currentVal = resultPoupCurrentCoin;
                SetIncreasingWinCoin(System.Math.Min(winCoin, currentVal));
            }
            else if (hitGrade == WinCoinGrade.WinGrade.None )
            {
                winCoinTimer += Time.deltaTime;
                // The time gathered is turned into whole coins and only the spent time is removed.
                // Example with velocity 1 and WinCoinTerm 0.05: 0.03 s adds 0 coins, and the next
                // 0.03 s makes 0.06, adds 1 and leaves 0.01.
                long increaseValue = (long)(winCoinVelocity * winCoinTimer / WinCoinTerm);
                // ChangeWinCoin keeps winCoinVelocity at one coin a tick or more, so the division is safe.
                winCoinTimer -= increaseValue * WinCoinTerm / winCoinVelocity;
                SetIncreasingWinCoin(System.Math.Min(winCoin, increasingWinCoin + increaseValue));

				if(normalwin != null)
				{
					TextMesh norMalWinCoinText = normalwin.transform.FindChild("coinText").GetComponent<TextMesh>();
					norMalWinCoinText.text = DisplayTextUtil.InsertComma(increasingWinCoin.ToString());
				}
			}
			
            if (WinCoinIncreasingListener != null)
            {
                winCoinJumpTimer -= Time.deltaTime;
                if(winCoinJumpTimer <= 0)
                {
                    WinCoinIncreasingListener();
                    // The listener is called again every 0.18 s while counting.
                    winCoinJumpTimer = 0.18f; // 1sec/5jump
                }
            }
        }else
        {
            winCoinJumpTimer = 0;
        }

        // The Android back key first closes any removable object; otherwise it asks before leaving
        // to the lobby, or refuses while exit is disabled.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (SingletonPattern.Singleton<ApplicationFlowManager>.Instance.ExistsRemovableObject())
            {
                SingletonPattern.Singleton<ApplicationFlowManager>.Instance.Backtrace();
            }
            else
            {
				if(topUI.exitEnable)
				{
					PopupManager.Instance.PopupMessageDialog(
						"Are you sure to leave?", "OK", () =>
						{
							topUI.OnLobbyButton();
						}, "CANCEL", () =>
						{
						});
				}else
				{
					PopupManager.Instance.PopupMessage("Free Spins are still spinning. Finish this first please!");
				}
            }
        }
    }
    protected void ShowWinResultPopup()
    {
        // Clears the pending handle, so OnEndOverallHitEffect won't show the popup a second time.
        resultPopupSchedule = null;
        skipPossible = true;
        String popupType = null;
        switch (hitGrade)
        {
            case WinCoinGrade.WinGrade.None:
                popupType = "normalwin";
                break;
            case WinCoinGrade.WinGrade.Nice:
                popupType = "nicewin";
                break;
            case WinCoinGrade.WinGrade.Big:
                popupType = "bigwin";
                break;
            case WinCoinGrade.WinGrade.Super:
                popupType = "superwin";
                break;
            case WinCoinGrade.WinGrade.Mega:
                popupType = "megawin";
                break;
        }
        ShowResultRenewPanel(popupType);
        // The count starts with the popup and lasts the grade's WinCoinDurations entry.
        ChangeWinCoin(slotMachine.totalWin, WinCoinDurations[(int)hitGrade]);
    }
    protected void ShowResultRenewPanel(string type, System.Action callback = null)
    {
        // Pauses the reels while the popup is open; the close listener resumes them, ends a
        // pending hit loop, runs the callback and starts the next game if one is due.
        reelState.Pause();
        UpdateButtonStatus();

        isShowResultPopup = true;
        long winCoin = GetResultWinCoins(type);

        float remainTime = RemainedWinCoinChangingTime();

        PopUp_ResultRenew resultPopup = PopupManager.Instance.PopupResultShow("Pop_ResultRenew", 0.6f).GetComponent<PopUp_ResultRenew>();
        resultPopup.SetTotalBet(slotMachine.totalBet);
        resultPopup.ShowSlotResult(type, winCoin);
        resultPopup.AddUpdateListener(() =>
        {
            // The popup's update jumps the shown coins to the field winCoin, not the local value
            // above.
            SetIncreasingWinCoin(this.winCoin);
        });
        resultPopup.AddCloseListener(() =>
        {
            reelState.Resume();
            if (winCoinWaiting != null)
            {
                StopCoroutine(winCoinWaiting);
                ReserveStopHitEffect();
            }
            UpdateButtonStatus();
            if (callback != null)
                callback();
            AutoStartIfNeed();
        });

    }
    /// <summary>
    /// Works like ShowResultRenewPanel with the Pop_Result popup, but without the total bet and
    /// without setting isShowResultPopup.
    /// </summary>
    protected void ShowResultPanel(string type, System.Action callback = null)
    {
        reelState.Pause();
        UpdateButtonStatus();

        long winCoin = GetResultWinCoins(type);

        float remainTime = RemainedWinCoinChangingTime();
		 
        PopUp_Result resultPopup = PopupManager.Instance.PopupResultShow( "Pop_Result", 0.6f ).GetComponent<PopUp_Result>();
        resultPopup.ShowSlotResult(type, winCoin);
        resultPopup.AddUpdateListener(() =>
        {
            SetIncreasingWinCoin(this.winCoin);
        });
        resultPopup.AddCloseListener(() =>
        {
            reelState.Resume();
            if (winCoinWaiting != null)
            {
                StopCoroutine(winCoinWaiting);
                ReserveStopHitEffect();
            }
            UpdateButtonStatus();
            if (callback != null)
                callback();
            AutoStartIfNeed();
        });

    }

    protected virtual long GetResultWinCoins(string type)
    {
		// Jackpot panel types take jackpotWinCoins, bonusgame takes bonusWinCoins, graded wins
		// take this spin's totalWin, and any other type takes totalWinCoins.
		switch (type)
		{
			case "bell_5":
			case "bell_6":
			case "bell_7":
			case "bell_8":
			case "bell_9":
			case "mini":
			case "minor":
			case "major":
			case "mega":
			case "jackpot":
				return slotMachine.jackpotWinCoins;
			case "bonusgame":
				return slotMachine.bonusWinCoins;
			case "normalwin":
			case "nicewin":
			case "bigwin":
			case "superwin":
			case "megawin":
				return slotMachine.totalWin;
			default:
				return slotMachine.totalWinCoins;
		}
    }

    /// <summary>
    /// Marks for each reel and visible row whether it shows, or with includeFever whether its reel
    /// can hold, a symbol of the hit rules for rewardType under the current ruleType.
    /// </summary>
    protected bool[][] CheckRewardExpectation(string rewardType, bool includeFever = false)
    {
        bool[][] result = new bool[slotMachine.totalReel][];
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            result[i] = new bool[slotMachine.totalLine[i]];
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                result[i][j] = false;
            }
        }
        // hit is the rule's minimum count, cont the target symbols found so far, and others[i] the
        // reels right of i that show or may still show a target symbol.
        int hit = 0, cont = 0;
        int[] others = null;
        List<SlotMachineInfo.Rule.SymbolHitRuleInfoV2> hits = slotMachine.hitRules.GetHitRuleInfos(ruleType, rewardType);

        foreach (SlotMachineInfo.Rule.SymbolHitRuleInfoV2 hitRule in hits)
        {
            // others is filled for every rule that is not both line-dependent and continuous, the
            // only rules whose checks read it below.
            if (!hitRule.IsLineDependent() || !hitRule.NeedContinuous())
            {
                hit = hitRule.MinimumCount();
                cont = 0;
                others = new int[slotMachine.totalReel];
                // Scans from the right so others[i] counts only reels beyond i. Example with 5
                // reels where reels 0, 2 and 4 qualify: others = [2, 2, 1, 1, 0].
                for (int i = slotMachine.totalReel - 1, col = 0; i >= 0; --i)
                {
                    others[i] = col;
                    bool containBonus = false;
                    bool unknownReel = false;
                    for (int j = 0; j < slotMachine.totalLine[i]; ++j)
                    {
                        if(transformedSymbols[i][j] == null)
                        {
                            unknownReel = true;
                        }
                        else if (hitRule.symbols.Contains(transformedSymbols[i][j].type))
                        {
                            containBonus = true;
                            break;
                        }
                    }
                    // A reel qualifies if a transformed symbol is a target, or if a row is still
                    // unknown and the reel type's virtual reel contains a target.
                    if (containBonus || (unknownReel && slotMachine.virtualReels[reelType][i].ContainsSymbol(hitRule.symbols.ToArray())))
                    {
                        ++col;
                    }
                }
            }
            // Line rules walk each pay line from the left, marking target positions; the walk
            // stops at a non-target if the rule needs a continuous run, or if the run so far plus
            // others can't reach hit.
            if (hitRule.IsLineDependent())
            {
                int line, symbol;
                for (int i = 0; i < slotMachine.payLineCount; ++i)
                {
                    cont = 0;
                    for (int j = 0; j < slotMachine.totalReel; ++j)
                    {
                        line = slotMachine.payLine[i, j];
                        symbol = GetCurrentReelSymbol(line, j);
                        if(includeFever && slotMachine.virtualReels[reelType][j].ContainsSymbol(hitRule.symbols.ToArray()))
                        {
                            result[j][line] = true;
                        }
                        if (hitRule.IsTargetSymbol(symbol))
                        {
                            result[j][line] = true;
                            ++cont;
                        }
                        else if (hitRule.NeedContinuous() || cont + others[j] < hit)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // lines records rows on the current reel that show a target; they are marked only
                // while the count stays reachable.
                bool[] lines = new bool[slotMachine.maxLine];
                for (int i = 0; i < lines.Length; ++i)
                {
                    lines[i] = false;
                }
                int symbol;
                for (int i = 0; i < slotMachine.totalReel; ++i)
                {
                    if(slotMachine.virtualReels[reelType][i].ContainsSymbol(hitRule.symbols.ToArray()))
                    {
                        for (int j = 0; j < slotMachine.totalLine[i]; ++j)
                        {
                            if(includeFever)
                            {
                                result[i][j] = true;
                            }
                            symbol = GetCurrentReelSymbol(j, i);
                            if (hitRule.IsTargetSymbol(symbol))
                            {
                                ++cont;
                                lines[j] = true;
                            }
                        }
                    }
                    // Example with hit 3 and others [2, 2, 1, 1, 0]: one target on reel 0 gives 1
                    // + 2 >= 3, so it is marked and the scan goes on; once the sum falls below
                    // hit, later reels are not checked.
                    if (cont + others[i] >= hit)
                    {
                        for (int j = 0; j < lines.Length; ++j)
                        {
                            if (lines[j])
                            {
                                lines[j] = false;
                                result[i][j] = true;
                            }
                        }
                    }
                    else
                        break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Base highlight flags, all false; derived scenes can mark their own symbols, and
    /// CheckSpecialSymbol keeps any true entry.
    /// </summary>
    protected virtual bool[][] CheckSpecialSymbolInternal()
    {
        bool[][] result = new bool[slotMachine.totalReel][];
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            result[i] = new bool[slotMachine.totalLine[i]];
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                result[i][j] = false;
            }
        }
        return result;
    }
    protected virtual bool[][] CheckSpecialSymbol()
    {
        // A position is highlighted when any of the jackpot, free or bonus checks marks it.
        bool[][] jackpot = CheckRewardExpectation("jackpotGame", false);
        bool[][] free = CheckRewardExpectation("freeGame", false);
        bool[][] bonus = CheckRewardExpectation("bonusGame", false);
        bool[][] result = CheckSpecialSymbolInternal();
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (!result[i][j])
                {
                    result[i][j] = jackpot[i][j] || free[i][j] || bonus[i][j];
                }
            }
        }

        return result;
    }

    /// <summary>
    /// A reel is on fever when it holds a candidate position and two or more scatter or bonus
    /// symbols showed on reels to its left; e.g. scatters on reels 0 and 1 make reel 2 a fever
    /// reel.
    /// </summary>
    protected virtual bool[] CheckFeverReel()
    {
        int scatterCount = 0, bonusCount = 0;

        bool[][] scatterMatching = CheckRewardExpectation("freeGame", true);
        bool[][] bonusMatching = CheckRewardExpectation("bonusGame", true);

        bool[] fevers = new bool[slotMachine.totalReel];
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            fevers[i] = false;
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (scatterMatching[i][j] || bonusMatching[i][j])
                {
                    // The counts are read before this reel's own symbols are added, so a reel
                    // never counts itself.
                    fevers[i] = (scatterCount >= 2 || bonusCount >= 2);
                    break;
                }
            }
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (scatterMatching[i][j] && SlotMachineInfo.Symbol.Symbol.IsScatterSymbol(GetCurrentReelSymbol(j, i)))
                {
                    ++scatterCount;
                }
                if (bonusMatching[i][j] && SlotMachineInfo.Symbol.Symbol.IsBonusSymbol(GetCurrentReelSymbol(j, i)))
                {
                    ++bonusCount;
                }
            }
        }

        return fevers;
    }

	private void EffectCorutineOff()
	{
		foreach (Coroutine routine in stoppableCoroutine)
		{
			if (routine != null) StopCoroutine(routine);
		}
		stoppableCoroutine.Clear();
	}

	protected AudioClip FindSymbolHitSoundEffect( int symbolId )
	{
		// Looks up the symbol's name by id and returns the first gameSoundEffects entry with that
		// name, or null.
		SlotMachineInfo.Symbol.SymbolInfo symbol = SlotMachineInfo.Symbol.Symbol.GetSymbolWithID( symbolId );
		if( symbol == null )
		{
			return null;
		}

		return FindSoundEffect( symbol.name );
	}

	protected AudioClip FindSoundEffect( string name )
	{
		if( gameSoundEffects == null )
		{
			return null;
		}

		foreach( SoundEffectInfo effectInfo in gameSoundEffects )
		{
			if(effectInfo.name.Equals(name) )
			{
				return effectInfo.clip;
			}
		}
	
		return null;
	}

	public delegate void ActivatePanelCallback( bool _active );
    public delegate void EnablePanelCallback( bool _bet, bool _auto, bool _spin );

    /// <summary>
    /// Play modes; StartFreeGame, StartBonusGame and StartJackpotGame push the current mode before
    /// switching.
    /// </summary>
    public enum GAME_STATE
    {
        ST_GAME_BASE = 0,
        ST_GAME_FREE = 1,
        ST_GAME_BONUS = 2,
        ST_GAME_JACKPOT = 3,
    }

	private bool IsBabySpin()
	{
		// Example: minimum betting value 100, bet 100, credit 90 and a level within
		// maxLvForBabySpin make a baby spin, which OnSpin does not charge.
		if(slotMachine.minimumBettingValue >= slotMachine.totalBet)
		{
			if(creditCoin < slotMachine.totalBet && SingletonPattern.Singleton<AccountManager>.Instance.level <= slotMachine.maxLvForBabySpin)
			{
				return true;
			}
		}
		return false;
	}

	private void NeedMoreCreditAtStart()
	{
		PopupManager.Instance.PopupShow ("Pop_CashShop", false, null, 0.6f);
		AutoSpin(0);
	}

	private void NeedMoreCreditAtEnd()
	{
		List<object> args = new List<object>();
		args.Add( creditCoin );
		args.Add( slotMachine.totalBet );
		args.Add( slotMachine.minimumBettingValue );
		args.Add( slotMachine.maxLvForBabySpin );
		// The popup gets credit, bet, minimum betting value, baby-spin level limit and the
		// lower-bet action, in that order.
		args.Add( new Action(OnSelectLowerBet) );

        PopupManager.Instance.PopupShow("Pop_CashShopContinue", false, args, 0.6f);
        AutoSpin(0);
	}

	private void OnSelectLowerBet()
	{
		// Goes through MaxBet, which passes the current creditCoin to slotMachine.MaxBet.
		MaxBet();
	}

	protected virtual int GetCurrentReelSymbol(int row, int col)
	{
		// A transformed symbol overrides the server's symbol at that position.
		if(transformedSymbols[col][row] != null)
		{
			return transformedSymbols[col][row].type;
		}
		return slotMachine.ReelSymbol(row, col);
	}
	public virtual void WillShowReelSymbol(int _reelId ,NewSymbol _symbol, float _duration)
	{
		
	}

    /// <summary>
    /// A manual stop: a stop during SYNC is reserved; otherwise every reel stops at once without
    /// fever, and only the first call per spin acts.
    /// </summary>
    public void StopSpin()
    {
        if (reelState.State == ReelState.STATE.SYNC)
        {
            stopReserved = true;
            return;
        }

        stopReserved = false;

        if (spinStopLocked) return;
        spinStopLocked = true;

        if (reelState.State != ReelState.STATE.SPIN &&
            reelState.State != ReelState.STATE.STOP) return;

        reelState.SetState(ReelState.STATE.STOP);
        UpdateButtonStatus();

        foreach (Coroutine routine in stoppableCoroutine)
        {
            if (routine != null) StopCoroutine(routine);
        }
        stoppableCoroutine.Clear();

        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            reelLines[i].Stop(false, CheckSpinEnd);
        }
    }
	/// <summary>
	/// Asks first only when totalBet equals the account's last betting coin and burning time, a
	/// jackpot round or burning gauge would be lost; it returns true when a dialog was shown, and
	/// targetFunc runs only on OK.
	/// </summary>
	bool ChangeBetWithAlert( Action targetFunc )
	{
		if( slotMachine.totalBet == SingletonPattern.Singleton<AccountManager>.Instance.lastBettingCoin )
		{
			string alertMessage = null;
			if( isBurningTime )
			{
				alertMessage = "Burning Time will over as you change the betting amount. Are you sure to continue?";
			}
			else if( gameState == GAME_STATE.ST_GAME_JACKPOT )
			{
				alertMessage = "Jackpot Chance will over as you change the betting amount. Are you sure to continue?";
			}
			else if( slotMachine.BurningTime != null && slotMachine.BurningTime.gauge > 0 )
			{
				alertMessage = "Burning Gauge will initialize as you change the betting amount. Are you sure to continue?";
			}
			else
			{
				targetFunc();
				return false;
			}
			PopupManager.Instance.PopupMessageDialog(
					alertMessage, "OK", targetFunc, "Cancel", null );
			return true;
		}
		else
		{
			targetFunc();
			return false;
		}
	}

    public void PlusBet()
    {
	ChangeBetWithAlert(
			delegate() {
				slotMachine.PlusBet();
				UpdateBetLabels();
				// The burning effect shows when the new bet equals the account's last betting coin
				// and hides otherwise.
				if( slotMachine.totalBet == SingletonPattern.Singleton<AccountManager>.Instance.lastBettingCoin )
				{
					ShowBurningEffect();
				}
				else
				{
					HideBurningEffect();
				}
				 }

			);
    }
    
    public void MinusBet()
    {
	ChangeBetWithAlert(
			delegate() {
				slotMachine.MinusBet();
				UpdateBetLabels();
				if( slotMachine.totalBet == SingletonPattern.Singleton<AccountManager>.Instance.lastBettingCoin )
				{
					ShowBurningEffect();
				}
				else
				{
					HideBurningEffect();
				}
				 }

			);
    }
    
    public void MaxBet()
    {
        // Returns when the bet is already the largest the credit allows.
        if (slotMachine.CheckMaxBetCoin(creditCoin) == slotMachine.totalBet)
            return;
	ChangeBetWithAlert(
			delegate() {
				slotMachine.MaxBet(creditCoin);
				UpdateBetLabels();
				if( slotMachine.totalBet == SingletonPattern.Singleton<AccountManager>.Instance.lastBettingCoin )
				{
					ShowBurningEffect();
				}
				else
				{
					HideBurningEffect();
				}
				 }
			);
    }
    
    public void PlusLine()
    {
        // Line changes skip the bet alert and only refresh the labels.
        slotMachine.PlusLine();
        UpdateBetLabels();
    }
    
    public void MinusLine()
    {
        slotMachine.MinusLine();
        UpdateBetLabels();
    }
    
    public void MaxLine()
    {
        slotMachine.MaxLine();
        UpdateBetLabels();
    }
    
    public void AutoSpin(int _spinCount)
    {
        // A positive count starts auto-spin and, when the state is IDLE, skips the effects so the
        // first spin can start; zero or less stops it.
        if (_spinCount > 0)
        {
			slotMachine.startAutoSpin( _spinCount );
			if (reelState.State == ReelState.STATE.IDLE)
                SkipHitEffect();
        }
        else
        {
			slotMachine.stopAutoSpin();
        }
        AutoSpinCount = _spinCount;
    }

    public void TogglePayTable()
    {
        if (payTable != null)
        {
            PayTablePopup popup = payTable.GetComponent<PayTablePopup>();
            // The pay table is given the machine once, before its first showing.
            if ( popup && !popup.IsInitialized() )
            {
                popup.Initialize( slotMachine );
            }
            payTable.SetActive( true );
        }
    }    
	public void StartSpinCallFromDebugWindow( Dictionary<string, object> param, int[] _slotPopIndex )
	{
        if (!slotMachine.isIdle) return;
        // Follows the normal spin order: debit and win reset, then the reel start, then the
        // request with the current bet and lines added to param.
        OnSpin();
        lastGameType = GAME_TYPE.BaseGame;
        SpinStartCall();
        param["bettingCost"] = slotMachine.bet;
        param["bettingLine"] = slotMachine.lines;
		SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_REEL_SPIN, param, SpinCallbackFromDebugWindow, 2);
	}
	private void SpinCallbackFromDebugWindow( JsonData data )
	{
		int code = (int)data["code"];
		// A success code is parsed and handled as a normal spin result; any other code goes to
		// OnSpinFail.
		if (code == WWWResult.SUCCESS)
		{
			JsonData result = data["data"];
			ParseSpinResult( result.ToJson() );
			OnSpinSuccess();
		}
		else
		{
			OnSpinFail();
		}
	}
	public long TotalBet()
	{
		return slotMachine.totalBet;
	}
    public delegate void UpdateNumberCallback(long _value);
    public delegate void UpdateSpinCountCallback(int _left, int _add);
    public delegate void UpdateBoolCallback(bool _value);
    public delegate void UpdateJackpotGameCallback(bool _enable);
    public delegate void UpdateStringCallback(string _value);

    /// <summary>
    /// Called from outside while a popup counts; Update and the result waits follow this flag.
    /// </summary>
    public void SetIsResultPopup(bool _active)
    {
        isShowResultPopup = _active;
    }

    public void SetCurrentPopupCoin(long _coin)
    {
        resultPoupCurrentCoin = _coin;
    }

    public void SetWindowWinCoin(long _coin)
    {
        if (updateWinCoinsCallback != null)
        {
            updateWinCoinsCallback(_coin);
        }
    }

    /// <summary>
    /// Made on first use under effectPanel and used as the parent of the free-spin and jackpot
    /// texts.
    /// </summary>
    GameObject EffectTextParent;

	
    /// <summary>
    /// After 0.2 s, creates the banner if needed, shows it, and allows skipping again.
    /// </summary>
    protected IEnumerator ShowNormalWinEffect()
    {

		yield return new WaitForSeconds(0.2f);
		if (normalwin == null)
        {
            GameObject normalwinpref = UserResourceLoad.PrefabLoad(string.Empty, "NormalWin");
            normalwin = GameObject.Instantiate(normalwinpref);
		}
		SetNorMalWinActive(true);
        skipPossible = true;
    }

    protected IEnumerator EndNormalWinEffect()
    {
        yield return new WaitForSeconds(1);
        SetNorMalWinActive(false);
    }

    void SetNorMalWinActive(bool _isActive)
    {
        if (normalwin)
        {
            normalwin.SetActive(_isActive);
        }
    }

    public void ApplyScreenLockSetting()
    {
        // Auto-spin keeps the screen awake unless the account's auto-spin lock option is on.
        if (SingletonPattern.Singleton<AccountManager>.Instance.IslockAutoSpinOn != true && AutoSpinCount > 0)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep; //sleep 방지 활성화. 잠금 불가.
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting; // 슬립 방지 안함. 잠금 가능.
        }
    }
}
