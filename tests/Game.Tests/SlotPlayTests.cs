/*
 * Plays slot machines end to end against the test server: spins that stop on a window the test
 * queues, win count-up and crediting, bet and line controls, auto spin, the continue offer, free
 * games, the pay table, level-ups and the contest room. Each test enters a machine, queues server
 * replies for the spins it will make, and starts play through the control panel or the scene. It
 * then steps until the reel state, a popup or the credit reaches the expected point. The server
 * user's coins can run ahead of the client credit while a win or reward is still on show, so tests
 * wait for the two to meet. AssertNoErrors fails on any logged error and prints them all.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SlotPlayTests : GameTest
{
    const string Machine = "ClassicGameScene";

    /// <summary>
    /// Found again on each read, so it refers to the panel of whichever machine scene is loaded.
    /// </summary>
    static SlotControlPanel Panel => UnityEngine.Object.FindObjectOfType<SlotControlPanel>();
    static string PanelText(string path) => Panel.transform.FindChild(path).GetComponent<Text>().text;
    /// <summary>
    /// Reads the scene's private reelState field. The tests see WAIT before a spin and after a
    /// losing one, SYNC straight after the spin click, and IDLE after a winning spin stops.
    /// </summary>
    static ReelState.STATE State(GameScene scene) => Get<ReelState>(scene, "reelState").State;
    static SlotMachine Slot(GameScene scene) => Get<SlotMachine>(scene, "slotMachine");

    /// <summary>
    /// Five reels of three symbols each, queued wherever a spin must end without a win.
    /// </summary>
    static readonly int[][] Losing = { new[] { 11, 12, 13 }, new[] { 14, 15, 6 }, new[] { 7, 8, 9 }, new[] { 10, 11, 12 }, new[] { 13, 14, 15 } };

    /// <summary>
    /// The queued spin reply carries only detail.window, serialized from the jagged array.
    /// </summary>
    void QueueWindow(int[][] window) => Server.QueueSpinReply("{\"detail\":{\"window\":" + LitJson.JsonMapper.ToJson(window) + "}}");

    void AssertNoErrors() => Assert.True(Errors().Length == 0, string.Join("\n", Errors()));

    // ---- J14 ----

    [Fact]
    public void SpinStopsOnTheServersWindowCountsTheWinUpAndCreditsIt()
    {
        GameScene scene = EnterMachine(Machine);
        Assert.Equal(ReelState.STATE.WAIT, State(scene));
        var user = Server.UserByToken(AccountManager.Instance.token);
        long before = user.coins;

        // Three P1 (id 6) from the left on pay line 0, the middle row: a plain (ungraded) win.
        int[][] window = { new[] { 11, 6, 12 }, new[] { 13, 6, 14 }, new[] { 15, 6, 11 }, new[] { 12, 7, 13 }, new[] { 14, 8, 15 } };
        QueueWindow(window);
        Panel.OnSpinButtonClicked();
        // Checked with no step taken, because the click itself puts the reels into SYNC.
        Assert.Equal(ReelState.STATE.SYNC, State(scene));
        StepUntil(() => State(scene) == ReelState.STATE.IDLE && AccountManager.Instance.credit == user.coins, 600);

        SlotMachine slot = Slot(scene);
        ClassicLine[] reels = Get<ClassicLine[]>(scene, "reelLines");
        // Each inner array of the window is one reel, indexed by visible row, so window[reel][row]
        // must match the symbol type of that reel's tile in that row.
        for (int reel = 0; reel < 5; reel++)
            for (int row = 0; row < 3; row++)
                Assert.Equal(window[reel][row], reels[reel].GetVisibleTile(row).GetComponent<NewSymbol>().type);
        Assert.True(slot.hasHitInfo);
        Assert.Equal(50 * slot.bet, slot.totalWin);
        // The server's coins lose the total bet and gain the win, for example 10,000 - 250 + 500 =
        // 10,250.
        Assert.Equal(before - slot.totalBet + slot.totalWin, user.coins);
        Assert.Equal(user.coins, Get<long>(scene, "creditCoin"));
        Assert.Equal(DisplayTextUtil.InsertComma(slot.totalWin.ToString(), 0), PanelText("WinCoinsPanel/WinCoinsText"));

        // A tap while the win's lines cycle skips them and starts the next spin, which ends too.
        QueueWindow(Losing);
        Panel.OnSpinButtonClicked();
        // The second spin request reaching the server shows that the tap skipped the line cycle
        // and was not ignored.
        StepUntil(() => Server.RequestLog.Count(p => p == "/game/spin") == 2 && State(scene) == ReelState.STATE.WAIT, 600);
        // A separate wait, because the client credit may still be catching up after the reels
        // stop.
        StepUntil(() => user.coins == AccountManager.Instance.credit, 900);
        AssertNoErrors();
    }

    [Fact]
    public void ASmallWinCountsUpToItsValueAndItsSpinEndsByItself()
    {
        GameScene scene = EnterMachine(Machine);
        SlotMachine slot = Slot(scene);
        var user = Server.UserByToken(AccountManager.Instance.token);
        while (slot.bet != slot.betTable[0]) scene.MinusBet();
        // With the bet stepped down to the table's first entry, the total bet reads 25 and the win
        // has a known size.
        Assert.Equal("25", PanelText("TotalBetCoinsPanel/TotalBetCoinsText"));

        // Three A (id 11) on pay line 0 win 10 coins, counted up over a plain win's 2 seconds.
        QueueWindow(new[] { new[] { 12, 11, 13 }, new[] { 14, 11, 15 }, new[] { 13, 11, 12 }, new[] { 12, 7, 13 }, new[] { 14, 8, 15 } });
        Panel.OnSpinButtonClicked();
        StepUntil(() => State(scene) == ReelState.STATE.IDLE && AccountManager.Instance.credit == user.coins, 900);
        Assert.Equal(10, slot.totalWin);
        Assert.Equal("10", PanelText("WinCoinsPanel/WinCoinsText"));
        AssertNoErrors();
    }

    // ---- J15 ----

    [Fact]
    public void BetLinesAutoSpinAndTheContinueOfferWhenCoinsRunShort()
    {
        GameScene scene = EnterMachine(Machine);
        SlotMachine slot = Slot(scene);
        var user = Server.UserByToken(AccountManager.Instance.token);

        // Auto spin: three spins reach the server, then the panel is back to manual.
        for (int i = 0; i < 3; i++) QueueWindow(Losing);
        Panel.OnSpinCountButtonClicked(3);
        StepUntil(() => Server.RequestLog.Count(p => p == "/game/spin") == 3 && State(scene) == ReelState.STATE.WAIT, 900);
        // The counter is at zero after the third spin, which returns the panel to manual.
        Assert.Equal(0, Get<int>(scene, "autoSpinCount"));
        StepUntil(() => PopupManager.Instance.CurShowPopUp == null, 300);
        Assert.Equal(user.coins, AccountManager.Instance.credit);

        long[] table = slot.betTable;
        int index = Array.IndexOf(table, slot.bet);
        Panel.OnPlusBetCoinsButtonClicked();
        // Plus moves to the next step and wraps past the end. With five steps and the bet at index
        // 4, (4 + 1) % 5 = 0 gives the first step.
        Assert.Equal(table[(index + 1) % table.Length], slot.bet);
        Assert.Equal(DisplayTextUtil.InsertComma(slot.totalBet.ToString(), 0), PanelText("TotalBetCoinsPanel/TotalBetCoinsText"));
        Panel.OnMinusBetCoinsButtonClicked();
        Assert.Equal(table[index], slot.bet);
        Panel.OnMaxBetCoinsButtonClicked();
        // Max bet picks the highest step whose bet times betMultiplier fits the credit. For
        // example, with multiplier 25 and credit 300, a step of 10 (250) fits and 20 (500) does
        // not.
        Assert.Equal(table.Last(b => b * slot.betMultiplier <= AccountManager.Instance.credit), slot.bet);
        while (slot.bet != table[0]) scene.MinusBet();
        // From the full count, minus gives payLineCount - 1. Two pluses then give payLineCount and
        // wrap to 1, which the next check expects, and MaxLine restores the full count.
        scene.MinusLine();
        Assert.Equal(slot.payLineCount - 1, slot.lines);
        scene.PlusLine();
        scene.PlusLine();
        Assert.Equal(1, slot.lines);
        scene.MaxLine();
        Assert.Equal(slot.payLineCount, slot.lines);

        AssertNoErrors();

        // A losing spin that leaves less than the bet opens the continue offer.
        long drain = AccountManager.Instance.credit - slot.totalBet - 1;
        // The drain leaves credit at totalBet + 1, so the losing spin ends on 1 coin, below the
        // bet, which opens the offer. The server's coins and the scene's creditCoin are lowered by
        // the same amount to keep all three in step.
        AccountManager.Instance.SubCredit(drain);
        user.coins -= drain;
        Set(scene, "creditCoin", AccountManager.Instance.credit);
        QueueWindow(Losing);
        scene.OnSpinButton();
        StepUntil(() => PopupManager.Instance.IsExist("Pop_CashShopContinue"), 600);
        Assert.Equal(1, user.coins);
        AssertNoErrors();
    }

    [Fact]
    public void MaxBetIsTheLevelsCapAndALevelUpWidensTheBetTable()
    {
        GameScene scene = EnterMachine(Machine);
        SlotMachine slot = Slot(scene);
        var user = Server.UserByToken(AccountManager.Instance.token);
        Panel.OnMaxBetCoinsButtonClicked();
        Assert.Equal("250", PanelText("TotalBetCoinsPanel/TotalBetCoinsText"));

        // One exp short of level 2: the next spin levels up and its reply renews the bet steps.
        user.exp = 999;
        int steps = slot.betTable.Length;
        QueueWindow(Losing);
        Panel.OnSpinButtonClicked();
        StepUntil(() => PopupManager.Instance.IsExist("Pop_LevelUp"), 600);
        Assert.Equal(2, user.level);
        // The level-up reply renews the bet table with more steps, and its new top step is 20.
        Assert.True(slot.betTable.Length > steps);
        Assert.Equal(20, slot.betTable.Last());   // level 2: 20 x 25 lines is within its 1,000
        AssertNoErrors();
    }

    // ---- J16 ----

    [Fact]
    public void FreeGamesRunThroughFreeSpinAndTheResultPopupCreditsTheirTotal()
    {
        GameScene scene = EnterMachine(Machine);
        var user = Server.UserByToken(AccountManager.Instance.token);

        // Three scatters start two free games (the reply's count); the first free spin wins P1 x3, the last loses.
        Server.QueueSpinReply("{\"detail\":{\"window\":[[1,11,12],[1,13,14],[1,15,11],[12,7,13],[14,8,15]]},\"gameData\":{\"reward\":{\"freeGame\":{\"value\":2}}}}");
        // The two windows queued after the trigger reply answer the two free spins, which the game
        // sends to /game/freeGame.
        QueueWindow(new[] { new[] { 11, 6, 12 }, new[] { 13, 6, 14 }, new[] { 15, 6, 11 }, new[] { 12, 7, 13 }, new[] { 14, 8, 15 } });
        QueueWindow(Losing);
        scene.OnSpinButton();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null && PopupManager.Instance.CurShowPopUp.name == "Pop_Result", 3000);
        Assert.Equal(2, Server.RequestLog.Count(p => p == "/game/freeGame"));
        // Only the first free spin wins, so the total is the one P1 x3 payout of 50 times the bet.
        long total = 50 * Slot(scene).bet;
        Assert.Equal(total, Slot(scene).totalWinCoins);

        PopUp_Result shown = PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_Result>();
        shown.BgClick();
        Assert.Equal(DisplayTextUtil.InsertComma(total.ToString(), 0), Get<NumberSynchronizing>(shown, "CoinText").GetComponent<Text>().text);
        // The popup closes itself (the default setting) after its close delay, crediting the total.
        Assert.Equal(AccountManager.Instance.credit, Get<long>(scene, "creditCoin"));
        // While the popup is open, the scene's credit still equals the account's, and the server's
        // coins are already above it.
        Assert.True(user.coins > AccountManager.Instance.credit);
        // The popup closes on its own, and only after that does the credit match the server.
        StepUntil(() => PopupManager.Instance.CurShowPopUp == null, 120);
        StepUntil(() => State(scene) == ReelState.STATE.WAIT, 300);
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        AssertNoErrors();
    }

    // ---- J20 ----

    [Fact]
    public void PayTableOpensOnTheChartWithTheMachinesPaylinesAndGoesBackToItWhenClosed()
    {
        GameScene scene = EnterMachine("BellClassic");
        PayTablePopup popup = scene.payTable.GetComponent<PayTablePopup>();
        // Read from the PaylineSlot prefab, so lit cells can be recognised by sprite reference.
        Sprite on = Get<Sprite>(Resources.Load<GameObject>("PayTable/PaylineSlot").GetComponent<PaylineSlot>(), "onSymbolSprite");
        SlotMachine slot = Slot(scene);
        Func<string, bool> shown = name => popup.transform.FindChild(name).gameObject.activeSelf;

        Panel.OnPayTableButtonClicked();
        Steps(2);
        Assert.True(popup.gameObject.activeSelf);
        Assert.True(shown("PayTablePanel") && !shown("PaylinesPanel") && !shown("HowtoPlayPanel"));

        // One slot per pay line, numbered from 1, lighting the line's row on each reel.
        Transform content = popup.transform.FindChild("PaylinesPanel/PaylinesView/Viewport/Content");
        Assert.Equal(slot.payLineCount, content.childCount);
        for (int i = 0; i < slot.payLineCount; i++)
        {
            Transform background = content.GetChild(i).FindChild("BackgroundImage");
            Assert.Equal((i + 1).ToString(), background.FindChild("IdText").GetComponent<Text>().text);
            // Skips the background's first child, then collects the indexes of the remaining
            // children that show the lit sprite.
            int[] lit = background.Cast<Transform>().Skip(1).Select((t, k) => t.GetComponent<Image>().sprite == on ? k : -1).Where(k => k >= 0).ToArray();
            // Each reel contributes one lit cell at row * totalReel + reel; for example, row 1 on
            // reel 2 of 5 reels is 7. Sorting makes the expected cells comparable with the
            // ascending lit list.
            Assert.Equal(Enumerable.Range(0, slot.totalReel).Select(reel => slot.payLine[i, reel] * slot.totalReel + reel).OrderBy(k => k), lit);
        }

        popup.transform.FindChild("PaylinesTabButton").GetComponent<ToggleButton>().OnPointerDown(null);
        Assert.True(!shown("PayTablePanel") && shown("PaylinesPanel") && !shown("HowtoPlayPanel"));
        popup.CloseButtonClicked();
        Panel.OnPayTableButtonClicked();
        Steps(2);
        // Reopening after a close starts again on the pay-table tab, not on the tab last used.
        Assert.True(shown("PayTablePanel") && !shown("PaylinesPanel"));
        Assert.True(popup.transform.FindChild("PayTableTabButton").GetComponent<ToggleButton>().IsOn());
        AssertNoErrors();
    }

    // ---- J21 ----

    [Fact]
    public void LevelUpCreditsItsRewardOnCloseAndTheUnlockedMachineOpensFromItsPopup()
    {
        GameScene scene = EnterMachine(Machine);
        var user = Server.UserByToken(AccountManager.Instance.token);

        // One level a spin: level 2, then level 3, which unlocks ChicagoGangsters (its minLevel).
        foreach (int level in new[] { 2, 3 })
            Server.QueueSpinReply("{\"detail\":{\"window\":" + LitJson.JsonMapper.ToJson(Losing) + "},\"level\":{\"level\":" + level + ",\"levelup\":1,\"exp\":" + (level * 10000) +
                ",\"rewards\":[{\"level\":" + level + ",\"reward\":[{\"type\":\"coin\",\"value\":7000}]}]}}");
        // Each queued reply raises the level by one, with level times 10,000 exp and a 7,000-coin
        // reward.
        scene.OnSpinButton();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null, 600);
        // The first level-up popup closes by itself, and the test waits for that and for the reels
        // before the next spin.
        StepUntil(() => PopupManager.Instance.CurShowPopUp == null && State(scene) == ReelState.STATE.WAIT, 600);
        scene.OnSpinButton();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null, 600);
        Assert.Equal("Pop_LevelUp", PopupManager.Instance.CurShowPopUp.name);
        LevelUpPopup levelUp = PopupManager.Instance.CurShowPopUp.GetComponent<LevelUpPopup>();
        Assert.Equal("3", Get<Text>(levelUp, "levelText").text);
        Assert.Equal("7,000", Get<Text>(levelUp, "coinText").text);
        // While the popup is shown, the client credit trails the server by the 7,000 reward, which
        // is added when it closes.
        Assert.Equal(user.coins - 7000, AccountManager.Instance.credit);

        StepUntil(() => PopupManager.Instance.CurShowPopUp != null && PopupManager.Instance.CurShowPopUp.name == "Pop_UnlockSlot", 300);
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_UnlockSlot>().StartGame();
        StepUntil(() => ActiveScene == "ChicagoGangsters", 600);
        Assert.Contains("/contest/takeBreak", Server.RequestLog);
    }

    // ---- J22 ----

    [Fact]
    public void ContestRoomShowsThePlacesAroundThePlayerAndOpensContestMore()
    {
        GameScene scene = EnterMachine("BellClassic");
        ContestRoom room = scene.GetComponentInChildren<ContestRoom>();
        // 8th of 9: between npc6 (10,000 points) and npc7 (5,000).
        Server.UserByToken(AccountManager.Instance.token).contestPoints = 7000;
        // 7,000 points lies between npc6's 10,000 and npc7's 5,000, which makes the player 8th of
        // 9 entrants.
        room.RequestCurrentState();
        Text entrants = room.transform.FindChild("OnGoingPanel/PrizePool/StatusText").GetComponent<Text>();
        StepUntil(() => room.transform.FindChild("OnGoingPanel").gameObject.activeSelf && entrants.text == "<b>9/50</b>", 300);

        // Five places around the player's own (from the self prefab): the window stops at the last place.
        var places = Get<System.Collections.Generic.List<ContestPlace>>(room, "placePanels");
        // With the player 8th of 9, the five-place window cannot go past 9th, so it shows places 5
        // to 9: three above, the player, and one below.
        Assert.Equal(new[] { "uid90004", "uid90005", "uid90006", AccountManager.Instance.uid, "uid90007" }, places.Select(p => p.UserInfo.uid));
        Assert.Equal(new[] { "5", "6", "7", "8", "9" }, places.Select(p => Get<Text>(p, "rankingText").text.Substring(0, 1)));
        // The third and fourth panels come from different prefabs, the fourth from the self one.
        // The clone suffix is stripped before comparing.
        Assert.Equal(new[] { "ContestPlaceOther", "ContestPlaceSelf" }, new[] { places[2].name, places[3].name }.Select(n => n.Replace("(Clone)", "")));
        Assert.Equal(5, room.transform.FindChild("OnGoingPanel/Content").childCount);

        room.MoreButtonClicked();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null, 300);
        Assert.Equal("Pop_ContestMore", PopupManager.Instance.CurShowPopUp.name);
        Text myPlace = Get<Text>(PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_ContestMore>(), "myPlaceText");
        StepUntil(() => myPlace.text == "8", 300);
        AssertNoErrors();
    }
}
