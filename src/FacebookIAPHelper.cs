/*
 * Buys an item through the Facebook Canvas payment dialog using the item's fb_meta_url and a
 * quantity of 1. The result callback sends errors and user cancels to OnPurchaseCancelled, and
 * sends a result whose status is completed to OnPurchaseCompleted, together with the app user id,
 * access token and the raw result dictionary.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;

public class FacebookIAPHelper : IAPHelper {

	public override void Buy(Table.Product.Item item)
	{		
		FacebookDelegate<IPayResult> callback = delegate(IPayResult result)
		{
			if (result.Error != null)
			{
				// Error
				if(OnPurchaseCancelled != null)
				{
					OnPurchaseCancelled(result.Error.ToString());  
				}
				return;
			} 

			if (result.Cancelled)
			{
				// Canceled
				if(OnPurchaseCancelled != null)
				{
					OnPurchaseCancelled("The payment was canceled.");
				}
				return;
			} 

			if(OnPurchaseCompleted != null)
			{
				string paymentStatus = string.Empty;
				// Any status other than completed is reported as cancelled with the raw result
				// text.
				if(Facebook.Unity.Utilities.TryGetValue(result.ResultDictionary, "status", out paymentStatus) && paymentStatus.Equals("completed"))
				{
                    // 이벤트 프로퍼티를 추가하기 위해서 정보를 임시로 담아둠.
                    Dictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("user_id", SingletonPattern.Singleton<FacebookManager>.Instance.AppUserId);
                    data.Add("access_token", SingletonPattern.Singleton<FacebookManager>.Instance.TokenString);
                    data.Add("data", result.ResultDictionary);

                    // Callback - normal
                    OnPurchaseCompleted(data);
				} 
				else
				{
					OnPurchaseCancelled("Unknown error:" + result.RawResult);
				}
			}
		};

		FB.Canvas.Pay(item.fb_meta_url ,"purchaseitem" ,1 , null, null, null, null, null, callback);
	}

}
