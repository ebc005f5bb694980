/*
 * Holds a slot spin response as nested data classes and reads it for the game. Per-spin hits and
 * rewards live under detail, and the state of free, bonus and jackpot games lives under gameData.
 * The accessors on SpinResult pick values from these in a fixed fallback order. The hit info
 * readers flatten each hit into a dictionary with the keys ruleType, lineId, symbol, count and
 * value, plus a few variant keys. Transform triggers arrive either as a symbol-to-count map or as
 * a list. hasTransformTrigger turns the map into the list, so it must run before TransformTrigger
 * or TransformTriggers can see those entries. Most accessors read detail and gameData without null
 * checks, so both are expected to be set.
 */
using System;
using System.Collections.Generic;

public class SpinResult_Reward_TypeAndValue
{
    public string type { get; set; }
    /// <summary>
    /// Typed as object, so whatever the deserializer produces for this field is kept as is.
    /// </summary>
    public object value { get; set; }
    public List<SpinResult_Reward_Choice_TypeAndVaule> choice { get; set; }
}

public class SpinResult_Reward_Choice_TypeAndVaule
{
    public string type { get; set; }
    public object value { get; set; }
}

public class SpinResult_Reward_LevelUp
{
    public long level { get; set; }
    public List<Reward> reward { get; set; }
}

/// <summary>
/// One winning hit. symbols maps a symbol id, written as a string, to how many of that symbol took
/// part; readers parse the key with int.Parse.
/// </summary>
public class SpinResult_HitInfo
{
    public string ruleType { get; set; }
    public int bettingId { get; set; }
    public Dictionary<string, int> symbols { get; set; }
    /// <summary>
    /// Write-only: the incoming string is not stored, only whether it equals "rightmost" exactly,
    /// case included.
    /// </summary>
    public string direction
    {
        set
        {
            this.rightMost = value.Equals("rightmost");
        }
    }
    public bool rightMost = false;
}

/// <summary>
/// value is the payout for coin hits, the stage for bonus hits and the spin count for free game
/// hits. Those readers cast it to int where a count or stage is needed.
/// </summary>
public class SpinResult_Reward_Reward
{
    public string type { get; set; }
    public long value { get; set; }
    public string reelType { get; set; }
    public int multiple { get; set; }
    public int rewardId { get; set; }
}

public class SpinResult_RewardInfo
{
	public SpinResult_HitInfo	hitInfo	{ get; set; }
	public SpinResult_Reward_Reward	reward	{ get; set; }
}

/// <summary>
/// Each list holds the hits of one reward kind. Any list may be null when that kind did not occur,
/// and readers test for null before use.
/// </summary>
public class SpinResult_Reward
{
    public List<SpinResult_RewardInfo> coin { get; set; }
    public List<SpinResult_RewardInfo> bonusGame { get; set; }
    public List<SpinResult_RewardInfo> freeGame { get; set; }
    public List<SpinResult_RewardInfo> jackpotGame { get; set; }
    public List<SpinResult_RewardInfo> multiple { get; set; }
    public List<SpinResult_RewardInfo> multiple_win { get; set; }
    public List<SpinResult_RewardInfo> multiple_win_default { get; set; }
    public List<SpinResult_RewardInfo> freeGame_multiple { get; set; }
    public List<SpinResult_RewardInfo> freeGame_spinCount { get; set; }
    public List<SpinResult_RewardInfo> freeGame_choice { get; set; }
}

/// <summary>
/// Triggers come either as trigger, a map of symbol id string to count, or already as the triggers
/// list. hasTransformTrigger fills triggers from trigger.
/// </summary>
public class SpinResult_Transform_Transform
{
    public Dictionary<string, int> trigger { get; set; }
    public List<SpinResult_Transform_Transform_Triggers> triggers { get; set; }
    public List<Dictionary<string, int>> transformSymbol { get; set; }
}

public class SpinResult_Transform_Transform_Triggers
{
    public int symbolId { get; set; }
    public int count { get; set; }
    public string countAt { get; set; }
    public int index { get; set; }
}

public class SpinResult_Transform
{
    public string type { get; set; }
    public string turn { get; set; }
    public List<SpinResult_Transform_Transform> transform { get; set; }
}

public class SpinResult_TransformSymbol
{
    public List<SpinResult_Transform> transform { get; set; }
}

