/*
 * Runs a slot scene's themed free-game flow. When a spin's reward carries choices, they fill
 * choiceList and choiceFreeGameName. OnFreeGameChoice then pauses the reels and shows the choice
 * panel until one of three button handlers posts the picked id. ChoiceCallBack applies the
 * server's reel and rule types, saves each visible symbol type into prevReelSymbol and sets it to
 * dummyNum. During free spins PreOverallHitEffect turns each server symbol transform into an
 * overlay copy under crossSymbolPanel and lights one pumpkin per new copy, with crossCount
 * tracking how many are lit. OnEndFreeGame pays out, then ResetFreeGame clears overlays and
 * pumpkins and ResetSymbol restores the saved symbol types.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Collections;
using DG.Tweening;
using SlotMachineInfo.Symbol;
using SingletonPattern;


public class MonsterPicnic : GameScene
{

    /// <summary>
    /// Symbol type written over every visible tile when a free game starts; ShowSymbolEffectOnSlot
    /// skips it, together with crossNum and crossResultNum.
    /// </summary>
    private const int dummyNum = 12;
    private const int crossNum = 10;
    private const int crossResultNum = 11;

    #region Inspector

    [SerializeField]
    private GameObject FreeGameChoiceSelectObj;
    [SerializeField]
    private SpriteRenderer[] choiceButtonImage;

    [SerializeField]
    private SpriteRenderer slotSkin;
    [SerializeField]
    private Sprite normalBG;
    [SerializeField]
    private Sprite bonusBG;

    [SerializeField]
    private GameObject pumpkinGroup;
    /// <summary>
    /// Last child of pumpkinGroup, picked by InitObject; PumpkinEffect lights it once the count of
    /// lit pumpkins passes the small pumpkin slots.
    /// </summary>
    private SpriteRenderer bigPumppkin;
    /// <summary>
    /// InitObject fills these slots from every child of pumpkinGroup but the last, and
    /// ResetFreeGame sets all 14, so pumpkinGroup needs 15 children for every slot to be filled.
    /// </summary>
    private SpriteRenderer[] smallPumpkin = new SpriteRenderer[14];
    /// <summary>
    /// Index 0 is the unlit sprite set by ResetFreeGame, index 1 the lit sprite set by
    /// PumpkinEffect; bigPumpkinImage uses the same order.
    /// </summary>
    [SerializeField]
    private Sprite[] smallPumpkinImage;
    [SerializeField]
    private Sprite[] bigPumpkinImage;
    [SerializeField]
    private GameObject jackpotPumpkinImage;

    private MeshRenderer jackpotTextMeshRender;
    [SerializeField]
    private SpriteRenderer jackpotImageText;
    /// <summary>
    /// Indexed by SetBGState: 0 for the normal background, 1 for the bonus one; jackpotFontMaterial
    /// follows the same order.
    /// </summary>
    [SerializeField]
    private Sprite[] jackpotImage;
    [SerializeField]
    private Material[] jackpotFontMaterial;

    #endregion

    /// <summary>
    /// Parent of every overlay symbol MakeCrossSymbol creates; CrossHitAnimaton walks its children.
    /// </summary>
    private GameObject crossSymbolPanel = null;
    #region Free Game

    /// <summary>
    /// Maps reward choice type to value for the current spin; filled by
    /// AddHitScatterInfoFromResultReward and cleared in SpinStartCall, and a repeated type within
    /// one spin makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, object> choiceList = new Dictionary<string, object>();
    /// <summary>
    /// Choice types in reward order; the three button handlers read indexes 0, 1 and 2, so each
    /// button maps to the choice at its position.
    /// </summary>
    private List<string> choiceFreeGameName = new List<string>();
    /// <summary>
    /// Set by any choice button and read through FreeGameSelectCompleted, which ends the wait loop
    /// in OnFreeGameChoice and refuses further clicks; InitSlot and GlobalShadeInDark set it back
    /// to false.
    /// </summary>
    private bool isFreeGameSelect = false;

    /// <summary>
    /// Number of overlay symbols made in the current free game; it is also the index of the next
    /// pumpkin to light, and is zeroed when a free game starts or resets.
    /// </summary>
    private int crossCount = 0;
    /// <summary>
    /// Symbol type each visible tile had before ChoiceCallBack set it to dummyNum, one row per reel
    /// sized by totalLine; ResetSymbol writes these back.
    /// </summary>
    private int[][] prevReelSymbol;

    [SerializeField]
    private GameObject corssTransformEffect;

    [SerializeField]
    private AudioClip pumpkinSound;
    [SerializeField]
    private AudioClip bonusGameSelectSound;
    [SerializeField]
    private AudioClip choiceSound;

    #endregion

    #region Public interface...
    public bool FreeGameSelectCompleted
    {
        get { return isFreeGameSelect; }
    }
    #endregion

    #region Slot Initialize...
    /// <summary>
    /// InitObject must run before ResetFreeGame, since ResetFreeGame and its SetBGState call use
    /// the pumpkin renderers and jackpotTextMeshRender that InitObject sets up.
    /// </summary>
    protected override void InitSlot()
    {
        base.InitSlot();
        InitObject();
        FreeGameChoiceSelectObj.SetActive(false);
        isFreeGameSelect = false;
        ResetFreeGame();
    }

    private void InitObject()
    {
        // Parented with world position kept, so overlay copies stay at the world positions of the
        // tiles they cover.
        crossSymbolPanel = new GameObject("CrossSymbols");
        crossSymbolPanel.transform.SetParent(effectPanel.transform, true);
        prevReelSymbol = new int[slotMachine.totalReel][];
        for (var i = 0; i < slotMachine.totalReel; i++)
        {
            prevReelSymbol[i] = new int[slotMachine.totalLine[i]];
        }

        // Children are split by position: the last becomes bigPumppkin and every earlier one fills
        // smallPumpkin at its own index. Example: with 15 children, 0 to 13 become small pumpkins
        // and 14 is the big one.
        for (var i = 0; i < pumpkinGroup.transform.childCount; i++)
        {
            var image = pumpkinGroup.transform.GetChild(i).GetComponent<SpriteRenderer>();
            if (i == pumpkinGroup.transform.childCount - 1)
            {
                bigPumppkin = image;
            }
            else
            {
                smallPumpkin[i] = image;
            }
        }

        // This renderer of the jackpot number text gets the font material that SetBGState picks.
        jackpotTextMeshRender = jackpotNumberTextManager.transform.GetChild(0).GetComponent<MeshRenderer>();
    }

    #endregion
    /// <summary>
    /// Choices from the previous spin are dropped so only the current spin's reward fills them.
    /// </summary>
    protected override void SpinStartCall()
    {
        base.SpinStartCall();
        choiceList?.Clear();
        choiceFreeGameName?.Clear();
    }

    /// <summary>
    /// Only reward entries with a choice array contribute; each choice is stored by type in
    /// choiceList and appended to choiceFreeGameName, whose order decides which button sends which
    /// id.
    /// </summary>
    protected override void AddHitScatterInfoFromResultReward(List<Dictionary<string, object>> _hitInfo, SpinResult _result)
    {
        if (_result.result.reward != null)
        {
            foreach (SpinResult_Reward_TypeAndValue _reward in _result.result.reward)
            {
                if (_reward.choice != null)
                {
                    foreach (SpinResult_Reward_Choice_TypeAndVaule _choice in _reward.choice)
                    {
                        choiceList.Add(_choice.type, _choice.value);
                        choiceFreeGameName.Add(_choice.type);
                    }
                }
            }
        }
    }

    #region FreeGame

    protected override void StartFreeGameChoice()
    {
        StartCoroutine(OnFreeGameChoice());
    }

    /// <summary>
    /// Acts only in the choice state: pauses the reels, shows the cover, fades it off while
    /// swapping the music, shows the choice panel, disables the panel and exit controls, then polls
    /// every 0.1 seconds until a button sets isFreeGameSelect. The request callback, not this
    /// coroutine, starts the free game.
    /// </summary>
    private IEnumerator OnFreeGameChoice()
    {
        if (slotMachine.isFreeGameChoiceState)
        {
            reelState.SetState(ReelState.STATE.PAUSE);

            if (FreegameCover == null)
            {
                // Loaded and instantiated only on first use; later calls reuse the Animator kept
                // in FreegameCover.
                GameObject fCover = UserResourceLoad.PrefabLoad(string.Empty, "Freegame_cover");
                FreegameCover = (Instantiate(fCover) as GameObject).GetComponent<Animator>();
            }

            FreegameCover.gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);

            FreegameCover.Play("coverOff", -1, 0f);
            SoundManager.Instance.StopMusic(0.1f);

            if (bonusGameSelectSound != null)
                SoundManager.Instance.PlayMusic(bonusGameSelectSound);

            yield return new WaitForSeconds(0.05f);

            FreeGameChoiceSelectObj.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            // The cover is hidden half a second after the choice panel was activated.
            FreegameCover.gameObject.SetActive(false);

            UpdateButtonStatus();
            enablePanelCallback(false, false, false);
            topUI.exitEnable = false;

            // There is no timeout: the reels stay paused until a button handler runs.
            while (!isFreeGameSelect)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        yield return null;
    }

    /// <summary>
    /// With _isGray true every button is dimmed and only _buttonIdx is set back to white to mark
    /// the pick; with false all are whitened and _buttonIdx is ignored.
    /// </summary>
    private void buttonChangeColor(bool _isGray, int _buttonIdx = 0)
    {
        if (_isGray == true)
        {
            foreach (var item in choiceButtonImage)
            {
                item.color = new Color(0.28f, 0.31f, 0.33f);
            }

            choiceButtonImage[_buttonIdx].color = new Color(255 / 255f, 255 / 255f, 255 / 255f);
        }
        else
        {
            foreach (var item in choiceButtonImage)
            {
                item.color = new Color(255 / 255f, 255 / 255f, 255 / 255f);
            }
        }
    }

    /// <summary>
    /// Plays the choice sound, then after one second starts the panel's FreeChoiceFadeOut
    /// animation; the panel is deactivated later in GlobalShadeInDark.
    /// </summary>
    IEnumerator FreeGameChoiceBGSelect()
    {
        if (choiceSound != null)
            SoundManager.Instance.PlayClip(choiceSound, false, 1f);

        yield return new WaitForSeconds(1f);

        FreeGameChoiceSelectObj.GetComponent<Animator>().Play("FreeChoiceFadeOut");
    }

    /// <summary>
    /// The flag is set before the request, so MonsterPicnicFreeGameChoice refuses a second click at
    /// once; the sent id is choiceFreeGameName[0] and ChoiceCallBack handles the reply.
    /// </summary>
    public void OnFreeChoiceFirstButton()
    {
        isFreeGameSelect = true;
        StartCoroutine(FreeGameChoiceBGSelect());

        Dictionary<string, object> sendParam = AccountManager.Instance.CreateSessionParameter();
        sendParam["freeGameId"] = choiceFreeGameName[0];
        buttonChangeColor(true, 0);

        WWWManager.Instance.RequestPost(WWWManager.URL_FREEGAME_CHOICE, sendParam, ChoiceCallBack, 2);
    }

    /// <summary>
    /// Same as the first button, sending choiceFreeGameName[1] and keeping button 1 lit.
    /// </summary>
    public void OnFreeChoiceSecondButton()
    {
        isFreeGameSelect = true;
        StartCoroutine(FreeGameChoiceBGSelect());

        Dictionary<string, object> sendParam = AccountManager.Instance.CreateSessionParameter();
        sendParam["freeGameId"] = choiceFreeGameName[1];
        buttonChangeColor(true, 1);

        WWWManager.Instance.RequestPost(WWWManager.URL_FREEGAME_CHOICE, sendParam, ChoiceCallBack, 2);
    }

    /// <summary>
    /// Same as the first button, sending choiceFreeGameName[2] and keeping button 2 lit.
    /// </summary>
    public void OnFreeChoiceThirdButton()
    {
        isFreeGameSelect = true;
        StartCoroutine(FreeGameChoiceBGSelect());

        Dictionary<string, object> sendParam = AccountManager.Instance.CreateSessionParameter();
        sendParam["freeGameId"] = choiceFreeGameName[2];
        buttonChangeColor(true, 2);

        WWWManager.Instance.RequestPost(WWWManager.URL_FREEGAME_CHOICE, sendParam, ChoiceCallBack, 2);
    }

    /// <summary>
    /// Acts only on a successful response. Next reel and rule types come from nextGame, and the
    /// free spin count and total both come from the first reward's value. Each visible tile's type
    /// is saved into prevReelSymbol and replaced by dummyNum before the reels go to WAIT and
    /// StartFreeGame runs. On failure nothing here changes.
    /// </summary>
    private void ChoiceCallBack(JsonData data)
    {

        var response = new ResponseUtil(data);

        if (response.IsSuccess)
        {
            MonSterPicnic_FreeGameChoice freeGameData = JsonMapper.ToObject<MonSterPicnic_FreeGameChoice>(data["data"].ToJson());

            slotMachine.nextReelType = freeGameData.nextGame.reelType;
            slotMachine.nextRuleType = freeGameData.nextGame.ruleType;
            slotMachine.freeGame = freeGameData.result.reward[0].value;
            slotMachine.freeGameTotal = freeGameData.result.reward[0].value;
            reelType = slotMachine.nextReelType;
            ruleType = slotMachine.nextRuleType = freeGameData.nextGame.ruleType;
            crossCount = 0;

            for (int i = 0; i < slotMachine.totalReel; i++)
            {
                for (int j = 0; j < slotMachine.totalLine[i]; ++j)
                {
                    var curSymbol = reelLines[i].GetVisibleTile(j).GetComponent<NewSymbol>();
                    prevReelSymbol[i][j] = curSymbol.type;
                    curSymbol.type = dummyNum;
                }
            }

            reelState.SetState(ReelState.STATE.WAIT);

            UpdateButtonStatus();

            StartFreeGame();
        }
    }

    #endregion

    #region Bet Proccessing.
    /// <summary>
    /// Hides the choice panel, clears the pick flag, whitens every button and switches to the bonus
    /// background with the pumpkin row shown.
    /// </summary>
    protected override void GlobalShadeInDark()
    {
        base.GlobalShadeInDark();
        FreeGameChoiceSelectObj.SetActive(false);
        isFreeGameSelect = false;
        buttonChangeColor(false, 0);
        SetBGState(bonusBG, true);
    }
    #endregion
    #region Slot Proccessing...

    /// <summary>
    /// Starts from the base table and also marks a cell when the jackpotGame, freeGame_choice or
    /// freeGame reward expects it, read with the false flag; cells already true stay true.
    /// </summary>
    protected override bool[][] CheckSpecialSymbol()
    {
        var freeGameTable = CheckRewardExpectation("freeGame", false);
        var jackGameTable = CheckRewardExpectation("jackpotGame", false);
        var freeGameChoiceGameTable = CheckRewardExpectation("freeGame_choice", false);
        var specialSymbolTable = CheckSpecialSymbolInternal();

        for (var i = 0; i < slotMachine.totalReel; ++i)
        {
            for (var j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (false == specialSymbolTable[i][j])
                {
                    specialSymbolTable[i][j] = jackGameTable[i][j] || freeGameChoiceGameTable[i][j] || freeGameTable[i][j];
                }
            }
        }

        return specialSymbolTable;
    }

    /// <summary>
    /// A reel is flagged when it holds a cell from any of the three reward tables and at least two
    /// matching symbols of one kind were counted on earlier reels. Counts are updated only after
    /// the reel's own check, so a reel never counts toward itself. Example: scatters on reels 0 and
    /// 1 give scatterCnt 2 when reel 2 is checked, so reel 2 is flagged if it holds such a cell.
    /// </summary>
    protected override bool[] CheckFeverReel()
    {
        int scatterCnt = 0;
        int freeChoiceCnt = 0;
        int bonusCnt = 0;
        var freeGameTable = CheckRewardExpectation("freeGame", true);
        var bonusGameTable = CheckRewardExpectation("bonusGame", true);
        var freeGameChoicesGameTable = CheckRewardExpectation("freeGame_choice", true);
        var result = new bool[slotMachine.totalReel];

        for (var i = 0; i < slotMachine.totalReel; ++i)
        {
            result[i] = false;
            for (var j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (freeGameChoicesGameTable[i][j] == true ||
                    bonusGameTable[i][j] == true ||
                    freeGameTable[i][j] == true)
                {
                    result[i] = scatterCnt >= 2 || bonusCnt >= 2 || freeChoiceCnt >= 2;
                    break;
                }
            }

            // A cell counts only when it lies in a reward table and holds the matching kind:
            // scatters for freeGame_choice and freeGame, bonus symbols for bonusGame.
            for (var j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (freeGameChoicesGameTable[i][j] && Symbol.IsScatterSymbol(GetCurrentReelSymbol(j, i)))
                {
                    freeChoiceCnt++;
                }

                if (freeGameTable[i][j] && Symbol.IsScatterSymbol(GetCurrentReelSymbol(j, i)))
                {
                    scatterCnt++;
                }

                if (bonusGameTable[i][j] && Symbol.IsBonusSymbol(GetCurrentReelSymbol(j, i)))
                {
                    bonusCnt++;
                }

            }
        }

        return result;
    }

    #endregion
    #region Reward ProccessingData...
    /// <summary>
    /// In free games it waits for the reels to settle and makes overlays from the server
    /// transforms. It plays the hit animation on dummy tiles, and on every overlay with the pumpkin
    /// sound if any overlay was new, then returns the reels to IDLE after a second. Outside free
    /// games it removes the overlays and clears the transform list.
    /// </summary>
    protected override IEnumerator PreOverallHitEffect()
    {
        if (gameState == GAME_STATE.ST_GAME_FREE)
        {
            reelState.SetState(ReelState.STATE.WAIT);
            yield return new WaitForSeconds(0.1f); // wait for reel animation after successful reel-stop

            bool isCreateCrossSymbol = CreateCrossSymbol();
            yield return new WaitForSeconds(0.1f); // wait for reel animation after successful reel-stop


            DummyAnimation();


            if (isCreateCrossSymbol == true)
            {
                CrossHitAnimaton();
                if (pumpkinSound != null)
                    SoundManager.Instance.PlayClip(pumpkinSound, false, 1f);
            }

            yield return new WaitForSeconds(1f);

            reelState.SetState(ReelState.STATE.IDLE);
        }
        else
        {
            DestroyCrossSymbol();
            slotMachine.symbolTransform.Clear();

            yield return new WaitForSeconds(0.25f);
        }
    }
    #endregion
    #region Custom Function

    /// <summary>
    /// Makes an overlay for each transform entry whose cell has none yet, so a cell converted in an
    /// earlier free spin is not counted twice. crossCount rises once per new overlay, and
    /// PumpkinEffect lights the pumpkins between the old and new count. Example: crossCount 3 and
    /// two new cells give PumpkinEffect(3, 5).
    /// </summary>
    private bool CreateCrossSymbol()
    {
        bool isCreateCrossSymbol = false;
        var prevCount = crossCount;

        for (var i = 0; i < slotMachine.symbolTransform.transforms.Count; ++i)
        {
            var y = slotMachine.symbolTransform.transforms[i]["y"];
            var x = slotMachine.symbolTransform.transforms[i]["x"];
            var symbol = slotMachine.symbolTransform.transforms[i]["symbol"];

            // transformedSymbols is indexed reel first, row second, matching x then y from the
            // transform entry.
            if (transformedSymbols[x][y] == null)
            {
                MakeCrossSymbol(y, x, reelLines[x].GetVisibleTile(y), symbol);
                crossCount++;
                isCreateCrossSymbol = true;
            }
        }
        StartCoroutine(PumpkinEffect(prevCount, crossCount));
        return isCreateCrossSymbol;
    }

    /// <summary>
    /// The copy sits in front of the original tile by hitSymbolForwardOffset, under
    /// crossSymbolPanel. It is registered in transformedSymbols so DestroyCrossSymbol can find it.
    /// If corssTransformEffect is set, it is attached to the copy and plays LineEffectCrossHit.
    /// </summary>
    private void MakeCrossSymbol(int row, int col, GameObject original, int newSymbolType)
    {
        GameObject copySymbol = Instantiate(symbolPrefab, original.transform.position + Vector3.back * hitSymbolForwardOffset, Quaternion.identity) as GameObject;
        copySymbol.transform.SetParent(crossSymbolPanel.transform, true);
        transformedSymbols[col][row] = copySymbol.GetComponent<NewSymbol>();
        transformedSymbols[col][row].type = newSymbolType;

        if (corssTransformEffect != null)
        {
            var crossEffectObj = Instantiate(corssTransformEffect);
            transformedSymbols[col][row].AttachToSymbol(crossEffectObj);
            var crossEffectAnimation = crossEffectObj.GetComponent<Animator>();

            if (crossEffectAnimation != null)
            {
                crossEffectAnimation.Play("LineEffectCrossHit");
            }
        }
    }

    /// <summary>
    /// Destroys every overlay and nulls its slot, so CreateCrossSymbol treats all cells as free
    /// again.
    /// </summary>
    private void DestroyCrossSymbol()
    {
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (transformedSymbols[i][j] != null)
                {
                    Destroy(transformedSymbols[i][j].gameObject);
                    transformedSymbols[i][j] = null;
                }
            }
        }
    }

    /// <summary>
    /// Writes back the types ChoiceCallBack saved, so it relies on prevReelSymbol having been
    /// filled by a choice in this free game.
    /// </summary>
    private void ResetSymbol()
    {
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                var curSymbol = reelLines[i].GetVisibleTile(j).GetComponent<NewSymbol>();
                curSymbol.type = prevReelSymbol[i][j];
            }
        }
    }

    /// <summary>
    /// Returns to the normal look: overlays and transforms cleared, count zeroed, jackpot pumpkin
    /// hidden and every pumpkin given its unlit sprite.
    /// </summary>
    private void ResetFreeGame()
    {
        DestroyCrossSymbol();
        slotMachine.symbolTransform.Clear();
        SetBGState(normalBG, false);
        crossCount = 0;

        jackpotPumpkinImage.SetActive(false);

        // Small pumpkins alternate sorting order 4 and 5, giving 4, 5, 4, 5 across the 14 slots;
        // the big pumpkin goes to 6 above them.
        var sortOrder = 4;

        for (var i = 0; i < smallPumpkin.Length; ++i)
        {
            smallPumpkin[i].sprite = smallPumpkinImage[0];
            smallPumpkin[i].sortingOrder = sortOrder;

            sortOrder = sortOrder == 4 ? 5 : 4;
        }

        bigPumppkin.sprite = bigPumpkinImage[0];
        bigPumppkin.sortingOrder = 6;
    }

    /// <summary>
    /// A null _bg keeps the current skin; _isEnable shows or hides the pumpkin row and picks index
    /// 1 of jackpotImage and jackpotFontMaterial when true, 0 when false.
    /// </summary>
    private void SetBGState(Sprite _bg, bool _isEnable)
    {
        if (slotSkin != null && _bg != null)
        {
            slotSkin.sprite = _bg;
        }

        pumpkinGroup.SetActive(_isEnable);
        var index = _isEnable == true ? 1 : 0;
        jackpotImageText.sprite = jackpotImage[index];
        jackpotTextMeshRender.material = jackpotFontMaterial[index];
    }

    /// <summary>
    /// Lights one pumpkin every 0.1 seconds for each index from _prevCount up to but not including
    /// _nextCount. Indexes below 14 light the matching small pumpkin with order 7 when the previous
    /// one has 6, otherwise 6 (index 0 always gets 6). Any index of 14 or more lights the big
    /// pumpkin at order 8. Example: lighting 0 then 1 gives orders 6 and 7.
    /// </summary>
    private IEnumerator PumpkinEffect(int _prevCount, int _nextCount)
    {
        for (var i = _prevCount; i < _nextCount; ++i)
        {
            if (i < smallPumpkin.Length)
            {
                int prevSortOrder = 6;

                if (i > 0)
                {
                    prevSortOrder = smallPumpkin[i - 1].sortingOrder == 6 ? 7 : 6;
                }

                smallPumpkin[i].sprite = smallPumpkinImage[1];
                smallPumpkin[i].sortingOrder = prevSortOrder;
            }
            else
            {
                bigPumppkin.sprite = bigPumpkinImage[1];
                bigPumppkin.sortingOrder = 8;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// In free games each reel's symbol sheet is switched to the virtual reel for the current
    /// reelType before the base handling runs.
    /// </summary>
    protected override void OnSpinSuccess()
    {
        if (gameState == GAME_STATE.ST_GAME_FREE)
        {
            for (int i = 0; i < slotMachine.totalReel; i++)
            {
                reelLines[i].SetSymbolSheet(slotMachine.virtualReels[reelType][i].reel, slotMachine.virtualReels[reelType][i].spin);
            }
        }

        base.OnSpinSuccess();
    }

    /// <summary>
    /// Restores the backed-up state and zeroes the free game total, then credits totalWinCoins and
    /// resets the scene. Without a jackpot this waits for the freegame result panel's callback;
    /// with one it runs at once. ResetSymbol runs after ResetFreeGame to restore the saved tile
    /// types.
    /// </summary>
    protected override void OnEndFreeGame()
    {
        slotMachine.freeGameTotal = 0;
        updateMessageTextCallback?.Invoke(string.Empty);
        updateFreeGameCallback?.Invoke(-1, slotMachine.freeGameTotal);
        gameState = BackUpGameState;

        if (slotMachine.isJackpot == false)
        {
            ShowResultPanel("freegame", () =>
            {
                AddCredit(slotMachine.totalWinCoins);
                topUI.exitEnable = true;
                ResetFreeGame();
                ResetSymbol();
            });
        }
        else
        {
            AddCredit(slotMachine.totalWinCoins);
            topUI.exitEnable = true;
            ResetFreeGame();
            ResetSymbol();
        }
    }

    #region Overrided Function...

    /// <summary>
    /// Plays the choice scatter hits first, then the ordinary ones, one per
    /// HitScatterEffectDuration; a positive lineId shows the effect along that pay line, otherwise
    /// on every tile of the symbol.
    /// </summary>
    protected override IEnumerator ShowScatterEffect()
    {
        if (slotMachine.hitScatterChoiceInfo != null && slotMachine.hitScatterChoiceInfo.Count > 0)
        {
            for (var i = 0; i < slotMachine.hitScatterChoiceInfo.Count; ++i)
            {
                var hitInfo = slotMachine.hitScatterChoiceInfo[i];
                var ruleType = (string)hitInfo["ruleType"];
                var lineId = (int)hitInfo["lineId"];
                var symbol = (int)hitInfo["symbol"];

                if (lineId > 0)
                {
                    ShowSymbolEffectOnPayLine(HitScatterEffectDuration, ruleType, lineId, symbol);
                }
                else
                {
                    ShowSymbolEffectOnSlot(HitScatterEffectDuration, symbol);
                }


                var symbolHitSound = FindSymbolHitSoundEffect(symbol);

                if (symbolHitSound != null)
                {
                    SoundManager.Instance.PlayClip(symbolHitSound, false, 1f);
                }

                yield return new WaitForSeconds(HitScatterEffectDuration);
            }
        }

        if (slotMachine.hitScatterInfo != null && slotMachine.hitScatterInfo.Count > 0)
        {
            for (var i = 0; i < slotMachine.hitScatterInfo.Count; ++i)
            {
                var hitInfo = slotMachine.hitScatterInfo[i];
                var ruleType = (string)hitInfo["ruleType"];
                var lineId = (int)hitInfo["lineId"];
                var symbol = (int)hitInfo["symbol"];

                if (lineId > 0)
                {
                    ShowSymbolEffectOnPayLine(HitScatterEffectDuration, ruleType, lineId, symbol);
                }
                else
                {
                    ShowSymbolEffectOnSlot(HitScatterEffectDuration, symbol);
                }


                var symbolHitSound = FindSymbolHitSoundEffect(symbol);

                if (symbolHitSound != null)
                {
                    SoundManager.Instance.PlayClip(symbolHitSound, false, 1f);
                }

                yield return new WaitForSeconds(HitScatterEffectDuration);
            }
        }
        yield return null;
    }

    /// <summary>
    /// With a jackpot it waits until no result popup is showing, then plays the pumpkin jackpot
    /// animation. In ShowResultRenewPanel's callback it credits jackpotWinCoins, refreshes the
    /// accumulated jackpot and resumes announcements. Without a jackpot only the last two steps
    /// run.
    /// </summary>
    protected override IEnumerator ShowJackpotEffect()
    {
        if (slotMachine.isJackpot)
        {
            while (isShowResultPopup == true)
            {
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.5f);

            JackpotPumpkinAnimation();

            yield return new WaitForSeconds(2.5f);

            ShowResultRenewPanel(jackpotInfo.type, () =>
            {
                // Add coins after showing jackpot animation.
                AddCredit(slotMachine.jackpotWinCoins);
                
                GetAccumulatedJackpotInfo();
                PopupManager.Instance.ResumeAnnounce();
            });
        }
        else
        {
            GetAccumulatedJackpotInfo();
            PopupManager.Instance.ResumeAnnounce();
        }

        yield return null;
    }

    /// <summary>
    /// Plays the hit animation on every overlay under crossSymbolPanel, not only those made this
    /// spin.
    /// </summary>
    private void CrossHitAnimaton()
    {
        for (int i = 0; i < crossSymbolPanel.transform.childCount; ++i)
        {
            var symbol = crossSymbolPanel.transform.GetChild(i).GetComponent<NewSymbol>();

            if (symbol != null)
            {
                var animator = symbol.symbolLayer.GetComponent<Animator>();

                if (animator != null)
                {
                    animator.Play("MonsterPicnicBonusHit");
                }
            }
        }
    }

    /// <summary>
    /// Tiles that read as Symbol.DUMMY after the spin play the same hit animation as the overlays.
    /// </summary>
    private void DummyAnimation()
    {
        // Dummy 심볼에 대한 체크
        for (int i = 0; i < slotMachine.totalReel; ++i)
        {
            for (int j = 0; j < slotMachine.totalLine[i]; ++j)
            {
                if (Symbol.IsEqual(GetCurrentReelSymbol(j, i), Symbol.DUMMY))
                {
                    var symbol = reelLines[i].GetVisibleTile(j).GetComponent<NewSymbol>();
                    var animator = symbol.symbolLayer.GetComponent<Animator>();
                    animator.Play("MonsterPicnicBonusHit");
                }
            }
        }
    }

    private void JackpotPumpkinAnimation()
    {
        jackpotPumpkinImage.SetActive(true);
        jackpotPumpkinImage.GetComponent<Animator>().Play("MonsterPicnicBonusHit");

        if (pumpkinSound != null)
            SoundManager.Instance.PlayClip(pumpkinSound, false, 1f);
    }

    /// <summary>
    /// Skips the dummy and both cross symbol types entirely; for any other type, every visible tile
    /// holding it gets a white effect.
    /// </summary>
    protected override void ShowSymbolEffectOnSlot(float duration, int symbol)
    {
        if (symbol != dummyNum && symbol != crossNum && symbol != crossResultNum)
        {
            for (int i = 0; i < slotMachine.totalReel; i++)
            {
                for (int j = 0; j < slotMachine.totalLine[i]; j++)
                {
                    if (GetCurrentReelSymbol(j, i) == symbol)
                    {
                        ShowSymbolEffect(j, i, duration, Color.white);
                    }
                }
            }
        }
    }
    #endregion
    #endregion
}
