using System.Linq;
using DG.Tweening;
using LuckyWheelSwitchObject;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Each machine scene's own feature (J19), through its overrides of GameScene.</summary>
public class MachineFeatureTests : MachineTest
{
    /// <summary>A 5x3 window as the server sends it, reel by reel.</summary>
    static string Window(params int[][] reels) => "\"window\":[" + string.Join(",", reels.Select(r => "[" + string.Join(",", r) + "]")) + "]";

    /// <summary>
    /// Reads each reel's private feverMode flag in reel order, so the result lines up with the
    /// expected arrays of five flags below.
    /// </summary>
    bool[] Fevers(GameScene scene) => Reels(scene).Select(r => Get<bool>(r, "feverMode")).ToArray();

    [Fact]
    public void ClassicGameSceneWeighsBonusSymbolsAndFeversTheReelsAfterFour()
    {
        GameScene scene = EnterMachine("ClassicGameScene");
        // bonus3 (3) on reel 0, bonus1 (1) on reel 1: four by reel 1, so reels 2 to 4 run in fever.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 4, 11, 12 }, new[] { 13, 2, 14 }, new[] { 15, 11, 12 }, new[] { 13, 14, 15 }, new[] { 11, 12, 13 }) + "}}");
        // SpinOnce returns only after the scene stops playing and the server's spin count has
        // risen, so the fever flags are read on stopped reels.
        SpinOnce(scene);

        // Reels 0 and 1, where the four is reached, stay plain. Only the reels after them are in
        // fever.
        Assert.Equal(new[] { false, false, true, true, true }, Fevers(scene));
        Assert.Empty(Errors());
    }

    [Fact]
    public void DazzlingCoinFeversTheReelsAfterDoubleWildsOnOnePayLine()
    {
        GameScene scene = EnterMachine("DazzlingCoin");
        // wild_double (17) on line 0 (the middle row) of reels 0 and 1; none on reel 2 ends the line.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 11, 17, 12 }, new[] { 13, 17, 14 }, new[] { 15, 11, 12 }, new[] { 13, 14, 15 }, new[] { 11, 12, 13 }) + "}}");
        SpinOnce(scene);

        // The double wilds sit on reels 0 and 1, yet the expected fever is on reels 1 and 2. Reels
        // 3 and 4 stay plain.
        Assert.Equal(new[] { false, true, true, false, false }, Fevers(scene));
        Assert.Empty(Errors());
    }