public class SpinResult_Detail
{
    public long bettingCost { get; set; }
    public int bettingLine { get; set; }
    public List<int> reelIdx { get; set; }
    /// <summary>
    /// Indexed column first, then row; see GetReelSymbol.
    /// </summary>
    public List<List<int>> window { get; set; }
    public SpinResult_Reward reward { get; set; }
    public SpinResult_TransformSymbol transformSymbol { get; set; }
}

public class SpinResult_GameData_Reward_BonusGame
{
    public int value { get; set; }
    public int stage { get; set; }
}

public class SpinResult_GameData_Reward_FreeGame
{
    public int value { get; set; }
    public int multiple { get; set; }
    public string reelType { get; set; }
    public long bettingCost { get; set; }
    public int bettingLine { get; set; }
    public long totalWinCoins { get; set; }
}

public class SpinResult_GameData_Reward_JackpotGame
{
    public int value { get; set; }
    public string reelType { get; set; }
    public long bettingCost { get; set; }
    public int bettingLine { get; set; }
    public long totalWinCoins { get; set; }
}

/// <summary>
/// Running state of special games; each part is null when that game is not active.
/// </summary>
public class SpinResult_GameData_Reward
{
    public SpinResult_GameData_Reward_BonusGame bonusGame { get; set; }
    public SpinResult_GameData_Reward_FreeGame freeGame { get; set; }
    public SpinResult_GameData_Reward_JackpotGame jackpotGame { get; set; }
}

public class SpinResult_BurningTime
{
    public bool isBurningTime { get; set; }
    public int count { get; set; }
    public int gauge { get; set; }
}

public class SpinResult_ValidBettingCost
{
    public List<long> section { get; set; }
}

public class SpinResult_GameData
{
    public SpinResult_GameData_Reward reward { get; set; }
    public SpinResult_BurningTime burningTime { get; set; }
    public SpinResult_ValidBettingCost bettingCost { get; set; }
}

public class SpinResult_LevelUpBenefit
{
    public string type { get; set; }
    public int multiple { get; set; }
}

public class SpinResult_Level
{
    public int level { get; set; }
    public int levelup { get; set; }
    public long exp { get; set; }
    public SpinResult_LevelUpBenefit benefit { get; set; }
    public List<SpinResult_Reward_LevelUp> rewards { get; set; }
}

public class SpinResult_Vault
{
    public int level { get; set; }
    public int coins { get; set; }
}

public class SpinResult_Jackpot
{
    public string type { get; set; }
    public long coin { get; set; }
    public List<string> data { get; set; }
}

/// <summary>
/// reelType and ruleType fall back to gameType when they were not given. For example, with gameType
/// "freeGame" and no reelType, reelType reads "freeGame".
/// </summary>
public class SpinResult_NextGame
{
    public string gameType { get; set; }

    private string _reelType;
    public string reelType
    {
        get
        {
            if (string.IsNullOrEmpty(_reelType))
            {
                return gameType;
            }

            return _reelType;
        }
        set
        {
            _reelType = value;
        }
    }

    private string _ruleType;
    public string ruleType
    {
        get
        {
            if (string.IsNullOrEmpty(_ruleType))
            {
                return gameType;
            }

            return _ruleType;
        }
        set
        {
            _ruleType = value;
        }
    }
}

/// <summary>
/// Root of one spin response and the accessors the game uses to read it.
/// </summary>
public class SpinResult
{
    public long winCoins { get; set; }
    public long remainCoins { get; set; }
    public long totalWinCoins { get; set; }
    public SpinResult_Result result { get; set; }
    public SpinResult_Detail detail { get; set; }
    public SpinResult_GameData gameData { get; set; }
    public SpinResult_Level level { get; set; }
    public SpinResult_Vault vault { get; set; }
    public SpinResult_Jackpot jackpot { get; set; }
    public bool endFreeGame { get; set; }
    public bool endJackpotGame { get; set; }
    public int remainCount { get; set; }
    public int multiple { get; set; }
    public SpinResult_NextGame nextGame { get; set; }
    public DailyMission.DailyMissionData dailyMission { get; set; }

    public long GetRemainCoins()
    {
        return remainCoins;
    }

    public bool hasLevel
    {
        get
        {
            return (level != null);
        }
    }

    /// <summary>
    /// Falls back to level 1 and, in GetUserExp, 0 experience when the response carries no level
    /// block.
    /// </summary>
    public int GetUserLevel()
    {
        if (level != null)
            return level.level;

        return 1;
    }

