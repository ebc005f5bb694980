using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Daily missions, lottery, contests and leaderboard (J31-J34), reached in the Lobby.</summary>
public class MetaTests : GameTest
{
    /// <summary>
    /// Looked up again on each use by the client's current token, so it follows whichever session
    /// is logged in.
    /// </summary>
    StandIn.GameServer.Server.User User => Server.UserByToken(AccountManager.Instance.token);

    /// <summary>
    /// Unity's FindObjectOfType returns the first active object of the type that it finds, so each
    /// caller relies on there being one such popup or panel.
    /// </summary>
    static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// The path may go more than one level deep, such as "CoinPanel/CoinsText", and must end at a
    /// Text.
    /// </summary>
    static string TextAt(Component root, string path) => root.transform.FindChild(path).GetComponent<Text>().text;

    /// <summary>The lobby's daily mission button opens the popup on all its tabs.</summary>
    static PopUp_DailyMission OpenDailyMission()
    {
        Find<DailyMissionButton>().OnSelfClick();
        // The two steps give the popup time to be created before it is looked up.
        Steps(2);
        return Find<PopUp_DailyMission>();
    }

    [Fact]
    public void MissionRowsShowTheServersMissionsAndStartGoesToTheMissionsMachine()
    {
        GuestLoginToLobby();
        OpenDailyMission();
        DailyMissionSlot[] rows = Find<DailyMissionPanel>().GetComponentsInChildren<DailyMissionSlot>();

        Assert.Equal(new[] { "Spin 10 times", "Win 5000 coins" }, rows.Take(2).Select(r => Get<Text>(r, "objectiveText").text));
        // The progress text keeps the target in a color tag, so the whole string is compared.
        Assert.Equal("0<color=#ffffff>/10</color>", Get<Text>(rows[0], "progressText").text);
        // Coin rewards are shown with thousands separators.
        Assert.Equal("5,000", TextAt(Get<GameObject>(rows[1], "coinPanel").transform, "CoinsText"));
        Assert.True(Get<GameObject>(rows[1], "lotteryPanel").activeSelf);
        Assert.Empty(Errors());

        rows[2].OnClickStartButton();   // "Spin 20 times in NeonSeven"
        StepUntil(() => ActiveScene == "NeonSeven");
        // Starting the mission also records the machine as the last one played.
        Assert.Equal("NeonSeven", AccountManager.Instance.lastMachineType);
    }

    [Fact]
    public void ASpinsMissionProgressCreditsTheMissionInTheLobbyAndTheStreakOnClose()
    {
        GameScene scene = EnterMachine("ClassicGameScene");
        // m1 is one spin short of its 10. m2 and m3 are already at their targets and rewarded, so
        // the spin can complete only m1.
        User.missionProgress["m1"] = 9;
        User.missionProgress["m2"] = 5000; User.missionsRewarded.Add("m2");
        User.missionProgress["m3"] = 20; User.missionsRewarded.Add("m3");
        // The streak is set just below completion, so completing m1 brings up the streak popup
        // checked below.
        User.streakProgress = 6;

        scene.OnSpinButton();
        // The spin reply's mission data has reached the scene, so the lobby is loaded while the
        // spin is still running.
        StepUntil(() => Get<DailyMission.DailyMissionData>(scene, "dailyMissionInfo") != null);
        SceneLoader.Instance.LoadScene("Lobby");   // leaving mid-spin hands the progress on (Game.OnDisable)
        StepUntil(() => ActiveScene == "Lobby");
        Steps(5);
        StepUntil(() => PopupManager.Instance.IsExist("Pop_StreakMissionComplete"), 3000);
        ClosePopupsBefore("Pop_StreakMissionComplete");   // the lobby's offers come first
        PopUp_StreakMissionComplete streak = Find<PopUp_StreakMissionComplete>();

        MissionNotificationPanel notice = GameObject.Find("NotificationPanel").GetComponentInChildren<MissionNotificationPanel>();
        Assert.Equal("Spin 10 times", Get<Text>(notice, "titleText").text);
        // The notice names m1 and shows its 2,000 coin reward.
        Assert.Equal("2,000", notice.GetComponentInChildren<RewardSlotSmall>().rewardText.text);
        Assert.True(DailyMissionManager.Instance.missionData.mission.dailyMission.Single(m => m.id == "m1").isCompleted);
        long before = AccountManager.Instance.credit;
        Steps(2);
        streak.ClosePopup();
        // Closing the streak popup adds 50,000 to the credit read just before.
        Assert.Equal(before + 50000, AccountManager.Instance.credit);
        Assert.Empty(Errors());
    }

    [Fact]
    public void AMissionCompletedEarlierIsNotCreditedAgainByALaterUpdate()
    {
        GameScene scene = EnterMachine("ClassicGameScene");
        // The first spin completes m1, and the client's credit must then match the server's coins.
        User.missionProgress["m1"] = 9;
        scene.OnSpinButton();
        StepUntil(() => !scene.IsPlaying && User.spins == 1);
        Steps(60);
        Assert.True(DailyMissionManager.Instance.missionData.mission.dailyMission.Single(m => m.id == "m1").isCompleted);
        Assert.Equal(User.coins, AccountManager.Instance.credit);

        // The next update names the completed mission again.
        Server.QueueSpinReply("{\"detail\":{\"window\":[[11,12,13],[14,15,11],[12,13,14],[15,11,12],[13,14,15]]},\"dailyMission\":{\"missions\":[{\"id\":\"m1\",\"progress\":10}]}}");
        scene.OnSpinButton();
        StepUntil(() => !scene.IsPlaying && User.spins == 2);
        Steps(60);
        // The credit still equals the server's coins, so naming m1 again adds nothing on the
        // client.
        Assert.Equal(User.coins, AccountManager.Instance.credit);
    }

