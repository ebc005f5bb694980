/*
 * Runs the cash shop popup, which switches between a coin-package board and a subscription board.
 * Each time the popup starts or is recalled it asks CashShopManager to initialize and registers
 * Refresh as the init callback, so the product views are rebuilt once the manager has data.
 * Refresh fills coin products into either preset grid panels or a scrolling list built from
 * prefabs, rebuilds the subscription list, updates the event multiplier labels, may show the
 * beginner pack popup once per opening, and updates the free bonus panel. The free bonus cooldown
 * is held in one TimeSpan field that TimeIntervalManager ticks once a second until it reaches
 * zero.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class CashShopPopup : PopUpCommon
{
	[SerializeField]
	GameObject Board_Coins;
	[SerializeField]
	GameObject Board_Subscription;
	[SerializeField]
	GameObject Bt_Coins;
	[SerializeField]
	GameObject Bt_Coins_Begin;


	/// <summary>
	/// Built by RefreshCategory, one button per category key; SelectCategory walks it to disable
	/// the button of the current category.
	/// </summary>
	List<Button> categoryButtons;

	/// <summary>
	/// Preset grid panels; when this list has entries, Refresh fills them instead of building the
	/// scrolling list.
	/// </summary>
	[SerializeField]
	List<CashItemPanel> Items;

	[SerializeField]
	GameObject ScrollView;
	[SerializeField]
	GameObject ContentsObj;

	[SerializeField]
	GameObject coinEventStiker;			// 재화 상품 이벤트 
	[SerializeField]
	GameObject subscriptionEventStiker; // 구독상품 이벤트

	[SerializeField]
	Text coinEventText;			// 재화 상품 배율 	
	[SerializeField]
	Text subscriptionEventText;// 구독상품 배율
	/// <summary>
	/// Key into CashShopManager.Instance.items used by RefreshItem and RefreshGridItem.
	/// </summary>
	string currentCategory = "coinPackage";

	/// <summary>
	/// Reset to true by StartPopUp and cleared by RefreshBeginnerPack, so the beginner pack offer
	/// shows at most once per opening.
	/// </summary>
	bool showBeginnerPopup = true;

	[SerializeField]
	GameObject Cash_FreeBonusCollect;
	[SerializeField]
	GameObject Cash_FreeBonusCooling;
	[SerializeField]
	Text Cash_FreeBonusCoolingTime;
	[SerializeField]
	Text Cash_FreeBonusCollectCoin;
	[SerializeField]
	ParticleSystem FreeBonusCollectEffect;
	/// <summary>
	/// The {0} slot receives the remaining cooldown text built in UpdateFreeBonusCooltime.
	/// </summary>
	[SerializeField]
	string nextFreeShopBonusTextFormat = "Next in <color=#DD3300FF><size=22>{0}</size></color>";

	[SerializeField]
	RectTransform subscriptionContent;

	/// <summary>
	/// Holds the beginner pack product between RefreshBeginnerPack and the delayed
	/// OnCash_BeginnerPack call that shows it.
	/// </summary>
	Table.Product.Item Cash_Beginner_Product;

	void Start()
	{
		// Opens on the coin board by default.
		CoinsButtonClicked();
	}

	public override void RecallPopUp ()
	{
		base.RecallPopUp ();
		CashShopManager.Instance.Initialize();

		// Registers Refresh so the lists are redrawn after the manager has loaded its product
		// data.
		CashShopManager.Instance.SetInitializeCallback(Refresh) ;
	}

	public override  void StartPopUp ()
	{
		base.StartPopUp ();

		showBeginnerPopup = true;

		// init 일 경우 상품 목록이 null로 되는 문제가 있음
		CashShopManager.Instance.Initialize();

		CashShopManager.Instance.SetInitializeCallback(Refresh) ;
	
		// The response sets the next bonus time and the collectable coin label through
		// CheckFreeBonusCallback.
		BonusManager.Instance.CheckFreeShopBonus(CheckFreeBonusCallback);

		CoinsButtonClicked() ;

	}
	public void Refresh()
	{
		// Picks the beginner or normal coin tab before the products are drawn.
		SetFrameTheme(CashShopManager.Instance.IsBeginnerPackUsable);
		ContentsObj.SetActive(true);
		if (Items.Count > 0)
		{
			if(ScrollView != null)
			{
				ScrollView.SetActive(false);
			}
			RefreshGridItem();
		}
		else
		{
			if(ScrollView != null)
			{
				ScrollView.SetActive(true);
			}
			RefreshItem();
		}
        RefreshSubscription();

		Cash_Refresh_SideMenus() ;

		// 상품 이벤트 상황 체크

		int value = CashShopManager.Instance.GetEventvalueFromType( "coinPackage" ) ;
		int multiple = CashShopManager.Instance.BeginnerPackMultiple ;
		int result = value * multiple ;

		// 구독 상품의 배율
		int subValue = CashShopManager.Instance.GetEventvalueFromType ("coinCharger");


		

		if (coinEventText != null)
		{
			coinEventText.text = result.ToString();
		}

		if (subscriptionEventText != null)
		{
			subscriptionEventText.text = subValue.ToString() ;
		}
		
	}

	void SetFrameTheme(bool _beginnerOn)
	{
		// Only one of the two coin tab buttons is visible at a time.
		Bt_Coins.SetActive(!_beginnerOn);
		Bt_Coins_Begin.SetActive(_beginnerOn);

		// While the coin board is showing, clicking the now-visible tab keeps it selected after
		// the swap.
		if(Board_Coins.activeSelf)
		{
			GameObject _target = (_beginnerOn) ? Bt_Coins_Begin : Bt_Coins;
			_target.GetComponent<UiTabButton>().OnTabClick();
		}
	}

	protected override void ClosePopupCall()
	{
		// Stops the per-second cooldown tick so it does not keep running after the popup closes.
		TimeIntervalManager.Instance.RemoveSecondIntervalFunction(UpdateFreeBonusCooltime);
	}

	public void CloseButtonClicked()
	{
		ClosePopup();
	}

	public void CoinsButtonClicked()
	{
		Board_Coins.SetActive(true);
		Board_Subscription.SetActive(false);

		int value = CashShopManager.Instance.GetEventvalueFromType( "coinPackage" ) ;
		int multiple = CashShopManager.Instance.BeginnerPackMultiple ;
		// Same product as in Refresh; a value of 1 means no event, so the sticker only appears
		// above 1, e.g. 1 × 2 = 2 shows it.
		int result = value * multiple ;
		

		if(coinEventStiker != null)
		{
			coinEventStiker.SetActive( result > 1 );			// 재화 상품의 배율 이벤트가 활성화 된 상황이면 이벤트 스티커를 표시

		}
		if(subscriptionEventStiker != null)
		{
			subscriptionEventStiker.SetActive( false );			// 구독 상품 이벤트는 등장하지 않음

		}
	}

	public void SubscriptionButtonClicked()
	{
		Board_Coins.SetActive(false);
		Board_Subscription.SetActive(true);
		// 구독 상품의 배율
		int value = CashShopManager.Instance.GetEventvalueFromType ("coinCharger");
	

		if(coinEventStiker != null)
		{
			coinEventStiker.SetActive( false );			// 일단 false

		}
		if(subscriptionEventStiker != null)
		{
			subscriptionEventStiker.SetActive( value > 1 );			// 구독 상품의 배율 이벤트가 활성화 된 상황이면

		}
	}

	void SelectCategory(string name)
	{
		currentCategory = name;
		foreach (Button b in categoryButtons)
		{
			// The button whose GameObject name equals the category is disabled to mark it as
			// selected.
			b.interactable = b.gameObject.name != currentCategory;
		}
		RefreshItem();
	}

	void CategoryButtonClicked()
	{
		GameObject selectedButton = EventSystem.current.currentSelectedGameObject;
		// Uses the clicked button's label as the category name; RefreshCategory sets both the name
		// and the label to the key, so they match.
		string name = selectedButton.GetComponentInChildren<Text>().text;
		SelectCategory(name);
	}

	void RefreshCategory()
	{
		categoryButtons = new List<Button>();
		GameObject go;
		Transform categoryPanel = transform.FindChild("CategoryPanel");
		GameObject prefab = UserResourceLoad.PrefabLoad("Shop/","CategoryItem");
		foreach (string key in CashShopManager.Instance.items.Keys)
		{
			go = Instantiate(prefab);
			go.transform.SetParent(categoryPanel, false);
			go.name = key;
			go.GetComponentInChildren<Text>().text = key;
			Button button = go.GetComponentInChildren<Button>();
			button.onClick.AddListener(CategoryButtonClicked);
			categoryButtons.Add(button);
		}

		// Starts on the coin package category after the buttons are built.
		SelectCategory("coinPackage");
	}

	/// <summary>
	/// refresh normal type cash item
	/// </summary>
	void RefreshItem()
	{
		List<Table.Product.Item> itemList = CashShopManager.Instance.items[currentCategory];

		// clear item node
		Transform itemSlots = transform.FindChild("Scroll View/Viewport/Content");
		// Old rows are destroyed before new ones are made, so a refresh does not stack rows.
		foreach (Transform node in itemSlots)
		{
			Destroy(node.gameObject);
		}

		// create item node
		GameObject go;
		GameObject prefab = UserResourceLoad.PrefabLoad("Shop/","ItemPanel");
		RectTransform itemPanel = prefab.GetComponent<RectTransform>();
		float itemHeight = itemPanel.sizeDelta.y;
		RectTransform contentRt = itemSlots.GetComponent<RectTransform>();
		// Content height is row height times row count, e.g. 5 rows of 120 give 600, so the scroll
		// view covers every row.
		contentRt.sizeDelta = new Vector2(contentRt.sizeDelta.x, itemHeight*itemList.Count);

		for (int i = 0; i < itemList.Count; i++)
		{
			go = Instantiate(prefab);
			go.transform.SetParent(itemSlots, false);
			RectTransform rt = go.GetComponent<RectTransform> ();
			float x = rt.transform.localPosition.x;
			float y = rt.transform.localPosition.y;
			float z = rt.transform.localPosition.z;
			// Each row is shifted down by one row height per index from the prefab position, e.g.
			// with a height of 120 row 2 moves 240 down.
			rt.localPosition = new Vector3(x, y + (-itemHeight * i), z);
			CashItemPanel item = go.GetComponent<CashItemPanel> ();
			// Passing Refresh lets a row redraw the whole shop after its own action.
			item.Refresh (itemList[i], Refresh, true);
		}
	}

	void RefreshGridItem()
	{
		List<Table.Product.Item> itemList = CashShopManager.Instance.items[currentCategory];
		for(int i=0; i<Items.Count; i++)
		{
			// Panels are filled in reverse: with 3 panels, panel 0 gets itemList[2] and panel 2
			// gets itemList[0]; only the first Items.Count products are shown.
			Items[i].Refresh(itemList[Items.Count-(i+1)], null, true);
		}
	}

	void Cash_Refresh_SideMenus()
	{
		RefreshBeginnerPack();
		RefreshFreeShopBonus() ;
	}

	void RefreshBeginnerPack()
	{
		if (showBeginnerPopup == true)
		{
			// Offers the pack only when it can be bought and the catalogue has a beginnerPack
			// entry; its first product is shown.
			if (CashShopManager.Instance.IsBeginnerPackPurchasable && CashShopManager.Instance.items.ContainsKey("beginnerPack"))
			{
				PopupManager.Instance.ShowLoadingPopUp("beginnerpack", 0.7f);
				Cash_Beginner_Product = CashShopManager.Instance.items["beginnerPack"][0];
				// The loading popup covers the 0.2 second wait until OnCash_BeginnerPack opens the
				// pack popup and hides it.
				DOVirtual.DelayedCall(0.2f, OnCash_BeginnerPack);
			}
		}
		// Cleared even when no popup was shown, so later refreshes in the same opening skip the
		// offer.
		showBeginnerPopup = false;
	}

    void RefreshSubscription()
    {
		foreach(Transform node in subscriptionContent)
		{
			Destroy(node.gameObject);
		}

		List<Table.Product.Item> consumeItems = CashShopManager.Instance.items["coinCharger"];
		List<DailySubscription> subscribingItems = CashShopManager.Instance.subscribingItems;

		GameObject itemPrefab;
		float preferedContentHeight = 0;
		VerticalLayoutGroup subContentVLG = subscriptionContent.GetComponent<VerticalLayoutGroup>();
		if(subContentVLG != null)
		{
			// Starting height is top and bottom padding plus spacing between items, e.g. padding
			// 10 and 10, spacing 5 and 3 items give 30 before the item heights are added.
			preferedContentHeight += subContentVLG.padding.top + subContentVLG.padding.bottom + (consumeItems.Count-1) * subContentVLG.spacing;
		}
		foreach(Table.Product.Item item in consumeItems)
		{
			// Matches an active subscription to the product by id; null means the user has none
			// for it.
			DailySubscription sub = subscribingItems.Find(x => x.product.id == item.id);
			// normal
			if(sub == null || sub.RemainedDays == 0)
			{
				itemPrefab = UserResourceLoad.PrefabLoad("Shop/", "SubItemPanel_normal");
			}
			// extendable
			else if(sub.IsPurchasable || sub.events_multiple < CashShopManager.Instance.GetEventvalueFromType("coinCharger"))
			{
				itemPrefab = UserResourceLoad.PrefabLoad("Shop/", "SubItemPanel_extend");
			}
			// ongoing
			else
			{
				itemPrefab = UserResourceLoad.PrefabLoad("Shop/", "SubItemPanel_ongoing");
			}

			GameObject go = Instantiate(itemPrefab);
			go.transform.SetParent(subscriptionContent, false);
			SubscriptionItemPanel panel = go.GetComponent<SubscriptionItemPanel> ();
			panel.Refresh(item, sub, VipMonthPurchaseCallback);

			// Adds each panel's preferred height, so 3 panels of 100 after the 30 above give a
			// content height of 330.
			preferedContentHeight+=go.GetComponent<LayoutElement>().preferredHeight;
		}

		subscriptionContent.sizeDelta = new Vector2(subscriptionContent.sizeDelta.x, preferedContentHeight);
    }

	void RefreshFreeShopBonus()
	{
		// While the bonus is not collectable the cooldown panel and its countdown are shown;
		// otherwise the collect button is.
		if (!BonusManager.Instance.IsFreeShopCoinsCollectable())
		{
			Cash_FreeBonusCooling.SetActive(true);
			Cash_FreeBonusCollect.SetActive(false);			

			ShowFreeBonusCooltime();
		}
		else
		{
			Cash_FreeBonusCooling.SetActive(false);
			Cash_FreeBonusCollect.SetActive(true);
		}
	}

	public void OnCash_FreeBonus()
	{
		BonusManager.Instance.CollectFreeShopBonus(CollectFreeBonusCallback);
	}

	public void OnCash_BeginnerPack()
	{
		PopupManager.Instance.PopupShow("Pop_BeginnerPack", true, new List<object>() {Cash_Beginner_Product, CashShopManager.Instance.BeginnerPackMultiple }, 0.6f);
		PopupManager.Instance.HideLoadingPopUp("beginnerpack");
	}

	void CheckFreeBonusCallback(LitJson.JsonData _data)
	{
		// coolTime is in milliseconds and is added to the current time to get the next bonus time
		// the countdown reads.
		TimeSpan coolTime = DateTimeUtil.MillisecondsToTimeSpan(ResponseUtil.IntOrLongToLong(_data["coolTime"]));
		AccountManager.Instance.nextShopBonusTime = DateTimeUtil.currentTime + coolTime;

		long _coin = 0;
		List<Reward> rewardsData = LitJson.JsonMapper.ToObject<List<Reward>>(_data["reward"].ToJson());
		// Only coin rewards are summed for the label; other reward types are ignored here.
		foreach (Reward reward in rewardsData)
		{
			if (reward.type.Equals("coin"))
				_coin += reward.value;
		}

		Cash_FreeBonusCollectCoin.text = DisplayTextUtil.InsertComma(_coin.ToString(), 3);
	}

	void CollectFreeBonusCallback(LitJson.JsonData _responseData)
	{
		ResponseUtil responseUtil = new ResponseUtil(_responseData);

		// On a failed response the notice is shown and no state changes.
		if(responseUtil.code !=WWWResult.SUCCESS)
		{
			PopupManager.Instance.PopupNotice(responseUtil.code, responseUtil.codeMessage);
			return;
		}
		// The cooldown and rewards are read only when the response code is success.
		long coolTimeMilliSeconds = ResponseUtil.IntOrLongToLong(responseUtil.data["coolTime"]);
		AccountManager.Instance.nextShopBonusTime = DateTimeUtil.currentTime + DateTimeUtil.MillisecondsToTimeSpan(coolTimeMilliSeconds);

		List<Reward> rewardsData = LitJson.JsonMapper.ToObject<List<Reward>>(responseUtil.data["reward"].ToJson());

		// handling daily mission
		if(responseUtil.data.ToJson().Contains("dailyMission"))
		{
			DailyMission.DailyMissionData dailyMissionData = LitJson.JsonMapper.ToObject<DailyMission.DailyMissionData>(responseUtil.data["dailyMission"].ToJson());
			DailyMissionManager.Instance.UpdateDailyMission(dailyMissionData);
		}

		foreach(Reward reward in rewardsData)
		{
			AccountManager.Instance.AddReward(reward.type, reward.value);
		}

		if(FreeBonusCollectEffect != null)
		{
			FreeBonusCollectEffect.Play(true);
		}

		// Redraws the panel, which now shows the new cooldown from the updated next bonus time.
		RefreshFreeShopBonus();
	}

	/// <summary>
	/// Remaining cooldown, shared by ShowFreeBonusCooltime and the per-second
	/// UpdateFreeBonusCooltime.
	/// </summary>
	TimeSpan freeBonusCooltime;
	void ShowFreeBonusCooltime()
	{
		freeBonusCooltime = AccountManager.Instance.nextShopBonusTime - DateTimeUtil.currentTime;
		// The first update runs at once so the label is filled before the first tick.
		UpdateFreeBonusCooltime();
		if(freeBonusCooltime > TimeSpan.Zero)
		{
			TimeIntervalManager.Instance.AddSecondIntervalFunction(UpdateFreeBonusCooltime);
		}
	}

	void UpdateFreeBonusCooltime()
	{
		// Each call removes one second, matching the once-a-second interval it is registered with.
		freeBonusCooltime = freeBonusCooltime.Subtract(TimeSpan.FromSeconds(1));
		Cash_FreeBonusCoolingTime.text = string.Format(nextFreeShopBonusTextFormat, DisplayTextUtil.MakeTimeText(freeBonusCooltime,false));

		if(freeBonusCooltime <= TimeSpan.Zero)
		{
			TimeIntervalManager.Instance.RemoveSecondIntervalFunction(UpdateFreeBonusCooltime);
			// After the countdown ends the tick is removed and the panel is redrawn one second
			// later to show the collect button.
			StartCoroutine(DelayAction(1.0f));
		}
	}

	System.Collections.IEnumerator DelayAction(float _second = 1.0f)
	{
		yield return new WaitForSeconds(_second);
		RefreshFreeShopBonus();
	}

    void VipMonthPurchaseCallback()
    {
        // Listens for the next user data reply and asks for subscriptions so the list shows the
        // new purchase.
        AccountManager.Instance.OnUserData += SubscriptionUpdateCallback;
        AccountManager.Instance.GetUserData(new List<string>() { "subscriptions" });
    }

    void SubscriptionUpdateCallback(ResponseUtil response)
    {
        // Unsubscribes first so this handler runs once per purchase request.
        AccountManager.Instance.OnUserData -= SubscriptionUpdateCallback;
		RefreshSubscription();
    }

}
