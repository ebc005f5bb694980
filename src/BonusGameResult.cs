/*
 * Plain data holder for one bonus game result, carrying coin amounts, mission and jackpot data,
 * and a flag that marks the end of the bonus game.
 */
using System.Collections.Generic;


public class BonusGameResult
{
    public long reward;
    public long bettingCost;       // 베팅비
    public long winCoins;          // 적용후
    public long remainCoins;       // 적용전

    public DailyMission.DailyMissionData dailyMission;

    public bool endBonusGame;

    public List<string> miniGame;

    public SpinResult_Jackpot jackpot;

    public SpinResult_NextGame nextGame;
}
