/*
 * Tests further machine features with replies built from FreeGames, Transforms and NoWin. Queued
 * replies are served in order, one per spin, so a single press on the spin button can run a
 * trigger spin followed by the free spins queued behind it. Transforms writes (reel, row) pairs as
 * the x and y of a wild-type transformSymbol list, and NoWin splices it into its detail. Tests
 * then wait on scene fields such as transformedSymbols, which is indexed [reel][row].
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MoreMachineFeatureTests : MachineTest
{
    [Fact]
    public void ManOfJungleKeepsItsWildsThroughFreeGamesAndDropsThemAfter()
    {
        GameScene scene = EnterMachine("ManOfJungle");
        // Three free games follow: two transforming spins and one plain spin.
        Server.QueueSpinReply(FreeGames(3));
        Server.QueueSpinReply(NoWin(Transforms(0, (1, 0))));
        Server.QueueSpinReply(NoWin(Transforms(0, (1, 0), (3, 2))));
        Server.QueueSpinReply(NoWin());
        scene.OnSpinButton();
        NewSymbol[][] wilds = Get<NewSymbol[][]>(scene, "transformedSymbols");
        StepUntil(() => wilds[1][0] != null);
        NewSymbol first = wilds[1][0];
        StepUntil(() => wilds[3][2] != null);

        // The wild at reel 1 row 0 is the same object after the second free spin, so it is kept
        // rather than made again.
        Assert.Same(first, wilds[1][0]);
        Assert.Equal(0, wilds[3][2].type);
        // The panel holds one child per kept wild: two here.
        Assert.Equal(2, Get<GameObject>(scene, "wildSymbolPanel").transform.childCount);
        // Once the free games are over, both wilds are dropped.
        StepUntil(() => wilds[1][0] == null);
        Assert.Null(wilds[3][2]);
        Assert.Empty(Errors());
    }

    [Fact]
    public void MonsterPicnicCopiesCrossSymbolsAndFillsThePumpkinMeterInFreeGames()
    {
        GameScene scene = EnterMachine("MonsterPicnic");
        Server.QueueSpinReply(FreeGames(1));
        // The only free spin turns reel 0 row 1 and reel 4 row 2 into symbol 31.
        Server.QueueSpinReply(NoWin(Transforms(31, (0, 1), (4, 2))));
        scene.OnSpinButton();
        SpriteRenderer[] small = Get<SpriteRenderer[]>(scene, "smallPumpkin");
        Sprite lit = Get<Sprite[]>(scene, "smallPumpkinImage")[1];
        // The second small pumpkin lights for the second cross. The third stays dark, and
        // crossCount is 2.
        StepUntil(() => small[1].sprite == lit);

        NewSymbol[][] copies = Get<NewSymbol[][]>(scene, "transformedSymbols");
        Assert.Equal(31, copies[4][2].type);
        // The copy is its own object, not the reel's visible tile.
        Assert.NotSame(Get<ClassicLine[]>(scene, "reelLines")[4].GetVisibleTile(2).GetComponent<NewSymbol>(), copies[4][2]);
        Assert.Equal(2, Get<int>(scene, "crossCount"));
        Assert.NotSame(lit, small[2].sprite);
        Assert.True(Get<GameObject>(scene, "pumpkinGroup").activeSelf);
        // The result popup closes by itself and the meter starts again.
        StepUntil(() => small[0].sprite != lit);
        // After the meter restarts, the copy at reel 0 row 1 has been cleared.
        Assert.Null(copies[0][1]);
        Assert.Empty(Errors());
    }

    [Fact]
    public void NeonSevenCountsJackpotSymbolsOnlyInARunFromTheFirstReel()
    {
        GameScene scene = EnterMachine("NeonSeven");
        // The 5s sit on reel 0 row 1, reel 1 row 0 and reel 3 row 2. Reel 2 has none, so the run
        // from the first reel stops after two.
        Server.QueueSpinReply("{\"detail\":{\"window\":[[11,5,13],[5,15,6],[15,11,12],[14,13,5],[13,14,15]]}}");
        SpinOnce(scene);

        ClassicLine[] reels = Get<ClassicLine[]>(scene, "reelLines");
        Assert.Equal(2, Get<int>(scene, "findJackpotSymbolCount"));
        // The list holds the two counted tiles in reel order. The 5 on reel 3 is left out.
        Assert.Equal(new[] { reels[0].GetVisibleTile(1), reels[1].GetVisibleTile(0) },
            Get<System.Collections.Generic.List<NewSymbol>>(scene, "jackPotList").Select(s => s.gameObject));
        Assert.Empty(Errors());
    }

    [Fact]
    public void RoseGardenBlossomsIntoBurningTime()
    {
        GameScene scene = EnterMachine("RoseGarden");
        // Substring(1) drops NoWin's opening brace, so the burningTime gameData and NoWin's fields
        // join into one JSON object.
        Server.QueueSpinReply("{\"gameData\":{\"burningTime\":{\"isBurningTime\":true,\"count\":5,\"gauge\":100}}," + NoWin().Substring(1));
        scene.OnSpinButton();
        StepUntil(() => Get<bool>(scene, "isBurningTime"));

        Assert.True(Get<ParticleSystem>(scene, "burningParticle").isPlaying);
        Assert.True(Get<GameObject>(scene, "blossomEffect").activeSelf);
        // The slot machine is idle again while burning time is on.
        Assert.True(Get<SlotMachine>(scene, "slotMachine").isIdle);
        Assert.Empty(Errors());
    }

    [Fact]
    public void Slot21thHandsItsBonusToSymbolMatchWithTheServersBonusInfo()
    {
        GameScene scene = EnterMachine("Slot21th");
        // This reply has no detail, only a bonus game at stage 1.
        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        scene.OnSpinButton();
        BG_SymbolMatch bonus = Get<BG_SymbolMatch>(scene, "bonusController");
        // The bonus controller is set up by the time its first request reaches the server.
        StepUntil(() => Server.RequestLog.Contains("/game/bonusGame"));

        Assert.Equal("ST_GAME_BONUS", Get<object>(scene, "gameState").ToString());
        Assert.NotNull(Get<System.Action>(bonus, "endCallback"));
        var info = Get<BG_SymbolMatch.BonusGameInfo>(bonus, "<gameInfo>k__BackingField");
        // The six reward keys come in this order; the sixth, Mermaid, has a first value of 20.
        Assert.Equal(new[] { "Witch", "Dolphin", "Nimo", "Turtle", "Pearl", "Mermaid" }, info.Rewards.Select(r => r.Key));
        Assert.Equal(20, info.Rewards[5].Value[0].value);
        Assert.Equal("SymbolMatch", info.play.method);
        Assert.Empty(Errors());
    }

    [Fact]
    public void TreasureHunterShowsWildMultipliersAndLaysOutTheJackpotGame()
    {
        GameScene scene = EnterMachine("TreasureHunterScene");
        // The jackpotGame reward is spliced in front of a losing spin that turns reel 2 row 1 into
        // symbol 19.
        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"jackpotGame\":{\"value\":1}}}," + NoWin(Transforms(19, (2, 1))).Substring(1));
        scene.OnSpinButton();
        ClassicLine[] reels = Get<ClassicLine[]>(scene, "reelLines");
        int Shown(int reel, int row) => reels[reel].GetVisibleTile(row).GetComponent<NewSymbol>().type;
        // The transform is shown first; the jackpot game's layout replaces it after.
        StepUntil(() => Shown(2, 1) == 19);
        // The jackpot game's start lays out wild multipliers around a row of jackpots.
        StepUntil(() => Shown(0, 1) == 5);

        // The top row reads 18, 19, 5, 20, 21 across the reels, and the middle row is 5 on every
        // reel.
        Assert.Equal(new[] { 18, 19, 5, 20, 21 }, Enumerable.Range(0, 5).Select(r => Shown(r, 0)));
        Assert.Equal(new[] { 5, 5, 5, 5, 5 }, Enumerable.Range(0, 5).Select(r => Shown(r, 1)));
        Assert.True(Get<GameObject>(scene, "JackPotParticles").activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void WildWestMovesItsWildColumnToAFullyWildReelInFreeGames()
    {
        GameScene scene = EnterMachine("WildWest");
        GameObject[] backs = Get<GameObject[]>(scene, "backGround");
        Server.QueueSpinReply(FreeGames(2));
        // During the free spin, reel 3 is wild (0) in all three rows.
        Server.QueueSpinReply("{\"detail\":{\"window\":[[11,12,13],[14,15,6],[15,11,12],[0,0,0],[13,14,15]]}}");
        scene.OnSpinButton();
        Transform column = Get<Spine.Unity.SkeletonAnimation>(scene, "wildColumnAnimation").transform;
        Vector3 reel3 = Get<ClassicLine[]>(scene, "reelLines")[3].transform.position;
        // The wild column has moved when it stands at reel 3's position.
        StepUntil(() => column.position == reel3);

        Assert.Equal(3, Get<int>(scene, "wildColumnIndex"));
        // backs[1] shows during free games instead of backs[0]. backs[0] returns after the free
        // games end.
        Assert.True(backs[1].activeSelf && !backs[0].activeSelf);
        StepUntil(() => backs[0].activeSelf);
        Assert.Empty(Errors());
    }

    /// <summary>Three scatters starting `count` free games.</summary>
    static string FreeGames(int count) => "{\"detail\":{\"window\":[[1,11,12],[1,13,14],[1,15,11],[12,13,14],[15,11,12]]}," +
        "\"gameData\":{\"reward\":{\"freeGame\":{\"value\":" + count + "}}}}";

    /// <summary>The detail's transform of these (reel, row) cells into `symbol`.</summary>
    static string Transforms(int symbol, params (int x, int y)[] cells) => ",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\"," +
        "\"transform\":[{\"transformSymbol\":[" + string.Join(",", cells.Select(c => "{\"x\":" + c.x + ",\"y\":" + c.y + ",\"symbol\":" + symbol + "}")) + "]}]}]}";
}