    public long GetUserExp()
    {
        if (level != null)
            return level.exp;

        return 0;
    }

    public bool hasVault
    {
        get
        {
            return (vault != null);
        }
    }

    public long GetWinCoins()
    {
        return winCoins;
    }

    /// <summary>
    /// Once a free or jackpot game ends, the top-level total is the final one. While one runs, its
    /// own running total wins, with jackpot checked before free game. Otherwise the top-level total
    /// is used.
    /// </summary>
    public long GetTotalWinCoins()
    {
        if (endFreeGame || endJackpotGame)
        {
            return totalWinCoins;
        }

        if (gameData.reward.jackpotGame != null)
        {
            return gameData.reward.jackpotGame.totalWinCoins;
        }
        else if (gameData.reward.freeGame != null)
        {
            return gameData.reward.freeGame.totalWinCoins;
        }
        else
        {
            return totalWinCoins;
        }
    }

    /// <summary>
    /// Returns only the free game's running total, and 0 outside a free game.
    /// </summary>
    public long GetBaseTotalWinCoins()
    {
        if (gameData.reward.freeGame != null)
        {
            return gameData.reward.freeGame.totalWinCoins;
        }

        return 0;
    }

    public int GetReelIndex(int col)
    {
        return detail.reelIdx[col];
    }

    /// <summary>
    /// window is stored per column, so row 2 of column 0 is window[0][2].
    /// </summary>
    public int GetReelSymbol(int row, int col)
    {
        return detail.window[col][row];
    }

    /// <summary>
    /// Only tests whether the coin list exists, so an empty list still counts as a coin reward.
    /// </summary>
    public bool ContainsRewardCoin()
    {
        if (detail.reward.coin != null)
            return true;

        return false;
    }

    /// <summary>
    /// Lets the caller say which symbol ids are wild, so the reported symbol of a hit skips over
    /// them.
    /// </summary>
    public delegate bool WildCheckFunction(int symbol);

    /// <summary>
    /// Returns null when there is no coin list; otherwise it returns one dictionary per coin hit,
    /// in list order.
    /// </summary>
    public List<Dictionary<string, object>> GetRewardCoinHitInfo(WildCheckFunction isWild)
    {
        if ((detail.reward == null) || (detail.reward.coin == null))
        {
            return null;
        }

        Dictionary<string, object> data;
        int count = detail.reward.coin.Count;
        List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>(count);
        foreach (var info in detail.reward.coin)
        {
            data = new Dictionary<string, object>();

            int symbol = 0;
            int symbol_count = 0;
            bool canCheckWild = true;
            // symbol keeps taking each key until the first non-wild one, then stops changing,
            // while count sums every entry. Example: {"0":2,"5":3} with 0 wild gives symbol 5 and
            // count 5. If isWild is null or every symbol is wild, the last key read is kept.
            foreach (KeyValuePair<string, int> pair in info.hitInfo.symbols)
            {
                if (canCheckWild)
                {
                    symbol = int.Parse(pair.Key);

                    if (isWild != null && isWild(symbol) == false)
                    {
                        canCheckWild = false;
                    }
                }

                symbol_count += pair.Value;
            }

            data.Add("ruleType", info.hitInfo.ruleType);
            data.Add("lineId", info.hitInfo.bettingId);
            data.Add("symbol", symbol);
            data.Add("count", symbol_count);
            data.Add("value", info.reward.value);
            // Only this reader reports rightMost; SetRewardHitInfo reports rewardId instead.
            data.Add("rightMost", info.hitInfo.rightMost);

            rewards.Add(data);
        }

        return rewards;
    }

    /// <summary>
    /// Merges the coin, multiple, multiple_win and multiple_win_default hits into one list,
    /// skipping absent ones. It returns an empty list rather than null when reward exists but none
    /// of these do.
    /// </summary>
    public List<Dictionary<string, object>> GetRewardCoinHitInfo_IfHasData(WildCheckFunction isWild)
    {
        if (detail.reward == null)
        {
            return null;
        }

        List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>();
        SetRewardHitInfo(detail.reward.coin, rewards, isWild);
        SetRewardHitInfo(detail.reward.multiple, rewards, isWild);
        SetRewardHitInfo(detail.reward.multiple_win, rewards, isWild);
        SetRewardHitInfo(detail.reward.multiple_win_default, rewards, isWild);

        return rewards;
    }

