/*
 * String constants for product tags, product types and categories, plus integer codes for a
 * beginner pack's state.
 */
namespace Table.Product
{
    public class Consts
    {
        public const string TAG_TYPE_HOT = "Most Popular";
        public const string TAG_TYPE_BEST = "Best Value";

        public const string PRODUCT_TYPE_CONSUMABLE = "consumable";
        public const string PRODUCT_TYPE_NONCONSUMABLE = "nonconsumable";
        public const string PRODUCT_TYPE_SUBSCRIPTION = "subscription";

        public const string CATEGORY_COIN = "coinPackage";
        /// <summary>
        /// Category values do not follow the constant names (CATEGORY_LOTTERY is "ticketCharger",
        /// CATEGORY_SPECIAL is "randomOffer"), so compare against the constants rather than
        /// guessing strings.
        /// </summary>
        public const string CATEGORY_LOTTERY = "ticketCharger";
        public const string CATEGORY_DAILY_COIN = "coinCharger";
        public const string CATEGORY_BEGINNER = "beginnerPack";
        public const string CATEGORY_TIME_LIMIT = "timeLimitOffer";
        public const string CATEGORY_SPECIAL = "randomOffer";
        public const string CATEGORY_CONTINUOUS = "continueOffer";
    }

    public class BeginnerPackState
    {
        /// <summary>
        /// The states run 0 to 3 in the order listed.
        /// </summary>
        public const int Purchasable = 0;
        public const int Promotion = 1;
        public const int Usable = 2;
        public const int Used = 3;
    }
}
