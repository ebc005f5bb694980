/*
 * Shows a badge with the pending lottery count on the daily mission button, which opens the
 * mission popup, and keeps the badge current through the account manager's lottery listener from
 * Start until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailyMissionButton : MonoBehaviour
{
	void Start()
	{
		UpdateLotteryCount(SingletonPattern.Singleton<AccountManager>.Instance.newLotteryCount);
		SingletonPattern.Singleton<AccountManager>.Instance.lotteryUpdateListener += UpdateLotteryCount;
	}

	void OnDestroy()
	{
		// Skips unsubscribing when no manager instance exists.
		if (SingletonPattern.Singleton<AccountManager>.CurrentInstance != null) {
			SingletonPattern.Singleton<AccountManager>.Instance.lotteryUpdateListener -= UpdateLotteryCount;
		}
	}

	public void OnSelfClick()
	{
		PopupManager.Instance.PopupShow("Pop_DailyMission");
	}


	public void UpdateLotteryCount(int count)
	{
		Transform newCount = transform.FindChild("NewCount");
		if (newCount != null)
		{
			// A zero or negative count hides the badge and leaves its text unchanged.
			bool enabled = (count > 0);
			if (enabled)
			{
				Text text = newCount.GetComponentInChildren<Text>();
				text.text = count.ToString();
			}
			newCount.gameObject.SetActive(enabled);
		}
	}
}