    /// <summary>
    /// Appends to rewards rather than returning a new list, so several reward kinds share one
    /// output list, in call order.
    /// </summary>
    private void SetRewardHitInfo( List<SpinResult_RewardInfo> _info, List<Dictionary<string, object>> rewards, WildCheckFunction isWild )
    {
        if ( _info == null )
        {
            return;
        }

        Dictionary<string, object> data;
        int count = _info.Count;
        foreach (SpinResult_RewardInfo rewardInfo in _info)
        {
            data = new Dictionary<string, object>();

            int symbol = 0;
            int symbol_count = 0;
            bool canCheckWild = true;
            foreach (KeyValuePair<string, int> pair in rewardInfo.hitInfo.symbols)
            {
                if (canCheckWild)
                {
                    symbol = int.Parse(pair.Key);

                    if (isWild != null && isWild(symbol) == false)
                    {
                        canCheckWild = false;
                    }
                }

                symbol_count += pair.Value;
            }

            data.Add("ruleType", rewardInfo.hitInfo.ruleType);
            data.Add("lineId", rewardInfo.hitInfo.bettingId);
            data.Add("symbol", symbol);
            data.Add("count", symbol_count);
            data.Add("value", rewardInfo.reward.value);
            data.Add("rewardId", rewardInfo.reward.rewardId);

            rewards.Add(data);
        }
    }

    /// <summary>
    /// No wild check here: symbol ends up as the last key read from symbols, and count is the sum
    /// of all entries.
    /// </summary>
    public List<Dictionary<string, object>> GetRewardFreeGameHitInfo()
    {
        if ((detail.reward == null) || (detail.reward.freeGame == null))
        {
            return null;
        }

        Dictionary<string, object> data;
        int count = detail.reward.freeGame.Count;
        List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>(count);
        foreach (var info in detail.reward.freeGame)
        {
            data = new Dictionary<string, object>();

            int symbol = 0;
            int symbol_count = 0;
            foreach (KeyValuePair<string, int> pair in info.hitInfo.symbols)
            {
                symbol = int.Parse(pair.Key);
                symbol_count += pair.Value;
            }

            data.Add("ruleType", info.hitInfo.ruleType);
            data.Add("lineId", info.hitInfo.bettingId);
            data.Add("symbol", symbol);
            data.Add("count", symbol_count);
            data.Add("value", info.reward.value);

            rewards.Add(data);
        }

        return rewards;
    }

    /// <summary>
    /// Same flattening as the free game reader, applied to the free game choice hits.
    /// </summary>
    public List<Dictionary<string, object>> GetRewardFreeGameChoiceHitInfo()
    {
        if ((detail.reward == null) || (detail.reward.freeGame_choice == null))
        {
            return null;
        }

        Dictionary<string, object> data;
        int count = detail.reward.freeGame_choice.Count;
        List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>(count);
        foreach (var info in detail.reward.freeGame_choice)
        {
            data = new Dictionary<string, object>();

            int symbol = 0;
            int symbol_count = 0;
            foreach (KeyValuePair<string, int> pair in info.hitInfo.symbols)
            {
                symbol = int.Parse(pair.Key);
                symbol_count += pair.Value;
            }

            data.Add("ruleType", info.hitInfo.ruleType);
            data.Add("lineId", info.hitInfo.bettingId);
            data.Add("symbol", symbol);
            data.Add("count", symbol_count);
            data.Add("value", info.reward.value);

            rewards.Add(data);
        }

        return rewards;
    }

    /// <summary>
    /// Same flattening for bonus game hits; the caller gets null when there are none.
    /// </summary>
    public List<Dictionary<string, object>> GetRewardBonusGameHitInfo()
    {
        if ((detail.reward == null) || (detail.reward.bonusGame == null))
        {
            return null;
        }

        Dictionary<string, object> data;
        int count = detail.reward.bonusGame.Count;
        List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>(count);
        foreach (SpinResult_RewardInfo info in detail.reward.bonusGame)
        {
            data = new Dictionary<string, object>();

            int symbol = 0;
            int symbol_count = 0;
            foreach (KeyValuePair<string, int> pair in info.hitInfo.symbols)
            {
                symbol = int.Parse(pair.Key);
                symbol_count += pair.Value;
            }

            data.Add("ruleType", info.hitInfo.ruleType);
            data.Add("lineId", info.hitInfo.bettingId);
            data.Add("symbol", symbol);
            data.Add("count", symbol_count);
            data.Add("value", info.reward.value);

            rewards.Add(data);
        }

        return rewards;
    }

