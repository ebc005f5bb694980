/*
 * Spins the daily bonus wheel so that it stops on an item carrying the reward id chosen by the
 * server. Start sorts the child RouletteItems by their angle around the wheel and gives them the
 * table's spin rewards in turn. PlayReward picks an item with a matching id, starting from a
 * random index. It then runs the Spin coroutine, which eases the rotation along animationCurve and
 * calls the callback when the wheel stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using SingletonPattern;

public class DailyBonusRoulette : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve animationCurve;
	[SerializeField]
	private Sprite coinIcon;
	[SerializeField]
	private Sprite vipIcon;
	[SerializeField]
	private Transform hitEffect;

	RouletteItem[] items;

	private void Start()
	{
		items = transform.GetComponentsInChildren<RouletteItem> ();
		Array.Sort (items, delegate(RouletteItem a, RouletteItem b) {
			// (360 - z) % 360 gives each item's clockwise position, so z 0 maps to 0 and z 330
			// maps to 30; the items are sorted by that position.
			int p0 = (int)(360.0f - a.gameObject.transform.localRotation.eulerAngles.z) % 360;
			int p1 = (int)(360.0f - b.gameObject.transform.localRotation.eulerAngles.z) % 360;
			return p0.CompareTo(p1);
		});

		List<Table.DailyBonus.AmountReward> spinList = Singleton<TableManager>.Instance.dailyBonusTable.spinBonus.reward;
		int spin_count = spinList.Count;

		for (int i = 0, max = items.Length; i < max; ++i) 
		{
			// Rewards repeat around the wheel: with 12 items and 6 table rewards, item 7 gets
			// reward 1.
			int spin_index = i % spin_count;
			Table.DailyBonus.AmountReward reward = spinList [spin_index];

			items [i].rewardId = reward.id;
			switch (reward.type) 
			{
			case "coin":
				items [i].rewardIcon = coinIcon;
				break;
			case "vipPoint":
				items [i].rewardIcon = vipIcon;
				break;
			default:
				items [i].rewardIcon = null;
				break;
			}
			items [i].rewardValue = reward.value;
		}
	}

	private void OnEnable()
	{
		if (hitEffect != null)
			hitEffect.gameObject.SetActive (false);
	}

	public void PlayReward(int idReward, Action callback)
	{
		int _index = ItemIndexOfRewardAsRandom (idReward);

		float time = 5.0f;
		float angle_item = 360.0f / items.Length;
		// Random.Range with ints excludes the upper bound, so the value is 4. Example: with 12
		// items, angle_item is 30 and index 3 gives -1440 + 90 = -1350 degrees.
		float angle = -(UnityEngine.Random.Range(4, 5) * 360.0f) + angle_item * _index;

		StartCoroutine (Spin (time, angle, callback));
	}

	//스핀의 시작점을 랜덤하게 생성하고 서버에서 받은 ID가
	//매칭 될때 까지 다음 칸으로 이동한다
	int ItemIndexOfRewardAsRandom(int id)
	{
		// The search starts at a random item so that duplicate ids land on varying slots; it wraps
		// around once and returns -1 if no item has the id.
		int first = UnityEngine.Random.Range (0, items.Length - 1);

		for (int i = 0, max = items.Length; i < max; ++i) 
		{
			if (items [first].rewardId == id)
			{
				return first;
			}

			first = (first + 1) % items.Length;
		}

		return -1;
	}

	private IEnumerator Spin(float time, float angle, Action callback)
	{
		float timer = 0.0f;
		float startAngle = 0.0f;

		while (timer < time) 
		{
			timer += Time.deltaTime;
			if (timer > time)
				timer = time;
			
			// Because timer is clamped to time, the last frame evaluates the curve at exactly 1;
			// the angle is set absolutely, starting from 0.
			float endAngle = animationCurve.Evaluate (timer / time) * angle;
			transform.eulerAngles = new Vector3 (0f, 0f, endAngle + startAngle);
			yield return 0;
		}

		if (callback != null) 
		{
			// The callback runs half a second after the wheel stops, and the hit effect is shown
			// after it, with its world rotation reset to zero.
			yield return new WaitForSeconds (0.5f);
			callback ();
		}
			
		if (hitEffect != null)
		{
			hitEffect.eulerAngles = Vector3.zero;
			hitEffect.gameObject.SetActive (true);
		}
	}
}
