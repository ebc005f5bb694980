/*
 * Runs a pick-a-box bonus round whose outcome is fixed in advance by the server. StartGame shows
 * the boxes, posts a session request, and starts a coroutine that waits for the parsed result
 * before giving each box ChestSelected as its click handler. Each click reveals the next key in
 * bonusStageResult.miniGame. That key's position in gameInfo.Rewards picks the sprite, the
 * deactive sprite and the sound. GetResultCount sets how many clicks the player gets. After the
 * last click, the leftover boxes are revealed greyed, then an optional jackpot popup and a coin
 * popup appear, and EndBonusGame reports the winnings and quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class BG_SymbolMatch : ExtraGame {
	/// <summary>
	/// Play rules plus an ordered reward table; the list position of each reward key is the index
	/// shared by prizeSprites, deactiveSprites and the SYMBOL sound order.
	/// </summary>
	public class BonusGameInfo {
		public class Condition {
			/// <summary>
			/// Compared against "WindowAppear"; only that exit type is handled by GetResultCount.
			/// </summary>
			public string type;
			/// <summary>
			/// Result keys that must all be seen before a RandomSelectSection round ends; a
			/// duplicate here must appear that many times.
			/// </summary>
			public List<string> value;
		}

		public class Play {
			/// <summary>
			/// Selects the GetResultCount mode, "RandomSelectSection" or "SymbolMatch"; any other
			/// text gives the full result length.
			/// </summary>
			public string method;
			/// <summary>
			/// In SymbolMatch mode, how many times one key must appear to end the round.
			/// </summary>
			public int value;
			public Condition exit;
		}

		/// <summary>
		/// A list of pairs rather than a dictionary, so the order is kept and the list index can
		/// select the sprites and sounds.
		/// </summary>
		public List<KeyValuePair<string, List<Reward>>> Rewards;
		public Play play;
	}

	/// <summary>
	/// Cast from rewardIndex in UpdateInfoPanel, so the declaration order must match the order of
	/// gameInfo.Rewards.
	/// </summary>
	private enum SYMBOL
	{
		Witch, Dolphin, Nimo, Turtle, Pearl, Mermaid
	}

	#region DefineVariables
	public System.Action<long, SpinResult_NextGame> BonusWheelSpinEndCallBack;
	private bool isReady = false;

	/// <summary>
	/// Next position in miniGame to reveal; every OpenChest call that finds an entry advances it,
	/// whether the box opens active or greyed.
	/// </summary>
	private int tryIndex = 0;
	private int triesLeft = 0;

	/// <summary>
	/// Null until the response is parsed; StartAction polls for it, and EndBonusGame clears it so
	/// the next round waits again.
	/// </summary>
	BonusGameResult bonusStageResult;
	#endregion

	#region ObjectConstraintVariables
	[SerializeField]
	GameObject selectingObject;

	[SerializeField]
	Sprite[] prizeSprites;
	[SerializeField]
	Sprite[] deactiveSprites;
	[SerializeField]
	List<SecretBox> boxList = new List<SecretBox>();

	[SerializeField]
	GameObject guideText;
	[SerializeField]
	GameObject guidePopup;
	#endregion

	#region AudioRelevant
	[SerializeField]
	AudioClip loopSoundEffect;
	[SerializeField]
	AudioClip openSound;
	[SerializeField]
	AudioClip[] symbolSound;
	#endregion

	#region ActionLength
	[SerializeField]
	float clickActionLength = 1f;
	#endregion

	#region ActivityVariables
	/// <summary>
	/// -1 means no reveal is running; while it is 0 or more, ChestSelected ignores clicks until
	/// UpdateInfoPanel resets it.
	/// </summary>
	int rewardIndex = -1;
	#endregion

	/// <summary>
	/// Also polled in ShowRemains to detect when the jackpot popup has closed.
	/// </summary>
	const string JackpotResultPopupName = "Pop_ResultRenew";

	public BonusGameInfo gameInfo { private get; set; }

	#region Publics
	public override void StartGame(System.Action callback, object _param)
	{
		base.StartGame (callback, _param);
		selectingObject.SetActive (true);
		guidePopup.SetActive (true);
		isReady = false;
		guideText.SetActive (false);


		// The request is sent before the waiting coroutine starts; because StartAction polls, it
		// works whichever one completes first.
		RequestBonusGame ();
		StartCoroutine (StartAction ());
	}


	IEnumerator StartAction ()
	{
		// Boxes appear while the request is still in flight.
		Spawn ();

		// Waits with no timeout; a failed response stops this wait and ends the game from
		// RequestBonusGameCallback.
		yield return new WaitWhile (() => {
			return bonusStageResult == null;
		});

		isReady = true;
        guideText.SetActive(true);
        SetupBonus ();
	}

	/// <summary>
	/// De-Spawn bonus game UI's.
	/// </summary>
	public void Quit()
	{
		selectingObject.SetActive (false);
		QuitGame ();
	}
	#endregion

	void Spawn() {
		for(int i = 0; i < boxList.Count; i++) {
			boxList [i].Spawn ();
		}
	}

    void SetupBonus()
    {
		// Per-round counters are reset here, after the result exists, because GetResultCount reads
		// it.
		tryIndex = 0;
        triesLeft = GetResultCount();
		rewardIndex = -1;

		for(int i = 0; i < boxList.Count; i ++) {
			// Clicks are wired only once the result is present, so OpenChest never reads a null
			// result.
			boxList [i].ClickDelegate = ChestSelected;
		}
    }

    /// <summary>
    /// Example for RandomSelectSection: exit [A,B] and miniGame [A,C,B,D] remove A at i=0 and B at
    /// i=2, and the empty list returns 3 at i=3. Example for SymbolMatch: with value 3 and miniGame
    /// [X,Y,X,X,Y], X reaches zero at i=3 and 4 is returned.
    /// </summary>
    private int GetResultCount()
    {
        if (gameInfo.play.method.Equals("RandomSelectSection"))
        {
            if (gameInfo.play.exit.type.Equals("WindowAppear") && gameInfo.play.exit.value != null && gameInfo.play.exit.value.Count > 0)
            {
                // Works on a copy so removals leave gameInfo unchanged.
                List<string> exitConditionList = new List<string>(gameInfo.play.exit.value);

                for (int i = 0; i < bonusStageResult.miniGame.Count; i++)
                {
                    // Checked at the top of the next pass, so i equals the number of entries
                    // consumed, including the last match.
                    if (exitConditionList.Count <= 0)
                    {
                        return i;
                    }
                    string game = bonusStageResult.miniGame[i];
                    int index = exitConditionList.IndexOf(game);
                    if (index >= 0)
                    {
                        exitConditionList.RemoveAt(index);
                    }
                }
            }
        }
        else if (gameInfo.play.method.Equals("SymbolMatch"))
        {
            Dictionary<string, int> gameCount = new Dictionary<string, int>(gameInfo.Rewards.Count);
            foreach (var pair in gameInfo.Rewards)
            {
                gameCount.Add(pair.Key, gameInfo.play.value);
            }

            for (int i = 0; i < bonusStageResult.miniGame.Count; i++)
            {
                string game = bonusStageResult.miniGame[i];
                // Each key in Rewards starts at play.value, and the first key to count down to
                // zero ends the round.
                if (--gameCount[game] == 0)
                {
                    return i + 1;
                }
            }
        }

        // Fallback when no exit rule fires: the player may open one box per result entry.
        return bonusStageResult.miniGame.Count;
    }

	#region Misc
	/// <summary>
	/// Opened boxes are skipped, so re-enabling never makes them clickable again.
	/// </summary>
	void SetUserInteractable(bool _enable) {
		foreach (SecretBox cell in boxList) {
			if (!cell.isOpen) {
				cell.SetEnable (_enable);
			}
		}
	}

	public void ChestSelected(GameObject touchObject) {
		if (rewardIndex >= 0) {
			return;
		}

		SecretBox box;

		box = touchObject.GetComponent<SecretBox> ();
		// triesLeft drops only when OpenChest found a known key, so a -1 result costs no try.
		if (triesLeft > 0) {

			rewardIndex = OpenChest (box);

			if (rewardIndex >= 0) {
				StartCoroutine(UpdateInfoPanel());
				triesLeft--;

				if (triesLeft <= 0) {
                    guideText.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Consumes the next miniGame entry and looks for it in Rewards. An active open shows the prize
	/// sprite with sound; otherwise the grey sprite is shown. Returns the reward index, or -1 when
	/// entries are used up or the key is not listed.
	/// </summary>
	int OpenChest(SecretBox chest, bool active = true)
	{
		if (tryIndex < bonusStageResult.miniGame.Count)
		{
			string reward = bonusStageResult.miniGame[tryIndex++];
			for (int i = 0; i < gameInfo.Rewards.Count; i++)
			{
				var p = gameInfo.Rewards[i];
				if (p.Key == reward)
				{
					if (active) { 
						chest.Open(prizeSprites[i], false);
						SoundManager.Instance.PlayClip(openSound, false);
					} else { 
						chest.Open(deactiveSprites[i], true);
					}
					return i;
				}
			}
		}
		return -1;
	}

	IEnumerator ShowRemains() {
		yield return new WaitForSeconds (0.5f);

		foreach(SecretBox cell in boxList) {
			if (!cell.isOpen) {
				// When more boxes remain than result entries, the extra boxes get -1 and stay
				// closed.
				OpenChest (cell, false);
			}
		}
		
		yield return new WaitForSeconds (1.5f);
        
		if(bonusStageResult.jackpot != null)
        {
            ShowResultJackpotPanel ();

            // Holds the coin popup back until the jackpot popup is gone.
            yield return new WaitWhile( () => {
                return PopupManager.Instance.IsExist(JackpotResultPopupName);
            }
            );
        }   

        ShowResultPanel();
    } 

    private void ShowResultJackpotPanel()
    {
        // Copied into a local, so the close listener still adds this amount after the result is
        // cleared.
        long _gotCoins = bonusStageResult.jackpot.coin;

        PopUp_ResultRenew popup = PopupManager.Instance.PopupResultShow(JackpotResultPopupName, 0.6f).GetComponent<PopUp_ResultRenew>();
        popup.ShowSlotResult(bonusStageResult.jackpot.type, _gotCoins);

        // The jackpot coins are credited only when the popup closes.
        popup.AddCloseListener(() => { AccountManager.Instance.AddReward("coin", _gotCoins); });
    }

    private void ShowResultPanel()
    {
        // With no winnings the popup is skipped and the round ends at once.
        if (bonusStageResult.winCoins > 0)
        {
            GameObject popObj = PopupManager.Instance.PopupResultShow("Pop_Result", 0.6f);
            PopUp_Result popup = popObj.GetComponent<PopUp_Result>();

            popup.ShowSlotResult("bonusgame", bonusStageResult.winCoins);

            popup.AddCloseListener(() => { EndBonusGame(); });
        }
        else
        {
            EndBonusGame();
        }
    }

    /// <summary>
    /// The callback runs before bonusStageResult is cleared, because it is passed fields of the
    /// result.
    /// </summary>
    private void EndBonusGame()
    {
        if (BonusWheelSpinEndCallBack != null)
        {
            BonusWheelSpinEndCallBack (bonusStageResult.winCoins, bonusStageResult.nextGame);
        }
        if (bonusStageResult.dailyMission != null) {
            DailyMissionManager.Instance.UpdateDailyMission (bonusStageResult.dailyMission);
        }
		isReady = false;
        bonusStageResult = null;
        Quit();
    }

	IEnumerator PlayLoopSound() {
		while (loopSoundEffect != null) {
			// Waits between 6 and 15 seconds before each play; the loop stops once loopSoundEffect
			// is null.
			yield return new WaitForSeconds (Random.Range (6f, 15f));
			SoundManager.Instance.PlayClip (loopSoundEffect, false);
		}
	}

	/// <summary>
	/// Locks all unopened boxes, reads the coin and multiplier entries of the chosen reward (a
	/// later entry of the same type overwrites an earlier one), plays the symbol sound, then waits
	/// clickActionLength before unlocking.
	/// </summary>
	IEnumerator UpdateInfoPanel() {
		SetUserInteractable (false);

		long rewardPrize = 0;
		long rewardMultiplier = 0;
		foreach (Reward reward in gameInfo.Rewards[rewardIndex].Value) {
			if (reward.type == "coin") {
				rewardPrize = reward.value;
			} else if (reward.type == "multiplier") {
				rewardMultiplier = reward.value;
			}
		}

		//	Set Respond Sound effect play
		switch ((SYMBOL)rewardIndex)
		{
			case SYMBOL.Witch:
				SoundManager.Instance.PlayClip(symbolSound[0], false);
				break;
			case SYMBOL.Dolphin:
				SoundManager.Instance.PlayClip(symbolSound[1], false);
				break;
			case SYMBOL.Nimo:
				SoundManager.Instance.PlayClip(symbolSound[2], false);
				break;
			case SYMBOL.Turtle:
				SoundManager.Instance.PlayClip(symbolSound[3], false);
				break;
			case SYMBOL.Pearl:
				SoundManager.Instance.PlayClip (symbolSound [4], false);
				break;
			case SYMBOL.Mermaid:
				SoundManager.Instance.PlayClip (symbolSound [5], false);
				break;
		}
		yield return new WaitForSeconds (clickActionLength);


		// On the last try the reveal of the remaining boxes begins instead of a normal unlock.
		if (triesLeft <= 0) {
			StartCoroutine (ShowRemains ());
		}

		// Releases the click lock taken by ChestSelected.
		rewardIndex = -1;
		SetUserInteractable (true);
	}

	#endregion

	#region Server Communication
	/// <summary>
	/// Sends a web request to bonusGame.
	/// </summary>
	void RequestBonusGame() {
		var parameter = AccountManager.Instance.CreateSessionParameter ();
		// Without a session parameter no request is sent.
		if (parameter == null) {
			return;
		}

		WWWManager.Instance.RequestPost (WWWManager.URL_BONUS_GAME, parameter, RequestBonusGameCallback);
	}

	/// <summary>
	/// Callback function of bonus game request.
	/// </summary>
	/// <param name="_jsonResultData">_json result data.</param>
	void RequestBonusGameCallback(LitJson.JsonData _jsonResultData) {
		ResponseUtil result = new ResponseUtil (_jsonResultData);
		if (result.IsSuccess) {
			ParseBonusStageResult (result.data.ToJson ());
		} else {
			// Stops StartAction's wait, so SetupBonus never runs for a failed round.
			StopAllCoroutines ();
			isReady = false;
			Quit ();
		}
	}
    /// <summary>
    /// Parses the bonus stage result.
    /// </summary>
    /// <param name="_jsonResultString">_json result string.</param>
    void ParseBonusStageResult(string _jsonResultString) {
        // Maps the response data object onto BonusGameResult with LitJson.
        bonusStageResult = LitJson.JsonMapper.ToObject<BonusGameResult> (_jsonResultString);
    }
	#endregion
}
