/*
 * Data holder for a spin's winnings, jackpot flag, amounts by name and rewards.
 */
using System;
using System.Collections.Generic;

public class SpinResult_Result
{
    public Int64 winCoins{get;set;}
    public bool hasJackpot{get;set;}
    public Dictionary<string, Int64> list{get;set;}
    public List<SpinResult_Reward_TypeAndValue> reward{get;set;}
}
