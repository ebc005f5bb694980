/*
 * Base MonoBehaviour for a slot game scene. It sends session-tagged POST requests for machine
 * info, spins, free spins, jackpot games and the accumulated jackpot. Their callbacks parse the
 * JSON replies into the shared slotMachine and jackpotInfo objects, then call virtual On* hooks
 * that subclasses override. Start builds slotMachine and jackpotInfo, which Spin and
 * ParseSpinResult dereference, so those must run after Start. Each request method records
 * lastGameType so Respin can repeat the same kind of request. Level, vault and bet data from a
 * spin go to AccountManager, and daily mission data is handed to DailyMissionManager when the
 * component is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Game : MonoBehaviour
{
    /// <summary>
    /// When ResultDebugginScript.ParseDebugResult returns non-null for this string, SpinCallback
    /// replaces the server response with that data.
    /// </summary>
    [SerializeField] string DebugResult;

	protected SlotMachine		    slotMachine;
	protected JackpotInfo			jackpotInfo;
	/// <summary>
	/// Set only when a spin result reports a nonzero levelup; nothing here clears it, so it keeps
	/// the most recent level-up.
	/// </summary>
	protected SpinResult_Level		levelUpInfo;
	/// <summary>
	/// Overwritten by every parsed spin and held until OnDisable passes it on.
	/// </summary>
	protected DailyMission.DailyMissionData			dailyMissionInfo;

	protected enum GAME_TYPE
	{
		BaseGame = 0,
		FreeGame,
		JackpotGame,
	}
	/// <summary>
	/// Written by Spin, FreeSpin and JackpotGame before their request goes out, and read by Respin.
	/// </summary>
	protected GAME_TYPE lastGameType = GAME_TYPE.BaseGame;

    // Use this for initialization
    void Start()
    {
        Resources.UnloadUnusedAssets();

        OnStart();

        // The preloaded machineData goes through the same callback as a GetSlotMachineInfo reply,
        // so it must carry a "code" and an encrypted "data" field. jackpotInfo is assigned only
        // after this call, so this class leaves it unset while OnStart and
        // OnSlotMachineInfoSuccess run.
        SlotMachineInfoCallback(SceneLoader.Instance.machineData);

        jackpotInfo = new JackpotInfo();
    }
	void OnDisable()
	{
		if (dailyMissionInfo != null) {
			DailyMissionManager.Instance.UpdateDailyMission(dailyMissionInfo);
			// Cleared so that a second disable does not send the same mission data again.
			dailyMissionInfo = null;
		}
	}

    #region WWWHandle
    protected void GetSlotMachineInfo()
    {
        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
        
        // With no session parameters this request is dropped silently, while the spin methods
        // report OnSpinFail instead.
        if (param == null)
            return;

        param.Add("type",        AccountManager.Instance.lastMachineType);
        param.Add("version",     AccountManager.Instance.lastMachineVersion);
        
        WWWManager.Instance.RequestPost(WWWManager.URL_MACH_INFO, param, SlotMachineInfoCallback);
    }

	protected virtual void SpinStartCall()
	{
		
	}

    protected void Spin()
    {
        // Calls made while the reels are not idle are ignored and no failure hook fires.
        if (!slotMachine.isIdle)
            return;

        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();

        if (param == null)
        {
            OnSpinFail();
            return;
        }


        // OnSpin runs before lastGameType is reset and before the request is sent.
        OnSpin();

		lastGameType = GAME_TYPE.BaseGame;
		SpinStartCall();

        param.Add("bettingCost", slotMachine.bet);
        param.Add("bettingLine", slotMachine.lines);


        WWWManager.Instance.RequestPost(WWWManager.URL_REEL_SPIN, param, SpinCallback);
    }

    /// <summary>
    /// Unlike Spin, this does not check isIdle and sends no bet or line parameters.
    /// </summary>
    protected void FreeSpin()
    {
        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();

        if (param == null)
        {
            OnSpinFail();
            return;
        }

		OnFreeGame();

        lastGameType = GAME_TYPE.FreeGame;
        SpinStartCall();

        WWWManager.Instance.RequestPost(WWWManager.URL_REEL_FREESPIN, param, SpinCallback);
    }

	protected void BonusGame()
	{
		OnBonusGame();
	}

    protected void JackpotGame()
    {
        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();

        if (param == null)
        {
            OnSpinFail();
            return;
        }

		OnJackpotGame();

        lastGameType = GAME_TYPE.JackpotGame;
        SpinStartCall();

        param.Add("bettingCost", slotMachine.bet);
        param.Add("bettingLine", slotMachine.lines);


        WWWManager.Instance.RequestPost(WWWManager.URL_JACKPOT_GAME, param, SpinCallback);
    }

    protected void Respin()
    {
		// Repeats whichever request was sent last; the default branch is reached only by a value
		// outside the three enum members.
		switch (lastGameType) {
		case GAME_TYPE.BaseGame:
			Spin ();
			break;
		case GAME_TYPE.FreeGame:
			FreeSpin ();
			break;
		case GAME_TYPE.JackpotGame:
			JackpotGame ();
			break;
		default:
			OnSpinFail ();
			break;
		}
    }

    protected void GetAccumulatedJackpotInfo()
    {
        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();

        if (param == null)
        {
            OnAccumulatedJackpotInfoFail();
            return;
        }
        WWWManager.Instance.RequestPost(WWWManager.URL_JACKPOT, param, AccumulatedJackpotInfoCallback);

    }

    void SlotMachineInfoCallback(JsonData data)
    {
        int code = (int)data["code"];
        // On success, the "data" string is decrypted with an AES-256 key and IV, both derived from
        // the session token.
        if (code == WWWResult.SUCCESS)
        {
			CryptographySSL.AES aes = new CryptographySSL.AES();

			string sSessionKey = AccountManager.Instance.token;
			string strKey = aes.getKey(sSessionKey);
			string strInitVector = aes.getIV(sSessionKey);

			string strDec = aes.AESDecrypt256((string)data["data"], strKey, strInitVector);

			JsonData infoData = JsonMapper.ToObject(strDec);

			// The decrypted text is parsed and then serialized again because CreateSlotMachine
			// takes a JSON string.
			CreateSlotMachine(infoData.ToJson());

            OnSlotMachineInfoSuccess();
        }
        else
        {
            OnSlotMachineInfoFail();
        }
    }

    void SpinCallback(JsonData data)
    {
        
        // DEBUGGING MODE FOR DEVELOPER
        JsonData debugData = ResultDebugginScript.ParseDebugResult(DebugResult);

        if (debugData != null)
        {
            data = debugData;
        }

        // Here success is decided by ResponseUtil, not by comparing the raw code as the other
        // callbacks do.
        ResponseUtil responseUtil = new ResponseUtil(data);
        if (responseUtil.IsSuccess)
        {
            ParseSpinResult(responseUtil.data.ToJson());

            OnSpinSuccess();
        }
        else
        {
            OnSpinFail();
        }
    }

    void BonusGameCallback(JsonData data)
    {
    }

    void AccumulatedJackpotInfoCallback(JsonData data)
    {
        int code = (int)data["code"];
        if (code == WWWResult.SUCCESS)
        {
            // Unlike the machine info reply, the jackpot payload is read without decryption.
            JsonData info = data["data"];
            ParseAccumulatedJackpotInfo(info.ToJson());
            OnAccumulatedJackpotInfoSuccess();
        }
        else
        {
            OnAccumulatedJackpotInfoFail();
        }
    }
    #endregion

    #region Callback
    protected virtual void OnStart()
    {
    }

    protected virtual void OnSlotMachineInfoSuccess()
    {
    }

    protected virtual void OnSlotMachineInfoFail()
    {
    }

    protected virtual void OnSpin()
    {
    }

    protected virtual void OnSpinSuccess()
    {
		// Overrides should call base to keep lastBettingCoin in step with totalBet and to reach
		// OnSpinSuccess_Hit_Check.
		if (AccountManager.Instance.lastBettingCoin != slotMachine.totalBet) {
			AccountManager.Instance.lastBettingCoin = slotMachine.totalBet;
		}

        OnSpinSuccess_Hit_Check();
    }

	protected virtual void OnSpinSuccess_Hit_Check()
    {

    }

    protected virtual void OnSpinFail()
    {
    }

    protected virtual void OnBonusGame()
    {
    }

    protected virtual void OnBonusGameSuccess()
    {
    }

    protected virtual void OnBonusGameFail()
    {
    }

    protected virtual void OnFreeGame()
    {
    }

    protected virtual void OnAccumulatedJackpotInfoSuccess()
    {
    }

    protected virtual void OnAccumulatedJackpotInfoFail()
    {
    }

    protected virtual void OnJackpotGame()
    {
    }
    #endregion

    #region ParseProcedure

    void CreateSlotMachine(string json)
    {
        // slotMachine is replaced even when json is null, and in that case Setup is never called
        // on the new object.
        slotMachine = new SlotMachine();
        if (json != null)
        {
            SlotMachineInfo.SlotMachineInfo result = SlotMachineInfo.SlotMachineInfo.Parse(JsonMapper.ToObject(json));
            slotMachine.Setup(result);
        }
    }

    public void BettingCostRenew(List<long> _bet)
    {
        // Copies the list into a fresh array; for example, [100, 200, 500] gives a betTable of
        // length 3 in the same order.
        slotMachine.betTable = new long[_bet.Count];
        for (int i = 0; i < slotMachine.betTable.Length; i++)
            slotMachine.betTable[i] = _bet[i];
    }

    public void ParseSpinResult(string json)
    {
        if (json != null)
        {
            SpinResult result = JsonMapper.ToObject<SpinResult>(json);
			if (result.hasLevel) {
				AccountManager.Instance.level = result.GetUserLevel();
				AccountManager.Instance.exp = result.GetUserExp();
			}

			if (result.hasVault) {
				AccountManager.Instance.vaultGrade = result.vault.level;
				AccountManager.Instance.vaultCoins = result.vault.coins;
			}

			if (result.level != null && result.level.levelup != 0)
			{
				levelUpInfo = result.level;
			}

            slotMachine.totalWin		= result.GetWinCoins();
			slotMachine.hitInfo 			= result.GetRewardCoinHitInfo_IfHasData(SlotMachineInfo.Symbol.Symbol.IsWildSymbol);
            slotMachine.hitScatterInfo	= result.GetRewardFreeGameHitInfo();
            slotMachine.hitBonusInfo    = result.GetRewardBonusGameHitInfo();
            slotMachine.hitScatterChoiceInfo = result.GetRewardFreeGameChoiceHitInfo();

            // The list is made non-null so that AddHitScatterInfoFromResultReward overrides can
            // append to it.
            if(slotMachine.hitScatterInfo == null)
            {
                slotMachine.hitScatterInfo = new List<Dictionary<string,object>>();
            }

            AddHitScatterInfoFromResultReward(slotMachine.hitScatterInfo, result);

            if (slotMachine.hitScatterChoiceInfo == null)
            {
                slotMachine.hitScatterChoiceInfo = new List<Dictionary<string, object>>();
            }

            slotMachine.bonusGameOn     = result.GetBonusStageNumber() > 0;
            slotMachine.freeGame		= result.GetFreeGameCount();
			// freeGame is overwritten each spin but freeGameTotal accumulates; for example, two
			// results that each award 10 raise the total by 20.
			slotMachine.freeGameTotal	+= result.GetFreeGameRewardCount();

            slotMachine.multiplier = result.GetMultiplier();
            // A reported multiplier of 0 is stored as 1.
            if (slotMachine.multiplier == 0)
                slotMachine.multiplier = 1;

			slotMachine.jackpotGameOn   = result.GetJackpotGameCount() > 0;
			slotMachine.symbolTransformOn = result.TransformSymbolTriggered();

            slotMachine.isFeatureEnd    = result.endFreeGame || result.endJackpotGame;
			slotMachine.totalWinCoins   = result.GetTotalWinCoins();
            slotMachine.totalWinCoinsBase = result.GetBaseTotalWinCoins();

            slotMachine.jackpotWinCoins = result.JackpotCoin();
            // Reset on every spin so an earlier jackpot does not carry over; the fields are filled
            // only when the type string is non-empty.
            jackpotInfo.reset();
            if (result.JackpotType().Length > 0)
            {
                jackpotInfo.type = result.JackpotType();
                jackpotInfo.coin = result.JackpotCoin();
                jackpotInfo.data = result.JackpotData();
            }

			if (result.gameData.bettingCost != null)
			{
				BettingCostRenew(result.gameData.bettingCost.section);
			}

			slotMachine.BurningTime = result.gameData.burningTime;

            // totalLine[i] gives the row count of reel i, so reels may differ in height. Note that
            // GetReelSymbol takes (row, reel) while reelSymbol is indexed [reel][row].
            for (int i = 0; i < slotMachine.totalReel; i++)
            {
				slotMachine.reelIndex[i] = result.GetReelIndex(i);

				int lineCount = slotMachine.totalLine[i];
                for (int j = 0; j < lineCount; j++)
                {
                    slotMachine.reelSymbol[i][j]	= result.GetReelSymbol(j, i);
                }
			}

			// Transform data is cleared and rebuilt only when a transform is triggered; otherwise
			// the previous spin's entries stay.
			if (result.TransformSymbolTriggered()) {
				slotMachine.symbolTransform.Clear();
				if (result.hasTransformTrigger) {
					var triggerSet = result.TransformTrigger();
					foreach (var triggerList in triggerSet) {
						foreach (SpinResult_Transform_Transform_Triggers trigger in triggerList) {
							slotMachine.symbolTransform.AddTrigger(trigger.symbolId, trigger.count, trigger.countAt, trigger.index);
						}
					}
				}

				var transformList = result.TransformSymbol();
				foreach (Dictionary<string, int> transform in transformList) {
					slotMachine.symbolTransform.AddTransform(transform);
				}
			}

            // When nextGame is absent, nextReelType and nextRuleType keep their earlier values.
            if (result.nextGame != null)
            {
                slotMachine.nextReelType = result.nextGame.reelType;
                slotMachine.nextRuleType = result.nextGame.ruleType;
            }

			dailyMissionInfo = result.dailyMission;
        }
    }

    protected virtual void AddHitScatterInfoFromResultReward(List<Dictionary<string, object>> _hitInfo, SpinResult _result) {
    }

    void ParseBonusGameResult(string json)
    {
        if (json != null)
        {
        }
    }

    void ParseAccumulatedJackpotInfo(string json)
    {
        if (json != null)
        {
            SlotMachineJackpot.SlotMachineJackpotInfo result = SlotMachineJackpot.SlotMachineJackpotInfo.Parse(JsonMapper.ToObject(json));
            // Progressive jackpot data is replaced only when the reply reports hasJackpot;
            // otherwise the old list stays.
            if (result.hasJackpot)
            {
                jackpotInfo.progressiveJackpotData				= result.list;
                jackpotInfo.progressiveJackpotDataIsMultiplier	= result.isMultiplier;
            }
        }
    }
    #endregion
}
