/*
 * Base purchase helper: Init only invokes its callback, Buy does nothing, and subclasses report
 * results through two delegates.
 */
using UnityEngine;

public class IAPHelper
{

	public delegate void FailResult(string msg);

	public delegate void SuccessResult(object result);

	public IAPHelper.FailResult OnPurchaseCancelled;
	public IAPHelper.SuccessResult OnPurchaseCompleted;

	public virtual void Init(System.Action callback)
	{
		if(callback != null)
			callback.Invoke();
	}

	public virtual void Buy(Table.Product.Item item)
	{
		// Override this
	}

}
