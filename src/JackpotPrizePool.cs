/*
 * Works out a jackpot's current prize for a bet. It picks the group whose nonzero maxBet is the
 * smallest that still covers the bet, with maxBet 0 acting as an uncapped fallback. accPrize is
 * then read either as fixed coins or as a multiplier of totalBet.
 */
using System;
using System.Collections.Generic;

public class JackpotPrizePool{

    public string name{get;set;}
    public List<JackpotGroup> jpGroups{ private get; set; }
  
    public long GetPrizePool(long totalBet){
        JackpotGroup group = GetJackpotGroup(totalBet);
        // A missing unit or "coin" parses accPrize as whole coins. "totalBet" multiplies: accPrize
        // "0.5" with bet 1000 gives 500. Any other unit gives 0. If no group covers the bet, group
        // is null.
        if(string.IsNullOrEmpty(group.unit) || group.unit.Equals("coin"))
            return  Int64.Parse(group.accPrize);
        else if( group.unit.Equals("totalBet"))
            return (long)(totalBet * Double.Parse(group.accPrize, System.Globalization.CultureInfo.InvariantCulture));

        return 0;
    }

    private JackpotGroup GetJackpotGroup( long totalBet ) {
        JackpotGroup maxBetGroup = null;

        for( int i = 0; i < jpGroups.Count; i++ ) {
            // With maxBets 100, 500 and 0: a bet of 300 picks 500, a bet of 600 picks the 0 group,
            // and 100 beats 0 when both qualify.
            if( jpGroups[i].maxBet == 0 || jpGroups[i].maxBet >= totalBet ) {
                if( maxBetGroup == null || ( jpGroups[i].maxBet != 0 && ( maxBetGroup.maxBet == 0 || maxBetGroup.maxBet > jpGroups[i].maxBet ) ) )
                    maxBetGroup = jpGroups[i];
            }
        }
        return maxBetGroup;
    }
    
    public class JackpotGroup{
      public string gpName;
      public string accPrize;
      public Int64 maxBet;
      public string unit;
    }
}
