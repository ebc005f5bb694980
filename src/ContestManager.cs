/*
 * Singleton that talks to the contest endpoints and hands results to the UI. Each Request method
 * builds session parameters from AccountManager, returns silently when there is no session, and
 * posts through WWWManager with a private callback that parses the JSON with LitJson. The lobby
 * list and history are delivered through events, and the current contest room is stored in
 * currentContest and raised as an event. Top rankings go to a one-shot callback held in
 * callbackFunctions, and FindContest searches the list kept from the last lobby response.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using System;
using System.Collections.Generic;

public class ContestManager : SingletonPattern.Singleton<ContestManager>
{
    public ContestRoomDetails currentContest { get; private set; }      // 현재 접속한 예선 정보

    /// <summary>
    /// Set only by a successful lobby response that has an OnContestList subscriber; it stays null
    /// until then.
    /// </summary>
    private List<ContestRoomDetails> onGoingContests;                   // ContestLobby MachineStatus

    public delegate void CallbackFunction(JsonData _data);
    public delegate void ContestCallback(ContestRoomDetails _data);
    public delegate void ContestListCallback(List<ContestRoomDetails> _data);
    public delegate void ContestHistoryCallback(ContestHistory _data);
    public delegate void ContestTopRankCallback(ContestTopRank _data);

    /// <summary>
    /// Keyed by the response method itself, so only one pending top-ranking callback can be held; a
    /// second registration before the response replaces the first.
    /// </summary>
    Dictionary<CallbackFunction, object> callbackFunctions = new Dictionary<CallbackFunction, object>();

    public event ContestCallback OnContestRoomDetails;
    public event ContestListCallback OnContestList;
    public event ContestHistoryCallback OnContestHistory;

    /// <summary>
    /// 전체 Contest list
    /// </summary>
    public void RequestContestLobby()
    {
        Dictionary<string, object> pairs = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (pairs == null) return;
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_CONTEST_LIST, pairs, RequestContestLobbyCallback, 2);
    }

    private void RequestContestLobbyCallback(JsonData _responseData)
    {
        ResponseUtil responseUtil = new ResponseUtil(_responseData);
        if (responseUtil.code == WWWResult.SUCCESS)
        {
            // With no subscriber the response is dropped without parsing, so onGoingContests is
            // not updated.
            if (OnContestList != null)
            {
                onGoingContests = LitJson.JsonMapper.ToObject<List<ContestRoomDetails>>(responseUtil.data.ToJson());
                SortOngoingContest(onGoingContests);
                OnContestList(onGoingContests);
            }
        }
        else
        {
            if (OnContestList != null)
            {
                // Listeners get null on failure, which the tournament list shows as an empty
                // state.
                OnContestList(null);
            }

            PopupManager.Instance.PopupNotice(responseUtil.code, responseUtil.codeMessage);
        }
    }

    private void SortOngoingContest(List<ContestRoomDetails> contests)
    {
        // Moves joined contests ahead of the rest; contests with the same joined state compare equal.
        contests.Sort((a, b) =>
        {
            // List.Sort is not stable, so contests within the joined group or within the unjoined
            // group may change their relative order.
            if (a.IsContestJoined() == b.IsContestJoined())
            {
                return 0;
            }
            else if (a.IsContestJoined() == false)
            {
                // When a is unjoined and b is joined, a goes after b.
                return 1;
            }
            else if (b.IsContestJoined() == false)
            {
                return -1;
            }
            else return 0;
        });
    }

    /// <summary>
    /// 전적 정보를 받아옴
    /// </summary>
    public void RequestContestHistory()
    {
        Dictionary<string, object> pairs = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (pairs == null) return;
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_CONTEST_HISTORY, pairs, RequestContestHistoryCallback, 2);
    }

    private void RequestContestHistoryCallback(JsonData _responseData)
    {
        ResponseUtil responseUtil = new ResponseUtil(_responseData);
        if (responseUtil.code == WWWResult.SUCCESS)
        {
            // As with the lobby list, nothing is parsed without a subscriber. Failures show a
            // notice but raise no event.
            if (OnContestHistory != null)
            {
                ContestHistory contestHistory = LitJson.JsonMapper.ToObject<ContestHistory>(responseUtil.data.ToJson());
                OnContestHistory(contestHistory);
            }
        }
        else
        {
            PopupManager.Instance.PopupNotice(responseUtil.code, responseUtil.codeMessage);
        }
    }

    /// <summary>
    /// 예선 정보 요청
    /// </summary>
    public void RequestContestRoom()
    {
        Dictionary<string, object> pairs = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (pairs == null) return;
        pairs.Add("type", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineType);
        pairs.Add("version", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineVersion);
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_RANKING, pairs, RequestContestRoomCallback, 0);
    }

    private void RequestContestRoomCallback(JsonData _responseData)
    {
        ResponseUtil responseUtil = new ResponseUtil(_responseData);
        if (responseUtil.code == WWWResult.SUCCESS)
        {
            // 응답 성공시 로컬에 ContestRoomDetails 정보 저장
            currentContest = JsonMapper.ToObject<ContestRoomDetails>(responseUtil.data.ToJson());

            // currentContest is stored even with no subscriber. A failed response leaves it
            // unchanged and raises nothing.
            if (OnContestRoomDetails != null)
            {
                OnContestRoomDetails(currentContest);
            }
        }
    }

    /// <summary>
    /// 상위 랭킹 요청
    /// </summary>
    public void RequestContestTopRankings(ContestTopRankCallback _calleeFunction = null)
    {
        if (_calleeFunction != null)
        {
            // Registered before the session check, so with no session the entry stays until the next
            // call with a callback replaces it.
            callbackFunctions[RequestContestTopRankingsCallback] = _calleeFunction;
        }

        Dictionary<string, object> pairs = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (pairs == null) return;
        pairs.Add("type", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineType);
        pairs.Add("version", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineVersion);
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_RANKING_TOP, pairs, RequestContestTopRankingsCallback, 2);
    }

    private void RequestContestTopRankingsCallback(JsonData _responseData)
    {
        ResponseUtil responseUtil = new ResponseUtil(_responseData);
        if (responseUtil.code == WWWResult.SUCCESS)
        {
            if (responseUtil.data != null)
            {
                // The lookup key is a delegate made from the same method on this instance, which
                // compares equal to the stored key.
                if (callbackFunctions.ContainsKey(RequestContestTopRankingsCallback))
                {
                    // ContestTopRank is parsed only when a caller is waiting, and the stored
                    // object is cast back to ContestTopRankCallback to invoke it.
                    ContestTopRank contestRankings = LitJson.JsonMapper.ToObject<ContestTopRank>(responseUtil.data.ToJson());
                    (callbackFunctions[RequestContestTopRankingsCallback] as ContestTopRankCallback)(contestRankings);
                }
            }
        }
        else
        {
            PopupManager.Instance.PopupNotice(responseUtil.code, responseUtil.codeMessage);
        }

        // Removed after every response, success or failure, so each registered callback runs at
        // most once.
        callbackFunctions.Remove(RequestContestTopRankingsCallback);
    }

    /// <summary>
    /// Linear search by id that returns null when no contest matches. It relies on the list from an
    /// earlier lobby response.
    /// </summary>
    public ContestRoomDetails FindContest(long contestId)
    {
        foreach (ContestRoomDetails contest in onGoingContests)
        {
            if (contest.contestId == contestId)
            {
                return contest;
            }
        }
        return null;
    }
}
