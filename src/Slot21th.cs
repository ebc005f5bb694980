/*
 * Runs a slot scene that adds a symbol-match bonus round on top of GameScene. OnStart hooks the
 * bonus controller's wheel-end callback. Each spin plays one randomly chosen spin clip, and
 * EndSpin fades that clip out. After the machine info loads, it requests the bonus game info,
 * decrypts it with a key derived from the account token, and parses it into a BonusGameInfo held
 * by bonusController. StartBonusGame saves the game state, pauses the reels and runs a cover
 * effect; the shade step then starts the bonus round, and OnEndBonusGame restores everything.
 */
using UnityEngine;
using System.Collections;
using CryptographySSL;
using LitJson;

public class Slot21th : GameScene
{
   [SerializeField]
   private BG_SymbolMatch      bonusController = null;
   [SerializeField]
   private AudioClip[]         SlotSpinBGSound = null;
   [SerializeField]
   private TextMesh            slotMachineBet = null;

   private AudioClip         spinSound = null;
   
   protected override void OnStart()
   {
      base.OnStart();
      // The wheel callback credits the reward and sets the next reel and rule types, so it must be
      // hooked before any bonus round can end.
      bonusController.BonusWheelSpinEndCallBack = WheelSpinEndCallBack;
   }
   
   protected override void OnSpin()
   {
      base.OnSpin();
      // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length - 1;
      // the array needs at least one clip.
      spinSound = SlotSpinBGSound[ Random.Range( 0, SlotSpinBGSound.Length ) ];
      SoundManager.Instance.PlayClip( spinSound, false, 1f );
   }

   protected override IEnumerator EndSpin()
   {
      // StopClip with a duration only ramps the volume to zero over one second, and
      // SoundManager.Update stops the channel once it is silent. Nulling spinSound means a second
      // EndSpin does nothing.
      if( spinSound != null )
      {
         SoundManager.Instance.StopClip( spinSound, 1f );
         spinSound = null;
      }
      
      return base.EndSpin();
   }
   
   protected override void UpdateBetLabels()
   {
      base.UpdateBetLabels();

      if( slotMachine != null )
      {
         // Shows the machine's bet in the compact form built by DisplayTextUtil, next to the
         // labels the base class updates.
         string result = DisplayTextUtil.MakeSimpleExponentialText( slotMachine.bet );
         slotMachineBet.text = result;
      }
   }

   protected override void OnSlotMachineInfoSuccess()
   {
      base.OnSlotMachineInfoSuccess();
      
      // Without a session parameter, no request is made and bonusController keeps whatever
      // gameInfo it had before.
      var param = AccountManager.Instance.CreateSessionParameter();
      if( param == null )
         return;

      param.Add( "type", slotMachine.bonusGame );
      WWWManager.Instance.RequestPost( WWWManager.URL_BONUS_GAME_INFO, param, RequestBonusGameInfoCallback );
   }
   
   void RequestBonusGameInfoCallback( JsonData _jsonResultData )
   {
      ResponseUtil responseData = new ResponseUtil( _jsonResultData );
      if ( responseData.IsSuccess == true )
      {
         
         // The key and the IV both come from the current account token, so the payload only
         // decrypts under the token that was active when it was requested.
         AES aes256 = new AES();
         string token = AccountManager.Instance.token;
         string key = aes256.getKey(token);
         string iv = aes256.getIV(token);

         string bonusGameInfoString = aes256.AESDecrypt256((string)responseData.data, key, iv);

         JsonData jsonData = JsonMapper.ToObject(bonusGameInfoString);

         BG_SymbolMatch.BonusGameInfo bonusGameInfo = new BG_SymbolMatch.BonusGameInfo();
         bonusController.gameInfo = bonusGameInfo;

         var RewardsInfo = jsonData["Rewards"];
         bonusGameInfo.Rewards = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<Reward>>>();
         // "Rewards" is an array of objects, and every key of every object becomes one pair of key
         // and Reward list. For example, [{"a":[..]},{"b":[..],"c":[..]}] yields three pairs.
         for (int i = 0; i <RewardsInfo.Count; i++)
         {
            var item = RewardsInfo[i];
            foreach(string key1 in item.Keys)
            {
               bonusGameInfo.Rewards.Add( new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<Reward>>( key1, JsonMapper.ToObject<System.Collections.Generic.List<Reward>>(item[key1].ToJson())) );
            }
         }

         
         // "play" is optional; when it is absent, the play field stays at its default.
         if (jsonData.Keys.Contains("play"))
         {
            bonusGameInfo.play = JsonMapper.ToObject<BG_SymbolMatch.BonusGameInfo.Play>(jsonData["play"].ToJson());
         }
      }
   }
   
   protected override void StartBonusGame()
   {
      // Already in bonus state: control goes straight to BonusGame and the entrance effect is not
      // replayed.
      if( gameState == GAME_STATE.ST_GAME_BONUS )
      {
         BonusGame();
      }
      else
      {
         // The previous state is saved so that OnEndBonusGame can return to it.
         BackUpGameState = gameState;
         gameState =  GAME_STATE.ST_GAME_BONUS;
         UpdateButtonStatus();
         
         reelState.Pause();
         enablePanelCallback( false, false, false );
         CancelAutoUpdateAccumulatedjackpot();
         PopupManager.Instance.PauseAnnounce( slotMachine.type );

         ClearWinCoin();
         topUI.exitEnable = false;
         
         StartCoroutine( ShowBonusGameStartEffect() );
      }
   }
   
   /// <summary>
   /// Timeline: music cleared, 0.3 s wait, cover shown, 1 s wait, "coverOff" played and screen
   /// shaded, 0.5 s wait, cover hidden, about 1.8 s in all.
   /// </summary>
   private IEnumerator ShowBonusGameStartEffect()
   {
      SoundManager.Instance.ClearMusic();
      yield return new WaitForSeconds( 0.3f );
      
      if( FreegameCover == null )
      {
         // The cover prefab is instantiated only once and is reused on later bonus rounds.
         var fCover = UserResourceLoad.PrefabLoad( string.Empty, "Freegame_cover" );
         FreegameCover = Instantiate( fCover ).GetComponent<Animator>();
      }
      FreegameCover.gameObject.SetActive( true );

      yield return new WaitForSeconds( 1f );            // 중간 대기 시간

      FreegameCover.Play("coverOff", -1, 0);
      // Because gameState is already ST_GAME_BONUS here, this override starts the bonus controller
      // and its music.
      GlobalShadeInDark();
      
      yield return new WaitForSeconds( 0.5f );
      FreegameCover.gameObject.SetActive( false );
   }

   protected override void GlobalShadeInDark()
   {
      base.GlobalShadeInDark();

      // The base shade also runs outside the bonus, so the round only starts in bonus state.
      if( gameState == GAME_STATE.ST_GAME_BONUS )
      {
         bonusController.StartGame( OnEndBonusGame, null );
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

      // Restores the state saved by StartBonusGame and clears bonusGameOn before the reels resume.
      gameState = BackUpGameState;
      slotMachine.bonusGameOn = false;
      reelState.Resume();
      UpdateButtonStatus();
   }

   /// <summary>
   /// The reward is credited as soon as the wheel stops, and the reel and rule types apply to the
   /// spins that follow.
   /// </summary>
   private void WheelSpinEndCallBack( long _bonusReward, SpinResult_NextGame _nextGame )
   {
      AddCredit( _bonusReward );
      slotMachine.nextReelType = _nextGame.reelType;
      slotMachine.nextRuleType = _nextGame.ruleType;
   }
}
