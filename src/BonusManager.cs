/*
 * Requests daily, play-time and free-shop bonuses from the server and runs the caller's callback
 * once a reply arrives. Each public request method builds session parameters from AccountManager
 * and posts them through WWWManager. The caller's callback is stored under that request's private
 * response handler. When the reply comes back, the handler passes the data to the stored callback
 * and then removes the entry. The Is…Collectable methods compare AccountManager's next-bonus times
 * with the current time, and GetCurrentTimeBonus reads the table row for the account's current
 * time bonus order.
 */
using UnityEngine;
using System.Collections.Generic;
using SingletonPattern;
using Table;

using LitJson;

public class BonusManager : Singleton<BonusManager>
{
	public delegate void CallbackFunction(JsonData _data);
	/// <summary>
	/// Each entry is keyed by a private response handler, so only one caller callback per request
	/// kind can wait at a time; the handler removes its entry once the reply has been handled.
	/// </summary>
	private Dictionary<CallbackFunction, CallbackFunction> callbackFunctions = new Dictionary<CallbackFunction, CallbackFunction>();
	public long facebookConnectReward;

	public BonusManager()
	{
	}

	// 일일 보너스 스핀 리워드를 받아온다
	public void SpinDailyBonus(CallbackFunction _calleeFunction = null)
	{
		// When no session parameters can be built, the method returns before it registers a
		// callback or sends anything, so the caller's callback is never invoked.
		Dictionary<string, object> parameter = Singleton<AccountManager>.Instance.CreateSessionParameter();
		if (parameter == null)
			return;

		if (_calleeFunction != null)
			callbackFunctions.Add(SpinDailyBonusCallback, _calleeFunction);
		Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_DAILY_BONUS_SPIN, parameter, SpinDailyBonusCallback);
	}

	// 일일 보너스 스핀 리워드를 성공적으로 받아왔을때의 처리
	private void SpinDailyBonusCallback(JsonData _responseData)
	{
		ResponseUtil response = new ResponseUtil(_responseData);
		// Only a SUCCESS code passes response.data to the caller; any other code shows a notice
		// popup and the caller's callback is not called.
		if (response.code == WWWResult.SUCCESS)
		{
			if (callbackFunctions.ContainsKey(SpinDailyBonusCallback))
				callbackFunctions[SpinDailyBonusCallback](response.data);
		}
		else
		{
			PopupManager.Instance.PopupNotice(response.code, response.codeMessage);
		}

		// The entry is removed on both branches so that the next request can register again;
		// Remove on a key that is absent does nothing.
		callbackFunctions.Remove(SpinDailyBonusCallback);
	}

	// 일일 보너스 코인을 받아온다
	public void CollectDailyCoins(CallbackFunction _calleeFunction = null)
	{
		Dictionary<string, object> parameter = Singleton<AccountManager>.Instance.CreateSessionParameter();
		if (parameter == null)
			return;

		if (_calleeFunction != null)
			callbackFunctions.Add(CollectDailyCoinsCallback, _calleeFunction);
		Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_DAILY_BONUS_COIN, parameter, CollectDailyCoinsCallback);
	}

	// 일일 보너스 코인을 성공적으로 받아왔을때의 처리
	private void CollectDailyCoinsCallback(JsonData _responseData)
	{
		ResponseUtil response = new ResponseUtil(_responseData);
		if (response.code == WWWResult.SUCCESS)
		{
			if (callbackFunctions.ContainsKey(CollectDailyCoinsCallback))
				callbackFunctions[CollectDailyCoinsCallback](response.data);
		}
		else
		{
			PopupManager.Instance.PopupNotice(response.code, response.codeMessage);
		}

		callbackFunctions.Remove(CollectDailyCoinsCallback);
	}

	// 플레이 타임 보너스 코인을 받아온다
	public void CollectTimeBonus(CallbackFunction _calleeFunction = null)
	{
		Dictionary<string, object> parameter = Singleton<AccountManager>.Instance.CreateSessionParameter();
		if (parameter == null)
			return;

		if (_calleeFunction != null)
		{
			// When a callback is already waiting, the method returns without sending, so repeated
			// calls while a request is pending produce one request.
			if (callbackFunctions.ContainsKey(CollectTimeBonusCallback))
				return;
			callbackFunctions.Add(CollectTimeBonusCallback, _calleeFunction);
		}
		Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_TIME_BONUS, parameter, CollectTimeBonusCallback);
	}

	// 플레이 타임 보너스 코인을 성공적으로 받아왔을때의 처리
	private void CollectTimeBonusCallback(JsonData _responseData)
	{
		ResponseUtil response = new ResponseUtil(_responseData);
		if (response.code == WWWResult.SUCCESS)
		{
			if (callbackFunctions.ContainsKey(CollectTimeBonusCallback))
				callbackFunctions[CollectTimeBonusCallback](response.data);
		}
		else
		{
			PopupManager.Instance.PopupNotice(response.code, response.codeMessage);
		}

		callbackFunctions.Remove(CollectTimeBonusCallback);
	}

	// 노퍼비언 보너스 코인 지급 여부 확인
	public void CheckFreeShopBonus(CallbackFunction _calleeFunction = null)
	{
		Dictionary<string, object> parameter = Singleton<AccountManager>.Instance.CreateSessionParameter();
		if (parameter == null)
			return;

		if (_calleeFunction != null)
			callbackFunctions.Add(CheckFreeShopBonusCallback, _calleeFunction);
		Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_FREE_SHOP_CHECK, parameter, CheckFreeShopBonusCallback);
	}

	// 노퍼비언 보너스 확인 결과를 성공적으로 받아왔을때의 처리
	private void CheckFreeShopBonusCallback(JsonData _responseData)
	{
		ResponseUtil response = new ResponseUtil(_responseData);
		if (response.code == WWWResult.SUCCESS)
		{
			if (callbackFunctions.ContainsKey(CheckFreeShopBonusCallback))
				callbackFunctions[CheckFreeShopBonusCallback](response.data);
		}
		else
		{
			PopupManager.Instance.PopupNotice(response.code, response.codeMessage);
		}

		callbackFunctions.Remove(CheckFreeShopBonusCallback);
	}

	// 노퍼비언 상점 무료 코인을 받아온다
	public void CollectFreeShopBonus(CallbackFunction _calleeFunction = null)
	{
		Dictionary<string, object> parameter = Singleton<AccountManager>.Instance.CreateSessionParameter();
		if (parameter == null)
			return;

		if (_calleeFunction != null)
		{
			if (callbackFunctions.ContainsKey(CollectFreeShopBonusCallback))
				return;
			callbackFunctions.Add(CollectFreeShopBonusCallback, _calleeFunction);
		}
		Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_FREE_SHOP_COLLECT, parameter, CollectFreeShopBonusCallback);
	}

	// 노퍼비언 상점 무료 코인 응답을 받아왔을때의 처리
	private void CollectFreeShopBonusCallback(JsonData _responseData)
	{
		// This handler does not check the response code: the caller gets the raw response,
		// failures included, and no popup is shown.
		if (callbackFunctions.ContainsKey(CollectFreeShopBonusCallback))
			callbackFunctions[CollectFreeShopBonusCallback](_responseData);

		callbackFunctions.Remove(CollectFreeShopBonusCallback);
	}

	// 일일 보너스 코인 수집 가능 여부 판단
	public bool IsDailyBonusCollectable()
	{
		// The comparison uses <=, so the bonus is collectable from the exact moment
		// nextDailyBonusTime is reached; the shop check below uses a strict <.
		return Singleton<AccountManager>.Instance.nextDailyBonusTime <= DateTimeUtil.currentTime;
	}

	// 노퍼비언 상점 코인 수집 가능 여부 판단
	public bool IsFreeShopCoinsCollectable()
	{
		return Singleton<AccountManager>.Instance.nextShopBonusTime < DateTimeUtil.currentTime;
	}

	// 플레이 타임 보너스 정보(보너스 시간, 보너스 금액)을 가져온다
	public Table.TimeBonus.Bonus GetCurrentTimeBonus()
	{
		return Singleton<TableManager>.Instance.timeBonusTable.GetBonus(Singleton<AccountManager>.Instance.timeBonusOrder);
	}
}
