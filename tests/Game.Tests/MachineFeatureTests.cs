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

    ClassicLine[] Reels(GameScene scene) => Get<ClassicLine[]>(scene, "reelLines");

    bool[] Fevers(GameScene scene) => Reels(scene).Select(r => Get<bool>(r, "feverMode")).ToArray();

    [Fact]
    public void ClassicGameSceneWeighsBonusSymbolsAndFeversTheReelsAfterFour()
    {
        GameScene scene = Enter("ClassicGameScene");
        // bonus3 (3) on reel 0, bonus1 (1) on reel 1: four by reel 1, so reels 2 to 4 run in fever.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 4, 11, 12 }, new[] { 13, 2, 14 }, new[] { 15, 11, 12 }, new[] { 13, 14, 15 }, new[] { 11, 12, 13 }) + "}}");
        SpinOnce(scene);

        Assert.Equal(new[] { false, false, true, true, true }, Fevers(scene));
        Assert.Empty(Errors());
    }

    [Fact]
    public void DazzlingCoinFeversTheReelsAfterDoubleWildsOnOnePayLine()
    {
        GameScene scene = Enter("DazzlingCoin");
        // wild_double (17) on line 0 (the middle row) of reels 0 and 1; none on reel 2 ends the line.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 11, 17, 12 }, new[] { 13, 17, 14 }, new[] { 15, 11, 12 }, new[] { 13, 14, 15 }, new[] { 11, 12, 13 }) + "}}");
        SpinOnce(scene);

        Assert.Equal(new[] { false, true, true, false, false }, Fevers(scene));
        Assert.Empty(Errors());
    }

    [Fact]
    public void ChicagoGangstersRaisesItsMultiplierInFreeGames()
    {
        GameScene scene = Enter("ChicagoGangsters");
        Child(Prefab("FreeSpinText", typeof(Transform)), "Count", typeof(TextMesh));
        Prefab("Freegame_cover", typeof(Animator));
        TextMesh multi = Get<TextMesh>(scene, "MultiText");
        multi.gameObject.AddComponent<Animator>();
        Assert.False(multi.gameObject.activeSelf);

        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 1, 11, 12 }, new[] { 1, 13, 14 }, new[] { 1, 15, 11 }, new[] { 12, 7, 13 }, new[] { 14, 8, 15 }) + "},\"gameData\":{\"reward\":{\"freeGame\":{\"value\":2}}}}");
        // The first free spin: a wild and the server's multiplier 3.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 11, 12, 13 }, new[] { 14, 15, 11 }, new[] { 12, 13, 14 }, new[] { 15, 11, 12 }, new[] { 13, 0, 15 }) + "},\"gameData\":{\"reward\":{\"freeGame\":{\"multiple\":3}}}}");
        scene.OnSpinButton();
        StepUntil(() => multi.text == "3", 1500);

        Assert.True(multi.gameObject.activeSelf && Get<GameObject>(scene, "MultiplierBG").activeSelf);
        Assert.Equal(3, Get<int>(scene, "multiPlierCount"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void MagicShowClonesWildsOverTheTransformedCellsUntilAPlainSpin()
    {
        // The symbol art carries its sprite on the symbol itself.
        WhenSceneLoads(name => { if (name == "MagicShowScene") Resources.Load<GameObject>("GeneralSymbol").AddComponent<SpriteRenderer>(); });
        var scene = (MagicShowScene)Enter("MagicShowScene");
        Fill(scene.symbolTransformEffect.AddComponent<SymbolTransformAnimator>());
        // Two magicians (29) trigger the server's transform of two cells to wild.
        Server.QueueSpinReply("{\"detail\":{" + Window(new[] { 29, 11, 12 }, new[] { 13, 29, 14 }, new[] { 15, 11, 12 }, new[] { 13, 14, 15 }, new[] { 11, 12, 13 }) +
            ",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\",\"transform\":[{\"trigger\":{\"29\":2}," +
            "\"transformSymbol\":[{\"x\":2,\"y\":0,\"symbol\":0},{\"x\":3,\"y\":2,\"symbol\":0}]}]}]}}}");
        SpinOnce(scene);

        NewSymbol[][] kept = Get<NewSymbol[][]>(scene, "transformedSymbols");
        Assert.Equal(2, kept.Sum(r => r.Count(s => s != null)));
        foreach (NewSymbol wild in new[] { kept[2][0], kept[3][2] })
        {
            Assert.Equal(0, wild.type);
            Assert.True(wild.gameObject.activeSelf);
            Assert.Equal("WildSymbols", wild.transform.parent.name);
        }
        Assert.Equal(15, Reels(scene)[2].GetVisibleTile(0).GetComponent<NewSymbol>().type);

        Server.QueueSpinReply(NoWin());
        SpinOnce(scene);
        Assert.True(kept.All(r => r.All(s => s == null)));
        Assert.Empty(Errors());
    }

    [Fact]
    public void DancingPartyCoversTheTransformedReelsWithDancers()
    {
        GameScene scene = Enter("DancingParty");
        DancingParty_DanceEffect[] dancers = Enumerable.Range(0, 5).Select(i => Engine.CreateSceneRoot<DancingParty_DanceEffect>()).ToArray();
        Set(scene, "Special_Symbols", dancers);
        bool[] Dancing() => dancers.Select(d => Get<GameObject>(d, "Body_Effect").activeSelf).ToArray();
        foreach (var d in dancers) Get<GameObject>(d, "Body_Effect").SetActive(false);

        Server.QueueSpinReply(NoWin(",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\",\"transform\":[{\"transformSymbol\":" +
            "[{\"x\":1,\"y\":0,\"symbol\":16},{\"x\":1,\"y\":2,\"symbol\":16},{\"x\":3,\"y\":1,\"symbol\":16}]}]}]}"));
        scene.OnSpinButton();
        StepUntil(() => Dancing().Any(on => on));

        Assert.Equal(new[] { false, true, false, true, false }, Dancing());
        StepUntil(() => Dancing().All(on => !on) && !scene.IsPlaying);
        Assert.Empty(Errors());
    }
}