    /// <summary>
    /// The jackpot readers return an empty string, 0 or null when no jackpot block came with the
    /// spin.
    /// </summary>
    public string JackpotType()
    {
        if (jackpot != null)
        {
            return jackpot.type;
        }

        return string.Empty;
    }

    public long JackpotCoin()
    {
        if (jackpot != null)
        {
            return jackpot.coin;
        }

        return 0;
    }

    public List<string> JackpotData()
    {
        if (jackpot != null)
        {
            return jackpot.data;
        }

        return null;
    }

	/// <summary>
	/// 골든벨 잭팟 목록
	/// </summary>
	public Dictionary<string, long> GoldenBellJackPot()
	{
		// Returns the list only when it has entries; an empty one is reported as null.
		if (result.list.Count > 0)
		{
			return result.list;
		}

		return null;
	}

    /// <summary>
    /// Prefers the stage from the running bonus game. A stage of 0 there, or no bonus game, falls
    /// back to the value of the first bonus hit. The result is 0 when neither gives one.
    /// </summary>
    public int GetBonusStageNumber()
    {
        int stageValue = 0;

        if (gameData.reward != null && gameData.reward.bonusGame != null)
        {
            stageValue = gameData.reward.bonusGame.stage;
        }

        if (stageValue == 0 && detail.reward.bonusGame != null && detail.reward.bonusGame.Count > 0 && detail.reward.bonusGame[0].reward != null)
        {
            stageValue = (int)detail.reward.bonusGame[0].reward.value;
        }

        return stageValue;
    }

    /// <summary>
    /// The gameData bonus game only gates the result; the count itself is the number of bonus hits
    /// in detail.
    /// </summary>
    public int GetBonusCount()
    {
        int bonusCount = 0;

        if (gameData.reward != null && gameData.reward.bonusGame != null)
        {
            bonusCount = detail.reward.bonusGame.Count;
        }

        return bonusCount;
    }

    /// <summary>
    /// Three sources in turn, each used only while the count is still 0: the running free game's
    /// value, then the first free game hit's value, then remainCount. For example, 0, then no hit,
    /// then remainCount 7 gives 7.
    /// </summary>
    public int GetFreeGameCount()
    {
        int freeGameCount = 0;

        if (gameData.reward != null && gameData.reward.freeGame != null)
        {
            freeGameCount = gameData.reward.freeGame.value;
        }

        if (freeGameCount == 0 && detail.reward.freeGame != null && detail.reward.freeGame.Count > 0 && detail.reward.freeGame[0].reward != null)
        {
            freeGameCount = (int)detail.reward.freeGame[0].reward.value;
        }

        if (freeGameCount == 0)
        {
            freeGameCount = remainCount;
        }

        return freeGameCount;
    }

	/// <summary>
	/// 보상으로 프리게임을 준 경우 그 갯수를 반환
	/// 프리게임에서 구슬에 의해 추가된 프리게임갯수는 반환하지 않는다.
	/// </summary>
	public int GetFreeGameRewardCount()
	{
		// The free game hit is checked first; spinCount is read only when no free game hit carries
		// a reward.
		if ( detail.reward.freeGame != null && detail.reward.freeGame.Count > 0 && detail.reward.freeGame[ 0 ].reward != null )
		{
			return (int)detail.reward.freeGame[ 0 ].reward.value;
		}

		// 골든벨에서는 spinCount로 넘어옴
		if ( detail.reward.freeGame_spinCount != null && detail.reward.freeGame_spinCount.Count > 0 && detail.reward.freeGame_spinCount[ 0 ].reward != null )
		{
			return (int)detail.reward.freeGame_spinCount[ 0 ].reward.value;
		}

		return 0;
	}

    /// <summary>
    /// Same fallback as GetFreeGameCount, but without remainCount.
    /// </summary>
    public int GetJackpotGameCount()
    {
        int jackpotGameCount = 0;

        if (gameData.reward != null && gameData.reward.jackpotGame != null)
        {
            jackpotGameCount = gameData.reward.jackpotGame.value;
        }

        if (jackpotGameCount == 0 && detail.reward.jackpotGame != null && detail.reward.jackpotGame.Count > 0 && detail.reward.jackpotGame[0].reward != null)
        {
            jackpotGameCount = (int)detail.reward.jackpotGame[0].reward.value;
        }

        // An ended jackpot game reports no games left, whatever the sources said.
        if (endJackpotGame)
            jackpotGameCount = 0;

        return jackpotGameCount;
    }

