using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class BonusGameTests : GameTest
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

    [Fact]
    public void JackpotGamePaysTheServersPrizeAndTheWinNoticeReachesTheNoticeSocket()
    {
        Prefab("JackpotText", typeof(Animator));
        GameObject renew = Prefab("Common/Pop_ResultRenew", typeof(PopUp_ResultRenew));
        renew.AddComponent<Animator>();
        Get<GameObject>(renew.GetComponent<PopUp_ResultRenew>(), "textJackPotTag").AddComponent<Image>();
        foreach (var (name, n) in new[] { ("text_tag", 9), ("JackpotTextImage", 3), ("JackpotPanelImage", 3) })
            Set(renew.GetComponent<PopUp_ResultRenew>(), name, Enumerable.Range(0, n).Select(i => Sprite.Create(null, default, default)).ToArray());
        Prefab("JackpotNotice", typeof(JackpotNotice));
        JackpotNoticePanel notices = null;
        var scene = EnterMachine("UnderTheSea", game =>
        {
            Set(game, "SlotSpinBGSound", new[] { new AudioClip() });
            notices = Engine.CreateSceneRoot<JackpotNoticePanel>();
            notices.gameObject.name = "JackpotNoticePanel";
        });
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
}
