/*
 * Enters every machine in Player.Machines and plays one losing spin in each, then checks two
 * machines that rewrite cells from the reply's transformSymbol list once the spin ends. In both, x
 * picks the reel and y the row.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MachineTests : MachineTest
{
    [Theory]
    [MemberData(nameof(AllMachines))]
    public void EachMachineLoadsAndSpins(string type)
    {
        GameScene scene = EnterMachine(type);
        Server.QueueSpinReply(NoWin());
        SpinOnce(scene);

        // The assertion message joins every logged error, so a failing machine shows all its
        // errors at once.
        Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
        // After a losing spin, the client's credit must equal the coins the server holds for the
        // same session.
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);
    }

    [Fact]
    public void NeverlandTransformsTheServersCellsAtTheEndOfTheSpin()
    {
        GameScene scene = EnterMachine("Neverland");
        Server.QueueSpinReply(NoWin(",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\"," +
            "\"transform\":[{\"transformSymbol\":[{\"x\":2,\"y\":1,\"symbol\":0},{\"x\":4,\"y\":0,\"symbol\":0}]}]}]}"));
        SpinOnce(scene);

        ClassicLine[] reels = Get<ClassicLine[]>(scene, "reelLines");
        Assert.Equal(0, reels[2].GetVisibleTile(1).GetComponent<NewSymbol>().type);
        Assert.Equal(0, reels[4].GetVisibleTile(0).GetComponent<NewSymbol>().type);
        // Reel 2 row 2 was not in the transform, so it keeps NoWin's window value: reel 2 is
        // [12,13,14], and row 2 is 14.
        Assert.Equal(14, reels[2].GetVisibleTile(2).GetComponent<NewSymbol>().type);
        Assert.Empty(Errors());
    }

    [Fact]
    public void TripleGoldKeepsTransformedCellsOnlyForTheSpinThatTransformed()
    {
        GameScene scene = EnterMachine("TripleGoldScene");
        Server.QueueSpinReply(NoWin(",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\"," +
            "\"transform\":[{\"transformSymbol\":[{\"x\":1,\"y\":2,\"symbol\":0}]}]}]}"));
        SpinOnce(scene);

        NewSymbol[][] kept = Get<NewSymbol[][]>(scene, "transformedSymbols");
        // TripleGold keeps the reel's own visible tile in its kept array, the very same object
        // rather than a copy.
        Assert.Same(Get<ClassicLine[]>(scene, "reelLines")[1].GetVisibleTile(2).GetComponent<NewSymbol>(), kept[1][2]);
        Assert.Equal(1, kept.Sum(r => r.Count(x => x != null)));

        Server.QueueSpinReply(NoWin());
        SpinOnce(scene);
        // The next spin has no transform, so the slot is cleared in the array read earlier.
        Assert.Null(kept[1][2]);
        Assert.Empty(Errors());
    }

    /// <summary>
    /// Builds one theory case per machine name, so each machine passes or fails on its own.
    /// </summary>
    public static TheoryData<string> AllMachines()
    {
        var d = new TheoryData<string>();
        foreach (string m in Player.Machines) d.Add(m);
        return d;
    }
}
