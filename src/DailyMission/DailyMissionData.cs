/*
 * Holds daily mission and lottery data. Write-only properties on DailyMissionData forward values
 * into a Mission that is created on demand, and keep only the first Lottery of a list.
 * Lottery.Initialize has to run after winners and myTickets are set. It sorts winners by place,
 * indexes them by ticket serial, and builds myLotteries with one entry for each of the player's
 * tickets. Mission and its nested types decide completion and build display strings from each
 * Requirement, whose Value is never below 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LitJson;

namespace DailyMission
{    
	public class DailyMissionData 
	{
		public long prizePool;
        public List<Int64> prizes;

		/// <summary>
		/// Set from outside only through the lotteries setter.
		/// </summary>
		public Lottery lottery {get; private set;}

        public Mission mission {get; set;}

        public List<Lottery> lotteries
        {
            set
            {
                // Only the first element is kept; a null or empty list leaves lottery unchanged.
                if(value != null && value.Count > 0)
                    lottery = value[0];
            }
        }
        
        public int finishedConditionCount
        {
            set
            {
                // Each forwarding setter creates the Mission when it is missing, so these
                // properties can be assigned in any order without losing values.
                if(mission == null)
                    mission = new Mission();

                mission.finishedConditionCount = value;
            }
        }
        
        public long reset
        {
            set
            {
                if(mission == null)
                    mission = new Mission();

                mission.resetTime = value;
            }
        }

        public List<Mission.DailyMission> missions
        {
            set
            {
                if(mission == null)
                    mission = new Mission();

                mission.dailyMission = value;
            }
        }

        public Mission.StreakMission streak
        {
            set
            {
                if(mission == null)
                    mission = new Mission();

                mission.streakMission = value;
            }
        }

		public int validDays;
    }

	public class Lottery
	{
		public class Winner : UserInfo
		{
			public int place;
			public long serial;
			public long prize;
		}

        /// <summary>
        /// Maps ticket serial to winner; rebuilt by Initialize. Add throws if two winners share a
        /// serial.
        /// </summary>
        private Dictionary<Int64, Winner> wonPlayers = new Dictionary<Int64, Winner>();
        /// <summary>
        /// Write-only from outside; read only while Initialize builds myLotteries.
        /// </summary>
        public List<Int64> myTickets {private get; set;}
        public List<Winner> myLotteries {get; private set;}

		public long date;
		public string phase;
		public long prizePool;
		public List<Winner> winners;

        public void Initialize()
        {
            // The map is cleared first so Initialize can run again without duplicate-key failures
            // from an earlier run.
            wonPlayers.Clear();

            SortWinners();
            MappingPlayerAndWinner();
        }

        public int IndexOfWinner(Int64 serial)
        {
            // Returns the winner's position in the sorted winners list, or -1 when the serial did
            // not win or Initialize has not mapped it.
            Winner winner;
            if(wonPlayers.TryGetValue(serial, out winner) && winner != null)
                return winners.IndexOf(winner);
            
            return -1;
        }

        private void SortWinners()
        {
            if(winners == null || winners.Count == 0)
                return;

            // Ascending by place, so the index from IndexOfWinner follows place order, e.g. places
            // 2, 0, 1 become 0, 1, 2.
            winners.Sort(delegate(Winner x, Winner y) { return x.place - y.place; });
        }
    
        private void MappingPlayerAndWinner()
        {
			if(winners != null && winners.Count > 0)
			{
				foreach(Winner winner in winners)
					wonPlayers.Add(winner.serial, winner);
			}

			// A new list on every run, in the order of myTickets; it stays empty when there are no
			// tickets.
			myLotteries = new List<Winner>();
			if(myTickets != null && myTickets.Count > 0)
			{
                Winner defaultWinner;
                Winner filledWinner;
				foreach(Int64 serial in myTickets)
				{
					if(wonPlayers.TryGetValue(serial, out filledWinner))
                    {
						myLotteries.Add(filledWinner);
                    }
                    else
					{
                        // A ticket that did not win gets a placeholder holding only its serial;
                        // place and prize keep their default of 0.
                        defaultWinner = new Winner();
                        defaultWinner.serial = serial;
						myLotteries.Add(defaultWinner);
					}
				}
			}
        }
	}

    public class Mission
    {
        public long resetTime;
        public int finishedConditionCount;
        public int issued;
        public List<DailyMission> dailyMission;
        public StreakMission streakMission;

        /// <summary>
        /// Completed when at least finishedConditionCount missions are done, e.g. 2 of 3 done with
        /// a condition of 2 gives true, and a condition of 0 always gives true. dailyMission must
        /// be non-null.
        /// </summary>
        public bool IsDailyMissionCompleted()
        {
            int completedCount = 0;
            foreach (DailyMission mission in dailyMission)
            {
                if (mission.isCompleted)
                    completedCount++;
            }

            if (completedCount >= finishedConditionCount)
                return true;
            return false;
        }

		public bool IsDailyMissionFinished()
		{
			// True only when every mission is complete; an empty list gives true.
			foreach(DailyMission mission in dailyMission)
			{
				if(mission.isCompleted == false)
					return false;
			}
			return true;
		}

        public class DailyMission
        {
            public string id;
            public string title;
            public string description;
            public string difficulty;
            public List<Reward> rewards;
            public Requirement requirement;
			public int progress;

            public bool isCompleted
            {
                get
                {
                    // Value is at least 1, so a requirement of 0 still needs progress 1.
                    return (progress >= requirement.Value);
                }
            }

            public string[] slotIds
            {
                get
                {
                    return requirement.slotIds;
                }
            }

            public string GetDescriptionString()
            {
                // Tokens are split on single spaces, and whole tokens starting with @ are
                // replaced. With Value 5, "Spin @times" becomes "Spin 5 time(s)". A token like
                // "@value," keeps its punctuation and does not match, and unknown keys stay as
                // written.
                string[] parts = description.Split(new char[]{' '});
                for(int i = 0; i < parts.Length; ++i)
                {
                    string part = parts[i];
                    if(part.StartsWith("@"))
                    {
                        string key = part.Substring(1);
                        switch(key)
                        {
                            case "slot":
                                // Slot titles are joined with "/" inside a yellow color tag.
                                parts[i] = "<color=#ffff00>" + string.Join("/", requirement.GameTitles()) + "</color>";
                                break;
                            case "value":
                                parts[i] = requirement.Value.ToString();
                                break;
                            case "coins":
                                parts[i] = requirement.Value.ToString() + " coins";
                                break;
                            case "times":
                                parts[i] = requirement.Value.ToString() + " time(s)";
                                break;
                            case "symbol":
                                // Only the first slot is used to look up the symbol text.
                                parts[i] = DisplayTextUtil.FindSlotSymbolText(requirement.slots[0], requirement.symbol);
                                break;
                        }
                    }
                }

                return string.Join(" ", parts);
            }

            public string GetProgressString()
            {
                if(requirement.Value > 0)
                    return string.Format("{0}<color=#ffffff>/{1}</color>", progress, requirement.Value);
                else
                    return string.Empty;
            }

            public float GetProgressRate()
            {
                // Capped at 1.0. Value is never 0, so the division is defined, e.g. progress 3 of
                // 4 gives 0.75.
                if(progress >= requirement.Value)
                    return 1.0f;

                return (float)progress / (float)requirement.Value;
            }

            public class Requirement
            {
                public string type;
                /// <summary>
                /// The raw value can be written but not read from outside; readers use Value
                /// instead.
                /// </summary>
                public int value
                {
                    private get;
                    set;
                }
                public List<string> slots;
                public string symbol;

                public string[] slotIds
                {
                    get
                    {
                        // Both a null list and an empty list give null.
                        if(slots == null || slots.Count == 0)
                            return null;
                        
                        return slots.ToArray();
                    }
                    set
                    {
                        // The setter appends to any existing slots instead of replacing them.
                        if(slots == null)
                            slots = new List<string>();

                        foreach(string s in value)
                            slots.Add(s);
                    }
                }

                public string[] GameTitles()
                {
                    // More than one slot collapses to the single label "any slot". slots must be
                    // non-null.
                    if(slots.Count > 1)
                        return new string[]{"any slot"};

                    List<string> titles = new List<string>(slots.Count);
                    foreach(string id in slots)
                    {
                        // A missing or empty title falls back to the slot id.
                        string title = SlotMachineManager.Instance.GetMachineInfo(id).title;
                        if(!string.IsNullOrEmpty(title))
                            titles.Add(title);
                        else
                            titles.Add(id);
                    }

                    return titles.ToArray();
                }

                public int Value
                {
                    get
                    {
                        // Zero or negative raw values become 1.
                        return value > 0 ? value : 1;
                    }
                }
            }
        }

		public class StreakMission
		{
			public List<Reward> rewards;
			public int requirement;
			public int progress;

            public bool isCompleted
            {
                get
                {
                    return (progress >= requirement);
                }
            }
		}
    }
}