    /// <summary>
    /// Starts at 1. The running free game's multiple replaces it, and then the first free game
    /// hit's multiple is tried only while the value is exactly 1. Any result of 1 or less falls
    /// back to the top-level multiple. Example: a running game with multiple 0 skips the hit step
    /// and takes multiple.
    /// </summary>
    public int GetMultiplier()
    {
        int multiplyValue = 1;

        if (gameData.reward != null && gameData.reward.freeGame != null)
        {
            multiplyValue = gameData.reward.freeGame.multiple;
        }

        if (multiplyValue == 1 && detail.reward.freeGame != null && detail.reward.freeGame.Count > 0 && detail.reward.freeGame[0].reward != null)
        {
            multiplyValue = detail.reward.freeGame[0].reward.multiple;
        }

        if (multiplyValue <= 1)
        {
            multiplyValue = multiple;
        }

        return multiplyValue;
    }

    /// <summary>
    /// True only when the transform list exists and has at least one entry; this is the null-safe
    /// check before the members below.
    /// </summary>
    public bool TransformSymbolTriggered()
    {
        if (detail.transformSymbol != null && detail.transformSymbol.transform != null && detail.transformSymbol.transform.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Has a side effect: the first entry with a trigger map gets a fresh triggers list, built as
    /// one item per map entry, and the search stops there. Later entries keep their maps
    /// unconverted.
    /// </summary>
    public bool hasTransformTrigger
    {
        get
        {
            foreach (SpinResult_Transform transform in detail.transformSymbol.transform)
            {
                foreach (SpinResult_Transform_Transform transformInfo in transform.transform)
                {
                    if (transformInfo.trigger != null)
                    {
                        // Replaces any triggers list already on this entry, so calling this again
                        // rebuilds the list rather than adding to it.
                        transformInfo.triggers = new List<SpinResult_Transform_Transform_Triggers>();
                        foreach (KeyValuePair<string, int> pair in transformInfo.trigger)
                        {
                            SpinResult_Transform_Transform_Triggers trigger = new SpinResult_Transform_Transform_Triggers();
                            trigger.symbolId = int.Parse(pair.Key);
                            trigger.count = pair.Value;

                            transformInfo.triggers.Add(trigger);
                        }

                        return true;
                    }
                    else if (transformInfo.triggers != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Looks only at the triggers lists, so entries that only have a trigger map count only after
    /// hasTransformTrigger has converted them.
    /// </summary>
    public bool hasTransformTriggers
    {
        get
        {
            foreach (SpinResult_Transform transform in detail.transformSymbol.transform)
            {
                foreach (SpinResult_Transform_Transform transformInfo in transform.transform)
                {
                    if (transformInfo.triggers != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Yields each non-null triggers list in order; entries with only a trigger map are skipped.
    /// </summary>
    public IEnumerable<List<SpinResult_Transform_Transform_Triggers>> TransformTrigger()
    {
        foreach (SpinResult_Transform transform in detail.transformSymbol.transform)
        {
            foreach (SpinResult_Transform_Transform transformInfo in transform.transform)
            {
                if (transformInfo.triggers != null)
                {
                    yield return transformInfo.triggers;
                }
            }
        }

        yield break;
    }

    public IEnumerable<List<SpinResult_Transform_Transform_Triggers>> TransformTriggers()
    {
        foreach (SpinResult_Transform transform in detail.transformSymbol.transform)
        {
            foreach (SpinResult_Transform_Transform transformInfo in transform.transform)
            {
                if (transformInfo.triggers != null)
                {
                    yield return transformInfo.triggers;
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Yields every symbol map from every transform entry in order; it needs transformSymbol to be
    /// set on each entry.
    /// </summary>
    public IEnumerable<Dictionary<string, int>> TransformSymbol()
    {
        foreach (SpinResult_Transform transform in detail.transformSymbol.transform)
        {
            foreach (SpinResult_Transform_Transform transformInfo in transform.transform)
            {
                foreach (Dictionary<string, int> symbol in transformInfo.transformSymbol)
                {
                    yield return symbol;
                }
            }
        }

        yield break;
    }

}