    [Fact]
    public void LotteryShowsTodaysPoolAndTicketsThenAPastDrawsWinners()
    {
        GuestLoginToLobby();
        // The ticket is added on the server before the tab opens, so the first fetch already
        // includes it.
        User.lotteryTickets.Add(4711);
        OpenDailyMission().SelectLotteryTab();
        DailyLotteryPanel panel = Find<DailyLotteryPanel>();
        GameObject tickets = Get<GameObject>(panel, "myTicketsContent");
        GameObject players = Get<GameObject>(panel, "playersContent");
        // The fetch is complete when one ticket and three prize rows are shown.
        StepUntil(() => tickets.GetComponentsInChildren<LotteryTicket>().Length == 1 && players.transform.childCount == 3);
        Assert.Equal("160,000", Get<Text>(panel, "prizePoolText").text);
        Assert.Equal("4711", Get<Text>(tickets.GetComponentInChildren<LotteryTicket>(), "serialText").text);
        // The three prize rows add up to the 160,000 pool shown above.
        Assert.Equal(new[] { "100,000", "50,000", "10,000" }, players.GetComponentsInChildren<LotteryPlayer>().Select(p => Get<Text>(p, "prizeText").text));

        panel.NextDateButtonClicked();
        // The next date costs a second fetch.
        StepUntil(() => Server.RequestLog.Count(p => p == "/lottery/getDetails") == 2);
        Steps(5);
        LotteryPlayer[] winners = players.GetComponentsInChildren<LotteryPlayer>();
        Assert.Equal(new[] { "1", "2", "3" }, winners.Select(p => Get<Text>(p, "placeText").text));
        Assert.NotEqual("", Get<Text>(winners[0], "serialText").text);
        // Having moved forward a day, the previous-date button is usable.
        Assert.True(Get<GameObject>(panel, "prevDateButton").GetComponent<Button>().interactable);

        panel.PrevDateButtonClicked();   // today again, from the cache
        Steps(2);
        // The request count stays at 2, so the return to today made no new fetch.
        Assert.Equal(2, Server.RequestLog.Count(p => p == "/lottery/getDetails"));
        Assert.True(Get<GameObject>(panel, "todayImage").activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ContestLobbyListsTournamentsAndHistoryAndAnElementEntersItsMachine()
    {
        GuestLoginToLobby();
        Find<LobbyBottomPanel>().OnTournamentShow();
        ContestLobby contests = Find<ContestLobby>();
        contests.ToggleTournamentPanel();
        contests.ToggleHistoryPanel();
        // Both toggles are made before waiting; the wait ends when a contest element exists and
        // the history status has text.
        StepUntil(() => Find<ContestElement>() != null && TextAt(Find<ContestLobbyHistory>(), "StatusText") != "");

        ContestElement contest = Find<ContestElement>();
        Assert.Equal("170,000", Get<Text>(contest, "prizeText").text);
        Assert.Equal("Total Won : 0 Total Prize : 0", TextAt(Find<ContestLobbyHistory>(), "StatusText"));
        Assert.Empty(Errors());

        contest.StartGame();
        // Starting a contest element loads its machine, here NeonSeven.
        StepUntil(() => ActiveScene == "NeonSeven");
    }

    [Fact]
    public void LeaderBoardShowsEachTypeAndPeriodAndPages()
    {
        GuestLoginToLobby();
        Find<LobbyBottomPanel>().OnLeaderBoardClick();
        LeaderBoardPopup board = Find<LeaderBoardPopup>();
        Text page = Get<Text>(board, "pageText");
        StepUntil(() => page.text != "");
        // The page title is today's UTC date in the US English long form, for example "March 5,
        // 2024".
        Assert.Equal(DateTime.UtcNow.ToString("MMMM d, yyyy", new System.Globalization.CultureInfo("en-US")), page.text);

        board.balanceButtonClicked();
        GameObject myPlace = Get<GameObject>(board, "myPlacePanel");
        // The balance board is ready once the player's own row shows the server's coins with
        // commas.
        StepUntil(() => TextAt(myPlace.transform, "CoinPanel/CoinsText") == DisplayTextUtil.InsertComma(User.coins.ToString()));
        Assert.Equal("BALANCE", Get<Text>(board, "typeText").text);
        Assert.True(Get<GameObject>(board, "placesContent").transform.childCount > 1);

        board.LastButtonClicked();   // yesterday's board
        // The wait ends after three list requests in total, the last being yesterday's board.
        StepUntil(() => Server.RequestLog.Count(p => p == "/leaderBoard/list") == 3);
        Steps(5);
        // The page title moves back exactly one UTC day.
        Assert.Equal(DateTime.UtcNow.AddDays(-1).ToString("MMMM d, yyyy", new System.Globalization.CultureInfo("en-US")), page.text);
        Assert.Empty(Errors());
    }
}
