/*
 * Singleton that fetches daily-mission and lottery data by posting session parameters through
 * WWWManager, then broadcasts the results through three events and the single-listener
 * SetMissionData delegate. Mission data is cached in missionData, and each successful fetch
 * schedules another fetch a few seconds after the reset time. UpdateDailyMission merges progress
 * from new data into that cache and grants rewards when a mission becomes completed. Lottery
 * detail replies go straight to listeners, while prize-pool replies are first copied into
 * missionData. Each request returns without any callback when no session parameters are available.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DailyMission;
using LitJson;
using UnityEngine;

public class DailyMissionManager : SingletonPattern.Singleton<DailyMissionManager>
{
    /// <summary>
    /// Shared cache read by both panels: mission comes from mission requests, and prizes and
    /// prizePool come from prize-pool requests.
    /// </summary>
    public DailyMissionData missionData = new DailyMissionData();
    public delegate void DailyMissionResult(DailyMissionData data);
    public event DailyMissionResult OnMissionDetail = null;
    public event DailyMissionResult OnLotteryDetail = null;
    public event DailyMissionResult OnLotteryPrizePool = null;

    public delegate void DailyMissionUpdateListner();
    /// <summary>
    /// A plain delegate field: assigning to it replaces any earlier listener, and DailyMissionPanel
    /// assigns and clears it.
    /// </summary>
    public DailyMissionUpdateListner SetMissionData;

    public void RequestMissionData()
    {
        Dictionary<string, object> sessionParameter = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();

        // No session means no request and no event, so listeners waiting on a reply hear nothing.
        if (sessionParameter == null)
        {
            return;
        }
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_MISSION_DETAIL, sessionParameter, (JsonData data) =>
        {
            var res = new ResponseUtil(data);
            if (res.IsSuccess)
            {
                DailyMissionData mission = JsonMapper.ToObject<DailyMissionData>(res.data.ToJson());
                // Orders by the first letter of difficulty: "n" ranks 2, "h" ranks 3 and anything
                // else ranks 1, so easy, hard, normal becomes easy, normal, hard. List.Sort is not
                // stable among equal ranks.
                mission.mission.dailyMission.Sort((Mission.DailyMission x, Mission.DailyMission y) => {
                    int xIdx = 1;
                    int yIdx = 1;

                    if (x.difficulty.StartsWith("n")) xIdx = 2;
                    if (x.difficulty.StartsWith("h")) xIdx = 3;

                    if (y.difficulty.StartsWith("n")) yIdx = 2;
                    if (y.difficulty.StartsWith("h")) yIdx = 3;

                    return xIdx - yIdx;
                });

                // Only mission is replaced; the prizes and prizePool already cached stay.
                missionData.mission = mission.mission;
                // Each successful reply starts another timer coroutine for the next refresh.
                CheckMissionTime();
                if (OnMissionDetail != null)
                {
                    OnMissionDetail(mission);
                }
            }
            else
            {
                PopupManager.Instance.PopupMessage(res.codeMessage);
            }
        });
    }

    /// <summary>
    /// Check Mission Expired Time Checking
    /// When Mission Data Expired, Request New Mission Data
    /// </summary>
    private void CheckMissionTime()
    {
        DateTime unixTime = DateTimeUtil.UnixTimeSecondsToDateTime(missionData.mission.resetTime).ToUniversalTime();
        var diff = unixTime - DateTimeUtil.currentTime;
        // A random 1–5 s is added to the time left before reset, so the refetch lands just after
        // the reset.
        StartCoroutine(RefreshMissionData((float)diff.TotalSeconds + UnityEngine.Random.Range(1f, 5f)));
    }

    /// <summary>
    /// Request Refresh in AfterSec(sec)
    /// </summary>
    IEnumerator RefreshMissionData(float afterSec)
    {
        yield return new WaitForSeconds(afterSec);
        RequestMissionData();
    }

    /// <summary>
    /// Update Daily Mission from New Mission Data
    /// Complete games, request update Daily Mission
    /// AddReward Complete Reward
    /// </summary>
    /// <param name="data">New Mission Data</param>
    public void UpdateDailyMission(DailyMissionData data)
    {
        if (data.mission != null)
        {
            if (data.mission.dailyMission != null)
            {
                foreach (var returnedDaily in data.mission.dailyMission)
                {
                    // Progress is copied onto the stored mission with the same id. A reward is
                    // collected when an update changes that mission to completed.
                    foreach (var myMission in missionData.mission.dailyMission)
                    {
                        if (returnedDaily.id == myMission.id)
                        {
                            // isCompleted is compared before and after the progress copy, so the
                            // reward starts once on the change and not for missions that were
                            // already complete.
                            bool wasCompleted = myMission.isCompleted;
                            myMission.progress = returnedDaily.progress;
                            if (!wasCompleted && myMission.isCompleted)
                            {
                                StartCoroutine(CollectReward(myMission.GetDescriptionString(), myMission.rewards));
                            }
                        }
                    }
                }
            }
            if (data.mission.streakMission != null)
            {
                // Streak progress is copied the same way and also rewards only on the change to
                // completed.
                bool streakWasCompleted = missionData.mission.streakMission.isCompleted;
                missionData.mission.streakMission.progress = data.mission.streakMission.progress;
                if (!streakWasCompleted && missionData.mission.streakMission.isCompleted)
                {
                    string title = missionData.mission.streakMission.requirement.ToString() + " days consecutive mission complete";
                    StartCoroutine(CollectStreakMissionReward(title, missionData.mission.streakMission.rewards));
                }
            }
            // Lets the mission panel rebuild from the merged cache.
            if (SetMissionData != null)
            {
                SetMissionData();
            }
        }
    }

    /// <summary>
    /// After half a second, shows a completion panel under a scene object named "NotificationPanel"
    /// if one exists; the rewards are added to the account whether or not it was found.
    /// </summary>
    public IEnumerator CollectReward(string title, List<Reward> rewards)
    {
        yield return new WaitForSeconds(.5f);
        var parentPanel = GameObject.Find("NotificationPanel");
        if (parentPanel != null)
        {
            var parentTransform = parentPanel.transform;
            var completePanelPrefab = UserResourceLoad.PrefabLoad("Bonus/", "MissionCompletePanel");
            GameObject go = GameObject.Instantiate(completePanelPrefab);
            go.transform.SetParent(parentTransform, false);
            var completePanel = go.GetComponent<MissionNotificationPanel>();
            completePanel.Setup(title, rewards.ToArray());
        }
        foreach(var reward in rewards)
        {
            SingletonPattern.Singleton<AccountManager>.Instance.AddReward(reward.type, reward.value);
        }
    }
    /// <summary>
    /// Only shows a popup with the title and the reward list as its two parameters; no reward is
    /// added here. It first waits 2.5 s and then until a PopupManager exists.
    /// </summary>
    public IEnumerator CollectStreakMissionReward(string title, List<Reward> rewards)
    {
        yield return new WaitForSeconds(2.5f);
        yield return new WaitWhile(() =>
        {
            return PopupManager.Instance == null;
        });
        var parameter = new List<object>(2);
        parameter.Add(title);
        parameter.Add(rewards);
        PopupManager.Instance.PopupShow("Pop_StreakMissionComplete", false, parameter);
    }

    /// <summary>
    /// Request Lottery Data
    /// </summary>
    public void RequestLotteryData(int pastDays)
    {
        Dictionary<string, object> sessionParameter = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();

        if (sessionParameter == null)
        {
            return;
        }

        // Equal "from" and "to" values ask for a single day.
        sessionParameter.Add("from", pastDays);
        sessionParameter.Add("to", pastDays);

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_LOTTERY_DETAIL, sessionParameter, (JsonData data) =>
        {
            var res = new ResponseUtil(data);
            if (res.IsSuccess)
            {
                DailyMissionData lottery = JsonMapper.ToObject<DailyMissionData>(res.data.ToJson());
                if (lottery.lottery != null)
                {
                    lottery.lottery.Initialize();
                }
                if (OnLotteryDetail != null)
                {
                    OnLotteryDetail(lottery);
                }
            }
            else
            {
                PopupManager.Instance.PopupMessage(res.codeMessage);
                if (OnLotteryDetail != null)
                {
                    // Null on failure lets a waiting listener hide its loading popup.
                    OnLotteryDetail(null);
                }
            }
        });
    }
    /// <summary>
    /// Request Lottery Prize Pool
    /// </summary>
    public void RequestLotteryPrizePool()
    {
        Dictionary<string, object> sessionParameter = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();

        if (sessionParameter == null)
        {
            return;
        }

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_LOTTERY_PRIZE, sessionParameter, (JsonData data) =>
        {
            var res = new ResponseUtil(data);
            if (res.IsSuccess)
            {
                DailyMissionData lottery = JsonMapper.ToObject<DailyMissionData>(res.data.ToJson());
                // Merged into the cache, and listeners receive missionData itself rather than the
                // parsed reply.
                missionData.prizes = lottery.prizes;
                missionData.prizePool = lottery.prizePool;
                if (OnLotteryPrizePool != null)
                {
                    OnLotteryPrizePool(missionData);
                }
            }
            else
            {
                if (OnLotteryPrizePool != null)
                {
                    OnLotteryPrizePool(null);
                }
                PopupManager.Instance.PopupMessage(res.codeMessage);
            }
        });
    }
}