    [Fact]
    public void ChicagoGangstersRaisesItsMultiplierInFreeGames()
    {
        GameScene scene = EnterMachine("ChicagoGangsters");
        // MultiText is read before any spin so the test can check it starts hidden and is shown
        // only once free games begin.
        TextMesh multi = Get<TextMesh>(scene, "MultiText");
        Assert.False(multi.gameObject.activeSelf);

        // Three 1s on the top row of reels 0 to 2, with a freeGame value of 2, start the free
        // games that the next queued reply serves.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 1, 11, 12 }, new[] { 1, 13, 14 }, new[] { 1, 15, 11 }, new[] { 12, 7, 13 }, new[] { 14, 8, 15 }) + "},\"gameData\":{\"reward\":{\"freeGame\":{\"value\":2}}}}");
        // The first free spin: a wild and the server's multiplier 3.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 11, 12, 13 }, new[] { 14, 15, 11 }, new[] { 12, 13, 14 }, new[] { 15, 11, 12 }, new[] { 13, 0, 15 }) + "},\"gameData\":{\"reward\":{\"freeGame\":{\"multiple\":3}}}}");
        // The button is pressed once, because the free spin follows without another press; the
        // test then waits for the multiplier text rather than for the spin's end.
        scene.OnSpinButton();
        StepUntil(() => multi.text == "3", 1500);

        // Both the number and its background must be visible, and the scene's own counter must
        // hold the server's multiplier of 3.
        Assert.True(multi.gameObject.activeSelf && Get<GameObject>(scene, "MultiplierBG").activeSelf);
        Assert.Equal(3, Get<int>(scene, "multiPlierCount"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void MagicShowClonesWildsOverTheTransformedCellsUntilAPlainSpin()
    {
        var scene = (MagicShowScene)EnterMachine("MagicShowScene");
        // Two magicians (29) trigger the server's transform of two cells to wild.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 29, 11, 12 }, new[] { 13, 29, 14 }, new[] { 15, 11, 12 }, new[] { 13, 14, 15 }, new[] { 11, 12, 13 }) +
            ",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\",\"transform\":[{\"trigger\":{\"29\":2}," +
            "\"transformSymbol\":[{\"x\":2,\"y\":0,\"symbol\":0},{\"x\":3,\"y\":2,\"symbol\":0}]}]}]}}}");
        // In the transform, x is the reel and y the row, so cells (2,0) and (3,2) become symbol 0.
        SpinOnce(scene);

        // The kept array is indexed [reel][row], so the two clones sit at kept[2][0] and
        // kept[3][2], matching the transform's x and y.
        NewSymbol[][] kept = Get<NewSymbol[][]>(scene, "transformedSymbols");
        Assert.Equal(2, kept.Sum(r => r.Count(s => s != null)));
        foreach (NewSymbol wild in new[] { kept[2][0], kept[3][2] })
        {
            Assert.Equal(0, wild.type);
            Assert.True(wild.gameObject.activeSelf);
            Assert.Equal("WildSymbols", wild.transform.parent.name);
        }
        // The reel's own tile under the clone still shows 15, the window's value for reel 2 row 0.
        // The wild is a separate object laid over it.
        Assert.Equal(15, Reels(scene)[2].GetVisibleTile(0).GetComponent<NewSymbol>().type);

        Server.QueueSpinReply(NoWin());
        SpinOnce(scene);
        // This is the same array read before the second spin, so the plain spin clears its slots
        // in place.
        Assert.True(kept.All(r => r.All(s => s == null)));
        Assert.Empty(Errors());
    }

    [Fact]
    public void DancingPartyCoversTheTransformedReelsWithDancers()
    {
        GameScene scene = EnterMachine("DancingParty");
        // One dancer per reel, indexed like the reels.
        DancingParty_DanceEffect[] dancers = Get<DancingParty_DanceEffect[]>(scene, "Special_Symbols");
        bool[] Dancing() => dancers.Select(d => Get<GameObject>(d, "Body_Effect").activeSelf).ToArray();
        // Every effect is switched off first, so the wait below sees only the effects this spin
        // turns on.
        foreach (var d in dancers) Get<GameObject>(d, "Body_Effect").SetActive(false);

        // Reel 1 gets two transformed cells (rows 0 and 2) and reel 3 gets one (row 1), all to
        // symbol 16.
        Server.QueueSpinReply(NoWin(",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\",\"transform\":[{\"transformSymbol\":" +
            "[{\"x\":1,\"y\":0,\"symbol\":16},{\"x\":1,\"y\":2,\"symbol\":16},{\"x\":3,\"y\":1,\"symbol\":16}]}]}]}"));
        scene.OnSpinButton();
        StepUntil(() => Dancing().Any(on => on));

        // Dancers show on reels 1 and 3, the reels holding at least one transformed cell, and on
        // no other reel.
        Assert.Equal(new[] { false, true, false, true, false }, Dancing());
        // The test waits for the dancers to switch off and the spin to finish, so errors from the
        // whole feature are counted.
        StepUntil(() => Dancing().All(on => !on) && !scene.IsPlaying);
        Assert.Empty(Errors());
    }

    [Fact]
    public void LuckyWheelLightsALampPerRewardIdAndHandsTheBonusToTheWheel()
    {
        GameScene scene = EnterMachine("LuckyWheelWannaBell");
        var switches = Get<System.Collections.Generic.List<SwitchObjectPosition>>(scene, "SwitchObjects");
        LuckyWheelBonusControl wheel = Get<LuckyWheelBonusControl>(scene, "BonusControl");
        var lamps = Get<System.Collections.Generic.List<HitInfoShowObj>>(scene, "HitLists");
        // A lamp counts as lit only while its glow fade tween exists and is playing.
        bool Lit(HitInfoShowObj lamp) { Tween t = Get<Tween>(Get<FadeInOutObject>(lamp, "GlowFade"), "FadeTween"); return t != null && t.IsPlaying(); }

        // Its three reels: wheel symbols (0) on the middle row with a bonus game; two line hits with reward ids 1 and 2.
        string Hit(int line, int symbol, int rewardId) => "{\"hitInfo\":{\"ruleType\":\"ContinuousHit\",\"bettingId\":" + line + ",\"symbols\":{\"" + symbol +
            "\":3},\"direction\":\"leftmost\"},\"reward\":{\"type\":\"coin\",\"value\":200,\"reelType\":\"base\",\"multiple\":1,\"rewardId\":" + rewardId + "}}";
        // The window has three reels only, with the 0s on the middle row. The two coin hits carry
        // rewardIds 1 and 2, and the bonus game goes to the wheel.
        Server.QueueSpinReply("{\"winCoins\":400,\"detail\":{" + Window(new[] { 11, 0, 12 }, new[] { 11, 0, 12 }, new[] { 11, 0, 12 }) +
            ",\"reward\":{\"coin\":[" + Hit(1, 11, 1) + "," + Hit(2, 12, 2) + "]}},\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        scene.OnSpinButton();
        // lamps[1] is the one expected for rewardId 1. When it lights, lamps 0 and 2 are still
        // dark, so the lamps light one after another rather than together.
        StepUntil(() => Lit(lamps[1]));
        Assert.False(Lit(lamps[2]) || Lit(lamps[0]));

        // The bonus flips the three wheel cells; the end of the last flip's clip (its animation event) starts the wheel.
        StepUntil(() => !Reels(scene)[2].GetVisibleTile(1).activeSelf);
        // For each of the three reels, the middle tile is hidden and the switch object for that
        // reel stands exactly where the tile was.
        for (int r = 0; r < 3; r++)
        {
            GameObject cell = Reels(scene)[r].GetVisibleTile(1);
            Assert.False(cell.activeSelf);
            Assert.Equal(cell.transform.position, switches[r].transform.position);
        }
        // The wheel is ready once its button has a click handler and its arrow is shown.
        StepUntil(() => Get<RayObject>(wheel, "WheelButton").ClickDelegate != null);
        Assert.True(Get<GameObject>(wheel, "ClickArrow").activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void BellClassicLaysTheJackpotBellsOverTheReelsColumnByColumnAndAfterItsBellShakesPlaysTheJackpotGame()
    {
        GameScene scene = EnterMachine("BellClassic");
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 5, 11, 12 }, new[] { 13, 5, 14 }, new[] { 15, 11, 5 }, new[] { 5, 14, 15 }, new[] { 11, 12, 13 }) + "}}");
        SpinOnce(scene);
        ClassicLine[] reels = Reels(scene);
        // The jackpot layout is under way once reel 0 row 0 shows jackpot1 (32).
        StepUntil(() => reels[0].GetVisibleTile(0).GetComponent<NewSymbol>().type == 32);

        // jackpot1 (32) to jackpot15 (46), numbered down each reel: reel 1 row 0 is jackpot4.
        Assert.Equal(35, reels[1].GetVisibleTile(0).GetComponent<NewSymbol>().type);
        // This is the same numbering, 32 + 3 × reel + row: reel 4 row 2 gives 32 + 12 + 2 = 46.
        Assert.Equal(46, reels[4].GetVisibleTile(2).GetComponent<NewSymbol>().type);

        // The big bell's shake clip ends in its animation event; the bell parts drop and the reels take the jackpot game's spin.
        StepUntil(() => !Get<ReelState>(scene, "reelState").isPaused());
        scene.OnSpinButton();
        // The next press goes to the jackpot game's endpoint instead of a normal spin.
        StepUntil(() => Server.RequestLog.Contains("/game/jackpotGame"));
        Assert.Empty(Errors());
    }
}
