/*
 * Daily bonus table model: amount rewards with chances, and return-login multipliers looked up by
 * login count through Table and then DailyBonus.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Table
{
    namespace DailyBonus
    {
        public class Consts
        {
            public const string REWARD_TYPE_AMOUNT_COINS = "coin";
            public const string REWARD_TYPE_AMOUNT_VIP_POINTS = "vipPoint";
            public const string REWARD_TYPE_MULTIPLIER = "multiple";
        }

        public class AmountReward
        {
            public int id;
            public string type;
            public Int64 value;
            public int chance;
        }

        public class MultiplierReward
        {
            public string type;
            public double value;
        }

        public class ReturnReward
        {
            public int count;
            public MultiplierReward reward;
        }

        public class FriendReward
        {
            public int minCount;
            public int maxCount;
            public MultiplierReward reward;
        }

        public class DailyBonus
        {
            public List<AmountReward> reward;
            public List<ReturnReward> loginCount; 

            public double GetReturnBonus(int _returnCount)
            {
                // Tries index count-1 first, assuming counts run 1, 2, 3. If that entry's count
                // differs it searches by count: with counts [1, 3, 5], an input of 3 hits index 2
                // (count 5), so Find returns the count-3 entry. _returnCount must be between 1 and
                // the list length, and an entry with that count must exist.
                double bonus = loginCount[_returnCount - 1].reward.value;
                if (loginCount[_returnCount - 1].count != _returnCount)
                    bonus = loginCount.Find(x => x.count == _returnCount).reward.value;
                return bonus;
            }
        }

        public class DailyCoins
        {
            public string type;
            public Int64 value;
        }

        public class Table
        {
            public DailyBonus spinBonus;

            public double GetReturnBonus(int _returnCount)
            {
                return spinBonus.GetReturnBonus(_returnCount);
            }
        }

        public class RootTable
        {
            public Table DailyBonus;
        }
    }
}
