/*
 * Store product item. rewardCoin and vipPoint sum the matching entries of rewards, and mobileId
 * returns google_Id.
 */
using System;
using System.Collections.Generic;

namespace Table.Product
{
	public class Item
	{
		public int id;
		public string type;
		public string subType;
		public double price;
		public string tag;
		public string fb_meta_url;
		public string google_Id;
        public string apple_Id;
		public List<Reward> rewards;
		public List<Reward> dailyRewards;
		public List<Reward> reservedRewards;
		public ExtraInfo extra;
		
        public string mobileId
        {
            get
            {
                return google_Id;
            }
        }

		public long rewardCoin 
        {
			get 
            {
				Int64 coin = 0; 
				// Adds every "coin" reward, e.g. 1000 and 500 give 1500; rewards must be non-null.
				foreach(Reward reward in rewards)
					if(reward.type.Equals("coin"))
						coin += reward.value;
				return coin;
			}
		}
		
		public int vipPoint 
        {
			get 
            {
				int point = 0;
				// Adds every "vipPoint" reward, each cast to int.
				foreach(Reward reward in rewards)
					if(reward.type.Equals("vipPoint"))
						point += (Int32) reward.value;
				return point;
			}
		}
		
		public class ExtraInfo
        {
			public Int64 originalValue;
			public Int64 bonusValue;
			public int bonusPercentage;
			public string title;
			public int durationDays;
			public int bonusDays;
			public Int64 bonusCoins;
			public int originalProductId;
            public int timeLimit;
		}
	}
}
