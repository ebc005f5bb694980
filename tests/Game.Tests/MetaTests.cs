using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Daily missions, lottery, contests and leaderboard (J31-J34).</summary>
public class MetaTests : GameTest
{
    public MetaTests()
    {
    }
    /// <summary>A child at the path under parent (made where missing) with the given components.</summary>
    static GameObject Node(GameObject parent, string path, params Type[] components)
    {
        Transform t = parent.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = t.FindChild(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(t, false);
            }
            t = next;
        }
        foreach (Type c in components)
            if (t.gameObject.GetComponent(c) == null) t.gameObject.AddComponent(c);
        return t.gameObject;
    }

    /// <summary>A prefab: saved active, kept out of the scene under an inactive holder.</summary>
    static GameObject Asset(string path, Type component)
    {
        GameObject go = Prefab(path, component);
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(holder);
        go.transform.SetParent(holder.transform, false);
        go.SetActive(true);
        return go;
    }

    static string TextAt(GameObject root, string path) => root.transform.FindChild(path).GetComponent<Text>().text;

    [Fact]
    public void MissionDetailFillsTheRowsAndStartGoesToAMachineOfTheMissionsType()
    {
        GameObject slotPrefab = Asset("Bonus/DailyMissionSlot", typeof(DailyMissionSlot));
        Node(Get<GameObject>(slotPrefab.GetComponent<DailyMissionSlot>(), "coinPanel"), "CoinsText", typeof(Text));
        Node(Get<GameObject>(slotPrefab.GetComponent<DailyMissionSlot>(), "lotteryPanel"), "LotteryCountText", typeof(Text));
        GuestLoginToLobby();
        int errors = Errors().Length;   // the lobby's own missing art is not these jobs'

        DailyMissionPanel panel = Engine.CreateSceneRoot<DailyMissionPanel>();
        Steps(2);
        DailyMissionSlot[] rows = Get<GameObject>(panel, "missionContent").GetComponentsInChildren<DailyMissionSlot>();
        Assert.Equal(3, rows.Length);
        Assert.Equal("Spin 10 times", Get<Text>(rows[0], "objectiveText").text);
        Assert.Equal("0<color=#ffffff>/10</color>", Get<Text>(rows[0], "progressText").text);
        Assert.Equal("5,000", TextAt(Get<GameObject>(rows[1], "coinPanel"), "CoinsText"));
        Assert.True(Get<GameObject>(rows[1], "lotteryPanel").activeSelf);

        rows[2].OnClickStartButton();   // "Spin 20 times in NeonSeven"
        StepUntil(() => ActiveScene == "NeonSeven");
        Assert.Equal("NeonSeven", AccountManager.Instance.lastMachineType);
    }

    [Fact]
    public void ASpinsMissionProgressCreditsTheMissionAndStreakRewardsOnce()
    {
        Asset("Common/Pop_StreakMissionComplete", typeof(PopUp_StreakMissionComplete));
        GuestLoginToLobby();
        int errors = Errors().Length;   // the lobby's own missing art is not these jobs'
        var user = Server.UserByToken(AccountManager.Instance.token);
        user.missionProgress["m1"] = 9;
        user.missionProgress["m2"] = 5000; user.missionsRewarded.Add("m2");
        user.missionProgress["m3"] = 20; user.missionsRewarded.Add("m3");
        user.streakProgress = 6;

        SceneLoader.Instance.SelectSlotMachineWithType("NeonSeven");
        StepUntil(() => ActiveScene == "NeonSeven");
        Game game = Engine.CreateSceneRoot<Game>();   // the machine's flow, without the machine's scene art
        Steps(2);
        SlotMachine machine = Get<SlotMachine>(game, "slotMachine");
        var param = AccountManager.Instance.CreateSessionParameter();
        param.Add("bettingCost", machine.bet);
        param.Add("bettingLine", machine.lines);
        string reply = null;
        WWWManager.Instance.RequestPost(WWWManager.URL_REEL_SPIN, param, data => reply = data["data"].ToJson());
        StepUntil(() => reply != null);
        game.ParseSpinResult(reply);   // as its SpinCallback does

        LoadScene("Lobby");   // leaving the machine hands the spin's mission progress on (Game.OnDisable)
        StepUntil(() => AccountManager.Instance.credit == user.coins);   // the Lobby reloads the server's coins (LOBBY_OUT)
        long before = AccountManager.Instance.credit;
        var streak = default(PopUp_StreakMissionComplete);
        StepUntil(() => PopupManager.Instance.IsExist("Pop_StreakMissionComplete"), 3000);
        ClosePopupsBefore("Pop_StreakMissionComplete");   // the lobby's offers come first
        streak = PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_StreakMissionComplete>();
        Assert.Equal(before + 2000, AccountManager.Instance.credit);   // the mission's reward, once; the streak's on close
        Assert.True(DailyMissionManager.Instance.missionData.mission.dailyMission.Single(m => m.id == "m1").isCompleted);

        Steps(2);
        streak.ClosePopup();
        Assert.Equal(before + 2000 + 50000, AccountManager.Instance.credit);
    }

    [Fact]
    public void LotteryShowsTodaysPoolAndTicketsThenAPastDrawsWinners()
    {
        Asset("Bonus/LotteryPlayer", typeof(LotteryPlayer));
        Asset("Bonus/LotteryTicket", typeof(LotteryTicket));
        GuestLoginToLobby();
        int errors = Errors().Length;   // the lobby's own missing art is not these jobs'
        Server.UserByToken(AccountManager.Instance.token).lotteryTickets.Add(4711);
        DailyMissionManager.Instance.RequestLotteryPrizePool();
        StepUntil(() => DailyMissionManager.Instance.missionData.prizes != null);

        DailyLotteryPanel panel = Engine.CreateSceneRoot<DailyLotteryPanel>();
        Get<GameObject>(panel, "prevDateButton").AddComponent<Button>();
        Get<GameObject>(panel, "nextDateButton").AddComponent<Button>();
        GameObject tickets = Get<GameObject>(panel, "myTicketsContent");
        StepUntil(() => tickets.GetComponentsInChildren<LotteryTicket>().Length == 1);
        Assert.Equal("160,000", Get<Text>(panel, "prizePoolText").text);
        Assert.Equal("4711", Get<Text>(tickets.GetComponentInChildren<LotteryTicket>(), "serialText").text);
        GameObject players = Get<GameObject>(panel, "playersContent");
        Assert.Equal(new[] { "100,000", "50,000", "10,000" }, players.GetComponentsInChildren<LotteryPlayer>().Select(p => Get<Text>(p, "prizeText").text));

        panel.NextDateButtonClicked();
        StepUntil(() => Server.RequestLog.Count(p => p == "/lottery/getDetails") == 2);
        Steps(5);
        LotteryPlayer[] winners = players.GetComponentsInChildren<LotteryPlayer>();
        Assert.Equal(3, winners.Length);
        Assert.Equal(new[] { "1", "2", "3" }, winners.Select(p => Get<Text>(p, "placeText").text));
        Assert.NotEqual("", Get<Text>(winners[0], "serialText").text);
        Assert.True(Get<GameObject>(panel, "prevDateButton").GetComponent<Button>().interactable);

        panel.PrevDateButtonClicked();   // today again, from the cache
        Steps(2);
        Assert.Equal(2, Server.RequestLog.Count(p => p == "/lottery/getDetails"));
        Assert.True(Get<GameObject>(panel, "todayImage").activeSelf);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void ContestLobbyListsTournamentsHistoryAndTopRanks()
    {
        GameObject element = Asset("Contest/ContestElement", typeof(ContestElement));
        element.AddComponent<Button>();
        Asset("Lobby/NeonSeven", typeof(RoomButton));
        GameObject top = Asset("Contest/ContestTopPlacesPanel", typeof(UserPanel));
        GameObject row = Asset("Contest/ContestPlacePanel", typeof(UserPanel));
        foreach (string place in new[] { "1stPlacePanel/", "2ndPlacePanel/", "3rdPlacePanel/", "" })
        {
            GameObject p = place == "" ? row : Node(top, place.TrimEnd('/'), typeof(UserPanel));
            Node(p, "PlaceText", typeof(Text));
            Node(p, "ScoreText", typeof(Text));
            Node(p, "CoinPanel/CoinsText", typeof(Text));
        }
        GuestLoginToLobby();
        int errors = Errors().Length;   // the lobby's own missing art is not these jobs'

        GameObject list = Engine.CreateSceneRoot(typeof(ContestLobbyTournament));
        Node(list, "Scroll View/Viewport/Content");
        Node(list, "StatusText", typeof(Text));
        GameObject history = Engine.CreateSceneRoot(typeof(ContestLobbyHistory));
        Node(history, "Scroll View/Viewport/Content");
        Node(history, "StatusText", typeof(Text));
        StepUntil(() => list.GetComponentsInChildren<ContestElement>().Length == 1 && TextAt(history, "StatusText") != "");
        ContestElement contest = list.GetComponentInChildren<ContestElement>();
        Assert.Equal("170,000", Get<Text>(contest, "prizeText").text);
        Assert.Equal("Total Won : 0 Total Prize : 0", TextAt(history, "StatusText"));

        AccountManager.Instance.EnterGame("NeonSeven", "1");
        PopUp_ContestMore more = Engine.CreateSceneRoot<PopUp_ContestMore>();
        RectTransform content = Get<RectTransform>(more, "placesContent");
        StepUntil(() => content.childCount > 0);
        Assert.Equal("UNRANKED", Get<Text>(more, "myPlaceText").text);
        Assert.True(content.GetChild(0).FindChild("1stPlacePanel").gameObject.activeSelf);
        Assert.NotNull(content.GetChild(0).FindChild("1stPlacePanel").GetComponent<UserPanel>().UserInfo);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void LeaderBoardShowsEachTypeAndPeriodAndPages()
    {
        foreach (string path in new[] { "LeaderBoard/TopPlacesPanel", "LeaderBoard/placePanel" })
        {
            GameObject p = Asset(path, typeof(UserPanel));
            Node(p, "PlaceText", typeof(Text));
            Node(p, "CoinPanel/CoinImage");
            Node(p, "CoinPanel/CoinsText", typeof(Text));
            foreach (string place in new[] { "1stPlacePanel", "2ndPlacePanel", "3rdPlacePanel" })
            {
                Node(p, place, typeof(UserPanel));
                Node(p, place + "/CoinPanel/CoinImage");
                Node(p, place + "/CoinPanel/CoinsText", typeof(Text));
            }
        }
        GuestLoginToLobby();
        int errors = Errors().Length;   // the lobby's own missing art is not these jobs'

        // The popup's OnEnable reads its children, so it is put together inactive as the prefab is.
        GameObject root = new GameObject("Pop_LeaderBoard");
        root.SetActive(false);
        Node(root, "PeriodPanel/DailyToggle", typeof(Toggle), typeof(ToggleButton)).GetComponent<Toggle>().group = Node(root, "PeriodPanel", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        GameObject myPlace = Node(root, "MyPlacePanel", typeof(UserPanel));
        Node(myPlace, "PlaceText", typeof(Text));
        Node(myPlace, "PercentageText", typeof(Text));
        Node(myPlace, "CoinPanel/CoinImage");
        Node(myPlace, "CoinPanel/CoinsText", typeof(Text));
        LeaderBoardPopup board = root.AddComponent<LeaderBoardPopup>();
        Set(board, "typeText", Node(root, "TypeText", typeof(Text)).GetComponent<Text>());
        Set(board, "winningsButtonText", Node(root, "WinningsText", typeof(Text)).GetComponent<Text>());
        Set(board, "balanceButtonText", Node(root, "BalanceText", typeof(Text)).GetComponent<Text>());
        Set(board, "myPlacePanel", myPlace);
        Set(board, "placesContent", Node(root, "Content"));
        Set(board, "pageText", Node(root, "PageText", typeof(Text)).GetComponent<Text>());
        root.SetActive(true);

        var user = Server.UserByToken(AccountManager.Instance.token);
        StepUntil(() => TextAt(root, "PageText") != "");
        Assert.Equal(DateTime.UtcNow.ToString("MMMM d, yyyy", new System.Globalization.CultureInfo("en-US")), TextAt(root, "PageText"));

        board.balanceButtonClicked();
        StepUntil(() => TextAt(myPlace, "CoinPanel/CoinsText") == DisplayTextUtil.InsertComma(user.coins.ToString()));
        Assert.True(root.transform.FindChild("Content").childCount > 1);

        board.LastButtonClicked();   // yesterday's board
        StepUntil(() => Server.RequestLog.Count(p => p == "/leaderBoard/list") == 3);
        Steps(5);
        Assert.Equal(DateTime.UtcNow.AddDays(-1).ToString("MMMM d, yyyy", new System.Globalization.CultureInfo("en-US")), TextAt(root, "PageText"));
        Assert.Equal(errors, Errors().Length);
    }
}
