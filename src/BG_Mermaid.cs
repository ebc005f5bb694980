using DG.Tweening;
using LitJson;
using SingletonPattern;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/*
 * 현재 사용되는 서버 클래스 :
 * 
 * - ResponseUtil
 * - ExtraGame의 대부분의 코드가 재사용됩니다. ExtraGame은 BonusResult와 같은 이 BonusGame에 하드 코딩 된 몇 가지 사항을 제외하고 불변해야 하며 다른 서버 응답 객체를 수행 합니다.
 */
public class BG_Mermaid : ExtraGame
{
	// 팝업 매니저에 등록된 팝업 프리팹 이름, 실제 사용하는 프리팹 오브젝트의 이름은 자유지만 이 상수 변수는 변경하지 마세요
	private const string JackpotResultPopupName = "Pop_ResultRenew";

	// 기본 게임 결과값이 수신되었을 때 실행 되는 이벤트
	public System.Action<long, SpinResult_NextGame> BonusWheelSpinEndCallBack;

	/// <summary>
	/// Set by the caller before StartGame; GetResultCount and OpenChest read exitCondition and
	/// Rewards without a null check.
	/// </summary>
	public BonusGameInfo gameInfo { private get; set; }

	// 보너스 연출 용 환경변수들
	/// <summary>
	///
	/// 게임 준비 이벤트 등을 위함
	///
	/// </summary>
    //This represents whether the game is ready or not, when the related other scenario [selecting items etc.] finished
	private bool isReady = false;

	// 게임 로직
	private int tryIndex = 0;
	/// <summary>
	///
	/// 최종적으로 남는 상자 개수
	///
	/// PREVIOUS:remainIndex
	///
	/// </summary>
	private int triesLeft = 0;

	// 게임 씬 스크립트
	private GameScene gameController;

	/// <summary>
	///
	/// 게임 정보 저장
	///
	/// ExtraGame에서는 BonusGameInfo 객체가 고정되어 범용으로 사용되지만, 베이스에 따라 받는 정보 객체의 설계에 따라 바꿀 여지가 남아 있습니다.
	/// ExtraGame에서도 BonusResult 를 그대로 사용할 수 있으나 베이스 게임의 객체와 정합이 있어야 합니다.
	/// 
	/// PREVIOUS:BonusStageResult
	/// </summary>
	private BonusResult bonusStageResult = null;

	/// <summary>
	///
	/// 초이스 카드 선택 게임에서 선택 이미지
	///
	/// </summary>
	[SerializeField]
	private GameObject selectingObject;

	/// <summary>
	///
	/// 상자 선택 게임에서 상품 이미지
	///
	/// </summary>
	[SerializeField]
	private Sprite[] prizeSprites;

	/// <summary>
	///
	/// 상자 선택 게임에 상품을 선택하지 않은 경우
	///
	/// PREVIOUS:deactiveSprites
	/// </summary>
	[SerializeField]
	private Sprite[] deactiveSprites;

	/// <summary>
	/// 안내 문구
	/// </summary>
	[SerializeField]
	private GameObject guideText;

	/// <summary>
	/// 게임 설명 팝업
	/// </summary>
	[SerializeField]
	private GameObject guidePopup;

	/// <summary>
	///
	/// 배경 이펙트
	///
	/// </summary>
	[SerializeField]
	private AudioClip loopSoundEffect;

	/// <summary>
	/// 상자 열리는 소리
	/// </summary>
	[SerializeField]
	private AudioClip openSound;

	/// <summary>
	/// 잭팟 연출 소리
	/// </summary>
	[SerializeField]
	private AudioClip jackpotSound;

	/// <summary>
	/// 심볼 연출 소리
	/// </summary>
	[SerializeField]
	private AudioClip[] symbolSound;


	// 심볼 연출

	/// <summary>
	///
	/// 잭팟 레벨 별 배경 연출
	///
	/// </summary>
	[SerializeField]
	private Animator jackpotEffect;

	/// <summary>
	///
	/// 곱배기된 당첨금 표시
	///
	/// </summary>
	[SerializeField]
	private EffectiveText multiplierText;

	/// <summary>
	///
	/// 총 당첨금 표시
	///
	/// </summary>
	[SerializeField]
	private EffectiveText prizeText;

	// 총 당첨금 표시 값
	private long _prize = 0;

