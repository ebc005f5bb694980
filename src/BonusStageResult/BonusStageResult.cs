/*
 * Data types for one bonus stage outcome, with small checks that read the reward fields. A stage
 * reward counts unless its type is "lose", a final reward counts only when its type is
 * "multiple_random", and a missing reward counts as none.
 */
using System.Collections.Generic;

namespace BonusStageResult
{
    public class Reward
    {
        public const string TypeCoin = "coin";
        public const string TypeMultiple = "multiple";
        public const string TypeLose = "lose";

        public int id { get; set; }
        public string type { get; set; }
        public int value { get; set; }

        public bool isRewarded()
        {
            // Any type other than "lose" counts as rewarded, including null or an unknown string.
            return type != TypeLose;
        }

    }

    public class FinalReward
    {
        public const string TypeMultiple = "multiple_random";

        public string type { get; set; }
        public int value { get; set; }

        public bool isRewarded()
        {
            return type == TypeMultiple;
        }
    }

    public class BonusStageResult
    {
        public string gameId { get; set; }
        public int stage { get; set; }
        public Reward reward { get; set; }
        public List<Reward> rewardList { get; set; }
        public int nextStage { get; set; }
        public FinalReward finalReward { get; set; }
        public bool endBonusGame { get; set; }
        public int remainCoins { get; set; }
        public int winCoins { get; set; }

        public bool isRewarded()
        {
            // The null check comes first, so a result without a reward returns false instead of
            // throwing.
            return reward != null && reward.isRewarded();
        }

        public bool isFinalRewarded()
        {
            return finalReward != null && finalReward.isRewarded();
        }

        public bool isGameOver()
        {
            return endBonusGame;
        }
    }
}
