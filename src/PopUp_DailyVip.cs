/*
 * Fills the daily VIP subscription popup from a DailySubscription given as the first popup
 * parameter. It creates one RewardSlotBig for each daily reward, placed left to right, and shows
 * the remaining days. Closing destroys the slots again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp_DailyVip : PopUpCommon
{
    [SerializeField] private Transform rewardRoot;
    [SerializeField] private Text leftDaysText;

    public override void StartPopUp()
    {
        base.StartPopUp();

        if( PopParametas != null)
        {
            DailySubscription daily = PopParametas[0] as DailySubscription;

            var rewardPrefab = UserResourceLoad.PrefabLoad("Common/", "RewardSlotBig");
            RewardSlotBig rewardSlot;

            // Slots are spaced by the prefab's own width and start at x 0; with a width of 200
            // they sit at 0, 200 and 400.
            float gap = rewardPrefab.GetComponent<RectTransform>().sizeDelta.x;
            float current = 0;
            foreach (var reward in daily.DailyReward)
            {
                var newReward = GameObject.Instantiate(rewardPrefab);
                newReward.transform.SetParent(rewardRoot, false);
                RectTransform rectTr = newReward.GetComponent<RectTransform>();
                rectTr.anchoredPosition = new Vector2(current, rectTr.anchoredPosition.y);
                current += gap;
                rewardSlot = newReward.GetComponent<RewardSlotBig>();
                long value = reward.value;
                // Coins are scaled only when the grade's subscription factor is above 1.0, and the
                // event multiplier applies only in that case. The result is truncated to long, so
                // 100 × 1.5 × 2 gives 300. Every other reward keeps its raw value.
                if ( reward.type == "coin" && TableManager.Instance.getBenefit(AccountManager.Instance.vipGrade).subscription > 1.0)
                {
                    value = (long)((reward.value * TableManager.Instance.getBenefit(AccountManager.Instance.vipGrade).subscription) * daily.events_multiple);
                }
                rewardSlot.Setup( reward.type, value );
            }
            
            leftDaysText.text = daily.RemainedDays.ToString();
        }

    }

    protected override void ClosePopupCall()
    {
        // Destroy takes effect at the end of the frame, so it is fine to go through the children
        // while destroying them; base cleanup runs afterward.
        foreach( Transform tr in rewardRoot)
        {
            GameObject.Destroy(tr.gameObject);
        }
        base.ClosePopupCall();
    }
}
