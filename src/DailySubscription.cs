/*
 * Builds a user's subscription from server JSON: Create maps the public fields, turns the
 * Unix-second times into DateTime values and marks the reward collectable when the last transfer
 * time equals the check time. Setting id registers SetProduct with CashShopManager's init
 * callback, so product and remaining days are filled only after the catalogue is ready.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;

public class DailySubscription 
{

	int _id;
	public long purchased;
	public long transferred;
	public int reserved;
	public long expired;

    // @brief: 이벤트 배율
    public int events_multiple = 1;

	DateTime purchaseDate;
	DateTime lastTransferDate;
	DateTime completedDate;

	int reservedSubscription;

	int remainedCount;

	bool collectable;

	int totalDay;
	
    public DailySubscription()
    {
    }

	public static DailySubscription Create(int _id, JsonData _json, long checkTime)
	{
        DailySubscription sub = JsonMapper.ToObject<DailySubscription>(_json.ToJson());

		// DateTime에 변환 값을 넣음
		sub.purchaseDate = DateTimeUtil.UnixTimeSecondsToDateTime(sub.purchased);
		sub.lastTransferDate = DateTimeUtil.UnixTimeSecondsToDateTime(sub.transferred);
		sub.completedDate = DateTimeUtil.UnixTimeSecondsToDateTime( sub.expired);

		sub.id = _id;

        // 최근 결제 타임과 배송 타임이 같으면 수령할수 있다.
		if(sub.transferred==checkTime)
		{
			sub.collectable = true;
		}

        return sub;
	}

	int id
	{
		set
		{
			_id = value;
			CashShopManager.Instance.SetInitializeCallback(SetProduct);
		}
	}

	public Table.Product.Item product {get;private set;}

	/// <summary>
	/// Returns true only on the first read after Create marked it collectable, then resets.
	/// </summary>
	public bool PopCollectable { 

		get
		{
			if(collectable)
			{
				collectable = false;
				return true;
			}
			return false;
		}
	}

	public bool IsPurchasable
	{
		get
		{
			// Renewal opens once the remaining days fall to the product's bonus days, e.g. 3 left
			// with 5 bonus days gives true.
			return remainedCount <= product.extra.bonusDays;
		}
	}

	public int RemainedDays
	{
		get
		{
			return remainedCount;
		}
	}

	public int TotalDay
	{
		get
		{
			return product.extra.durationDays;
		}
	}

	public int EventMultipleValue
	{
		get
		{
			return events_multiple;
		}
	}

	public List<Reward> DailyReward
	{
		get
		{
			// field값이 아직 생성되지 않았을 가능성이 있음
			if(product == null)
			{
				return null;
			}
			return product.dailyRewards;
		}
	}

	void SetProduct()
	{
		// id값에 해당하는 product를 찾음.
		List<Table.Product.Item> itemList = CashShopManager.Instance.items["coinCharger"];
		// Finds the coinCharger product whose id matches.
		foreach(Table.Product.Item item in itemList)
		{
			if(item.id == _id)
			{
				product = item;
				break;
			}
		}

		DateTime current = DateTimeUtil.currentTime;

		int estimatedDurationDate = (reserved+1) * product.extra.durationDays;
		int calculatedDurationDate = estimatedDurationDate - (completedDate - current).Days;
		// The duration terms cancel, so remainedCount is the whole days until completedDate:
		// reserved 1, 30-day product and 45 days left give 60 - (60 - 45) = 45.
		remainedCount = (reserved+1) * product.extra.durationDays - calculatedDurationDate;
	}

}