	/// <summary>
	///
	/// 인어공주 연출
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] jackpotTrigger;

	/// <summary>
	///
	/// 돌고래 연출
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] jackpotMultiplier;

	/// <summary>
	///
	/// 마녀 연출
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] exitTrigger;

	/// <summary>
	///
	/// 니모 연출
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] prizeTrigger1;

	/// <summary>
	///
	///  거북이 연출
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] prizeTrigger2;

	/// <summary>
	///
	/// 진주 연출
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] prizeTrigger3;

	/// <summary>
	///
	/// 돌고래 당첨금 표시 연출
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] prizeMultiplier;

	/// <summary>
	///
	/// 서버 리워드 변수 분류
	///
	/// </summary>
	private enum SYMBOL
	{
		Witch, // 마녀
		Dolphin, // 돌고래
		Nimo, // 니모
		Turtle, // 거북
		Pearl, // 진주
		Mermaid // 인어공주
	}

	/// <summary>
	/// Each symbol has a pair: the plain counter is raised on click, the underscored one catches up
	/// after the click delay, and the animation for a symbol runs only while the two differ.
	/// </summary>
	private int _mermaidCount = 0;
	private int mermaidCount = 0;

	private int _dolphineCount = 0;
	private int dolphineCount = 0;

	private int _witchCount = 0;
	private int witchCount = 0;

	private int _nimoCount = 0;
	private int nimoCount = 0;

	private int _turtleCount = 0;
	private int turtleCount = 0;

	private int _pearlCount = 0;
	private int pearlCount = 0;

	/// <summary>
	///
	/// 잭팟 레벨
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol[] jackpotImages;

	// 잭팟 레벨
	private int _jackpotLevel = 0;


	/// <summary>
	///
	/// 게임 종료 여부 표시
	///
	/// </summary>
	[SerializeField]
	private ToggleSymbol exitText;

	/// <summary>
	///
	///게임중 천천히 스케일링 되는 현재 보너스게임 결과 팝업 UI 오브젝트
	///
	///  PREVIOUS:resultInfoUI
	///
	/// </summary>
	[SerializeField]
	private GameObject resultInfoPanel;

	/// <summary>
	///
	/// 현재 보너스게임 결과 팝업 UI 오브젝트 내부에서 반복 생성될 Content
	/// </summary>
	[SerializeField]
	private GameObject infoPanelContentOriginal;

	/// <summary>
	/// 현재 보너스게임 결과 팝업 UI 오브젝트 내부에서 반복 생성될 컨텐츠 가운데 정렬 보정용
	/// </summary>
	[SerializeField]
	private Vector3 resultInfoContentOffset;

	/// <summary>
	///
	/// 현재 선택한 상자
	///
	/// </summary>
	private int rewardIndex = -1;

	/// <summary>
	/// Serialized in the scene; every box gets ChestSelected as its click handler in SetupBonus.
	/// </summary>
	[SerializeField]
	private List<SecretBox> boxList = new List<SecretBox>();

	// 곱배기
	private long _multiplier = 1;

	/// <summary>
	///
	/// 상자 선택 후 심볼 연출 까지의 딜레이
	///
	/// </summary>
	[SerializeField]
	private float clickActionLength = 1.0f;

	/// <summary>
	///
	/// 심볼 연출 후 결과 연출 까지의 딜레이1
	///
	/// </summary>
	[SerializeField]
	private float iconActionLength = 0.5f;

	/// <summary>
	///
	/// 심볼 연출 후 결과 연출 까지의 딜레이2
	///
	/// </summary>
	[SerializeField]
	private float textActionLength = 0.5f;

	/// <summary>
	///
	/// 보너스 결과 팝업 연출을 변경하여도 기존 보너스게임 결과 팝업 프리팹에 포함된 TextMesh[Pro] 객체들을 변경시키지 않도록 하기 위해 지정한 SortingLayer
	///
	/// </summary>
	[SerializeField]
	private string resultInfoContentLayer = "FrontLayer";

	[SerializeField]
	private float resultInfoScaleDuration = 0.75f;

	public override void StartGame(Action callback, object _param)
	{
		// Base initialization must run before anything here touches shared ExtraGame state.
		base.StartGame(callback, _param); // ExtraGame 클래스 초기화

		gameController = GameScene.CurrentGameScene; //게임 스크립트 받아오기
		// Resetting goes through the property setters, so the text, the window win coin and every
		// toggle start from a known state.
		ResetInfoPanel(); //상단 정보창 초기화
		HideResultInfoPanel();
		selectingObject.SetActive(true);
		guidePopup.SetActive(true); //가이드 초기화
		isReady = false; // 게임 ready 초기화
		guideText.SetActive(false);
		// The request and the coroutine start together; StartAction polls for the parsed result,
		// so a reply that arrives before the coroutine starts is still picked up.
		RequestBonusGame(); // 서버에 게임 요청
		StartCoroutine(StartAction()); //게임 코루틴 시작

	}

	private IEnumerator StartAction()
	{

		Spawn();

		// If the session parameter is null, bonusStageResult stays null and this wait never ends,
		// behind the dialog that reloads Login; a failed reply quits the game instead.
		yield return new WaitWhile(() => bonusStageResult == null); //결과가 올 때 까지 대기

		isReady = true; //게임 시작

		guideText.SetActive(true);

		SetupBonus(); //보너스 게임 시작
	}

	// 새로운 환경 보너스 초기화
	private void Spawn()
	{
		for (var q = 0; q < boxList.Count; q++)
		{
			boxList[q].Spawn();
		}
	}

	/// <summary>
	///
	/// 실제 게임 관련 로직 실행 부분
	///
	/// </summary>
	private void SetupBonus()
	{
		// tryIndex walks miniGame in order, so the server decides the outcome and the chosen box
		// only decides where it is shown.
		tryIndex = 0;

		// 게임 팝업창에 gameInfo.exitCondition로 표시하도록 지정된 잭팟 리스트의 개수를 미리 계산합니다.
		triesLeft = GetResultCount();
		// -1 means no pick is being animated; ChestSelected ignores clicks until it returns to -1.
		rewardIndex = -1;

		for (var q = 0; q < boxList.Count; q++)
		{
			boxList[q].ClickDelegate = ChestSelected;
		}

	}


	/// <summary>
	///
	/// 보너스 게임 UI(팝업)에 표시할 결과의 개수 반환
	///
	/// </summary>
	/// <returns></returns>
	private int GetResultCount()
	{
		// For "WindowAppear", the count stops once every listed key has been matched once,
		// counting duplicates separately. Example: with value ["Witch"] and miniGame
		// ["Nimo","Witch","Pearl"], the Witch is removed at i=1, and at i=2 the empty list returns
		// 2, so two picks are allowed.
		if (gameInfo.exitCondition.type.Equals("WindowAppear"))
		{
			if (gameInfo.exitCondition.value != null && gameInfo.exitCondition.value.Count > 0)
			{
				var conditionList = new List<string>(gameInfo.exitCondition.value);
				for (var i = 0; i < bonusStageResult.miniGame.Count; ++i)
				{
					if (conditionList.Count <= 0)
					{
						return i;
					}

					var item = bonusStageResult.miniGame[i];
					var index = conditionList.IndexOf(item);

					if (index >= 0)
					{
						conditionList.RemoveAt(index);
					}
				}
			}
		}

		// Any other condition type, or an empty list, allows every miniGame entry to be picked.
		return bonusStageResult.miniGame.Count;
	}

	/// <summary>
	///
	/// 게임 클릭 가능 여부 설정
	///
	/// </summary>
	/// <param name="_enable"></param>
	private void SetUserInteractable(bool _enable)
	{

		foreach (var cell in boxList)
		{
			if (!cell.isOpen)
			{
				cell.SetEnable(_enable);
			}
		}
	}

	// gem 클릭 이벤트 (히트 이벤트)
	public void ChestSelected(GameObject touchObject)
	{
		// Blocks a second pick while UpdateInfoPanel is still running for the first one.
		if (rewardIndex >= 0)
		{
			return;
		}
		var chest = touchObject.GetComponent<SecretBox>();

		if (triesLeft > 0)
		{
			//gem 오픈하여 선택한 상품이 배열 번호를 반환
			rewardIndex = OpenChest(chest);

			//당첨된 상품이므로 상세보여주는 코루틴 호출
			if (rewardIndex >= 0)
			{
				StartCoroutine(UpdateInfoPanel());

				// Counted only for a pick that resolved to a reward; an unmatched key leaves
				// rewardIndex at -1 and uses no try.
				triesLeft--;
				if (triesLeft <= 0)
				{
					guideText.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	///
	///  gem 여부
	///
	/// PREVIOUS:SelectChest
	///
	/// </summary>
	/// <param name="chest"></param>
	private int OpenChest(SecretBox chest, bool active = true)
	{
		//뽑을 상품이 남아있다면 (배열선언되어있는 gem)
		if (tryIndex < bonusStageResult.miniGame.Count)
		{
			// Post-increment, so each server key is used once, whichever box asked for it.
			var bonusKey = bonusStageResult.miniGame[tryIndex++];

			//증정할 상품이면
			for (var i = 0; i < gameInfo.Rewards.Count; ++i)
			{
				// The index into Rewards is also used to index prizeSprites and deactiveSprites,
				// and as the SYMBOL value, so all of them must keep the same order.
				if (gameInfo.Rewards[i].Key == bonusKey)
				{
					if (active)
					{
						chest.Open(prizeSprites[i]);

						SoundManager.Instance.PlayClip(openSound, false, 1F, false);
					}
					else
					{
						chest.Open(deactiveSprites[i], true);
					}

					return i;
				}
			}
		}
		// Returned when miniGame is used up or the key is not in Rewards; the box is left
		// unopened.
		return -1;
	}

	/// <summary>
	///
	///  선택하지 않은 상품을 보여주고 연출하기 위한 코루틴
	///
	/// </summary>
	/// <returns></returns>
	private IEnumerator ShowRemains()
	{
		yield return new WaitForSeconds(0.5F);

		foreach (var cell in boxList)
		{
			if (!cell.isOpen)
			{
				// Opening the leftover boxes continues from tryIndex, so they show the remaining
				// server keys in the dimmed sprites; once the keys run out, boxes stay closed.
				OpenChest(cell, false);
			}
		}

		yield return new WaitForSeconds(1.5F);

		if (bonusStageResult.jackpot != null)
		{
			ShowResultJackpotPanel();
			// The final popup waits until the jackpot popup has closed, so the two payouts are
			// shown one after the other.
			yield return new WaitWhile(() => PopupManager.Instance.IsExist(JackpotResultPopupName));
		}

		ShowResultPanel();
	}

	/// <summary>
	///
	/// 잭팟 당첨금 지급을 위한 ResultPanel (2) - 잭팟 당첨금이 지급되는 팝업창
	///
	/// </summary>
	private void ShowResultJackpotPanel()
	{
		long _gotCoins = bonusStageResult.jackpot.coin;
		GameObject popupObj = PopupManager.Instance.PopupResultShow(JackpotResultPopupName, 0.6f);
		PopUp_ResultRenew popup = popupObj.GetComponent<PopUp_ResultRenew>();
		popup.ShowSlotResult(bonusStageResult.jackpot.type, _gotCoins);
		popup.AddCloseListener(() =>
		{
			// The coins are credited only when the popup closes, not when it is shown.
			Singleton<AccountManager>.Instance.AddReward("coin", _gotCoins);
		});
	}

	/// <summary>
	///
	/// 게임 마지막 결과를 보여주는 ResultPanel (3) - 보너스 당첨금이 지급되는 최종 팝업창
	///
	/// </summary>
	private void ShowResultPanel()
	{
		GameObject popupObj = PopupManager.Instance.PopupResultShow("Pop_Result", 0.6f);
		PopUp_Result popup = popupObj.GetComponent<PopUp_Result>();
		popup.ShowSlotResult("bonusgame", bonusStageResult.winCoins);
		popup.AddCloseListener(() =>
		{

			HideResultInfoPanel();
			EndBonusGame();
		});
	}


	/// <summary>
	///
	/// 게임 끝
	///
	/// ExtraGame에서는 이미 기본적인 부분은 구현되어 있으나 필요하다면 더 코드를 추가하세요.
	/// </summary>
	private void EndBonusGame()
	{
		//callback 이 있으면 실행
    	if (BonusWheelSpinEndCallBack != null)
		{
			// 보너스 게임에서 보너스 당첨금과 이후 게임에서 요구되는 데이터 들을 BonusWheelSpinEndCallBack 에 등록된 함수에 보냅니다.
			BonusWheelSpinEndCallBack(bonusStageResult.winCoins, bonusStageResult.nextGame);
		}

		// DailyMission 업데이트
		if (bonusStageResult.dailyMission != null)
		{
			Singleton<DailyMissionManager>.Instance.UpdateDailyMission(bonusStageResult.dailyMission);
		}

		isReady = false;
		// Cleared after the callback and the mission update, since both read from it.
		bonusStageResult = null;

		Quit();
	}

	/// <summary>
	///
	/// 입력이 끝난 후 마무리 하여 보너스 게임 스프라이트 외의 오브젝트 정리
	///
	/// </summary>
	public void Quit()
	{
		selectingObject.SetActive(false);

		QuitGame();
	}

	public override void QuitGame()
	{
		base.QuitGame();
	}

	private IEnumerator PlayLoopSound()
	{
		while (loopSoundEffect != null)
		{
			// 6~15초 텀마다 노이즈(배경사운드) 효과음 출력
			yield return new WaitForSeconds(UnityEngine.Random.Range(6.0f, 15.0f));
			SoundManager.Instance.PlayClip(loopSoundEffect, false, 1F, false);
		}

	}

	// 배수 value
	private long multiplier
	{
		get
		{
			return _multiplier;
		}

		set
		{
			_multiplier = value;

			multiplierText.SetText("x" + _multiplier, _multiplier > 1);

			if (gameController != null)
			{
				// The displayed win is bet times prize times multiplier. Example: bet 100, prize
				// 5, multiplier 3 gives 1500.
				gameController.SetWindowWinCoin(gameController.TotalBet() * _prize * _multiplier);
			}
		}
	}

	// 당첨금 value
	private long prize
	{
		get
		{
			return _prize;
		}

		set
		{
			_prize = value;

			prizeText.SetText("x" + _prize, _prize > 0);
			if (gameController != null)
			{
				gameController.SetWindowWinCoin(gameController.TotalBet() * _prize * _multiplier);
			}
		}
	}

	//잭팟 회차 value
	private int jackpotLevel
	{
		get
		{
			return _jackpotLevel;
		}
		set
		{
			// Only one jackpot image is lit at a time; the old level is switched off before the
			// new one is stored. Level n uses jackpotImages[n-1], so n must not exceed the array
			// length.
			if (_jackpotLevel > 0)
			{
				jackpotImages[_jackpotLevel - 1].ToggleOff();
			}

			_jackpotLevel = value;

			if (_jackpotLevel > 0)
			{
				jackpotImages[_jackpotLevel - 1].ToggleOn();
				SoundManager.Instance.PlayClip(jackpotSound, false, 1F, false);

				//심볼 연출 호출
				jackpotEffect.gameObject.SetActive(true);
				// Restarts the current state from time 0, so repeated level-ups replay the effect.
				jackpotEffect.Play(jackpotEffect.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0);

			}
		}
	}

	//종료 여부 value
	private bool gameOver
	{
		set
		{
			if (value)
			{
				exitText.ToggleOn();
			}
			else
			{
				exitText.ToggleOff();
			}
		}
	}

	/// <summary>
	///
	/// 초기 정보 value - 초기화
	///
	/// </summary>
	private void ResetInfoPanel()
	{
		multiplier = 1;
		prize = 0;
		gameOver = false;

		_mermaidCount = 0; // 인어공주 횟수 초기화
		mermaidCount = 0;
		_dolphineCount = 0; // 돌고래 횟수 초기화
		dolphineCount = 0;
		_witchCount = 0; // 마녀 횟수 초기화
		witchCount = 0;
		_nimoCount = 0; // 니모 횟수 초기화
		nimoCount = 0;
		_turtleCount = 0; // 거북이 횟수 초기화
		turtleCount = 0;
		_pearlCount = 0; // 진주 횟수 초기화
		pearlCount = 0;

		//점선 부분 초기화
		for (var i = 0; i < jackpotTrigger.Length; ++i)
		{
			jackpotTrigger[i].ToggleOff();
		}

		for (var i = 0; i < jackpotMultiplier.Length; ++i)
		{
			jackpotMultiplier[i].ToggleOff();
		}

		for (var i = 0; i < exitTrigger.Length; ++i)
		{
			exitTrigger[i].ToggleOff();
		}

		for (var i = 0; i < prizeTrigger1.Length; ++i)
		{
			prizeTrigger1[i].ToggleOff();
		}

		for (var i = 0; i < prizeTrigger2.Length; ++i)
		{
			prizeTrigger2[i].ToggleOff();
		}

		for (var i = 0; i < prizeTrigger3.Length; ++i)
		{
			prizeTrigger3[i].ToggleOff();
		}

		for (var i = 0; i < prizeMultiplier.Length; ++i)
		{
			prizeMultiplier[i].ToggleOff();
		}

		for (var i = 0; i < jackpotImages.Length; ++i)
		{
			jackpotImages[i].ToggleOff();
		}

	}

	/// <summary>
	///
	/// 상자 선택 후 심볼, 잭팟, 배율, 당첨금 표시를 갱신하는 연출
	///
	/// 당첨 품목의 코드 비교에 따른 연출 처리
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateInfoPanel()
	{
		//UI오브젝트(선택한 상자)가 클릭되면 모든 선택이 불가 하도록 처리
		SetUserInteractable(false);

		// rewardIndex는 미니게임에서 선택한 항목과 보상상품은 배열에서 동일한 인덱스를 같는다는 가정하에 적용되는 코드
		// rewardIndex is a code that applies when the item selected in the mini-game and the reward product have the same index in the array
		long rewardPrize = 0;
		long rewardMultiplier = 0;

		// Only the last coin and the last multiplier entry of the reward list are kept.
		foreach (Reward reward in gameInfo.Rewards[rewardIndex].Value)
		{
			if (reward.type == "coin")
			{
				rewardPrize = reward.value; // 보상 종류가 코인이면 상금 추가 지급
				// Give additional reward if reward type is coin
			}
			else if (reward.type == "multiplier")
			{
				rewardMultiplier = reward.value; //배율 보상이면 배율 추가 지급
				// add additional multiplier if reward type is multiple reward
			}
		}

		//각 해제된 키 카운트 증가
		switch (rewardIndex)
		{
			case (int)SYMBOL.Witch:
				witchCount += 1;
				break;
			case (int)SYMBOL.Dolphin:
				dolphineCount += 1;
				break;
			case (int)SYMBOL.Nimo:
				nimoCount += 1;
				break;
			case (int)SYMBOL.Turtle:
				turtleCount += 1;
				break;
			case (int)SYMBOL.Pearl:
				pearlCount += 1;
				break;
			case (int)SYMBOL.Mermaid:
				mermaidCount += 1;
				break;
		}

		// The clicked box animation plays before any counters are shown.
		yield return new WaitForSeconds(clickActionLength);

		//All of the values that are conditionally executed depending on the actual payout value made from the above code are updated

		//인어공주 심볼 (잭팟) 연출
		if (_mermaidCount != mermaidCount)
		{
			_mermaidCount = mermaidCount;

			// The loop turns on only the new icons, so each array needs at least as many entries
			// as that symbol can appear.
			for (int i = 0; i < _mermaidCount; ++i)
			{
				if (!jackpotTrigger[i].isOn)
				{
					jackpotTrigger[i].ToggleOn();
					SoundManager.Instance.PlayClip(symbolSound[(int)SYMBOL.Mermaid], false, 1F, false);
				}
			}

			yield return new WaitForSeconds(iconActionLength);

			// 상금 연출
			if (_mermaidCount > 0)
			{
				// The level is the Mermaid count plus the Dolphin count, and it moves only once at
				// least one Mermaid has been found. Example: 2 Mermaids and 1 Dolphin give level
				// 3.
				jackpotLevel = _mermaidCount + _dolphineCount;
				yield return new WaitForSeconds(textActionLength);
			}

		}

		//돌고래 심볼 (잭팟 업데이트 + 당첨금 업데이트 (배수 보상 형태로 제공됨)) 연출
		if (_dolphineCount != dolphineCount)
		{
			_dolphineCount = dolphineCount;
			//돌고래 트리거 심볼 에니메이션
			for (int i = 0; i < _dolphineCount; ++i)
			{
				if (!jackpotMultiplier[i].isOn)
				{
					jackpotMultiplier[i].ToggleOn();
					SoundManager.Instance.PlayClip(symbolSound[(int)SYMBOL.Dolphin], false, 1F, false);

				}
			}
			yield return new WaitForSeconds(iconActionLength);

			// 상금 연출
			if (_mermaidCount > 0)
			{
				jackpotLevel = _mermaidCount + _dolphineCount;
				yield return new WaitForSeconds(textActionLength);
			}

			//돌고래 보상 심볼 에니메이션
			for (int i = 0; i < _dolphineCount; ++i)
			{
				if (!prizeMultiplier[i].isOn)
				{
					prizeMultiplier[i].ToggleOn();
					SoundManager.Instance.PlayClip(symbolSound[(int)SYMBOL.Dolphin], false, 1F, false);
				}
			}
			yield return new WaitForSeconds(iconActionLength);

			// 서버 보상에 정의된 배율 갱신
			multiplier += rewardMultiplier;
			yield return new WaitForSeconds(textActionLength);
		}

		//니모 심볼 (당첨금 업) 연출
		if (_nimoCount != nimoCount)
		{
			_nimoCount = nimoCount;

			for (int i = 0; i < _nimoCount; ++i)
			{
				if (!prizeTrigger1[i].isOn)
				{
					prizeTrigger1[i].ToggleOn();
					SoundManager.Instance.PlayClip(symbolSound[(int)SYMBOL.Nimo], false, 1F, false);
				}
			}

			yield return new WaitForSeconds(iconActionLength);

			// 서버 보상에 정의된 기본 상금 갱신
			prize += rewardPrize;
			yield return new WaitForSeconds(textActionLength);
		}

		//거북이 심볼 (당첨금 업) 연출
		if (_turtleCount != turtleCount)
		{
			_turtleCount = turtleCount;

			for (int i = 0; i < _turtleCount; ++i)
			{
				if (!prizeTrigger2[i].isOn)
				{
					prizeTrigger2[i].ToggleOn();
					SoundManager.Instance.PlayClip(symbolSound[(int)SYMBOL.Turtle], false, 1F, false);
				}
			}

			yield return new WaitForSeconds(iconActionLength);
			prize += rewardPrize;
			yield return new WaitForSeconds(textActionLength);
		}

		//진주 심볼 (당첨금 업) 연출
		if (_pearlCount != pearlCount)
		{
			_pearlCount = pearlCount;

			for (int i = 0; i < _pearlCount; ++i)
			{
				if (!prizeTrigger3[i].isOn)
				{
					prizeTrigger3[i].ToggleOn();
					SoundManager.Instance.PlayClip(symbolSound[(int)SYMBOL.Pearl], false, 1F, false);
				}
			}

			yield return new WaitForSeconds(iconActionLength);

			// 서버 보상에 정의된 기본 상금 갱신
			prize += rewardPrize;
			yield return new WaitForSeconds(textActionLength);
		}

		//마녀 심볼 (당첨금 업) 연출 - 게임 오버
		if (_witchCount != witchCount)
		{
			_witchCount = witchCount;

			for (var i = 0; i < _witchCount; ++i)
			{
				if (!exitTrigger[i].isOn)
				{
					exitTrigger[i].ToggleOn();
					SoundManager.Instance.PlayClip(symbolSound[(int)SYMBOL.Witch], false, 1F, false);
				}
			}

			yield return new WaitForSeconds(iconActionLength);
			prize += rewardPrize;
			yield return new WaitForSeconds(textActionLength);
		}

		// triesLeft 에는 GetResultCount에서 미리 계산된 총 대상 잭팟 당첨내역 개수가 보관되어 있습니다.
		if (triesLeft <= 0)
		{
			gameOver = true;
			yield return new WaitForSeconds(textActionLength);
			StartCoroutine(ShowRemains()); //남은 상자 공개 후 결과 팝업을 띄우는 코루틴
		}

		// 선택 다시 진행하도록
		rewardIndex = -1;
		SetUserInteractable(true);
	}

	/// <summary>
	///
	/// 현재 보너스게임 결과 팝업 UI 노출을 연출(스케일링 되면서 부드럽게 가운데에 표시됨)
	///
	/// </summary>
	private void ShowResultInfoPanel()
	{
		resultInfoPanel.SetActive(true);
		resultInfoPanel.transform.localScale = Vector3.zero;
		resultInfoPanel.transform.DOScale(Vector3.one, resultInfoScaleDuration);

		GameObject content = Instantiate(infoPanelContentOriginal);
		content.transform.SetParent(resultInfoPanel.transform, false);
		content.transform.localPosition += resultInfoContentOffset;

		foreach (var renderer in content.GetComponentsInChildren<Renderer>())
		{
			renderer.sortingLayerName = resultInfoContentLayer;
		}
	}

	/// <summary>
	///
	/// 현재 보너스게임 결과 팝업 UI 숨기기
	///
	/// </summary>
	private void HideResultInfoPanel()
	{
		// Children are destroyed before the panel is hidden, so each ShowResultInfoPanel call
		// starts with a single content copy.
		foreach (var child in resultInfoPanel.transform)
		{
			Destroy(((Transform)child).gameObject);
		}
		resultInfoPanel.SetActive(false);
	}

	/// <summary>
	///
	/// 서버에 보너스 게임 리스트를 요청하는 메소드
	///
	/// </summary>
	private void RequestBonusGame()
	{

		var parameter = Singleton<AccountManager>.Instance.CreateSessionParameter();
		if (parameter == null)
		{
			return;
		}

		// The trailing argument is passed through to WWWManager unchanged.
		Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_BONUS_GAME, parameter, RequestBonusGameCallback, 2);

	}

	/// <summary>
	///
	/// 서버로부터 보너스 게임 리스트를 받은 Callback
	///
	/// </summary>
	/// <param name="_jsonResultData"></param>
	private void RequestBonusGameCallback(JsonData _jsonResultData)
	{
		var responseResult = new ResponseUtil(_jsonResultData);
		if (responseResult.IsSuccess == true)
		{
			// 리스폰스에 제공된 출력용 결과 JSON 올려서 파싱 메소드로 전송
			ParseBonusStageResult(responseResult.data.ToJson());

		}
		else
		{
			StopAllCoroutines();
			isReady = false;
			Quit();
		}
	}


	/// <summary>
	///
	/// 서버로부터 보너스 게임 리스폰스에서 제공된 출력용 결과 JSON 파싱
	///
	/// </summary>
	/// <param name="_jsonResultString"></param>
	private void ParseBonusStageResult(string _jsonResultString)
	{
		// LitJson maps fields by name, so BonusResult field names must match the server keys.
		bonusStageResult = JsonMapper.ToObject<BonusResult>(_jsonResultString);
	}

	/// <summary>
	///
	/// 게임 엔진에서 결과를 출력하는 게임 카드에 직접적으로 관여하는 변수들
	/// 서버 결과에 반영되는 항목으로 미니게임 결과 및 잭팟 대상 미니게임 결과등을 담아 낼 수 있음
	///
	/// BonusStageInfo in base scene script
	/// </summary>
	public class BonusGameInfo
	{
		/// <summary>
		///
		/// 미니게임의 선택 항목과 보상 내재
		///
		/// BonusStageRewards in base scene script
		/// </summary>
		public List<KeyValuePair<string, List<Reward>>> Rewards;


		/// <summary>
		/// 게임 종료 조건 구분정보 및 대상 항목 내역
		/// </summary>
		public Condition exitCondition;



		/// <summary>
		///
		/// 게임 종료 조건
		/// </summary>
		public class Condition
		{
			// 조건 중 "WindowAppear" 만 있음
			public string type;
			/// <summary>
			/// Result keys to match against miniGame; a repeated key must be matched once for each
			/// repeat.
			/// </summary>
			public List<string> value;
		}


	}
	/// <summary>
	///
	/// 서버 응답에 나열된 결과 항목 을 JSON 결과로 파싱하여 표시하기 위한 변수들
	///
	/// BonusGameScript는 미니게임(추가게임) 결과를 표시하기 위한 결과 객체를 정의하는 클래스가 필요하고
	/// ExtraGame은 BonusResult 객체가 정의되어 있습니다.
	/// BonusResult와 고 머신(베이스 게임 스크립트) 에서 상호 호환이 되어야 할 것입니다.
	/// </summary>
	public class BonusResult
	{
		public long reward; // 배팅금에 배율이 곱해진 베이스 게임에서 지급된 순수 보상
		public long bettingCost;// 배팅금
		public long winCoins; //마지막 보상금 final payout
		public long remainCoins;
		public bool endBonusGame;

		/// <summary>
		///
		/// 미니게임을 통해 순서대로 열리는 상자의 결과 키 목록
		///
		/// </summary>
		public List<string> miniGame;

		/// <summary>
		///
		/// 잭팟 여러 단계 가운데 무엇에 해당하는가?
		///
		/// </summary>
		public SpinResult_Jackpot jackpot;

		/// <summary>
		///
		/// 현재 게임에서 다음 게임으로 갈 때의 정보
		///
		/// </summary>
		public SpinResult_NextGame nextGame;

		/// <summary>
		///
		/// 데일리 미션 정보
		///
		/// </summary>
		public DailyMission.DailyMissionData dailyMission;
	}
}
