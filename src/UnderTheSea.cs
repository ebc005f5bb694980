/*
 * Slot scene with a mermaid bonus wheel. After machine info loads it fetches encrypted bonus setup
 * and fills the wheel controller's reward table. Entering a bonus backs up the game state, pauses
 * the reels and plays a cover animation, and the wheel starts from GlobalShadeInDark. Wheel spin
 * results credit the reward and set the next reel and rule types, and the bonus end restores the
 * backed-up state and resumes the reels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SingletonPattern;
using CryptographySSL;
using System;
using LitJson;

public class UnderTheSea : GameScene
{
	[SerializeField] private BG_Mermaid bonusController;

	[SerializeField] private AudioClip[] SlotSpinBGSound;
	private AudioClip spinSound;


	protected override void OnStart()
	{
		base.OnStart();
		// Must be wired before a bonus spin so wheel results reach WheelSpinEndCallBack.
		bonusController.BonusWheelSpinEndCallBack = WheelSpinEndCallBack;

	}



	protected override void OnSpin()
	{
		base.OnSpin();
		// Random.Range with ints excludes the upper bound, so any clip in the array can be picked.
		spinSound = SlotSpinBGSound[UnityEngine.Random.Range(0, SlotSpinBGSound.Length)];
		SoundManager.Instance.PlayClip(spinSound, false);
	}

	protected override IEnumerator EndSpin()
	{
		// Stops only the clip started by OnSpin and clears it, so a repeated EndSpin stops
		// nothing.
		if (spinSound != null)
		{
			SoundManager.Instance.StopClip(spinSound);
			spinSound = null;
		}
		return base.EndSpin();
	}


	protected override void OnSlotMachineInfoSuccess()
	{
		base.OnSlotMachineInfoSuccess();

		var param = AccountManager.Instance.CreateSessionParameter();
		// Without session parameters no request is sent.
		if (param == null) return;
		param.Add("type", slotMachine.bonusGame);

		WWWManager.Instance.RequestPost(WWWManager.URL_BONUS_GAME_INFO, param, RequestBonusGameInfoCallback, 2);
	}

	private void RequestBonusGameInfoCallback(JsonData _jsonResultData)
	{
		ResponseUtil response = new ResponseUtil(_jsonResultData);
		if (response.IsSuccess)
		{
			var aes = new AES();
			string token = AccountManager.Instance.token;
			string key = aes.getKey(token);
			string iv = aes.getIV(token);
			// The response data is an AES-256 string whose key and IV come from the session token.
			string json = aes.AESDecrypt256((string)response.data, key, iv);
			JsonData root = JsonMapper.ToObject(json);
			
			BG_Mermaid.BonusGameInfo bonusGameInfo = new BG_Mermaid.BonusGameInfo();
			// Assigned before filling; the controller holds this same object, so the entries added
			// below appear in it.
			bonusController.gameInfo = bonusGameInfo;
			
			var rewards = root["Rewards"];
			bonusGameInfo.Rewards = new List<KeyValuePair<string, List<Reward>>>();
			// Each array element is an object of one or more named lists, flattened in order:
			// [{"a":[..]},{"b":[..],"c":[..]}] gives entries a, b, c.
			for (int i=0; i<rewards.Count; i++)
			{
				var reward = rewards[i];
				foreach (var key2 in reward.Keys)
				{
					bonusGameInfo.Rewards.Add(new KeyValuePair<string, List<Reward>>(key2, JsonMapper.ToObject<List<Reward>>(reward[key2].ToJson())));
				}
			}

			bonusGameInfo.exitCondition = JsonMapper.ToObject<BG_Mermaid.BonusGameInfo.Condition>(root["play"]["exit"].ToJson());
		}

	}

	protected override void StartBonusGame()
	{
		// A bonus triggered while already in bonus calls BonusGame instead of repeating the entry
		// steps.
		if(gameState == GAME_STATE.ST_GAME_BONUS)
		{
			BonusGame();
			return;
		}

		// 현재 프리스핀을 백업.
		BackUpGameState = gameState;
		gameState = GAME_STATE.ST_GAME_BONUS;

		UpdateButtonStatus();
		// 슬롯머신의 리일 정지.
		reelState.Pause();

		enablePanelCallback.Invoke(false, false, false);
		
		CancelAutoUpdateAccumulatedjackpot();
		PopupManager.Instance.PauseAnnounce(slotMachine.type);
		
		ClearWinCoin();
		topUI.exitEnable = false;

		// The rest of the entry runs over time; the wheel starts from GlobalShadeInDark called
		// inside this effect.
		StartCoroutine(ShowBonusGameStartEffect());
	}

	private IEnumerator ShowBonusGameStartEffect()
	{
		SoundManager.Instance.ClearMusic();
		yield return new WaitForSeconds(0.3f);

		// The cover is created on first use and reused afterwards.
		if (FreegameCover == null)
		{
			GameObject fCover = UserResourceLoad.PrefabLoad(string.Empty, "Freegame_cover");
			FreegameCover = Instantiate(fCover).GetComponent<Animator>();
		}

		FreegameCover.gameObject.SetActive(true);

		yield return new WaitForSeconds(1f);

		FreegameCover.Play("coverOff");

		GlobalShadeInDark();
		
		yield return new WaitForSeconds(0.5f);

		FreegameCover.gameObject.SetActive(false);
	}

	protected override void GlobalShadeInDark()
	{
		base.GlobalShadeInDark();

		if(gameState == GAME_STATE.ST_GAME_BONUS)
		{
			bonusController.StartGame(OnEndBonusGame, null);
			SoundManager.Instance.PlayMusic(backgroundMusicJackpotGame);
		}
	}	

	protected override void OnEndBonusGame()
	{
		SoundManager.Instance.ClearMusic();
		ClearWinCoin();
		topUI.exitEnable = true;

		ContestManager.Instance.RequestContestRoom();
		GetAccumulatedJackpotInfo();
		PopupManager.Instance.ResumeAnnounce();

		// Restoring the state before UpdateButtonStatus makes the buttons reflect the resumed
		// game.
		gameState = BackUpGameState;
		slotMachine.bonusGameOn = false;

		reelState.Resume();
		UpdateButtonStatus();
	}


	private void WheelSpinEndCallBack(long _bonusReward, SpinResult_NextGame _nextGame)
	{
		AddCredit(_bonusReward);
		slotMachine.nextReelType = _nextGame.reelType;
		slotMachine.nextRuleType = _nextGame.ruleType;
	}
}
