/*
 * Drives the slot machine's bottom control bar: bet buttons, spin/stop, auto-spin count selection,
 * free-spin and special/jackpot counters, and total-bet and win amounts. Awake resolves child
 * widgets by path and collects the panel's buttons. Start, or the controller setter, then binds to
 * a GameScene by assigning its update callbacks and subscribing to its two events. From then on
 * the scene pushes state in through those callbacks, and click handlers forward input back to the
 * scene. The isFreeGame and autoSpinCount fields, set by those callbacks, decide what the spin and
 * stop buttons do.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using Table;
using UnityEngine.Events;
using LitJson;
using DG.Tweening;

// 슬롯 머니창

/// <summary>
/// 슬롯 컨트롤 UI, 베팅 설정, 잭팟 설정 
/// </summary>
public class SlotControlPanel : UiResolutionSizeCheck
{

    public GameObject controller
    {
        // Unsubscribes from the previously bound scene before switching, so the panel never holds
        // two subscriptions; if value has no GameScene, gameScene becomes null and
        // SetupButtonHandler binds nothing.
        set
        {
            if (gameScene)
            {
                gameScene.WinCoinMoveStartListener -= CoinMovePathEffectStart;
                gameScene.BabySpinEnableListener -= SetBabySpinEnable;
            }
            gameScene = value.GetComponent<GameScene>();
            SetupButtonHandler();
        }
    }

    Text totalBetCoinsText;
    Text winCoinsText;

    Button autoButton;
    Button autoButton2;
    GameObject autoSpinIcon;
    GameObject spinCountText;
    GameObject spinCountPanel;
    Button spinButton;
    [SerializeField]
    private Image spinButtonImage;
    [SerializeField]
    private Sprite spinTexture;
    [SerializeField]
    private Sprite spinOverTexture;
    [SerializeField]
    private Sprite spinDownTexture;
    [SerializeField]
    private Sprite stopTexture;
    [SerializeField]
    private Sprite stopOverTexture;
    [SerializeField]
    private Sprite stopDownTexture;
    Button stopAutoButton;
    Button payTableButton;

    GameObject messagePanel;
    Text messageText;

    [SerializeField]
    WinCoinPath CoinMovePath;
    [SerializeField]
    RectTransform BottomUiTr;
    [SerializeField]
    float MobileSlotBottomUI_YOffset;
    [SerializeField]
    protected float WebSlotBottimUI_YOffset;
    [SerializeField]
    float ResolutionWorkRate = 1.28f;
    [SerializeField]
    private UiBabySpinIcon BabySpin;

    [SerializeField]
    private RectTransform SlotEdgeGlowBottom;

    List<Button> buttons;

    GameScene gameScene;

    [SerializeField]
    GameObject FreeGameEffect;

    [SerializeField]
    GameObject FreeGamePanel;

    [SerializeField]
    GameObject JackpotGamePanel;

    [SerializeField]
    Text FreeGameCountText;

    [SerializeField]
    Text JackpotGameCountText;

    long jackpotGameTotal;

    bool isFreeGame;

    /// <summary>
    /// Last auto-spin count pushed by the scene; OnSpinButtonClicked reads it to decide between
    /// stopping auto-spin and spinning.
    /// </summary>
    private long autoSpinCount;


    // Use this for initialization
    void Awake()
    {
        // Each lookup is by fixed hierarchy path, so renaming or moving a child breaks these lines
        // when the component is fetched.
        totalBetCoinsText = transform.FindChild("TotalBetCoinsPanel/TotalBetCoinsText").GetComponent<Text>();
        winCoinsText = transform.FindChild("WinCoinsPanel/WinCoinsText").GetComponent<Text>();

        autoButton = transform.FindChild("AutoSpinButton").GetComponent<Button>();
        autoButton2 = transform.FindChild("AutoSpineButton2").GetComponent<Button>();
        autoSpinIcon = transform.FindChild("AutoSpinButton/AutoSpinIcon").gameObject;
        spinCountText = transform.FindChild("AutoSpinButton/SpinCountText").gameObject;
        spinCountText.SetActive(false);

        spinCountPanel = transform.FindChild("SpinCountPanel").gameObject;
        spinCountPanel.SetActive(false);

        spinButton = transform.FindChild("SpinButton").GetComponent<Button>();
        spinButtonImage.sprite = spinTexture;

        stopAutoButton = transform.FindChild("StopAutoButton").GetComponent<Button>();
        stopAutoButton.gameObject.SetActive(false);

        payTableButton = transform.FindChild("PayTableButton").GetComponent<Button>();

        //buttons insert
        buttons = new List<Button>(GetComponentsInChildren<Button>(true));

        //remove sub buttons
        Button[] subButtons = spinCountPanel.GetComponentsInChildren<Button>(true);
        // The auto-spin count choices are removed so ActivatePanel and SetButtonEnables never
        // change them; that popup is managed only by its own open/close logic.
        for (int i = 0; i < subButtons.Length; i++)
        {
            buttons.Remove(subButtons[i]);
        }
    }

    void Start()
    {
        // X is forced to 0, and the mobile offset is added to the current Y.
        transform.localPosition = new Vector2(0, transform.localPosition.y + MobileSlotBottomUI_YOffset);

        Resolution_Rate = Resolution_Change_Tr_Size(ResolutionWorkRate, BottomUiTr);

        SetBabySpinPosition(MobileSlotBottomUI_YOffset);

        if (gameScene)
        {
            gameScene.WinCoinMoveStartListener -= CoinMovePathEffectStart;
            gameScene.BabySpinEnableListener -= SetBabySpinEnable;
        }
        // Rebinds to the current scene even if the controller setter ran earlier, again dropping
        // the old subscriptions first.
        gameScene = GameScene.CurrentGameScene;

        SetupButtonHandler();
    }


    void SetupButtonHandler()
    {
        if (gameScene)
        {
            // Callbacks are plain assignments, so the most recently bound panel replaces any
            // earlier handler; the two events use += and are paired with the -= in the setter,
            // Start and OnDestroy.
            gameScene.activatePanelCallback = ActivatePanel;
            gameScene.enablePanelCallback = EnablePanel;
            gameScene.updateOwnCoinsCallback = UpdateOwnCoins;
            gameScene.updateBetLinesCallback = UpdateBetLines;
            gameScene.updateBetCoinsCallback = UpdateBetCoins;
            gameScene.updateTotalBetCoinsCallback = UpdateTotalBetCoins;
            gameScene.updateWinCoinsCallback = UpdateWinCoins;
            gameScene.updateFreeGameCallback = UpdateFreeGameCount;
            gameScene.updateSpecialGameCallback = UpdateSpecialGameCount;
            gameScene.updateJackpotGameCallBack = UpdateJackPotPanel;
            gameScene.updateAutoSpinButtonCallback = UpdateAutoSpinButton;
            gameScene.updateSpinButtonCallback = UpdateSpinButton;
            gameScene.updateMessageTextCallback = UpdateMessageText;
            gameScene.WinCoinMoveStartListener += CoinMovePathEffectStart;
            gameScene.BabySpinEnableListener += SetBabySpinEnable;
        }
    }

    private void OnDestroy()
    {
        if(gameScene)
        {
            gameScene.WinCoinMoveStartListener -= CoinMovePathEffectStart;
            gameScene.BabySpinEnableListener -= SetBabySpinEnable;
        }
    }

    public void SetBabySpinPosition(float _offset)
    {
        BabySpin.SetPosition(_offset);
    }

    public void SetBabySpinEnable(bool enable)
    {
        if (enable) { BabySpin.ShowBabySpin(); }
        else { BabySpin.HideBabySpin(); }
    }




    // 당첨코인 표시First 이펙트
    public void CoinMovePathEffectStart(long _winCoinJumpCount)
    {
    }

    // 패널 활성화/비활성화
    void ActivatePanel(bool _active)
    {
        for (int i = (buttons.Count - 1); i >= 0; i--)
        {
            // These two buttons are shown or hidden rather than greyed out; the pay-table button
            // is left untouched so it stays usable in every state.
            if (buttons[i] == stopAutoButton || buttons[i] == autoButton2)
            {
                buttons[i].gameObject.SetActive(_active);
            }
            else
            {
                if (buttons[i] != payTableButton)
                {
                    buttons[i].interactable = _active;
                }
            }
        }
    }

    // 패널 활성화/비활성화
    void EnablePanel(bool _bet, bool _auto, bool _spin)
    {
        // spinButton is also in the buttons list, so this first sets it to _bet; the assignment
        // below must come after to leave it at _spin.
        SetButtonEnables(_bet);

        autoButton.interactable = _auto;
        autoButton2.interactable = _auto;
        spinButton.interactable = _spin;

        // 고정 될 수 있도록
        if (spinCountPanel.activeSelf)
        {
            spinCountPanel.SetActive(false);
        }
    }

    void UpdateOwnCoins(long _ownCoins)
    {
        //기존 가지고 있는 코인
    }

    void UpdateBetLines(long _betLines)
    {
        //라인
    }

    void UpdateBetCoins(long _betCoins)
    {
        //베팅.
    }

    void UpdateTotalBetCoins(long _totalBetCoins)
    {
        if (totalBetCoinsText)
        {
            totalBetCoinsText.text = DisplayTextUtil.InsertComma(_totalBetCoins.ToString(), 0);
        }
    }

    void UpdateWinCoins(long _winCoins)
    {
        if (winCoinsText)
        {
            winCoinsText.text = DisplayTextUtil.InsertComma(_winCoins.ToString(), 0);
        }
    }

    void UpdateFreeGameCount(int _spinCount, int _totalCount)
    {
        // A negative spin count means no free game; 0 or more means one is running.
        isFreeGame = _spinCount >= 0;

        if (!isFreeGame)
        {
            FreeGameEffect.SetActive(false);
            FreeGamePanel.SetActive(false);
        }
        else
        {
            FreeGameEffect.SetActive(true);
            FreeGamePanel.SetActive(true);

            if (FreeGameCountText)
            {
                // Shows spins used out of the total: with _totalCount 10 and _spinCount 7 the text
                // reads 3 of 10.
                FreeGameCountText.text = "Free Spins " + @"<color=#A50700FF><size=38>" + (_totalCount - _spinCount) + @"</size></color> of " + _totalCount;
            }

            // Stop-auto is hidden during free spins, matching UpdateAutoSpinButton, which only
            // shows it outside a free game.
            if (stopAutoButton.gameObject.activeSelf)
            {
                stopAutoButton.gameObject.SetActive(false);
            }
        }
    }

    void UpdateSpecialGameCount(long _spinCount)
    {
        if (_spinCount < 0)
        {
            jackpotGameTotal = 0;

            JackpotGamePanel.SetActive(false);
        }
        else
        {
            // The total is taken from the first non-negative count after a reset: a first value of
            // 8 gives 0 of 8, and a later 5 gives 3 of 8. A first value of 0 leaves the total at
            // 0, so the next count becomes the total.
            if (jackpotGameTotal == 0)
            {
                jackpotGameTotal = _spinCount;
            }

            JackpotGamePanel.SetActive(true);

            if (JackpotGameCountText)
            {
                JackpotGameCountText.text = "Special Spins " + @"<color=#FFEA00FF><size=38>" + (jackpotGameTotal - _spinCount) + @"</size></color> of " + jackpotGameTotal;
            }
        }
    }

    void UpdateJackPotPanel(bool _enable)
    {
        // Uses the same panel and text as the special-spin counter and replaces its count with a
        // fixed label.
        JackpotGamePanel.SetActive(_enable);

        if (JackpotGameCountText)
        {
            JackpotGameCountText.text = "Jackpot Game";
        }
    }

    void UpdateAutoSpinButton(long _spinCount)
    {
        autoSpinCount = _spinCount;

        // 프리게임 아니고..
        stopAutoButton.gameObject.SetActive(!isFreeGame && _spinCount > 0);

        // 텍스트 종료 모드 컬러링
        if (spinCountText)
        {
            // With a negative count, the counter text, the auto icon and the second auto button
            // are all hidden at once.
            spinCountText.SetActive(_spinCount > 0);
            spinCountText.GetComponent<Text>().text = (_spinCount).ToString();
        }

        if (autoSpinIcon)
        {
            //오토 아이콘.
            autoSpinIcon.SetActive(_spinCount == 0);
        }

        if (autoButton2)
        {
            autoButton2.transform.gameObject.SetActive(_spinCount == 0);
        }
    }

    void UpdateSpinButton(bool _spin)
    {
        // A fresh SpriteState is built on each call, so every state sprite is set from the chosen
        // spin or stop sprite set; the disabled look reuses the normal sprite.
        SpriteState _spinButtonSpriteState = new SpriteState();

        if (_spin)
        {
            //스핀
            spinButtonImage.sprite = spinTexture;

            _spinButtonSpriteState.disabledSprite = spinTexture;
            _spinButtonSpriteState.highlightedSprite = spinOverTexture;
            _spinButtonSpriteState.pressedSprite = spinDownTexture;

            spinButton.spriteState = _spinButtonSpriteState;
        }
        else
        {
            //스탑
            spinButtonImage.sprite = stopTexture;

            _spinButtonSpriteState.disabledSprite = stopTexture;
            _spinButtonSpriteState.highlightedSprite = stopOverTexture;
            _spinButtonSpriteState.pressedSprite = stopDownTexture;

            spinButton.spriteState = _spinButtonSpriteState;

        }
    }


    void UpdateMessageText(string _message)
    {
        if (messagePanel)
        {
            messagePanel.SetActive(!string.IsNullOrEmpty(_message));
        }

        if (messageText)
        {
            messageText.text = _message;
        }
    }

    public void OnPayTableButtonClicked()
    {
        if (gameScene)
        {
            gameScene.TogglePayTable();
        }
    }

    public void OnMinusBetCoinsButtonClicked()
    {
        SoundHelper.PlayEffect(SoundHelper.FX_ID.BET_MINUS, false, 1f);
        if (gameScene)
        {
            gameScene.MinusBet();
        }
    }

    public void OnPlusBetCoinsButtonClicked()
    {
        SoundHelper.PlayEffect(SoundHelper.FX_ID.BET_PLUS, false, 1f);
        if (gameScene)
        {
            gameScene.PlusBet();
        }
    }

    public void OnMaxBetCoinsButtonClicked()
    {
        SoundHelper.PlayEffect(SoundHelper.FX_ID.BET_MAX, false, 1f);
        if (gameScene)
        {
            gameScene.MaxBet();
        }
    }

    public void OnAutoSpinButtonClicked()
    {
        if (spinCountPanel)
        {
            // DOKill stops any running scale tween, so a quick close and reopen starts cleanly
            // from the 0.2 Y scale.
            spinCountPanel.SetActive(!spinCountPanel.activeSelf);
            spinCountPanel.transform.DOKill();
            if (spinCountPanel.activeSelf)
            {
                //보여줄때.
                spinCountPanel.transform.localScale = new Vector2(1f, 0.2f);
                // Grows from 20% to full height over 0.55 seconds, eased by the cuv curve.
                spinCountPanel.transform.DOScaleY(1f, 0.55f).SetEase(cuv);
            }

            if (autoButton2)
            {
                // The second auto button is hidden while the count popup is open and reappears
                // when it closes.
                autoButton2.transform.gameObject.SetActive(!spinCountPanel.activeSelf);
            }
        }
    }

    public void OnSpinCountButtonClicked(int _spinCount)
    {
        if (spinCountPanel)
        {
            spinCountPanel.SetActive(false);
        }

        if (gameScene)
        {
            // The chosen count goes to the scene, which is expected to push it back through
            // UpdateAutoSpinButton.
            gameScene.AutoSpin(_spinCount);
        }
    }
    [SerializeField]
    AnimationCurve cuv;
    /// <summary>
    /// 스핀 버튼 클릭됨
    /// </summary>
    public void OnSpinButtonClicked()
    {
        // During auto-spin outside a free game, pressing spin sends a count of 0 to the scene
        // instead of a normal spin.
        if (!isFreeGame && autoSpinCount > 0)
        {
            if (gameScene)
            {
                gameScene.AutoSpin(0);
            }
        }
        else
        {
            if (gameScene)
            {
                gameScene.OnSpinButton();
            }
        }
    }

    public void OnSecondAutoButtonClicked()
    {
        if (gameScene)
        {
            OnAutoSpinButtonClicked();
        }
    }

    void SetButtonEnables(bool enable)
    {
        for (int i = (buttons.Count - 1); i >= 0; i--)
        {
            // Auto, second auto, stop-auto and pay-table are excluded; EnablePanel sets the auto
            // buttons separately, and the other two keep their own state.
            if (buttons[i] != payTableButton && buttons[i] != stopAutoButton && buttons[i] != autoButton && buttons[i] != autoButton2)
            {
                buttons[i].interactable = enable;
            }
        }
    }
}
