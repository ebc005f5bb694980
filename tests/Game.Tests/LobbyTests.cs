/*
 * Checks the Lobby that the game builds from the server's lists after a guest login: machine pages
 * and banners, jackpot pool polling, the time, daily and free shop bonuses, and deep-link checks.
 * EnterLobby must run first, because it sets the lobby field the other helpers read. Tests queue
 * canned replies or change the server's user record, then step frames until the request counts or
 * values they wait for appear. Requests counts how many times a path reached the server.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    LobbyScene lobby;

    /// <summary>
    /// The request log is read under its own lock while it is counted.
    /// </summary>
    int Requests(string path) { lock (Server.RequestLog) return Server.RequestLog.Count(r => r == path); }

    /// <summary>Guest login into the Lobby as the build list holds it.</summary>
    void EnterLobby()
    {
        GuestLoginToLobby();
        lobby = UnityEngine.Object.FindObjectOfType<LobbyScene>();
    }

    /// <summary>
    /// Unlike the AccountTests helper, this assumes a NoticePopup is in front and reads its
    /// secondText; with no such popup it throws.
    /// </summary>
    static string Notice() => Get<Text>(PopupManager.Instance.CurShowPopUp.GetComponent<NoticePopup>(), "secondText").text;

    /// <summary>
    /// Passing true includes inactive cells, so every machine button on the page is counted.
    /// </summary>
    RoomButton[] Cells(int page) => lobby.gameButtonPanel[page].GetComponentsInChildren<RoomButton>(true);

    [Fact]
    public void LobbyBuildsMachinePagesAndBannersFromTheServerLists()
    {
        EnterLobby();

        // One banner slide takes a body on page 0 (4 columns = 8 cells), the other page holds 10.
        Assert.Equal(2, lobby.gameButtonPanel.Length);
        string[] ids = Cells(0).Concat(Cells(1)).Select(c => c.id).ToArray();
        // Together the two pages hold one cell for each machine the manager knows.
        Assert.Equal(SlotMachineManager.Instance.numberOfMachines, ids.Length);
        Assert.Equal(new[] { "BellClassic", "ChicagoGangsters", "ClassicGameScene", "DancingParty" }, ids.Take(4));
        // Open-to-all machines are free, the others locked above the level of a new account.
        Assert.Equal(new[] { false, false, false, true }, Cells(0).Take(4).Select(c => c.IsLock));
        // The locked fourth cell shows its unlock level, "7".
        Assert.Equal("7", Get<Text>(Cells(0)[3], "limitLevel").text);

        LobbyBannerContent[] banners = lobby.GetComponentsInChildren<LobbyBannerContent>(true);
        Assert.Equal(2, banners.Length);

        // Trace: Prev from page 0 wraps to page 1 and turns its toggle on. Next from page 1 wraps
        // to page 0, and turning toggle 1 on directly moves to page 1.
        lobby.Prev();
        Assert.Equal(1, lobby.Page);
        Assert.True(lobby.ToggleGroup[1].isOn);
        lobby.Next();
        Assert.Equal(0, lobby.Page);
        lobby.ToggleGroup[1].isOn = true;
        Assert.Equal(1, lobby.Page);

        // The slot banner, seconds after the lobby opened and days before its end, enters its machine.
        banners.Single(b => Get<string>(b, "BannerType") == "slot").ClickBanner();
        StepUntil(() => ActiveScene == "NeonSeven");
        // Entering through a banner records the machine as the last one played.
        Assert.Equal("NeonSeven", AccountManager.Instance.lastMachineType);
    }

    [Fact]
    public void RoomButtonEntersTheMachineAndTheLobbyButtonLeavesIt()
    {
        EnterLobby();
        Cells(0).First(c => c.id == "BellClassic").OnPointerClick(null);
        StepUntil(() => ActiveScene == "BellClassic");
        Steps(3);

        // Game built its machine from the decrypted machine info SceneLoader fetched.
        Assert.Equal(1, Requests("/game/slotMachine"));
        Assert.NotNull(Get<SlotMachine>(UnityEngine.Object.FindObjectOfType<Game>(), "slotMachine"));
        Assert.Equal("BellClassic", Server.UserByToken(AccountManager.Instance.token).game.type);

        // Coins are added on the server while the player is away. Going back to the lobby must
        // load them into the client's credit.
        Server.UserByToken(AccountManager.Instance.token).coins += 777;
        long expected = Server.UserByToken(AccountManager.Instance.token).coins;
        Get<TopUI>(UnityEngine.Object.FindObjectOfType<GameScene>(), "topUI").OnLobbyButton();
        StepUntil(() => ActiveScene == "Lobby" && AccountManager.Instance.credit == expected);
        Assert.Equal(1, Requests("/contest/takeBreak"));
    }

    [Fact]
    public void JackpotPoolsArePolledIntoTheLobbyCountersUntilStopped()
    {
        EnterLobby();
        // Five replies are queued, so several polls in a row return the 2,500,000 pool.
        for (int i = 0; i < 5; i++) Server.QueueReply("/game/jackpot/prizeList",
            "{\"code\":0,\"data\":[{\"name\":\"progressive\",\"jpGroups\":[{\"gpName\":\"grand\",\"accPrize\":\"2500000\",\"maxBet\":0,\"unit\":\"coin\"}]}]}");
        Text counter = Cells(0)[0].GetComponentInChildren<NumberSynchronizing>().GetComponent<Text>();
        // The count runs toward the new pool over twice the poll term.
        StepUntil(() => long.Parse(counter.text.Replace(",", "")) > 2000000);
        // The counter passes 2,000,000 without ever going above the pool.
        Assert.True(long.Parse(counter.text.Replace(",", "")) <= 2500000);
        Assert.Equal(2500000, SlotMachineManager.Instance.GetMachineInfo("BellClassic").jackpotPrize);

        // After the stop, two spans of 30 * 12 frames are compared. No new prizeList request may
        // appear in the second span.
        SlotMachineManager.Instance.StopJackpotPrizeUpdate();
        Steps(30 * 12);
        int polls = Requests("/game/jackpot/prizeList");
        Steps(30 * 12);
        Assert.Equal(polls, Requests("/game/jackpot/prizeList"));
    }

    [Fact]
    public void AJackpotPoolPaysTheSmallestBetGroupHoldingTheBetBeforeTheUnboundedOne()
    {
        EnterLobby();
        // Minor has the smallest maxBet (10,000,000), ahead of major (100,000,000) and grand with
        // maxBet 0, so the machine's prize should become 300,000.
        Server.QueueReply("/game/jackpot/prizeList", "{\"code\":0,\"data\":[{\"name\":\"progressive\",\"jpGroups\":[" +
            "{\"gpName\":\"grand\",\"accPrize\":\"2500000\",\"maxBet\":0,\"unit\":\"coin\"}," +
            "{\"gpName\":\"major\",\"accPrize\":\"500000\",\"maxBet\":100000000,\"unit\":\"coin\"}," +
            "{\"gpName\":\"minor\",\"accPrize\":\"300000\",\"maxBet\":10000000,\"unit\":\"coin\"}]}]}");
        int polls = Requests("/game/jackpot/prizeList");
        // The test waits for a poll after queuing, so that this reply is the one that gets used.
        StepUntil(() => Requests("/game/jackpot/prizeList") > polls);
        Steps(2);
        Assert.Equal(300000, SlotMachineManager.Instance.GetMachineInfo("BellClassic").jackpotPrize);
    }

    [Fact]
    public void TimeBonusCollectCreditsTheRewardAndStartsTheNextCountdown()
    {
        EnterLobby();
        TimeBonus timeBonus = lobby.timeBonusCanvas.GetComponentInChildren<TimeBonus>();
        Assert.True(timeBonus.IsTimeBonusCollectable());
        timeBonus.CollectButtonClicked();
        var user = Server.UserByToken(AccountManager.Instance.token);
        // A collect raises the server's time bonus order to 1 and makes the credit match the
        // server's coins.
        StepUntil(() => AccountManager.Instance.credit == user.coins && user.timeBonusOrder == 1);
        Assert.Equal(1, AccountManager.Instance.timeBonusOrder);
        Assert.False(timeBonus.IsTimeBonusCollectable());
        // Once collected, the bonus is no longer collectable and its cooling group is shown.
        Assert.True(Get<GameObject>(timeBonus, "CoolingGroup").activeSelf);
    }

    [Fact]
    public void DailyBonusWheelCreditsTheServersRewardOnceAndASecondCollectIsRefused()
    {
        EnterLobby();   // the wheel spins as the Lobby opens
        var user = Server.UserByToken(AccountManager.Instance.token);
        // The true argument finds the wheel even though GuestLoginToLobby closed it.
        DailyBonus popup = PopupManager.Instance.GetComponentInChildren<DailyBonus>(true);
        long reward = Get<long>(popup, "rewardCoin");
        Assert.Equal(1, Requests("/user/dailyBonus/spinBonus"));
        Assert.True(reward > 0);
        // The result text is the server's reward with thousands separators.
        Assert.Equal(DisplayTextUtil.InsertComma(reward.ToString(), 0), Get<Text>(popup.GetComponentInChildren<DailyBonusResult>(true), "dailyBonusText").text);
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.False(BonusManager.Instance.IsDailyBonusCollectable());

        long coins = user.coins;
        // The callback fails the test if a refused collect is ever credited.
        BonusManager.Instance.CollectDailyCoins(data => Assert.Fail("credited twice"));
        StepUntil(() => Requests("/user/dailyBonus/coinBonus") == 1);
        Steps(10);
        Assert.Equal(coins, user.coins);
        Assert.Equal(coins, AccountManager.Instance.credit);
        Assert.Equal("Daily bonus is not ready yet.", Notice());
        Assert.Empty(Errors());
    }

    [Fact]
    public void FreeShopBonusIsCheckedCollectedOnceAndCoolsDown()
    {
        EnterLobby();
        var user = Server.UserByToken(AccountManager.Instance.token);
        Assert.True(Get<GameObject>(lobby, "freeShopBonusNotice").activeSelf);   // checked as the daily bonus closed

        Get<TopUI>(lobby.lobbyBottom, "lobbyTopPanel").OnCreditChargeButton();
        CashShopPopup shop = PopupManager.Instance.CurShowPopUp.GetComponent<CashShopPopup>();
        // The test waits for the free bonus amount and for the beginner pack popup that the shop
        // opens.
        StepUntil(() => Get<Text>(shop, "Cash_FreeBonusCollectCoin").text == "5,000" && PopupManager.Instance.IsExist("Pop_BeginnerPack"));
        Assert.True(Get<GameObject>(shop, "Cash_FreeBonusCollect").activeSelf);
        long before = AccountManager.Instance.credit;
        shop.OnCash_FreeBonus();
        StepUntil(() => Requests("/shop/freeShopBonus/recvAttachment") == 1 && AccountManager.Instance.credit == before + 5000);
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.True(Get<GameObject>(shop, "Cash_FreeBonusCooling").activeSelf);
        Assert.False(Get<GameObject>(shop, "Cash_FreeBonusCollect").activeSelf);
        // The cooldown has just started, a little under four hours. The prefix leaves the last
        // digit of the seconds free.
        Assert.Contains("03:59:5", Get<Text>(shop, "Cash_FreeBonusCoolingTime").text);

        // A second collect reaches the server, which refuses it; the credit stays where it was.
        shop.OnCash_FreeBonus();
        StepUntil(() => Requests("/shop/freeShopBonus/recvAttachment") == 2);
        Steps(5);
        Assert.Equal(before + 5000, AccountManager.Instance.credit);
        Assert.Equal("Free bonus is not ready yet.", Notice());
        Assert.Empty(Errors());
    }

    [Fact]
    public void DeepLinkIsCheckedWithItsTypeAndCode()
    {
        // The link is set before login, because the Lobby checks it as it opens.
        StandInUser.AppLinkUrl = "https://fb.me/slots?type=coin&code=WELCOME";
        EnterLobby();
        StepUntil(() => Requests("/event/linkCheck") == 1);
        Steps(10);
        // The server turned the checked link into a mail of type linkCoin.
        Assert.Contains(Server.UserByToken(AccountManager.Instance.token).mails, m => m.type == "linkCoin");
    }
}
