using System.Collections.Generic;
using System.IO;
using LitJson;
using Xunit;

public class ParsingTests : GameTest
{
    SlotMachine DefaultMachine()
    {
        JsonData json = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Server.DataDir, "machine_default.json")));
        SlotMachine machine = new SlotMachine();
        machine.Setup(SlotMachineInfo.SlotMachineInfo.Parse(json));
        return machine;
    }

    [Fact]
    public void MachineDefinitionSetsUpReelsLinesAndBets()
    {
        SlotMachine m = DefaultMachine();

        // These are the file's reel count, row count, line count, line table, bet multiplier and
        // bet table. base reel 0 starts with symbol P1, and a separate freeGame reel set exists.
        Assert.Equal(5, m.totalReel);
        Assert.Equal(3, m.maxLine);
        Assert.Equal(25, m.payLineCount);
        Assert.Equal(1, m.payLine[0, 4]);
        Assert.Equal(25, m.betMultiplier);
        Assert.Equal(new long[] { 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000 }, m.betTable);
        Assert.Equal(SlotMachineInfo.Symbol.Symbol.GetSymbolWithName("P1").id, m.virtualReels["base"][0].reel[0]);
        Assert.True(m.virtualReels.ContainsKey("freeGame"));

        // One step up from the starting bet of 1 gives 2, the table's second entry.
        m.PlusBet();
        Assert.Equal(2, m.bet);
        m.MaxBet(1250);                         // 50 * 25 fits, 100 * 25 does not
        Assert.Equal(50, m.bet);
        // From the table's last entry, 1000, PlusBet goes back to the first.
        m.betIndex = m.betTable.Length - 1;
        m.PlusBet();                            // wraps to the lowest bet
        Assert.Equal(1, m.bet);
    }

    [Fact]
    public void SpinReplyGivesWinWindowHitsAndFreeGames()
    {
        DefaultMachine();
        SpinResult r = JsonMapper.ToObject<SpinResult>(@"{""winCoins"":500,""remainCoins"":9500,""totalWinCoins"":500,
            ""detail"":{""bettingCost"":20,""bettingLine"":25,""reelIdx"":[3,1,4,1,5],
              ""window"":[[11,0,12],[6,0,7],[13,14,15],[6,6,6],[1,2,3]],
              ""reward"":{""coin"":[{""hitInfo"":{""ruleType"":""ContinuousHit"",""bettingId"":4,""symbols"":{""0"":2,""6"":1}},""reward"":{""type"":""coin"",""value"":500}}],
                ""freeGame"":[{""hitInfo"":{""ruleType"":""WindowAppear"",""bettingId"":0,""symbols"":{""1"":3}},""reward"":{""type"":""freeGame"",""value"":10}}]}},
            ""gameData"":{""reward"":{}}}");

        Assert.Equal(500, r.GetWinCoins());
        Assert.Equal(500, r.GetTotalWinCoins());
        // reelIdx is [3,1,4,1,5], so index 2 gives 4.
        Assert.Equal(4, r.GetReelIndex(2));
        // window[1] is [6,0,7] and its third entry is 7. The first argument picks the row and the
        // second the reel.
        Assert.Equal(7, r.GetReelSymbol(2, 1));   // window is column first
        List<Dictionary<string, object>> hits = r.GetRewardCoinHitInfo_IfHasData(SlotMachineInfo.Symbol.Symbol.IsWildSymbol);
        Assert.Single(hits);
        Assert.Equal(6, hits[0]["symbol"]);       // the wild is passed over
        // The count of 3 is the wild's 2 plus the 6's 1. The symbol reported is the non-wild one,
        // and lineId comes from bettingId 4.
        Assert.Equal(3, hits[0]["count"]);
        Assert.Equal(4, hits[0]["lineId"]);
        Assert.Equal(500L, hits[0]["value"]);
        // Both counts come from the freeGame reward's value of 10.
        Assert.Equal(10, r.GetFreeGameCount());
        Assert.Equal(10, r.GetFreeGameRewardCount());
    }

    [Theory]
    [InlineData(1, new[] { "me", "c", "b", "a" }, 4)]   // top win
    [InlineData(2, new[] { "me", "b", "a", "c" }, 4)]   // contest wins
    [InlineData(3, new[] { "me", "a", "c", "b" }, 4)]   // level
    [InlineData(4, new[] { "me", "c", "a", "b" }, 3)]   // balance: self keeps its rank, shown first
    public void FriendsAreRankedByTheChosenSort(int sort, string[] order, int selfRank)
    {
        AccountManager account = AccountManager.Instance;
        account.userId = "me";
        account.SetCredit(150);
        FriendManager friends = new FriendManager();
        friends.SetFriendList(new[]
        {
            new FriendInfo { userId = "a", level = 30, coins = 200, topWin = 1, contestFirstWin = 5 },
            new FriendInfo { userId = "b", level = 10, coins = 100, topWin = 2, contestFirstWin = 9 },
            new FriendInfo { userId = "c", level = 20, coins = 300, topWin = 3, contestFirstWin = 1 },
        });

        // Self's credit is 150. Sort 1 orders by topWin (c 3, b 2, a 1), sort 2 by contest wins (b
        // 9, a 5, c 1) and sort 3 by level (a 30, c 20, b 10). Sort 4 orders by coins (c 300, a
        // 200, self 150, b 100), which gives self rank 3. Self is listed first in every case.
        friends.SetSortFriends(sort);

        Assert.Equal(order, friends.FriendList.ConvertAll(f => f.userId).ToArray());
        Assert.Equal(selfRank, friends.self.ranking);
        // The friend listed right after self is ranked 1.
        Assert.Equal(1, friends.FriendList[1].ranking);
    }

    [Fact]
    public void EncryptedReplyReadsBackOnlyUnderItsToken()
    {
        AccountManager account = AccountManager.Instance;
        account.GuestLogin();
        StepUntil(() => account.hasSession);
        JsonData reply = null;
        // The machine info request is the one sent here whose reply's data field is encrypted.
        WWWManager.Instance.RequestPost(WWWManager.URL_MACH_INFO,
            new Dictionary<string, object> { { "uid", account.uid }, { "token", account.token }, { "type", "BellClassic" }, { "version", "1.0.0" } },
            d => reply = d);
        StepUntil(() => reply != null);

        string cipher = (string)reply["data"];
        // The decrypted reply holds the machine's Reels, and a short string survives an encrypt
        // and decrypt round trip.
        Assert.Contains("\"Reels\"", account.GetDecrypt(cipher));
        Assert.Equal("{\"a\":1}", account.GetDecrypt(account.GetEncrypt("{\"a\":1}")));

        // Switching the token stands for a different session. Decrypting the same cipher must then
        // either throw a CryptographicException or give text without the Reels.
        account.token = "another-session";
        string other = null;
        try { other = account.GetDecrypt(cipher); } catch (System.Security.Cryptography.CryptographicException) { }
        Assert.DoesNotContain("\"Reels\"", other ?? "");
    }
}
