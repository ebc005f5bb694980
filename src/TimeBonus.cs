/*
 * Drives the time bonus panel: the reward amount, one panel per bonus already taken in the current
 * order, and a once-per-second countdown that switches the panel to its collect state when the
 * wait ends. Collecting asks BonusManager for the bonus. The reply updates daily missions,
 * advances the order and starts the next countdown, then sends earned coins flying to the top
 * before they are credited. Server time comes from DateTimeUtil.currentTime and the next bonus
 * time from AccountManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using System;

public class TimeBonus : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image CollectBtImage;

    private TimeBonusRoulette roulette;

    [SerializeField]
    private WinCoinPath CoinMovePath;

    private List<Transform> timeOrderPanels;

    [SerializeField]
    private GameObject CoolEndGroup;

    [SerializeField]
    private GameObject CoolingGroup;

    [SerializeField]
    private UnityEngine.UI.Text CoolTimeText;

    [SerializeField]
    private UnityEngine.UI.Text CollectValue;

    /// <summary>
    /// Remaining wait; zero or negative means the bonus can be collected.
    /// </summary>
    private TimeSpan timeLeft;

    public bool IsTimeBonusCollectable()
    {
        return timeLeft.TotalMilliseconds <= 0;
    }
    
    public void RefreshTimeOrder()
    {
        // Child panels are looked up once, in order, on first use.
        if (timeOrderPanels == null)
        {
            timeOrderPanels = new List<Transform>();               
            timeOrderPanels.Add(transform.FindChild("TimeBonusOrderPanel/TimeBonus1stPanel"));
            timeOrderPanels.Add(transform.FindChild("TimeBonusOrderPanel/TimeBonus2ndPanel"));
            timeOrderPanels.Add(transform.FindChild("TimeBonusOrderPanel/TimeBonus3rdPanel"));
            timeOrderPanels.Add(transform.FindChild("TimeBonusOrderPanel/TimeBonus4thPanel"));
        }
        int curOrder = SingletonPattern.Singleton<AccountManager>.Instance.timeBonusOrder;

        for (int i = 0; i < timeOrderPanels.Count; ++i)
        {
            // Shows the first curOrder panels; e.g. order 2 shows the 1st and 2nd and hides the
            // 3rd and 4th.
            timeOrderPanels[i].gameObject.SetActive(i < curOrder);
        }
    }

    public void Refresh(TimeSpan _timeLeft)
    {
        timeLeft = _timeLeft;

        // Kept as is when the current bonus is not a normal one.
        string reward = "Lucky Wheel";

        Table.TimeBonus.Bonus timeBonus = SingletonPattern.Singleton<BonusManager>.Instance.GetCurrentTimeBonus();

        if (timeBonus.IsNormal())
        {
            Reward normalReward = timeBonus.GetNormalReward();

            switch (normalReward.type)
            {
                case "coin":
                    Table.VIP.Benefit b = SingletonPattern.Singleton<TableManager>.Instance.getBenefit(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade);
                    long totalRewardValue = normalReward.value;

                    if (b != null)
                    {
                        // The VIP multiplier applies only above 1. E.g. 1000 coins at 1.5 shows
                        // 1500, and the cast drops any fraction.
                        if (b.timeBonus > 1)
                        {
                            totalRewardValue = (long)(normalReward.value * b.timeBonus);
                        }
                    }

                    reward = totalRewardValue.ToString();
                    break;
                case "vipPoint":
                    reward = normalReward.value.ToString();
                    break;
            }
        }

        CollectValue.text = DisplayTextUtil.InsertComma(reward, 3);
        RefreshTimeOrder();
        StartCoroutine(RefreshTime());
    }

    IEnumerator RefreshTime()
    {
        if (IsTimeBonusCollectable())
        {
            CoolingGroup.SetActive(false);
            CoolEndGroup.SetActive(true);
            CoolTimeText.text = string.Empty;
        }
        else
        {
            CoolingGroup.SetActive(true);
            CoolEndGroup.SetActive(false);
            // With raycasts off, the collect button gets no clicks until the countdown ends, where
            // they are turned back on.
            CollectBtImage.raycastTarget = false;
        }

        while (!IsTimeBonusCollectable())
        {
            // Gap between the local countdown and the time left by the server clock. E.g. timeLeft
            // 10 s with 9.8 s actually left gives 0.2 s, so the next wait is 0.8 s, pulling the
            // display back in step.
            TimeSpan diff = timeLeft - (SingletonPattern.Singleton<AccountManager>.Instance.nextTimeBonusTime - DateTimeUtil.currentTime);
            
            CoolTimeText.text = DisplayTextUtil.MakeTimeText(timeLeft);
            timeLeft -= TimeSpan.FromSeconds(1);
            yield return new WaitForSeconds(1 - (float)diff.TotalSeconds);
        }

        if (IsTimeBonusCollectable())
        {
            CoolingGroup.SetActive(false);
            CoolEndGroup.SetActive(true);

            SetCollectTimeBonusText();

            CoolTimeText.text = string.Empty;
        }

        if (SingletonPattern.Singleton<AccountManager>.Instance.timeBonusOrder > 0)
        {
            // Shows the panel for the order just reached; the order counts from 1 here.
            timeOrderPanels[SingletonPattern.Singleton<AccountManager>.Instance.timeBonusOrder - 1].gameObject.SetActive(true);
        }

        CoolTimeText.text = string.Empty;
        CollectBtImage.raycastTarget = true;
    }

    public void CollectButtonClicked()
    {
        RequestCollectTimeBonus();
    }

    void SetCollectTimeBonusText()
    {
        string reward = string.Empty;
        Table.TimeBonus.Bonus timeBonus = SingletonPattern.Singleton<BonusManager>.Instance.GetCurrentTimeBonus();

        if (timeBonus.IsNormal())
        {
            Reward normalReward = timeBonus.GetNormalReward();

            switch (normalReward.type)
            {
                case "coin":
                    Table.VIP.Benefit b = SingletonPattern.Singleton<TableManager>.Instance.getBenefit(SingletonPattern.Singleton<AccountManager>.Instance.vipGrade);
                    long totalRewardValue = normalReward.value;

                    if (b != null)
                    {
                        if (b.timeBonus > 1)
                        {
                            totalRewardValue = (long)(normalReward.value * b.timeBonus);
                        }
                    }

                    reward = totalRewardValue.ToString();
                    break;
                case "vipPoint":
                    reward = normalReward.value.ToString();
                    break;
            }
        }

        CollectValue.text = DisplayTextUtil.InsertComma(reward, 3);
    }

    void RequestCollectTimeBonus()
    {
        // CollectTimeBonusCallback handles the reply.
        SingletonPattern.Singleton<BonusManager>.Instance.CollectTimeBonus(CollectTimeBonusCallback);
    }

    void ReadyForNextBonus(long nextRemainTime)
    {
        // Advances the order until it reaches OrderCountMax, then wraps to 0. E.g. with a max of
        // 4, order 3 becomes 4 and order 4 becomes 0.
        if (SingletonPattern.Singleton<TableManager>.Instance.timeBonusTable.OrderCountMax > SingletonPattern.Singleton<AccountManager>.Instance.timeBonusOrder)
        {
            SingletonPattern.Singleton<AccountManager>.Instance.timeBonusOrder += 1;
        }
        else
        {
            SingletonPattern.Singleton<AccountManager>.Instance.timeBonusOrder = 0;
        }

        TimeSpan nextRemain = DateTimeUtil.MillisecondsToTimeSpan(nextRemainTime);
        // Absolute next bonus time on the server clock, which RefreshTime compares with its
        // countdown.
        SingletonPattern.Singleton<AccountManager>.Instance.nextTimeBonusTime = DateTimeUtil.currentTime + nextRemain;

        Refresh(nextRemain);
    }

    public void CollectTimeBonusCallback(JsonData _data)
    {
        JsonData reward = _data["reward"];
        JsonData vipReward = reward.Keys.Contains("vipReward") ? reward["vipReward"] : null;

        // Checks for the key by searching the serialized JSON text, then maps that part to
        // DailyMissionData.
        if (_data.ToJson().Contains("dailyMission"))
        {
            JsonData dailyMissionData = _data["dailyMission"];
            DailyMission.DailyMissionData dMissionData = JsonMapper.ToObject<DailyMission.DailyMissionData>(dailyMissionData.ToJson());
            SingletonPattern.Singleton<DailyMissionManager>.Instance.UpdateDailyMission(dMissionData);
        }

        string type = (string)(reward["type"]);
        double vipFactor = 1.0;
        if (vipReward != null)
        {
            // Parsing the value's text accepts both integer and fractional JSON numbers.
            vipFactor = double.Parse(vipReward["value"].ToString());
        }

        // E.g. value 500 with factor 1.2 gives 600 coins.
        long coin = (long)((int)reward["value"] * vipFactor);

        long nextRemainTime = ResponseUtil.IntOrLongToLong(_data["nextRemainTime"]);
        // The order and countdown move on before the coin animation starts.
        ReadyForNextBonus(nextRemainTime);
        
        if (coin > 0 && type.Equals("coin"))
        {
            // Coins are credited through AddCreditCoin, passed as the animation's callback.
            CoinMovePath.StartWinCoinMoveToTop(coin, 2.1f, AddCreditCoin);
        }
    }

    void AddCreditCoin(long coin)
    {
        SingletonPattern.Singleton<AccountManager>.Instance.AddReward("coin", coin);
    }

    void ShowSpecialBonusPanel()
    {
        roulette.SetupRewards(SingletonPattern.Singleton<BonusManager>.Instance.GetCurrentTimeBonus().reward);

        roulette.gameObject.SetActive(true);
        roulette.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack); ;
        roulette.GetComponent<RectTransform>().DOAnchorPosY(100, 0.25f, false);
    }

    void HideSpecialBonusPanel()
    {
        // At y 0 the panel is treated as already hidden and is just turned off. Otherwise it
        // shrinks and slides back to 0, deactivating when the tween completes.
        if (roulette.transform.localPosition.y == 0.0f)
        {
            roulette.gameObject.SetActive(false);
        }
        else
        {
            roulette.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
            roulette.GetComponent<RectTransform>().DOAnchorPosY(0, 0.25f, false).OnComplete(() => roulette.gameObject.SetActive(false));
        }
    }
}
