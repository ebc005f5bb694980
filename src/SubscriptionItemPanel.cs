/*
 * Shows one subscription product in the shop list, in a normal view and an expanded renewal view.
 * Refresh sums the product's daily coin rewards and multiplies them by the VIP subscription
 * benefit and an event multiplier. The daily view uses the multiplier the subscription was bought
 * with, or the current event value when there is none; the expanded view uses the larger of the
 * bought and current values. Event badges are hidden when their multiplier is 1, and the VIP value
 * label then moves 10 units below its original y.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Table.VIP;

public class SubscriptionItemPanel : CashItemPanel
{

	[SerializeField]
	Text leftDurationText;
	[SerializeField]
	Text totalDurationText;

    [SerializeField]
    Text dailyLotteryText;

	[SerializeField]
	Image totalDurationImage;

	[Tooltip("30/60/90 days")]
	[SerializeField]
	List<Sprite> totalDurationSprite;


	// expand subscription text 
	[SerializeField]
	Text expandValueText;
	[SerializeField]
	Text expandCoinText;
	[SerializeField]
	Text expandVipMultiple;
	[SerializeField]
	GameObject expandVipvalue;
	[SerializeField]
	Text expandClassText;

	[SerializeField]
	Text extendBonusText;

	[SerializeField]
	GameObject expandEventValue;
	[SerializeField]
	Text expandEventValueText;

	float extendoriginVipVauleY;

	public override void Awake()
	{
		base.Awake();
		if(expandVipvalue != null)
		{
			// Saves the expanded VIP label's original y so Refresh can place it relative to that
			// value each time.
			extendoriginVipVauleY = expandVipvalue.GetComponent<RectTransform>().anchoredPosition.y;
		}
	}

	public void Refresh(Table.Product.Item _item, DailySubscription _subscript, System.Action _purchaseCallback = null)	
	{
		if(buyButton != null)
		{
			buyButton.interactable = true;
		}

		item = _item;
		purchaseCallback = _purchaseCallback;

		Table.VIP.Table vipData = TableManager.Instance.VipDic[AccountManager.Instance.vipGrade];		

		// get coin count for daily reward
		long coinCount = 0;
		foreach(Reward reward in _item.dailyRewards)
		{
			if(reward.type.Equals("coin"))
			{
				// Each coin reward is cast to int before being added to the total.
				coinCount +=(int)reward.value;
			}
		}

        int dailyEventvalue = 1;
        int completedEventvalue = 1;

        if (_subscript != null)
        {
            dailyEventvalue = _subscript.EventMultipleValue;
        }
        else
        {
            dailyEventvalue = CashShopManager.Instance.GetEventvalueFromType(_item.subType);
        }
        
        if(_subscript != null)
         {
             // The expanded view shows the larger of the bought and current multipliers; with no
             // subscription it stays 1.
             if (_subscript.events_multiple > CashShopManager.Instance.GetEventvalueFromType(_item.subType))
             {
                 completedEventvalue = _subscript.events_multiple;

               
             }
             else
             {
                 completedEventvalue = CashShopManager.Instance.GetEventvalueFromType(_item.subType);
             }
         }

       

		// normal subscription
		long dailyCoinCount = (long)(coinCount * vipData.benefit.subscription * dailyEventvalue);
		long completedCoinCount = (long)(coinCount * vipData.benefit.subscription * completedEventvalue);

		if(CoinText != null)
		{
			// 기본 데이터 리프레시
			CoinText.text = DisplayTextUtil.InsertComma (dailyCoinCount.ToString(), 0);  

			// 확장 데이터 리프레시
			if(expandCoinText != null)
			{
				expandCoinText.text = DisplayTextUtil.InsertComma (completedCoinCount.ToString(), 0);  
			}
		}
		if(ValueText != null)
		{
			// 기본 데이터 리프레시
			ValueText.text = DisplayTextUtil.InsertComma( coinCount.ToString(), 0);

			// 확장 데이터 리프레시
			if(expandValueText != null)
			{
				expandValueText.text = DisplayTextUtil.InsertComma( coinCount.ToString(), 0);
			}
		}

		if(vipMultiple != null)
		{
			// 기본 데이터 리프레시
			vipMultiple.text = "x" + vipData.benefit.subscription.ToString();

			// 확장 데이터 리프레시
			if(expandVipMultiple != null)
			{
				expandVipMultiple.text = "x" + vipData.benefit.subscription.ToString();
			}
		}

		if(classText != null)
		{
			// 기본 데이터 리프레시
			classText.text = "<color=#FFC318FF>" + DisplayTextUtil.GetGradeText(AccountManager.Instance.vipGrade) + "</color>";

			// 확장 데이터 리프레시
			if(expandClassText != null)
			{
				expandClassText.text = "<color=#FFC318FF>" + DisplayTextUtil.GetGradeText(AccountManager.Instance.vipGrade) + "</color>";
			}
		}
		if(PointText != null)
		{
			PointText.text = "<size=25>" + DisplayTextUtil.InsertComma(item.vipPoint.ToString(), 0) + "</size>\n<size=20>POINTS</size>";
		}
		if(PriceText != null)
		{
			PriceText.text = string.Format("${0}", item.price.ToString());
		}

		if(totalDurationText!=null)
		{
			// This step and the bonus step below read _subscript, so panels with these texts need
			// a subscription passed in.
			int remainedDays = _subscript.RemainedDays ;
            totalDurationText.text = "<size=40>" + remainedDays.ToString() + "</size> <size=32>days left</size>";
		} 

        if (dailyLotteryText != null)
        {
            int lotteryCount = 0;
            foreach (Reward reward in _item.dailyRewards)
            {
                if (reward.type.Equals("lottery"))
                {
                    // Only the first lottery reward is shown; there is no summing.
                    lotteryCount = (int)reward.value;
                    break;
                }
            }

            dailyLotteryText.text = "x " + lotteryCount;
        }

		if(totalDurationImage != null)
		{
			int totalDay = _item.extra.durationDays;
			// Durations of 30, 60 and 90 days pick sprites 0, 1 and 2; any other duration clears
			// the sprite.
			switch(totalDay)
			{
			case 30:
				totalDurationImage.sprite = totalDurationSprite[0];
				break;
			case 60:
				totalDurationImage.sprite = totalDurationSprite[1];
				break;
			case 90:
				totalDurationImage.sprite = totalDurationSprite[2];
				break;
			default:
				totalDurationImage.sprite = null;
				break;
			}
		}

		if(extendBonusText !=null)
		{
			// Renewal bonus is remaining days times daily coins, e.g. 12 × 3000 = 36000.
			long bonusReward = _subscript.RemainedDays * dailyCoinCount ;
			extendBonusText.text = DisplayTextUtil.InsertComma(bonusReward.ToString(), 3);
		}

		if(EventValue != null)
		{
			// The event badge is shown only when the multiplier is above 1; when it is hidden the
			// VIP label sits 10 below its original y, otherwise it keeps its current position.
			EventValue.SetActive(dailyEventvalue > 1);			
			if(EventValue.activeSelf == false)
			{
				if(vipValue)
				{
					RectTransform rt = vipValue.GetComponent<RectTransform>();
					rt.anchoredPosition =new Vector2(rt.anchoredPosition.x, originVipVauleY-10);
				}
			}
			else if(vipValue)
			{
				RectTransform rt = vipValue.GetComponent<RectTransform>();
				rt.anchoredPosition =new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y);
			}			
			if(EventValueText != null)
			{
				EventValueText.text = "x" + dailyEventvalue.ToString();				
			}

			// 확장형 1달 리스트
			if(expandEventValue != null)
			{
				// Mirrors the daily badge logic for the expanded view, using completedEventvalue
				// and the y saved in Awake.
				expandEventValue.SetActive(completedEventvalue > 1);	
				if(expandEventValue.activeSelf == false)
				{
					if(expandVipvalue)
					{
						RectTransform rt = expandVipvalue.GetComponent<RectTransform>();
						rt.anchoredPosition =new Vector2(rt.anchoredPosition.x, extendoriginVipVauleY-10);
					}
				}
				else if(expandVipvalue)
				{
					RectTransform rt = expandVipvalue.GetComponent<RectTransform>();
					rt.anchoredPosition =new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y);
				}		
				if(EventValueText != null)
				{
					EventValueText.text = "x" + dailyEventvalue.ToString();				
				}
			}
			// The expanded multiplier text is set only when EventValue is assigned, since this
			// step is inside that check.
			if(expandEventValueText != null)
			{
				expandEventValueText.text = "x" + completedEventvalue.ToString();				
			}
		}

	}

}
