/*
 * Data classes for tables loaded as JSON-style fields. The time bonus table maps week and order
 * numbers, as decimal strings, to cycle lengths and bonuses, and looks them up with defaults when
 * a key is missing. The VIP classes only hold one level's point range and benefit rates. The vault
 * table is filled by add, which also tracks the highest level seen, and is searched by type and
 * level.
 */
using System.Collections.Generic;

#region 시간보상 파일
namespace Table.TimeBonus
{
    public class Consts
    {
        public const string TYPE_NORMAL = "normal";
        /// <summary>
        /// A bonus whose type is "random" is the special kind.
        /// </summary>
        public const string TYPE_SPECIAL = "random";
    }

    public class Cycle
    {
        public int week;
        public int time;
    }

    public class Bonus
    {
        public int count;
        public string type;
        public List<Reward> reward;

        public bool IsNormal()
        {
            return type == Consts.TYPE_NORMAL;
        }

        public bool IsSpecial()
        {
            return type == Consts.TYPE_SPECIAL;
        }

        /// <summary>
        /// Returns the first reward in the list.
        /// </summary>
        public Reward GetNormalReward()
        {
            return reward[0];
        }
    }

    public class Table
    {
        public Dictionary<string, long> period;
        public Dictionary<string, Bonus> reward;

        /// <summary>
        /// Looks the week up by its decimal string, so week 3 reads key "3". A missing key yields
        /// 7200 instead of throwing.
        /// </summary>
        public long GetCycleTime( int _week )
        {
            string keyFormat = _week.ToString();

            if ( period.ContainsKey( keyFormat ) )
            {
                return period[ keyFormat ];
            }

            // 테이블이 비정상일 때
            return 7200;
        }

        /// <summary>
        /// Same string-key lookup by order; returns null when that order has no bonus.
        /// </summary>
        public Bonus GetBonus( int _order )
        {
            string keyFormat = _order.ToString();

            if ( reward.ContainsKey( keyFormat ) )
            {
                return reward[ keyFormat ];
            }

            return null;
        }

        /// <summary>
        /// Highest count over all bonuses, or 0 when the table is empty; the keys themselves are
        /// not used.
        /// </summary>
        public int OrderCountMax
        {
            get 
            {
                int maxCount = 0;
                foreach(Bonus _info in reward.Values)
                {
                    if(maxCount < _info.count)
                    {
                        maxCount = _info.count;
                    }
                }
                return maxCount; 
            }
        }
    };

    public class RootTable
    {
        public Table TimeBonus;
    }
}

#endregion

namespace Table.VIP
{
    public class Table
    {
        public int level;
        public int minPoint;
        public int maxPoint;
        public Benefit benefit;
    }
    public class Benefit
    {
        public double buyCoin;
        public double dailyBonus;
        public double timeBonus;
        public double levelUp;
        public double subscription;
    }
}

namespace Table.Vault
{
    public class Consts
    {
        public const string TYPE_UPGRADE = "upgrade";
        public const string TYPE_RESET_COOL_TIME = "resetCoolTime";
    }

    public class VaultInfo
    {
        public int id;
        public int level;
        public string type;

        public int productId;
        public int coinLimit;
        public int coolTime;
        public double saveRatio;

        public double price;
    }

    public class Table
    {
        /// <summary>
        /// Highest level passed to add so far.
        /// </summary>
        int max_level = 0;
        List<VaultInfo> Vaults = new List<VaultInfo>();

        /// <summary>
        /// Linear search that returns the first entry matching both type and level, or null.
        /// </summary>
        public VaultInfo getVaultInfo(string _type, int _level)
        {
            for (int i = 0; i < Vaults.Count; ++i)
            {
                if (Vaults[i].type == _type && Vaults[i].level == _level)
                    return Vaults[i];
            }

            return null;
        }

        public void add(VaultInfo _vault)
        {
            Vaults.Add(_vault);

            if (max_level < _vault.level)
                max_level = _vault.level;
        }

        public int getMaxLevel()
        {
            return max_level;
        }

        public void init()
        {
            Vaults.Clear();
        }
    }
}
