/*
 * Drives each machine's bonus, jackpot and free-game flows end to end. A test enters a machine
 * scene, queues the JSON replies the game server will give to the endpoints the flow calls,
 * presses spin and steps frames until a named field or object reaches the state under test.
 * Private fields and objects are read by member name through Get. The server's user record for the
 * current token is the figure the client's credit must equal once a win is credited. Most tests
 * end by checking the error log, either wholly empty or free of lines naming the classes involved.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from its own EnterMachine call and reaches the scene's controllers by private
/// member name, so renaming any of those members breaks these tests.
/// </summary>
public class BonusGameTests : MachineTest
{
    [Fact]
    public void MermaidChestPicksRevealTheServersKeysAndCreditTheWin()
    {
        // The cast throws InvalidCastException if the scene entered under this name is not an
        // UnderTheSea.
        var scene = (UnderTheSea)EnterMachine("UnderTheSea");
        BG_Mermaid bonus = Get<BG_Mermaid>(scene, "bonusController");
        var boxes = Get<System.Collections.Generic.List<SecretBox>>(bonus, "boxList");

        // A spin reply whose reward carries bonusGame value 1, stage 1 starts the mermaid pick
        // game; the bonus reply then supplies its three outcomes and the 3000 coins it pays.
        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        Server.QueueBonusReply("{\"miniGame\":[\"Nimo\",\"Witch\",\"Pearl\"],\"winCoins\":3000}");
        scene.OnSpinButton();
        // The first box gets a click delegate only once the pick game is up, so this is the first
        // point at which a tap can reach it.
        StepUntil(() => boxes[0].ClickDelegate != null);
        boxes[2].Click();
        // rewardIndex dropping below zero marks the end of the previous pick's reveal; every pick
        // loop in this class waits for it before the next tap.
        StepUntil(() => Get<int>(bonus, "rewardIndex") < 0);
        boxes[0].Click();
        // The selecting object going inactive marks the end of the pick game.
        StepUntil(() => !Get<GameObject>(bonus, "selectingObject").activeSelf);

        Assert.Equal(3, Get<long>(bonus, "_prize"));
        // Only boxes 2 and 0 were tapped, yet every box except index 3 must end open, so the
        // game's ending opens untapped boxes as well.
        Assert.True(boxes.All(b => b.isOpen == (b != boxes[3])));
        var user = Server.UserByToken(AccountManager.Instance.token);
        // Comparing with the server's stored balance checks the win credit without hard-coding the
        // starting balance.
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        // Only errors naming the bonus class or its machine count, so errors logged elsewhere do
        // not fail this test.
        Assert.Empty(Errors().Where(e => e.Contains("BG_Mermaid") || e.Contains("UnderTheSea")));
    }

    [Fact]
    public void MermaidGameEndsWhenTheServerRefusesItAndAfterALastPickThatIsNoWitch()
    {
        var scene = (UnderTheSea)EnterMachine("UnderTheSea");
        BG_Mermaid bonus = Get<BG_Mermaid>(scene, "bonusController");
        var boxes = Get<System.Collections.Generic.List<SecretBox>>(bonus, "boxList");
        GameObject selecting = Get<GameObject>(bonus, "selectingObject");
        // The same bonus-triggering spin reply is queued once for each of the two rounds.
        string bonusSpin = "{\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}";

        Server.QueueSpinReply(bonusSpin);
        Server.QueueBonusReply("{\"miniGame\":[\"Nimo\",\"Pearl\"],\"winCoins\":1300}");   // no Witch: both picks are the game
        scene.OnSpinButton();
        StepUntil(() => boxes[0].ClickDelegate != null);
        boxes[0].Click();
        StepUntil(() => Get<int>(bonus, "rewardIndex") < 0);
        boxes[1].Click();
        StepUntil(() => !selecting.activeSelf);
        // First round: both picks play out and the 1300 winCoins reach the credit.
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);

        Steps(60);
        Server.QueueSpinReply(bonusSpin);
        // The second round's bonus request gets an error envelope, code 1 with null data, instead
        // of a bonus result.
        Server.QueueReply("/game/bonusGame", "{\"code\":1,\"code_msg\":\"Try again later\",\"data\":null}");
        scene.OnSpinButton();
        // A second /game/bonusGame entry in the log means the second round has sent the request
        // that is refused.
        StepUntil(() => Server.RequestLog.Count(p => p == "/game/bonusGame") == 2);
        StepUntil(() => !Get<SlotMachine>(scene, "slotMachine").bonusGameOn);   // the refusal quits the game
        // No pick board is left showing after the refusal.
        Assert.False(selecting.activeSelf);
    }

    [Fact]
    public void SymbolMatchPicksUntilAPrizeShowsThreeTimesThenRevealsTheRestAndCredits()
    {
        var scene = (Slot21th)EnterMachine("Slot21th");
        BG_SymbolMatch bonus = Get<BG_SymbolMatch>(scene, "bonusController");
        var boxes = Get<System.Collections.Generic.List<SecretBox>>(bonus, "boxList");

        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        // Five outcomes with Nimo at entries 0, 2 and 3, so Nimo's third show is the fourth pick.
        Server.QueueBonusReply("{\"miniGame\":[\"Nimo\",\"Witch\",\"Nimo\",\"Nimo\",\"Pearl\"],\"winCoins\":5000}");
        scene.OnSpinButton();
        StepUntil(() => boxes[0].ClickDelegate != null);
        long before = AccountManager.Instance.credit;
        // All five taps are made, each followed by the reveal wait, including the fifth one that
        // the assertion below expects to open nothing.
        for (int i = 0; i < 5; i++)
        {
            boxes[i].Click();
            StepUntil(() => Get<int>(bonus, "rewardIndex") < 0);
        }
        StepUntil(() => !Get<GameObject>(bonus, "selectingObject").activeSelf);

        // Nimo's third show ends the picks at four; the fifth tap does nothing and ShowRemains dims the Pearl.
        Assert.Equal(new[] { true, true, true, true, true, false }, boxes.Select(b => b.isOpen));
        // triesLeft at zero confirms the picks ran out.
        Assert.Equal(0, Get<int>(bonus, "triesLeft"));
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);
        Assert.DoesNotContain(Errors(), e => e.Contains("BG_SymbolMatch") || e.Contains("Slot21th"));
    }

    [Fact]
    public void LuckyWheelTapAsksTheServerStopsOnTheRewardAndPaysRewardTimesBet()
    {
        var scene = (LuckyWheelWannaBell)EnterMachine("LuckyWheelWannaBell");
        var flips = Get<System.Collections.Generic.List<LuckyWheelSwitchObject.SwitchObjectPosition>>(scene, "SwitchObjects");
        LuckyWheelBonusControl wheel = Get<LuckyWheelBonusControl>(scene, "BonusControl");

        // Symbol 0 on each of the three reels: the server's own rules award the bonus, and the flips turn those cells into the wheel's lamps.
        Server.QueueSpinReply("{\"detail\":{\"window\":[[0,11,12],[13,0,14],[15,11,0]]}}");
        scene.OnSpinButton();
        RayObject button = Get<RayObject>(wheel, "WheelButton");
        StepUntil(() => button.ClickDelegate != null);   // the last flip's clip ended
        for (int r = 0; r < 3; r++)
        {
            // For reel r the bonus symbol sits at row r, so that cell's tile is hidden and the
            // first object of reel r's flip is shown in its place.
            Assert.False(Reels(scene)[r].GetVisibleTile(r).activeSelf);
            Assert.True(Get<System.Collections.Generic.List<GameObject>>(flips[r], "SwitchObjects")[0].activeSelf);   // shown mid-flip
        }
        // The expected pay is read from the bet the server recorded, so the test holds whatever
        // bet the machine starts on; reward 10 pays 10 times that bet.
        long totalBet = Server.UserByToken(AccountManager.Instance.token).lastTotalBet;
        Server.QueueBonusReply("{\"reward\":10,\"winCoins\":" + 10 * totalBet + "}");
        button.Click();
        StepUntil(() => !Get<SlotMachine>(scene, "slotMachine").bonusGameOn);   // the result popup closed, the wheel zoomed out, the cells flipped back

        Assert.Equal(10 * totalBet, Get<SlotMachine>(scene, "slotMachine").bonusWinCoins);
        // BrightBody's final z angle must be 360 - 18 * 4 = 288 degrees, to three decimal places,
        // for this reward of 10.
        Assert.Equal(360 - 18 * 4, Get<Transform>(wheel, "BrightBody").eulerAngles.z, 3);
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);
        StepUntil(() => Reels(scene).All(reel => Enumerable.Range(0, 3).All(row => reel.GetVisibleTile(row).activeSelf)));   // the cells back
        Server.QueueSpinReply("{\"detail\":{\"window\":[[11,12,13],[14,15,11],[12,13,14]]}}");
        SpinOnce(scene);
        // Two spins on the server, the bonus spin and this plain one, show the machine answers
        // spins again after the wheel.
        Assert.Equal(2, Server.UserByToken(AccountManager.Instance.token).spins);
        Assert.Empty(Errors());
    }

    [Fact]
    public void LuckyWheelTapTheServerRefusesLeavesTheWheelToTapAgain()
    {
        var scene = (LuckyWheelWannaBell)EnterMachine("LuckyWheelWannaBell");
        LuckyWheelBonusControl wheel = Get<LuckyWheelBonusControl>(scene, "BonusControl");
        Server.QueueSpinReply("{\"detail\":{\"window\":[[0,11,12],[13,0,14],[15,11,0]]}}");
        scene.OnSpinButton();
        RayObject button = Get<RayObject>(wheel, "WheelButton");
        StepUntil(() => button.ClickDelegate != null);

        // Only the first wheel request is refused; the second tap has no queued reply.
        Server.QueueReply("/game/bonusGame", "{\"code\":1,\"code_msg\":\"Try again later\",\"data\":null}");
        button.Click();
        // The tap clears the button's click delegate synchronously, before any frame is stepped.
        Assert.Null(button.ClickDelegate);
        // After the refusal the delegate comes back and the ClickArrow prompt shows again, leaving
        // the wheel ready for another tap.
        StepUntil(() => button.ClickDelegate != null);
        Assert.True(Get<GameObject>(wheel, "ClickArrow").activeSelf);
        button.Click();
        StepUntil(() => !Get<SlotMachine>(scene, "slotMachine").bonusGameOn);
        // Exactly two wheel requests: the refused one and the one that ended the game.
        Assert.Equal(2, Server.RequestLog.Count(p => p == "/game/bonusGame"));
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);
    }

    [Fact]
    public void BonusSymbolsInAMachineWithNoBonusGameAwardNoneAndTheNextSpinIsAnswered()
    {
        GameScene scene = EnterMachine("NeonSeven");
        var user = Server.UserByToken(AccountManager.Instance.token);
        Server.QueueSpinReply("{\"detail\":{\"window\":[[2,11,12],[13,2,14],[15,11,2],[14,13,12],[13,14,15]]}}");   // three bonus1
        SpinOnce(scene);
        // Neither the client's flag nor the server's count records a bonus game for NeonSeven.
        Assert.False(Get<SlotMachine>(scene, "slotMachine").bonusGameOn);
        Assert.Equal(0, user.bonusGames);

        Server.QueueSpinReply(NoWin());
        SpinOnce(scene);
        // The server counted the second spin, so the client went on spinning after the bonus
        // symbols.
        Assert.Equal(2, user.spins);
        Assert.Empty(Errors());
    }

    [Fact]
    public void JackpotGamePaysTheServersPrizeAndTheWinNoticeReachesTheNoticeSocket()
    {
        var scene = EnterMachine("UnderTheSea");
        JackpotNoticePanel notices = UnityEngine.Object.FindObjectOfType<JackpotNoticePanel>();
        // Announcements are switched on before the spin, because the notice panel is checked once
        // the jackpot is over.
        AccountManager.Instance.IsJackPotAnnounceOn = true;
        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"jackpotGame\":{\"value\":1}}}}");
        // The jackpot reply fixes the prize at 777000 coins; the notice found later must carry the
        // same figure.
        Server.QueueJackpotReply("{\"jackpot\":{\"type\":\"major\",\"coin\":777000,\"data\":[\"major\",\"minor\",\"major\",\"major\"]}}");
        var user = Server.UserByToken(AccountManager.Instance.token);
        scene.OnSpinButton();
        // gameState is read as an object and compared by its ToString name, ST_GAME_JACKPOT here
        // and ST_GAME_BASE below.
        StepUntil(() => Get<object>(scene, "gameState").ToString() == "ST_GAME_JACKPOT");
        Steps(120);   // the jackpot start effect
        // After the start effect a second press of spin is made, and the next wait expects the
        // server to count one jackpot and the state to return to ST_GAME_BASE within the raised
        // limit of 3000.
        scene.OnSpinButton();
        StepUntil(() => user.jackpots == 1 && Get<object>(scene, "gameState").ToString() == "ST_GAME_BASE", 3000);

        JackpotNotice shown = null;   // the notice the server pushed, held while the jackpot showed
        // The assignment inside the predicate keeps the notice it finds, and the search includes
        // inactive children.
        StepUntil(() => (shown = notices.GetComponentInChildren<JackpotNotice>(true)) != null);
        Assert.Equal(777000, Get<JackpotNotice.NoticeData>(shown, "data").winCoin);
        Steps(30);   // the jackpot spin's own line win counts up
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        // The jackpot result was fetched from its own endpoint, as the request log shows.
        Assert.Contains("/game/jackpotGame", Server.RequestLog);
        Assert.DoesNotContain(Errors(), e => e.Contains("GameScene"));
    }

    [Fact]
    public void MonsterPicnicFreeGameChoiceSendsThePickedModeAndRunsItsFreeGames()
    {
        var scene = (MonsterPicnic)EnterMachine("MonsterPicnic");
        GameObject choices = Get<GameObject>(scene, "FreeGameChoiceSelectObj");
        // Three choices are offered, freeGame_A for 5, freeGame for 8 and freeGame_C for 12, and
        // nextGame names freeGame_choice as what follows the spin.
        Server.QueueSpinReply("{\"result\":{\"reward\":[{\"type\":\"freeGame_choice\",\"choice\":[{\"type\":\"freeGame_A\",\"value\":5}," +
            "{\"type\":\"freeGame\",\"value\":8},{\"type\":\"freeGame_C\",\"value\":12}]}]},\"nextGame\":{\"gameType\":\"freeGame_choice\"}}");
        scene.OnSpinButton();
        StepUntil(() => choices.activeSelf);
        var game = Server.UserByToken(AccountManager.Instance.token).game;
        // The second button picks the second choice, freeGame with 8 games, as the assertions
        // below confirm.
        scene.OnFreeChoiceSecondButton();
        StepUntil(() => game.freeLeft == 7);   // the chosen mode's first free game ran

        SlotMachine machine = Get<SlotMachine>(scene, "slotMachine");
        Assert.Equal(8, machine.freeGameTotal);
        // Both the reel set and the rule set switch to the chosen mode's type string.
        Assert.Equal(("freeGame", "freeGame"), (Get<string>(scene, "reelType"), Get<string>(scene, "ruleType")));
        Assert.Empty(Errors());
    }

    [Fact]
    public void JackpotCountersShowThePoolTimesTheBetAndFollowBetAndPoll()
    {
        var scene = EnterMachine("UnderTheSea");
        var counters = Get<System.Collections.Generic.List<NumberSynchronizing>>(Get<JackpotNumberTexts>(scene, "jackpotNumberTextManager"), "JackPotTextList");
        SlotMachine machine = Get<SlotMachine>(scene, "slotMachine");
        string Shown(int i) => counters[i].GetComponent<TextMesh>().text;
        // Before any poll each counter shows a fixed multiple of the total bet with commas: 1000
        // times for the first and 200 times for the second, so a bet of 50 shows 50,000 and
        // 10,000.
        Assert.Equal(new[] { DisplayTextUtil.InsertComma((1000 * machine.totalBet).ToString()), DisplayTextUtil.InsertComma((200 * machine.totalBet).ToString()) }, new[] { Shown(0), Shown(1) });

        // The first counter follows the new bet without waiting for a poll.
        scene.PlusBet();   // rescaled at once
        Assert.Equal(DisplayTextUtil.InsertComma((1000 * machine.totalBet).ToString()), Shown(0));
        // Three identical poll replies are queued, each listing only a grand pool of 1500000
        // coins.
        for (int i = 0; i < 3; i++) Server.QueueReply("/game/jackpot", "{\"hasJackpot\":true,\"list\":{\"grand\":{\"accPrize\":\"1500000\",\"unit\":\"coin\"}}}");
        StepUntil(() => Shown(0) == "1,500,000", 1500);   // the ten-second poll, then a count-up
        // With only grand in the reply's list, the second counter ends at 0.
        Assert.Equal("0", Shown(1));
    }

    /// <summary>GoldRushGameScene with its jackpot effect; the next spin wins a major jackpot.</summary>
    GameScene GoldRushJackpot()
    {
        // Enters Gold Rush and presses spin against a queued reply that wins a major jackpot of
        // 400000; the caller does all frame stepping.
        GameScene scene = EnterMachine("GoldRushGameScene");
        string spin = NoWin();
        // The no-win reply loses its final closing brace, gains a jackpot member and gets the
        // brace back, so {...} becomes {...,"jackpot":{...}}.
        Server.QueueSpinReply(spin.Substring(0, spin.Length - 1) + ",\"jackpot\":{\"type\":\"major\",\"coin\":400000,\"data\":[\"major\",\"minor\",\"major\",\"major\"]}}");
        scene.OnSpinButton();
        return scene;
    }

    [Fact]
    public void GoldRushHandsItsJackpotToTheMatchingChestsWhichRevealTheServersPicksAndCreditTheResult()
    {
        GameScene scene = GoldRushJackpot();
        var user = Server.UserByToken(AccountManager.Instance.token);
        var extra = UnityEngine.SceneManagement.SceneManager.GetSceneByName("JP_GoldRush");
        StepUntil(() => extra.isLoaded && Get<SlotMachine>(scene, "slotMachine").jackpotGameOn);
        // Single throws unless the loaded scene has exactly one root object, and that object must
        // carry the MatchingGame.
        var game = extra.GetRootGameObjects().Single().GetComponent<MatchingGame.MatchingGame>();
        Assert.False(game.gameObject.activeSelf);   // the matching game waits hidden
        var chests = Get<System.Collections.Generic.List<GameObject>>(game, "chestArray").Select(c => c.GetComponent<MatchingGame.JackpotChest>()).ToList();
        // Taps wait until all chests are active, allowing up to 600.
        StepUntil(() => chests.All(c => c.gameObject.activeSelf), 600);
        // Four picks in this order, chests 3, 0, 7 and 5, matched to the reply's data list major,
        // minor, major, major.
        foreach (int i in new[] { 3, 0, 7, 5 }) chests[i].ButtonClicked();

        Sprite[] prizes = Get<Sprite[]>(game, "prizeSprites");
        // Each picked chest's PrizeImage shows the sprite for its data entry, prizeSprites[2] for
        // major and prizeSprites[1] for minor.
        Assert.Equal(new[] { prizes[2], prizes[1], prizes[2], prizes[2] }, new[] { 3, 0, 7, 5 }.Select(i => chests[i].transform.Find("PrizeImage").GetComponent<SpriteRenderer>().sprite));
        StepUntil(() => PopupManager.Instance.GetComponentInChildren<PopUp_ResultRenew>() != null, 300);
        Assert.Equal(new[] { 0 }, chests.Where(c => c.transform.Find("Selected").gameObject.activeSelf).Select(c => chests.IndexOf(c)));   // the picked minor: not the jackpot
        StepUntil(() => !Get<SlotMachine>(scene, "slotMachine").jackpotGameOn, 600);   // the result closes, the game quits
        Steps(60);   // the win counts up
        // Once the game quits, every chest is hidden again.
        Assert.All(chests, c => Assert.False(c.gameObject.activeSelf));
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.Equal(1, user.jackpots);
        Assert.Empty(Errors());
    }
}
