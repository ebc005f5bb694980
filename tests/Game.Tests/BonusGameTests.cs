using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class BonusGameTests : MachineTest
{
    [Fact]
    public void MermaidChestPicksRevealTheServersKeysAndCreditTheWin()
    {
        GameObject result = Prefab("Common/Pop_Result", typeof(PopUp_Result));
        Get<PopUp_Result_Display>(result.GetComponent<PopUp_Result>(), "bonusGameParts").effect.AddComponent<PopUpEffect>();
        var scene = (UnderTheSea)EnterMachine("UnderTheSea", game => Set(game, "SlotSpinBGSound", new[] { new AudioClip() }));
        BG_Mermaid bonus = Get<BG_Mermaid>(scene, "bonusController");
        var boxes = Enumerable.Range(0, 4).Select(i => Engine.CreateSceneRoot<SecretBox>()).ToList();
        boxes.ForEach(b => b.gameObject.AddComponent<Collider>());
        Set(bonus, "boxList", boxes);
        // The scene's art: one sprite, sound and lit icon per reward symbol.
        foreach (string name in new[] { "prizeSprites", "deactiveSprites" }) Set(bonus, name, Enumerable.Range(0, 6).Select(i => Sprite.Create(null, default, default)).ToArray());
        Set(bonus, "symbolSound", Enumerable.Range(0, 6).Select(i => new AudioClip()).ToArray());
        foreach (string name in new[] { "exitTrigger", "prizeTrigger1", "prizeTrigger2", "prizeTrigger3" })
            Set(bonus, name, Enumerable.Range(0, 3).Select(i => Engine.CreateSceneRoot<ToggleSymbol>()).ToArray());

        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        Server.QueueBonusReply("{\"miniGame\":[\"Nimo\",\"Witch\",\"Pearl\"],\"winCoins\":3000}");
        scene.OnSpinButton();
        StepUntil(() => boxes[0].ClickDelegate != null);
        boxes[2].Click();
        StepUntil(() => Get<int>(bonus, "rewardIndex") < 0);
        boxes[0].Click();
        StepUntil(() => !Get<GameObject>(bonus, "selectingObject").activeSelf);

        Assert.Equal(3, Get<long>(bonus, "_prize"));
        Assert.True(boxes.All(b => b.isOpen == (b != boxes[3])));
        var user = Server.UserByToken(AccountManager.Instance.token);
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.Empty(Errors().Where(e => e.Contains("BG_Mermaid") || e.Contains("UnderTheSea")));
    }

    [Fact]
    public void SymbolMatchPicksUntilAPrizeShowsThreeTimesThenRevealsTheRestAndCredits()
    {
        GameObject result = Prefab("Common/Pop_Result", typeof(PopUp_Result));
        Get<PopUp_Result_Display>(result.GetComponent<PopUp_Result>(), "bonusGameParts").effect.AddComponent<PopUpEffect>();
        var scene = (Slot21th)EnterMachine("Slot21th", game => Set(game, "SlotSpinBGSound", new[] { new AudioClip() }));
        BG_SymbolMatch bonus = Get<BG_SymbolMatch>(scene, "bonusController");
        var boxes = Enumerable.Range(0, 6).Select(i => Engine.CreateSceneRoot<SecretBox>()).ToList();
        boxes.ForEach(b => b.gameObject.AddComponent<Collider>());
        Set(bonus, "boxList", boxes);
        foreach (string name in new[] { "prizeSprites", "deactiveSprites" }) Set(bonus, name, Enumerable.Range(0, 6).Select(i => Sprite.Create(null, default, default)).ToArray());
        Set(bonus, "symbolSound", Enumerable.Range(0, 6).Select(i => new AudioClip()).ToArray());

        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        Server.QueueBonusReply("{\"miniGame\":[\"Nimo\",\"Witch\",\"Nimo\",\"Nimo\",\"Pearl\"],\"winCoins\":5000}");
        scene.OnSpinButton();
        StepUntil(() => boxes[0].ClickDelegate != null);
        long before = AccountManager.Instance.credit;
        for (int i = 0; i < 5; i++)
        {
            boxes[i].Click();
            StepUntil(() => Get<int>(bonus, "rewardIndex") < 0);
        }
        StepUntil(() => !Get<GameObject>(bonus, "selectingObject").activeSelf);

        // Nimo's third show ends the picks at four; the fifth tap does nothing and ShowRemains dims the Pearl.
        Assert.Equal(new[] { true, true, true, true, true, false }, boxes.Select(b => b.isOpen));
        Assert.Equal(0, Get<int>(bonus, "triesLeft"));
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);
        Assert.DoesNotContain(Errors(), e => e.Contains("BG_SymbolMatch") || e.Contains("Slot21th"));
    }

    [Fact]
    public void LuckyWheelTapAsksTheServerStopsOnTheRewardAndPaysRewardTimesBet()
    {
        GameObject result = Prefab("Common/Pop_Result", typeof(PopUp_Result));
        Get<PopUp_Result_Display>(result.GetComponent<PopUp_Result>(), "bonusGameParts").effect.AddComponent<PopUpEffect>();
        var scene = (LuckyWheelWannaBell)EnterMachine("LuckyWheelWannaBell", game =>
        {
            Set(game, "SwitchObjects", Enumerable.Range(0, 3).Select(i => Engine.CreateSceneRoot<LuckyWheelSwitchObject.SwitchObjectPosition>()).ToList());
            Set(game, "HitLists", Enumerable.Range(0, 4).Select(i => Engine.CreateSceneRoot<HitInfoShowObj>()).ToList());
        });
        var flips = Get<System.Collections.Generic.List<LuckyWheelSwitchObject.SwitchObjectPosition>>(scene, "SwitchObjects");
        LuckyWheelBonusControl wheel = Get<LuckyWheelBonusControl>(scene, "BonusControl");
        Set(wheel, "BonusValues", new System.Collections.Generic.List<long> { 1, 2, 3, 5, 10, 20, 50 });

        // Symbol 0 on each of the first three reels is what the bonus flips into the wheel's lamps.
        Server.QueueSpinReply("{\"detail\":{\"window\":[[0,11,12],[13,0,14],[15,11,0]]},\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        scene.OnSpinButton();
        StepUntil(() => flips[2].SwitchActionEndCallBack != null);
        flips[2].AniEndCall();   // the flip clip's event
        RayObject button = Get<RayObject>(wheel, "WheelButton");
        StepUntil(() => button.ClickDelegate != null);
        long totalBet = Server.UserByToken(AccountManager.Instance.token).lastTotalBet;
        Server.QueueBonusReply("{\"reward\":10,\"winCoins\":" + 10 * totalBet + "}");
        button.Click();
        StepUntil(() => flips[2].SwitchActionEndCallBack.Method.Name == "OnEndBonusGame");   // the result popup closed, the wheel zoomed out
        flips[2].AniEndCall();   // the flip back
        StepUntil(() => !Get<SlotMachine>(scene, "slotMachine").bonusGameOn);

        Assert.Equal(10 * totalBet, Get<SlotMachine>(scene, "slotMachine").bonusWinCoins);
        Assert.Equal(360 - 18 * 4, Get<Transform>(wheel, "BrightBody").eulerAngles.z, 3);
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);
        Assert.DoesNotContain(Errors(), e => e.Contains("LuckyWheel"));
    }

    /// <summary>The jackpot result popup's prefab with its tag and art.</summary>
    static void JackpotResultPrefab()
    {
        GameObject renew = Prefab("Common/Pop_ResultRenew", typeof(PopUp_ResultRenew));
        renew.AddComponent<Animator>();
        Get<GameObject>(renew.GetComponent<PopUp_ResultRenew>(), "textJackPotTag").AddComponent<Image>();
        foreach (var (name, n) in new[] { ("text_tag", 9), ("JackpotTextImage", 3), ("JackpotPanelImage", 3) })
            Set(renew.GetComponent<PopUp_ResultRenew>(), name, Enumerable.Range(0, n).Select(i => Sprite.Create(null, default, default)).ToArray());
    }

    [Fact]
    public void JackpotGamePaysTheServersPrizeAndTheWinNoticeReachesTheNoticeSocket()
    {
        Prefab("JackpotText", typeof(Animator));
        JackpotResultPrefab();
        var scene = EnterMachine("UnderTheSea", game => Set(game, "SlotSpinBGSound", new[] { new AudioClip() }));
        JackpotNoticePanel notices = UnityEngine.Object.FindObjectOfType<JackpotNoticePanel>();
        AccountManager.Instance.IsJackPotAnnounceOn = true;
        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"jackpotGame\":{\"value\":1}}}}");
        Server.QueueJackpotReply("{\"jackpot\":{\"type\":\"major\",\"coin\":777000,\"data\":[\"major\",\"minor\",\"major\",\"major\"]}}");
        var user = Server.UserByToken(AccountManager.Instance.token);
        scene.OnSpinButton();
        StepUntil(() => Get<object>(scene, "gameState").ToString() == "ST_GAME_JACKPOT");
        Steps(120);   // the jackpot start effect
        scene.OnSpinButton();
        StepUntil(() => user.jackpots == 1 && Get<object>(scene, "gameState").ToString() == "ST_GAME_BASE", 3000);

        JackpotNotice shown = null;   // the notice the server pushed, held while the jackpot showed
        StepUntil(() => (shown = notices.GetComponentInChildren<JackpotNotice>(true)) != null);
        Assert.Equal(777000, Get<JackpotNotice.NoticeData>(shown, "data").winCoin);
        Steps(30);   // the jackpot spin's own line win counts up
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.Contains("/game/jackpotGame", Server.RequestLog);
        Assert.DoesNotContain(Errors(), e => e.Contains("GameScene"));
    }

    [Fact]
    public void MonsterPicnicFreeGameChoiceSendsThePickedModeAndRunsItsFreeGames()
    {
        Child(Prefab("FreeSpinText", typeof(Transform)), "Count", typeof(TextMesh));
        Prefab("Freegame_cover", typeof(Animator));
        var scene = (MonsterPicnic)Enter("MonsterPicnic");
        Set(scene, "choiceButtonImage", Enumerable.Range(0, 3).Select(i => Engine.CreateSceneRoot<SpriteRenderer>()).ToArray());
        GameObject choices = Get<GameObject>(scene, "FreeGameChoiceSelectObj");
        choices.AddComponent<Animator>();
        Server.QueueSpinReply("{\"result\":{\"reward\":[{\"type\":\"freeGame_choice\",\"choice\":[{\"type\":\"freeGame_A\",\"value\":5}," +
            "{\"type\":\"freeGame\",\"value\":8},{\"type\":\"freeGame_C\",\"value\":12}]}]},\"nextGame\":{\"gameType\":\"freeGame_choice\"}}");
        scene.OnSpinButton();
        StepUntil(() => choices.activeSelf);
        var game = Server.UserByToken(AccountManager.Instance.token).game;
        scene.OnFreeChoiceSecondButton();
        StepUntil(() => game.freeLeft == 7);   // the chosen mode's first free game ran

        SlotMachine machine = Get<SlotMachine>(scene, "slotMachine");
        Assert.Equal(8, machine.freeGameTotal);
        Assert.Equal(("freeGame", "freeGame"), (Get<string>(scene, "reelType"), Get<string>(scene, "ruleType")));
        Assert.Empty(Errors());
    }

    [Fact]
    public void JackpotCountersShowThePoolTimesTheBetAndFollowBetAndPoll()
    {
        NumberSynchronizing[] counters = null;
        var scene = EnterMachine("UnderTheSea", game =>
        {
            Set(game, "SlotSpinBGSound", new[] { new AudioClip() });
            counters = new[] { "grand", "major" }.Select(n => Child(Engine.CreateSceneRoot<Transform>().gameObject, n, typeof(TextMesh), typeof(NumberSynchronizing)).GetComponent<NumberSynchronizing>()).ToArray();
            Set(Get<JackpotNumberTexts>(game, "jackpotNumberTextManager"), "JackPotTextList", counters.ToList());
        });
        SlotMachine machine = Get<SlotMachine>(scene, "slotMachine");
        string Shown(int i) => counters[i].GetComponent<TextMesh>().text;
        Assert.Equal(new[] { DisplayTextUtil.InsertComma((1000 * machine.totalBet).ToString()), DisplayTextUtil.InsertComma((200 * machine.totalBet).ToString()) }, new[] { Shown(0), Shown(1) });

        scene.PlusBet();   // rescaled at once
        Assert.Equal(DisplayTextUtil.InsertComma((1000 * machine.totalBet).ToString()), Shown(0));
        for (int i = 0; i < 3; i++) Server.QueueReply("/game/jackpot", "{\"hasJackpot\":true,\"list\":{\"grand\":{\"accPrize\":\"1500000\",\"unit\":\"coin\"}}}");
        StepUntil(() => Shown(0) == "1,500,000", 1500);   // the ten-second poll, then a count-up
        Assert.Equal("0", Shown(1));
    }

    /// <summary>GoldRushGameScene with its jackpot effect; the next spin wins a major jackpot.</summary>
    GameScene GoldRushJackpot()
    {
        GameObject effect = new GameObject("JackpotEffect");
        Fill(effect.AddComponent<JackpotEffect>());
        UnityEngine.Object.DontDestroyOnLoad(effect);
        GameScene scene = Enter("GoldRushGameScene");
        string spin = NoWin();
        Server.QueueSpinReply(spin.Substring(0, spin.Length - 1) + ",\"jackpot\":{\"type\":\"major\",\"coin\":400000,\"data\":[\"major\",\"minor\",\"major\",\"major\"]}}");
        scene.OnSpinButton();
        return scene;
    }

    [Fact]
    public void GoldRushHandsItsJackpotToTheAdditiveJP_GoldRushSceneAndCreditsItsEnd()
    {
        GameScene scene = GoldRushJackpot();
        var user = Server.UserByToken(AccountManager.Instance.token);
        var extra = UnityEngine.SceneManagement.SceneManager.GetSceneByName("JP_GoldRush");
        StepUntil(() => extra.isLoaded && Get<SlotMachine>(scene, "slotMachine").jackpotGameOn);
        Assert.False(extra.GetRootGameObjects().Single().activeSelf);   // JP_GoldRush waits hidden
        StepUntil(() => !Get<SlotMachine>(scene, "slotMachine").jackpotGameOn, 600);   // the shake and shade, then JP_GoldRush ends at once
        Steps(60);   // the win counts up
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.Equal(1, user.jackpots);
        Assert.Empty(Errors());
    }

    [Fact]
    public void MatchingGameChestsHandedOnByGoldRushRevealTheServersPicksAndEndInTheResult()
    {
        JackpotResultPrefab();
        // The jackpot scene's content here: the matching game with its twelve chests.
        Engine.RegisterScene("JP_GoldRush", typeof(MatchingGame.MatchingGame));
        var chests = new System.Collections.Generic.List<MatchingGame.JackpotChest>();
        Sprite[] prizes = Enumerable.Range(0, 4).Select(i => Sprite.Create(null, default, default)).ToArray();
        WhenSceneLoads(name =>
        {
            if (name != "JP_GoldRush") return;
            var game = UnityEngine.Object.FindObjectOfType<MatchingGame.MatchingGame>();
            for (int i = 0; i < 12; i++)
            {
                GameObject go = Child(game.gameObject, "Chest" + i);
                Child(go, "PrizeImage", typeof(SpriteRenderer), typeof(Animator));
                Child(go, "ChestButton", typeof(Button));
                Child(go, "Selected", typeof(SpriteRenderer)).SetActive(false);
                var chest = go.AddComponent<MatchingGame.JackpotChest>();
                chest.controller = game;
                Fill(chest);
                go.SetActive(false);   // each shows as the game starts
                chests.Add(chest);
            }
            Set(game, "JackpotController", game.gameObject);   // StartGame shows the root GoldRush hid
            Set(game, "chestArray", chests.Select(c => c.gameObject).ToList());
            Set(game, "prizeSprites", prizes);
            Set(game, "WinMovePos", Enumerable.Range(0, 3).Select(i => Child(game.gameObject, "Win" + i).transform).ToArray());
        });
        GameScene scene = GoldRushJackpot();
        var user = Server.UserByToken(AccountManager.Instance.token);
        StepUntil(() => chests.Count == 12 && chests.All(c => c.gameObject.activeSelf), 600);
        foreach (int i in new[] { 3, 0, 7, 5 }) chests[i].ButtonClicked();

        Assert.Equal(new[] { prizes[2], prizes[1], prizes[2], prizes[2] }, new[] { 3, 0, 7, 5 }.Select(i => chests[i].transform.FindChild("PrizeImage").GetComponent<SpriteRenderer>().sprite));
        StepUntil(() => PopupManager.Instance.GetComponentInChildren<PopUp_ResultRenew>() != null, 300);
        Assert.Equal(new[] { 0 }, chests.Where(c => c.transform.FindChild("Selected").gameObject.activeSelf).Select(c => chests.IndexOf(c)));   // the picked minor: not the jackpot
        StepUntil(() => !Get<SlotMachine>(scene, "slotMachine").jackpotGameOn, 600);   // the result closes, the game quits
        Steps(60);
        Assert.All(chests, c => Assert.False(c.gameObject.activeSelf));
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.Empty(Errors());
    }
}
