/*
 * Reports each Buy as completed right away with an empty dictionary, without any payment step.
 */
using UnityEngine;
using System.Collections.Generic;

public class DevIAPHelper : IAPHelper {

	public override void Buy(Table.Product.Item item)
	{
		// 간단한 구조를 가진 Dictionary 반환
		if(OnPurchaseCompleted != null)
		{
			OnPurchaseCompleted(new Dictionary<string, object>());
		}
	}

}
