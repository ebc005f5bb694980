/*
 * Product table: item list, beginner pack switch and its buff multiple, plus multiples for each
 * event.
 */
using System.Collections.Generic;
using LitJson;

namespace Table
{
	namespace Product
	{
        public class EventMultiple
        {
            public int continueOffer;
            public int coinPackage;
            public int beginnerPack;
            public int timeLimitOffer;
            public int randomOffer;
            public int lastBetting;
            public int coinCharger;
            public int vaultReset;
            public int vaultUpgrade;
        }

        public class ProductTable
        {
            public bool applyBeginnerPack;
            /// <summary>
            /// Stays 1 unless the loaded data sets it.
            /// </summary>
            public int beginnerPackBuffMultiple = 1;
            public List<Item> products;
            public EventMultiple events_multiple;
        }
	}
}
