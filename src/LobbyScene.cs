/*
 * Builds and runs the lobby's paged grid of slot-machine buttons. OnStart asks the base class for
 * the machine list. OnSlotMachineListSuccess then works out the page count, places banner bodies
 * in grid columns, fills every cell with a machine button or a locked filler, and lays the pages
 * side by side in the scroll content. Page, Prev, Next and the toggles all go through the Page
 * setter, which wraps the index and keeps the matching toggle on. OnEnable and OnDisable pair the
 * jackpot subscription and music, while the bonus methods drive the daily bonus popup, the
 * free-shop notice and a random loop sound.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LobbyScene : Lobby
{
	public AudioClip backgroundMusic;
	public AudioClip dailyBonusMusic;
	[SerializeField] private AudioClip loopSoundEffect;
	[SerializeField] public LobbyBottomPanel lobbyBottom;

	[SerializeField] GameObject GameButtonScroll;
	[SerializeField] GameObject GameButtonPage;

	[SerializeField] RectTransform scrollView;
	[SerializeField] GameObject GameButtonCanvas;
	[SerializeField] RectTransform BackgroundPanel;
	[SerializeField] RectTransform ScrollContentPanel;
	[SerializeField] ScrollRectSnap_CS ScrollSnapSetting;
	[SerializeField] GameObject LeftArrow;
	[SerializeField] GameObject RightArrow;
	[SerializeField] CanvasScaler canvasScaler;
	[SerializeField] RectTransform CanvasRect;


	[SerializeField] string[] BannerIdname = new string[7] { "Banner_1", "Banner_2" , "Banner_3" ,"Banner_4","Banner_5","Banner_6","Banner_7" };

	/// <summary>
	/// BannerMax groups banner types in threes for a page estimate; SlotCapacity is the cell count
	/// of a page with no banner (five columns of two); each of up to BannerCapacity banner bodies
	/// on a page takes the place of one column.
	/// </summary>
	private int BannerMax = 3;
	private int SlotCapacity = 10;
	private int BannerCapacity = 2;

	/// <summary>
	/// Cursor into BannerI shared by every makeBannerBody call, so each banner body continues from
	/// the group where the previous body stopped.
	/// </summary>
	private int SettingBannerIndex = 0;

	private BannerInfo BannerI;

	public GameObject timeBonusCanvas;
	[SerializeField] GameObject freeShopBonusNotice;
	public GameObject[] gameButtonPanel;
	public GameObject TogglePanel;
	public Toggle[] ToggleGroup;

	private bool dailyBonusActivate = false;


	private int currentPage = 0;
	public int Page
	{
		get {
			return currentPage;
		}
		// Equal values return at once, which also ends the chain when SetActivePage turns a toggle
		// on and its listener sets Page to the index it already has. Out-of-range values wrap by
		// assigning Page again: -1 becomes the last index and Length becomes 0.
		set {
			if ( currentPage == value)
				return;

			currentPage = value;
			if( Page < 0)
			{
				Page = ( gameButtonPanel.Length - 1 );
			}
			else if( Page > ( gameButtonPanel.Length - 1 ) )
			{
				Page = 0;
			}

			SetActivePage();

			SoundHelper.PlayEffect(  SoundHelper.FX_ID.PAGE_MOVE , false , 1f);
		}
	}

	private GameObject currentActivePage;




	public void Prev()
	{
		Page--;
	}
	
	public void Next()
	{
		Page++;
	}

	/// <summary>
	/// Acts only on a toggle being switched on, so the toggle the group switches off does not move
	/// the page.
	/// </summary>
	public void PageChangeByToggle( Toggle _t  )
	{
		for( int i = 0; i < ToggleGroup.Length; i++ )
		{
			if( ToggleGroup[i] == _t )
			{
				if( _t.isOn )
					Page = i;
			}
		}
	}

	public void UpdatePageCursor( int _cur )
	{
		Page = _cur;
	}
	

	/// <summary>
	/// Turning the toggle on fires its onValueChanged listener, which sets Page to its current
	/// value and so returns without further work.
	/// </summary>
	private void SetActivePage()
	{
		currentActivePage = gameButtonPanel[ Page ] ;
		ToggleGroup[Page].isOn = true;
	}

	/// <summary>
	/// Maps each jackpot machine's info to its animated label; filled while the buttons are built
	/// and read by RefreshJackpotPrize. Dictionary.Add throws if the same info is added twice.
	/// </summary>
	private Dictionary< MachineShortInfo, NumberSynchronizing > jackpotPrizeTexts = new Dictionary<MachineShortInfo, NumberSynchronizing>( );

	void Awake()
	{
		// GameButtonPage serves only as a template and is hidden; the canvas reference width is
		// kept while its height is fixed at 800.
		GameButtonPage.SetActive(false);

		canvasScaler.referenceResolution = new Vector2( canvasScaler.referenceResolution.x, 800f);
	}
	
	/// <summary>
	/// Order matters: bonus canvases are hidden before the list request, and ShowBonusSpinDelegate
	/// is assigned before ShowBonusCanvases may switch the daily bonus button on. The canvas rect's
	/// upper-right edge is then pinned to its anchors, and the background is stretched to the
	/// canvas width.
	/// </summary>
	protected override void OnStart()
	{
		HideAllBonusCanvases();

		base.GetSlotMachineList();

		lobbyBottom.ShowBonusSpinDelegate = ShowBonusSpin;
		
		ShowBonusCanvases();

		CanvasRect.offsetMax = Vector2.zero;
		BackgroundPanel.sizeDelta = new Vector2(CanvasRect.rect.width , BackgroundPanel.sizeDelta.y);

		StartCoroutine(PlayLoopSound());
	}

	/// <summary>
	/// RefreshJackpotPrize is subscribed on every enable and removed in OnDisable, so the pair
	/// keeps one subscription. Screen.sleepTimeout is in seconds.
	/// </summary>
	private void OnEnable()
	{		
		SoundManager.Instance.ClearMusic();
		SoundManager.Instance.PlayMusic( backgroundMusic );

		Screen.sleepTimeout = 300;
		SingletonPattern.Singleton<SlotMachineManager>.Instance.OnJackpotPrizePoolUpdate += RefreshJackpotPrize;
	}



	/// <summary>
	/// IsAlive and CurrentInstance are checked so the managers are touched only while they still
	/// exist; jackpot polling started after the buttons were built is stopped here.
	/// </summary>
	private void OnDisable()
	{
		if(SoundManager.IsAlive)
		{	
			SoundManager.Instance.ClearMusic();
		}

		if(SingletonPattern.Singleton<SlotMachineManager>.CurrentInstance != null)
		{
			SingletonPattern.Singleton<SlotMachineManager>.Instance.StopJackpotPrizeUpdate();
			SingletonPattern.Singleton<SlotMachineManager>.Instance.OnJackpotPrizePoolUpdate -= RefreshJackpotPrize;
		}
	}



	protected override void OnSlotMachineListSuccess(List<EventBannerInfo> _bannerInfo)
	{
		BannerI = new BannerInfo( _bannerInfo );

		//배너 갯수
		int bannerTypeCount = BannerI.BannerCounts.Count;
		
		//슬롯 갯수

		int slotMachineCount = SingletonPattern.Singleton<SlotMachineManager>.Instance.numberOfMachines;


		int entireBannerCnt = bannerTypeCount;

		// The number of banner groups of three, ceil(n / 3), replaces the banner count only when
		// it is larger; for n = 5 it is 2, so entireBannerCnt stays 5.
		int bannerPageCnt = Mathf.CeilToInt( bannerTypeCount / (float)BannerMax );
		if( bannerPageCnt > entireBannerCnt )
			entireBannerCnt = bannerPageCnt;


		int[] BannerEachPageNum = new int[entireBannerCnt];

		int bannerTotal = bannerTypeCount;
		// Spreads bannerTotal over the entries, each taking ceil(remaining / entries left), so the
		// counts differ by at most one, with larger ones first; 5 banners over 5 entries give 1
		// each.
		for(int i = 0 , eachCount = 0 ; i < entireBannerCnt ;i++)
		{
			eachCount = Mathf.CeilToInt(bannerTotal / (float)( entireBannerCnt - i));

			BannerEachPageNum[i] = eachCount;
			bannerTotal -= eachCount;
		}
		

		// Each banner body uses one column of two cells, so it counts as two slots. Example: 13
		// machines and 3 banners give 13 + 6 = 19 slots and ceil(19 / 10) = 2 pages.
		int realSlotTotalCount = slotMachineCount + ( entireBannerCnt * 2 );

		int pageCount = Mathf.CeilToInt( realSlotTotalCount / (float)SlotCapacity );




		// Ensures enough pages for every banner body at two per page; 3 bodies give 1.5, which is
		// below 2 pages, so the count stays.
		float CountEndBanner = entireBannerCnt / (float)BannerCapacity;


		if( CountEndBanner > pageCount )
			pageCount = Mathf.CeilToInt( CountEndBanner );

		// The inspector arrays are replaced only when there is at least one page.
		if( pageCount > 0 )
		{
			gameButtonPanel = new GameObject[ pageCount ];
			ToggleGroup = new Toggle[ pageCount ];
		}

		// Index into BannerEachPageNum, advanced once per banner body across all pages.
		int switchPageListCnt = 0;


		GameObject prefabBtn = UserResourceLoad.PrefabLoad( "Lobby/" , "GameButtonPage" );
		GameObject pafebToggleBtn = UserResourceLoad.PrefabLoad( "Lobby/" , "Toggle" );
		
		GameObject prefabBanner = UserResourceLoad.PrefabLoad( "Lobby/" , "Banner_Body" );



		for( int page = 0 ; page < pageCount ; page++ )
		{
			// Each page is an empty holder for its grid and banner bodies, later moved under a
			// scroll panel.
			GameObject entireBox = new GameObject();

			entireBox.transform.SetParent( GameButtonCanvas.transform );
			entireBox.transform.localPosition = Vector3.zero;
			entireBox.transform.localScale = Vector3.one;


			GameObject gameButtonPageTem = (GameObject)GameObject.Instantiate(prefabBtn);
			gameButtonPanel[page] = gameButtonPageTem;
			gameButtonPageTem.transform.SetParent( entireBox.transform );
			gameButtonPageTem.transform.localScale = Vector2.one;

			GridLayoutGroup glg = gameButtonPageTem.GetComponent< GridLayoutGroup >();

			// Page p gets the banner bodies left after two per earlier page, capped at 2 and
			// floored at 0: with 3 bodies, page 0 gets 2 and page 1 gets 1.
			int bannerBodyCount = System.Math.Min( BannerCapacity , entireBannerCnt - page * BannerCapacity );
			if(bannerBodyCount < 0)bannerBodyCount = 0;

			// Each body is 266 wide and removes one grid column, so the grid shifts right by half
			// of that per body; bodies start at -532 and step by 266.
			float pageFix = bannerBodyCount * 133f;

			// A page holds constraintCount * 2 cells: 10 with no banner, 8 with one body, 6 with
			// two.
			glg.constraintCount = ( SlotCapacity / 2 ) - bannerBodyCount;

			if(bannerBodyCount > 0)
			{
				float bannerStartPos = -532f ;

				for(int k = 0 ; k < bannerBodyCount ; k++)
				{
					makeBannerBody( prefabBanner , entireBox.transform , bannerStartPos + (k * 266 ) , BannerEachPageNum[ switchPageListCnt ] );

					switchPageListCnt += 1;
				}

			}

			gameButtonPageTem.transform.localPosition = new Vector2( pageFix , 0f ); 

			// toggleButton is declared inside the loop, so each listener captures its own page's
			// toggle.
			Toggle toggleButton = GameObject.Instantiate(pafebToggleBtn).GetComponent<Toggle>();
			ToggleGroup[page] = toggleButton;
			toggleButton.transform.SetParent( TogglePanel.transform, false);
			ToggleGroup[page].group = TogglePanel.GetComponent<UnityEngine.UI.ToggleGroup>();
			ToggleGroup[page].isOn = false;

			ToggleGroup[page].onValueChanged.AddListener( (bool a) => { PageChangeByToggle( toggleButton ); } );

		}





		GameObject prefabJackPotObj = UserResourceLoad.PrefabLoad( "Lobby/" , "RoomButtonJackpot" );
		GameObject prefabOpenToAllObj = UserResourceLoad.PrefabLoad("Lobby/", "OpenToAll");
		GameObject prefabNewSlotObj = UserResourceLoad.PrefabLoad("Lobby/", "NewSlot");
		GameObject prefabHotSlotObj = UserResourceLoad.PrefabLoad("Lobby/", "HotSlot");
		GameObject prefabCommingSoonObj = UserResourceLoad.PrefabLoad("Lobby/", "CommingSoon");
		GameObject prefabDefaultSlotMachine = UserResourceLoad.PrefabLoad("Lobby/", "RoomButton");


		// idx walks every grid cell in page order and selects the machine at that index; in the
		// example above, 14 cells hold 13 machines and one filler.
		int idx = 0;
		int commingsoonCount = 0;
		for(int i = 0; i < pageCount ; i ++)
		{
			GridLayoutGroup glg = gameButtonPanel[i].GetComponent< GridLayoutGroup>();
			for( int j = 0 ; j < (glg.constraintCount * 2 )  ; j++ )
			{
				if(SingletonPattern.Singleton<SlotMachineManager>.Instance.numberOfMachines > idx)
				{
					MachineShortInfo info = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetMachineInfoAtIndex(idx);
					// Machines whose scene is not available use the default prefab and the
					// low-version background; available ones use a prefab named by their id under
					// Lobby/ when one loads.
					bool isAvailablePlatform = SingletonPattern.Singleton<SceneLoader>.Instance.IsAvailableScene(info.id);

					GameObject prefabButtonRoom = prefabDefaultSlotMachine;
					if(isAvailablePlatform)
					{
						GameObject customSlotObj = UserResourceLoad.PrefabLoad("Lobby/", info.id);
						if(customSlotObj != null)
						{
							prefabButtonRoom = customSlotObj;
						}
					}

					GameObject objSlotMachine = GameObject.Instantiate(prefabButtonRoom);
					objSlotMachine.name = info.type;
					objSlotMachine.transform.SetParent( gameButtonPanel[i].transform );
					objSlotMachine.transform.localScale = Vector2.one;

					RoomButton rb = objSlotMachine.GetComponent<RoomButton>();
					rb.id = info.id;
					rb.clickListener = OnRoomClick;

					// The second argument is true for machines not in development, and that flag
					// is what lets RoomButton react to clicks and hover.
					rb.CheckSlotLevel(info.minLevel, !info.isDeveloping, info.isOpenToAll, !isAvailablePlatform);

					// In-development machines get only the coming-soon overlay; jackpot,
					// open-to-all and new or hot badges apply to the rest, with new taking
					// precedence over hot.
					if(info.isDeveloping)
					{
						if(prefabCommingSoonObj!=null)
						{
							GameObject developingObj = GameObject.Instantiate(prefabCommingSoonObj);
							developingObj.transform.SetParent(objSlotMachine.transform, false);
						}
					}
					else
					{
						if(!string.IsNullOrEmpty(info.jackpot))
						{
							GameObject jobj = GameObject.Instantiate(prefabJackPotObj);
							jobj.transform.SetParent( objSlotMachine.transform,  false );

							NumberSynchronizing numberSync = jobj.GetComponentInChildren<NumberSynchronizing>();
							jackpotPrizeTexts.Add( info, numberSync);
						}
						if(info.isOpenToAll)
						{
							if(prefabOpenToAllObj!=null)
							{
								GameObject otaobj = GameObject.Instantiate(prefabOpenToAllObj);
								otaobj.transform.SetParent(objSlotMachine.transform, false);
							}
						}
						if(isAvailablePlatform)
						{
							if(info.isNew)
							{
								if( prefabNewSlotObj != null )
								{
									GameObject ggg = GameObject.Instantiate( prefabNewSlotObj );
									ggg.transform.SetParent( objSlotMachine.transform , false );
								}
							}
							else if(info.isHot)
							{
								if( prefabHotSlotObj != null )
								{
									GameObject ggg = GameObject.Instantiate( prefabHotSlotObj );
									ggg.transform.SetParent( objSlotMachine.transform , false );
								}
							}
						}
					}
				}
				else
				{
					// Cells beyond the machine list get a locked default button; only the first
					// two of these get the coming-soon overlay.
					GameObject objComming = GameObject.Instantiate( prefabDefaultSlotMachine );
					objComming.name = "Coming Soon!!";
					objComming.transform.SetParent( gameButtonPanel[i].transform );
					objComming.transform.localScale = Vector2.one;

					if( prefabCommingSoonObj != null && commingsoonCount < 2 )
					{
						GameObject cs = GameObject.Instantiate( prefabCommingSoonObj );
						cs.transform.SetParent( objComming.transform , false );
						++commingsoonCount;
					}

					RoomButton rb = objComming.GetComponent<RoomButton>();
					rb.IsLock = true;
					rb.CheckSlotLevel(-1, false, false, false);
				}
				idx++;
			}
		}

		// Page holders are hidden while they are moved and shown again one by one in the layout
		// loop below.
		foreach (GameObject GBP in gameButtonPanel)
			GBP.transform.parent.gameObject.SetActive(false);
		currentActivePage = gameButtonPanel[0];
		

		SetActivePage();

	
		scrollView.sizeDelta	= new Vector2( CanvasRect.sizeDelta.x , scrollView.sizeDelta.y);


		// Pages are 1340 apart and centred at half a page plus 1340 per index: page 2 sits at 670
		// + 2680 = 3350, and the content width is pageCount * 1340.
		float pageMove = 1340f;
		float pageHalf = pageMove * 0.5f;




		ScrollContentPanel.sizeDelta = new Vector2( pageCount * pageMove, ScrollContentPanel.sizeDelta.y);

		
		for(int i = 0 ; i < pageCount ; i++)
		{
			GameObject empBox = new GameObject();
			empBox.name = "slotPanel_" + i.ToString();
			RectTransform refBox = empBox.AddComponent<RectTransform>();

			empBox.transform.SetParent( ScrollContentPanel.transform );
			empBox.transform.localScale = Vector3.one;
			empBox.transform.localPosition = new Vector2(pageHalf + (pageMove * i) , 0f);




			gameButtonPanel[i].transform.parent.SetParent( refBox.transform );

			gameButtonPanel[i].transform.parent.localScale = Vector3.one;
			gameButtonPanel[i].transform.parent.localPosition = Vector3.zero;
			// Keeps the grid's banner offset on x but clears y.
			gameButtonPanel[i].transform.localPosition = new Vector3( gameButtonPanel[i].transform.localPosition.x , 0f  ,	0f );

			gameButtonPanel[i].transform.parent.gameObject.SetActive(true);
		}

		// Jackpot polling starts only after the labels are registered; OnDisable stops it.
		SingletonPattern.Singleton<SlotMachineManager>.Instance.StartJackpotPrizeUpdate();

		SingletonPattern.Singleton<CashShopManager>.Instance.CheckDailySubscription( false );
		SingletonPattern.Singleton<CashShopManager>.Instance.CheckSpecialOffers();

		// While the daily bonus is still collectable, the free-shop notice waits until the bonus
		// popup is hidden in OnHideBonusSpin.
		if(!SingletonPattern.Singleton<BonusManager>.Instance.IsDailyBonusCollectable())
		{
			CheckFreeShopBonus();
		}

		SingletonPattern.Singleton<AccountManager>.Instance.GetMailData( );


		
	}

	/// <summary>
	/// Creates one banner body at x = _startPos and fills it with _bannerCount banner groups from
	/// BannerI, starting at SettingBannerIndex. Each group's contents go under the body's mask and
	/// into lb.Banners by their position in the group, so Banners needs room for the largest group;
	/// the index then advances so the next body starts at the following group.
	/// </summary>
	private void makeBannerBody( GameObject _bannerBodyObj , Transform _parent , float _startPos , int _bannerCount )
	{
		GameObject bannerBody = GameObject.Instantiate( _bannerBodyObj );
		bannerBody.transform.SetParent( _parent );
		bannerBody.transform.localScale = Vector3.one;
		bannerBody.transform.localPosition = new Vector3( _startPos , 0f );

		LobbyBanner lb = bannerBody.GetComponent< LobbyBanner >();
		for( int p = 0 ; p < _bannerCount ; p++ )
		{
			for( int k = 0 ; k < BannerI.BannerCounts[ SettingBannerIndex ] ; k++ )
			{
				string bannerType = BannerI.BannerTypes[ SettingBannerIndex ][ k ];


				GameObject bannerObj = UserResourceLoad.PrefabLoad( "Lobby/" , "Banner_content" );


				bannerObj = GameObject.Instantiate( bannerObj );
				LobbyBannerContent lbc = bannerObj.GetComponent<LobbyBannerContent>();
				lbc.SetBannerInfo( bannerType , BannerI.BannerTimes[ SettingBannerIndex ][ k ] , BannerI.BannerId[ SettingBannerIndex ][ k ] , BannerI.BannerBG[ SettingBannerIndex ][ k ] , BannerI.BannerActive[ SettingBannerIndex ][ k ] );
				
				bannerObj.transform.SetParent( lb.Mask.transform );

				
				bannerObj.transform.localPosition = Vector3.zero;
				bannerObj.transform.localScale = Vector3.one;

				lb.Banners[k] = bannerObj;

			}

			lb.SetBannerInfo( BannerI.BannerCounts[ SettingBannerIndex ] );


			SettingBannerIndex++;
		}
	}


    private void OnRoomClick( object target )
    {
		string id = ( target as RoomButton).id;
		var machineInfo = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetMachineInfo(id);
    }


	#region

	private void HideAllBonusCanvases()
	{
		// Clearing this flag silences the loop sound until the popup is shown again.
		dailyBonusActivate = false;

		if(timeBonusCanvas != null)
		{
			timeBonusCanvas.SetActive(false);
		}
	}

	private void ShowBonusCanvases()
	{ 	
		if(timeBonusCanvas != null)
		{
			timeBonusCanvas.SetActive(true);

			TimeBonus timeBonus = timeBonusCanvas.GetComponentInChildren<TimeBonus>();
			// The countdown is the next bonus time minus now; a bonus already due gives a negative
			// span.
			TimeSpan timeForNextBonus = SingletonPattern.Singleton<AccountManager>.Instance.nextTimeBonusTime - DateTimeUtil.currentTime;
			timeBonus.Refresh(timeForNextBonus);
		}

		if(SingletonPattern.Singleton<BonusManager>.Instance.IsDailyBonusCollectable())
		{
			lobbyBottom.CheckDailyBonusOn(true);
		}
	}

	private void ShowBonusSpin()
	{
		// Skips if the popup is already open; OnHideBonusSpin is handed to the popup as its hide
		// callback, and the flag lets PlayLoopSound play while it is shown.
		if(!PopupManager.Instance.IsExist("Pop_DailyBonus"))
		{
			PopupManager.Instance.PopupShow("Pop_DailyBonus", false, new List<object>() { new UnityEngine.Events.UnityAction(OnHideBonusSpin) }, 0.6f);
			dailyBonusActivate = true;
		}
		
	}

	/// <summary>
	/// Reverses ShowBonusSpin: restarts the lobby music and shows the free-shop notice only if free
	/// coins are collectable.
	/// </summary>
	private void OnHideBonusSpin()
	{
		dailyBonusActivate = false;

		SoundManager.Instance.PlayMusic(backgroundMusic);

		CheckFreeShopBonus();
	}

	/// <summary>
	/// Animates every registered jackpot label to its machine's current prize over twice the
	/// manager's update interval.
	/// </summary>
	private void RefreshJackpotPrize()
	{
		foreach(var info in jackpotPrizeTexts.Keys)
		{
			jackpotPrizeTexts[info].SetNumberText(info.jackpotPrize, SingletonPattern.Singleton<SlotMachineManager>.Instance.jackpotPrizeUpdateTerm * 2f);
		}
	}

	public void OnClickCashShop()
	{
		freeShopBonusNotice.SetActive(false);
	}

	private void CheckFreeShopBonus()
	{
		freeShopBonusNotice.SetActive(SingletonPattern.Singleton<BonusManager>.Instance.IsFreeShopCoinsCollectable());
	}

    #endregion

	/// <summary>
	/// Ends at once if no clip is assigned; otherwise every 10 to 30 seconds it plays the clip, but
	/// only while the daily bonus popup is marked active.
	/// </summary>
	IEnumerator PlayLoopSound()
    {
        while (loopSoundEffect != null)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(10.0f, 30.0f));

            if (dailyBonusActivate == true)
            {
                SoundManager.Instance.PlayClip(loopSoundEffect, false);
            }
        }
    }
}
