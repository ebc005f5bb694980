/*
 * Level table. Assigning Level merges entries into a static dictionary keyed by level number,
 * shared by all Table instances. A later load overwrites matching levels and keeps the others. For
 * unknown levels the lookups return null, a minimum of 0 and a maximum of Int64.MaxValue.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Table
{
    namespace Level
    {
        public class LevelInfo
        {
            public int level;
            public Int64 minExp;
            public Int64 maxExp;
            public long maxBettingCost;
            public List<Reward> reward;
        }

        public class Table
        {
            /// <summary>
            /// Static, so it outlives any one Table and keeps every level loaded so far.
            /// </summary>
            private static Dictionary<int, LevelInfo> levelTable = new Dictionary<int, LevelInfo>();

            public List<LevelInfo> Level
            {
                set
                {
                    foreach (LevelInfo data in value)
                    {
                        // Entries for the same level are replaced; entries are never removed.
                        if (levelTable.ContainsKey(data.level))
                            levelTable[data.level] = data;
                        else
                            levelTable.Add(data.level, data);
                    }
                }
            }

            public double ExpGainRatio;

            public LevelInfo GetLevelInfo(int _level)
            {
                if (!levelTable.ContainsKey(_level))
                    return null;
                return levelTable[_level];
            }

            public Int64 ExpMin(int _level)
            {
                LevelInfo levelInfo = GetLevelInfo(_level);
                if (levelInfo != null)
                    return levelInfo.minExp;

                return 0;
            }

            public Int64 ExpMax(int _level)
            {
                LevelInfo levelInfo = GetLevelInfo(_level);
                if (levelInfo != null)
                    return levelInfo.maxExp;

                // An unknown level gets an unreachable maximum, so experience never counts as
                // full.
                return Int64.MaxValue;
            }
        }

        public class RootTable
        {
            public Table Level;
        }
    }
}
