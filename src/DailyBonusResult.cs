/*
 * Fills the daily bonus result panel from a Param: the login gauges, the VIP crown, the texts for
 * likes, friends and missed days, and the total coin counter. Refresh sets every field to its
 * starting state. The Start…Count methods then animate the counters up to their final values. Skip
 * moves the Animator forward to the next key frame listed in unitKeyFames.
 */
using UnityEngine;
using UnityEngine.UI;
using SingletonPattern;

public class DailyBonusResult : MonoBehaviour
{
	// 로그인
	[SerializeField]
	private GameObject[] loginGauges;
	[SerializeField]
	private GameObject[] loginSmallGauges;
	[SerializeField]
	private Text[] loginGaugeText;

	// 브이아이피
	[SerializeField]
	private Image vipCrownImage;
	[SerializeField]
	private Image vipCrownSmallImage;
	[SerializeField]
	private Sprite[] vipCrownSprites;

	// 좋아요
	[SerializeField]
	private NumberSynchronizing likeCountText;

	// 페이스북 연동
	[SerializeField]
	private NumberSynchronizing friendCountText;

	// 놓친 수
	[SerializeField]
	private NumberSynchronizing missingCountText;

	// 텍스트
	[SerializeField]
	private Text loginValueText;
	[SerializeField]
	private Text vipValueText;
	[SerializeField]
	private Text likeValueText;
	[SerializeField]
	private Text friendValueText;
	[SerializeField]
	private Text missingValueText;
	[SerializeField]
	private Text dailyBonusText;
	[SerializeField]
	private Text loginBonusText;
	[SerializeField]
	private Text vipBonusText;
	[SerializeField]
	private Text likeBonusText;
	[SerializeField]
	private Text friendBonusText;
	[SerializeField]
	private Text missingBonusText;
	[SerializeField]
	private NumberSynchronizing totalCoinText;

	[SerializeField]
	float[] unitKeyFames;

    //기본 코인
    long baseCoin = 0;

	//더해진 코인
	long totalCoin = 0;

	DailyBonusResult.Param resultData;

	public void Refresh(DailyBonusResult.Param data)
	{
		resultData = data;

		// 스핀 보상 갱신
		dailyBonusText.text = DisplayTextUtil.InsertComma (data.rewardValue.ToString(), 0);

		// 로그인
		for(int i=0; i<loginGauges.Length; i++)
		{
			// Example: with a loginCount of 3, gauges 0 to 2 are active and the rest are hidden;
			// each gauge label shows the table's return bonus for day i+1.
			loginGauges[i].SetActive(i < data.loginCount);
			loginGaugeText [i].text = "x" + Singleton<TableManager>.Instance.dailyBonusTable.GetReturnBonus ((i + 1));

			// loginSmallGauges must be at least as long as loginGauges; null entries are skipped.
			if (loginSmallGauges [i] != null)
				loginSmallGauges [i].SetActive (i < data.loginCount);
		}

		// The multiplier is shown as a truncated percentage, so 0.25 shows "25%" and 1.256 shows
		// "125%".
		loginBonusText.text = ((int)(data.loginValue * 100.0)).ToString() + "%";
		loginValueText.text = data.loginCount.ToString() + " days" + " = " + loginBonusText.text;

		// vip
		vipCrownImage.sprite = vipCrownSprites [data.vipLevel];
		vipCrownSmallImage.sprite = vipCrownSprites [data.vipLevel];

		vipBonusText.text = ((int)(data.vipValue * 100.0)).ToString() + "%";
		vipValueText.text = DisplayTextUtil.GetGradeText(data.vipLevel) + " = " + vipBonusText.text;

		// 좋아요
		likeCountText.ResetNumberText (0);

		likeBonusText.text = DisplayTextUtil.InsertComma(data.likeValue.ToString(), 0);
		likeValueText.text = data.likeCount.ToString() + " likes" + " = " + likeBonusText.text;

		// 페이스북 연동
		friendCountText.ResetNumberText (0);

		friendBonusText.text = DisplayTextUtil.InsertComma(data.friendValue.ToString(), 0);
		friendValueText.text = data.friendCount.ToString() + " friends" + " = " + friendBonusText.text;

		// 놓친 마일리지
		missingCountText.ResetNumberText (0);

		missingBonusText.text = DisplayTextUtil.InsertComma(data.missingValue.ToString(), 0);
		missingValueText.text = data.missingCount.ToString() + " day(s)" + " = " + missingBonusText.text;

		// 합계 
		baseCoin = data.rewardValue;
		totalCoin = data.totalValue;

		// The total counter starts at the base spin reward, and StartTotalCoinCount later counts
		// it up to totalCoin.
		totalCoinText.ResetNumberText(baseCoin);
	}

	void StartLikeNumCount()
	{
		// A count of 0 leaves the counter showing 0 and starts no animation.
		if (resultData.likeCount >= 1) 
		{
			likeCountText.SetNumberText (resultData.likeCount, 0.8f);
		}
	}

	void StartFriendNumCount()
	{
		if (resultData.friendCount >= 1)
		{
			friendCountText.SetNumberText (resultData.friendCount, 0.8f);
		}
	}

	void StartMissingNumCount()
	{
		if (resultData.missingCount >= 1)
		{
			missingCountText.SetNumberText (resultData.missingCount, 0.8f);
		}
	}

	void StartTotalCoinCount()
	{
		// When there is no bonus on top of the base reward, the counter stays put and
		// ChangedTotalCoinCount is called at once; otherwise the count runs to the total over 0.8
		// seconds.
		if (baseCoin == totalCoin)
			ChangedTotalCoinCount (totalCoin);
		else
			totalCoinText.SetNumberText (totalCoin, 0.8f, ChangedTotalCoinCount);
	}

	public void ChangedTotalCoinCount(long coin)
	{
	}

	public void Skip()
	{
		Animator animator = GetComponent<Animator> ();
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);

		// unitKeyFames is expected to hold normalized times in ascending order. Example: with
		// {0.3, 0.6, 1.0} and a current time of 0.45, playback jumps to 0.6. If the current time
		// is past every entry, nothing happens.
		for (int i = 0; i < unitKeyFames.Length; ++i) 
		{
			if (unitKeyFames [i] > stateInfo.normalizedTime) 
			{
				animator.Play (stateInfo.shortNameHash, 0, unitKeyFames [i]);
				break;
			}
		}
    }

	/// <summary>
	/// Carries the parsed daily bonus reply from DailyBonus to Refresh. The 1.0 multipliers and
	/// loginCount 1 are the values used when the server sends no matching block.
	/// </summary>
	public class Param
	{
		public long rewardValue = 0L;
		public int vipLevel = 0;

		public int loginCount = 1;
		public double loginValue = 1.0;
		public double vipValue = 1.0;

		public int likeCount = 0;
		public int friendCount = 0;
		public int missingCount = 0;

		public long likeValue = 0L;
		public long friendValue = 0L;
		public long missingValue = 0L;

		public long totalValue = 0L;
	}
}
