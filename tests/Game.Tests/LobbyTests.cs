using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    LobbyScene lobby;
    TimeBonus timeBonus;

    int Requests(string path) { lock (Server.RequestLog) return Server.RequestLog.Count(r => r == path); }

    static T Child<T>(GameObject parent, string name = "child") where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>Prefabs are active assets in Unity, so their copies are too.</summary>
    static GameObject LivePrefab(string path, Type component)
    {
        GameObject go = Prefab(path, component);
        go.SetActive(true);
        return go;
    }

    /// <summary>Guest login into the Lobby with the lobby's prefabs, and its time bonus panel as the scene holds it.</summary>
    void EnterLobby()
    {
        LivePrefab("Lobby/GameButtonPage", typeof(GridLayoutGroup));
        LivePrefab("Lobby/Toggle", typeof(Toggle));
        GameObject body = LivePrefab("Lobby/Banner_Body", typeof(LobbyBanner));
        Set(body.GetComponent<LobbyBanner>(), "BannerIndexBts", new[] { Child<Image>(body), Child<Image>(body), Child<Image>(body) });
        LivePrefab("Lobby/Banner_content", typeof(LobbyBannerContent));
        LivePrefab("Lobby/RoomButton", typeof(RoomButton));
        LivePrefab("Lobby/RoomButtonJackpot", typeof(NumberSynchronizing)).AddComponent<Text>();
        GameObject daily = Prefab("Common/Pop_DailyBonus", typeof(DailyBonus));
        daily.AddComponent<Animator>();
        DailyBonusResult result = Engine.CreateSceneRoot<DailyBonusResult>();
        Set(result, "vipCrownSprites", new Sprite[10]);
        result.transform.SetParent(daily.transform, false);
        GameObject wheel = Child<DailyBonusRoulette>(daily, "wheel").gameObject;
        for (int i = 0; i < 8; i++)
        {
            GameObject item = new GameObject("item");
            item.transform.SetParent(wheel.transform, false);
            Child<Text>(item);
            item.AddComponent<RouletteItem>();
        }
        WhenSceneLoads(name =>
        {
            if (name != "Lobby") return;
            timeBonus = Engine.CreateSceneRoot<TimeBonus>();
            GameObject panel = new GameObject("TimeBonusOrderPanel");
            panel.transform.SetParent(timeBonus.transform, false);
            foreach (string n in new[] { "1st", "2nd", "3rd", "4th" }) Child<RectTransform>(panel, "TimeBonus" + n + "Panel");
            WinCoinPath path = Get<WinCoinPath>(timeBonus, "CoinMovePath");
            Set(path, "coinImageEffect", Get<GameObject>(path, "CoinImage").AddComponent<ParticleSystem>());
            Set(path, "coinMoveEndHitEffect", Get<GameObject>(path, "CoinMoveEndHit").AddComponent<ParticleSystem>());
            Set(path, "PathList", new[] { Child<RectTransform>(path.gameObject).transform, Child<RectTransform>(path.gameObject).transform });
            LobbyScene scene = UnityEngine.Object.FindObjectOfType<LobbyScene>();
            scene.timeBonusCanvas = timeBonus.gameObject;
            scene.TogglePanel.AddComponent<ToggleGroup>();
        });
        GuestLoginToLobby();
        lobby = UnityEngine.Object.FindObjectOfType<LobbyScene>();
    }

    RoomButton[] Cells(int page) => lobby.gameButtonPanel[page].GetComponentsInChildren<RoomButton>(true);

    [Fact]
    public void LobbyBuildsMachinePagesAndBannersFromTheServerLists()
    {
        EnterLobby();

        // One banner slide takes a body on page 0 (4 columns = 8 cells), the other page holds 10.
        Assert.Equal(2, lobby.gameButtonPanel.Length);
        string[] ids = Cells(0).Concat(Cells(1)).Select(c => c.id).ToArray();
        Assert.Equal(SlotMachineManager.Instance.numberOfMachines, ids.Length);
        Assert.Equal(new[] { "BellClassic", "ChicagoGangsters", "ClassicGameScene", "DancingParty" }, ids.Take(4));
        // Open-to-all machines are free, the others locked above the level of a new account.
        Assert.Equal(new[] { false, false, false, true }, Cells(0).Take(4).Select(c => c.IsLock));
        Assert.Equal("7", Get<Text>(Cells(0)[3], "limitLevel").text);

        LobbyBannerContent[] banners = lobby.GetComponentsInChildren<LobbyBannerContent>(true);
        Assert.Equal(2, banners.Length);

        lobby.Prev();
        Assert.Equal(1, lobby.Page);
        Assert.True(lobby.ToggleGroup[1].isOn);
        lobby.Next();
        Assert.Equal(0, lobby.Page);
        lobby.ToggleGroup[1].isOn = true;
        Assert.Equal(1, lobby.Page);

        // The slot banner enters its machine.
        banners.Single(b => Get<string>(b, "BannerType") == "slot").ClickBanner();
        StepUntil(() => ActiveScene == "NeonSeven");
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

        Server.UserByToken(AccountManager.Instance.token).coins += 777;
        long expected = Server.UserByToken(AccountManager.Instance.token).coins;
        Engine.CreateSceneRoot<TopUI>().OnLobbyButton();
        StepUntil(() => ActiveScene == "Lobby" && AccountManager.Instance.credit == expected);
        Assert.Equal(1, Requests("/contest/takeBreak"));
    }

    [Fact]
    public void JackpotPoolsArePolledIntoTheLobbyCountersUntilStopped()
    {
        EnterLobby();
        for (int i = 0; i < 5; i++) Server.QueueReply("/game/jackpot/prizeList",
            "{\"code\":0,\"data\":[{\"name\":\"progressive\",\"jpGroups\":[{\"gpName\":\"grand\",\"accPrize\":\"2500000\",\"maxBet\":0,\"unit\":\"coin\"}]}]}");
        Text counter = Cells(0)[0].GetComponentInChildren<NumberSynchronizing>().GetComponent<Text>();
        // The count runs toward the new pool over twice the poll term.
        StepUntil(() => long.Parse(counter.text.Replace(",", "")) > 2000000);
        Assert.True(long.Parse(counter.text.Replace(",", "")) <= 2500000);
        Assert.Equal(2500000, SlotMachineManager.Instance.GetMachineInfo("BellClassic").jackpotPrize);

        SlotMachineManager.Instance.StopJackpotPrizeUpdate();
        Steps(30 * 12);
        int polls = Requests("/game/jackpot/prizeList");
        Steps(30 * 12);
        Assert.Equal(polls, Requests("/game/jackpot/prizeList"));
    }

    [Fact]
    public void TimeBonusCollectCreditsTheRewardAndStartsTheNextCountdown()
    {
        EnterLobby();
        Assert.True(timeBonus.IsTimeBonusCollectable());
        timeBonus.CollectButtonClicked();
        var user = Server.UserByToken(AccountManager.Instance.token);
        StepUntil(() => AccountManager.Instance.credit == user.coins && user.timeBonusOrder == 1);
        Assert.Equal(1, AccountManager.Instance.timeBonusOrder);
        Assert.False(timeBonus.IsTimeBonusCollectable());
        Assert.True(Get<GameObject>(timeBonus, "CoolingGroup").activeSelf);
    }

    [Fact]
    public void DailyBonusWheelCreditsTheServersRewardOnceAndASecondCollectIsRefused()
    {
        EnterLobby();
        var user = Server.UserByToken(AccountManager.Instance.token);
        DailyBonus popup = UnityEngine.Object.FindObjectOfType<DailyBonus>();
        StepUntil(() => Requests("/user/dailyBonus/spinBonus") == 1 && AccountManager.Instance.credit == user.coins);
        Assert.Equal(100000 + user.coins - 100000, AccountManager.Instance.credit);
        Assert.Equal(user.coins - 100000, Get<long>(popup, "rewardCoin"));
        Assert.False(BonusManager.Instance.IsDailyBonusCollectable());

        long coins = user.coins;
        BonusManager.Instance.CollectDailyCoins(data => Assert.Fail("credited twice"));
        StepUntil(() => Requests("/user/dailyBonus/coinBonus") == 1);
        Steps(10);
        Assert.Equal(coins, user.coins);
        Assert.Equal(coins, AccountManager.Instance.credit);
    }

    [Fact]
    public void DeepLinkIsCheckedWithItsTypeAndCode()
    {
        StandInUser.AppLinkUrl = "https://fb.me/slots?type=coin&code=WELCOME";
        EnterLobby();
        StepUntil(() => Requests("/event/linkCheck") == 1);
        Steps(10);
        Assert.Contains(Server.UserByToken(AccountManager.Instance.token).mails, m => m.type == "linkCoin");
    }
}
