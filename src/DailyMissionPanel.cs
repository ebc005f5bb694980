/*
 * Builds the daily mission slots, the streak row and a countdown to the mission reset from the
 * manager's cached missionData. OnEnable renders everything, then subscribes: prize-pool events
 * update the pool number, OnMissionDetail starts a full rebuild, and SetMissionData is assigned so
 * a rebuild follows each progress merge. Every rebuild destroys the old slots and creates new ones
 * from a prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DailyMission;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionPanel : MonoBehaviour
{
    private System.DateTime expireDateTime;
    [SerializeField]
    private Text leftTimeText;

    [SerializeField]
    private NumberSynchronizing lotteryPrizePool;
    
    [SerializeField]
    private GameObject[] missionSlotObjects;

    [SerializeField]
    private GameObject[] streakMissionObjects;

    [SerializeField]
    private GameObject missionContent;

    private void OnEnable()
    {
        SetupMission();
        SingletonPattern.Singleton<DailyMissionManager>.Instance.OnLotteryPrizePool += UpdatePrizePool;
        // Plain assignment, so this panel is the manager's only SetMissionData listener until
        // OnDisable sets it back to null.
        SingletonPattern.Singleton<DailyMissionManager>.Instance.SetMissionData = MissionPanelUpdate;
        SingletonPattern.Singleton<DailyMissionManager>.Instance.OnMissionDetail += RefreshMission;
    }

    private void OnDisable()
    {
        if (SingletonPattern.Singleton<DailyMissionManager>.CurrentInstance != null)
        {
            SingletonPattern.Singleton<DailyMissionManager>.Instance.OnLotteryPrizePool -= UpdatePrizePool;
            SingletonPattern.Singleton<DailyMissionManager>.Instance.SetMissionData = null;
            SingletonPattern.Singleton<DailyMissionManager>.Instance.OnMissionDetail -= RefreshMission;
        }
        if (missionContent != null)
        {
            // Scrolls the slot list back to the top for the next time the panel opens.
            missionContent.transform.localPosition = new Vector2(missionContent.transform.localPosition.x, 0);
        }
    }

    /// <summary>
    /// Checking Mission Expired Time
    /// </summary>
    private void MissionCheckTime()
    {
        DailyMission.Mission mission = SingletonPattern.Singleton<DailyMissionManager>.Instance.missionData.mission;
        // resetTime is Unix seconds, converted to UTC in the same way the manager does when it
        // schedules its refetch.
        expireDateTime = DateTimeUtil.UnixTimeSecondsToDateTime(mission.resetTime).ToUniversalTime();
        StartCoroutine(CheckMissionTime());
    }

    /// <summary>
    /// Updates Mission Slot Panel
    /// Activate Daily Mission Slot
    /// If Complete Daily Mission, Daily mission Slot Update Completed
    /// Update Streak Mission Current Progress
    /// </summary>
    private void MissionPanelUpdate()
    {
        foreach (Transform child in missionContent.transform)
        {
            Destroy(child.gameObject);
        }

        DailyMission.Mission mission = SingletonPattern.Singleton<DailyMissionManager>.Instance.missionData.mission;
        float contentHeight = 0;
        int missionIdx = 0;
        int completedCnt = 0;
        foreach(var m in mission.dailyMission)
        {
            var dailySlotPrefab = UserResourceLoad.PrefabLoad("Bonus/", "DailyMissionSlot");
            var temp = GameObject.Instantiate(dailySlotPrefab).GetComponent<DailyMissionSlot>();
            float gap = 2f;
            float slotHeight = temp.GetComponent<RectTransform>().sizeDelta.y;
            temp.transform.SetParent(missionContent.transform, false);
            // Slot i sits at y = -(2 + h) * i with no top margin; with h = 100, three slots sit at
            // 0, -102 and -204, and the content becomes 306 tall.
            float ypos = (gap + slotHeight) * missionIdx;
            temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -ypos);

            contentHeight += gap + slotHeight;

            temp.slotIds = m.slotIds;
            temp.objective = m.GetDescriptionString();
            temp.progress = m.GetProgressString();
            temp.progressRate = m.GetProgressRate();
            temp.SetRewards(m.rewards.ToArray());
            temp.isCompleted = m.isCompleted;
            temp.requirmentType = m.requirement.type;
            missionIdx++;

            if (m.isCompleted)
            {
                completedCnt++;
            }
        }

        RectTransform rt = missionContent.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, contentHeight);

        // Index of today's cell in the streak row. Left at -1 when there is no streak mission,
        // which turns off every cell's Complete, Going and text objects.
        int lotteryProgress = -1;
        var streakMission = mission.streakMission;
        if (streakMission != null)
        {
            lotteryProgress = streakMission.progress;
            if (mission.IsDailyMissionCompleted())
            {
                // Once today's missions are complete, the streak progress already counts today, so
                // the index steps back one. A progress of 3 then points to cell 2.
                lotteryProgress--;
            }
        }
        for (int i = 0; i < streakMissionObjects.Length; i++)
        {
            var finishedConditionCount = SingletonPattern.Singleton<DailyMissionManager>.Instance.missionData.mission.finishedConditionCount;
            var completeObj = streakMissionObjects[i].transform.FindChild("Complete").gameObject;
            // Earlier cells always show Complete; today's cell does so only once completedCnt
            // reaches finishedConditionCount.
            completeObj.SetActive(i < lotteryProgress || (i == lotteryProgress && completedCnt >= finishedConditionCount));
            var goingObj = streakMissionObjects[i].transform.FindChild("Going").gameObject;
            var background = goingObj.GetComponent<Image>();
            background.color = new Color(1f, 1f, 1f);
            var progressText = streakMissionObjects[i].transform.FindChild("CompleteText").GetComponent<Text>();
            goingObj.SetActive(i == lotteryProgress && !mission.IsDailyMissionCompleted());
            progressText.gameObject.SetActive(i == lotteryProgress);
            // The mask fill is completed over required, for example 1 of 3 gives 0.33; the float
            // cast avoids integer division.
            if (i == lotteryProgress && !mission.IsDailyMissionFinished())
            {
                var mask = goingObj.transform.FindChild("GoingMask").GetComponent<Image>();
                float progressRate = (float)completedCnt / SingletonPattern.Singleton<DailyMissionManager>.Instance.missionData.mission.finishedConditionCount;
                background.color = new Color(0.52f, 0.36f, 0.14f);
                mask.fillAmount = progressRate;
            }
            // Every cell gets the same label, but only today's cell has it active.
            if (!mission.IsDailyMissionFinished())
            {
                progressText.text = "Complete (" + completedCnt.ToString() + "/" + finishedConditionCount.ToString() + ")";
            }
            else
            {
                progressText.text = "All Completed";
            }
        }
    }

    /// <summary>
    /// Setup Mission & Mission Slot
    /// </summary>
    private void SetupMission()
    {
        // The countdown is started before the slots are rebuilt; each call starts another
        // CheckMissionTime coroutine.
        MissionCheckTime();
        MissionPanelUpdate();
    }
    private void RefreshMission(DailyMissionData data)
    {
        // Ignores data and rebuilds from the cache, which the manager updates before raising
        // OnMissionDetail.
        SetupMission();
    }


    private IEnumerator CheckMissionTime()
    {
        var leftTime = expireDateTime - DateTimeUtil.currentTime;
        while (leftTime.TotalMilliseconds >= 0)
        {
            leftTimeText.text = DisplayTextUtil.MakeTimeText(leftTime, false);
            // Same drift correction as the lottery countdown; once the time runs out the loop
            // simply ends.
            var diff = leftTime - (expireDateTime - DateTimeUtil.currentTime);
            leftTime -= TimeSpan.FromSeconds(Math.Floor(diff.TotalSeconds));
            yield return new WaitForSeconds(1 - (float)diff.TotalSeconds);
        }
    }

    private void UpdatePrizePool(DailyMissionData missionData)
    {
        // Null marks a failed prize-pool request, and the shown number is left unchanged.
        if (missionData == null)
            return;
        long leftTime = missionData.prizePool;
        lotteryPrizePool.SetNumberText(leftTime);
    }
}
