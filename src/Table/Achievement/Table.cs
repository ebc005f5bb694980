/*
 * Data shapes for an achievement entry and its requirement, covering its text, rewards, progress
 * toward a typed target value, and completion and claim flags.
 */
using System;
using System.Collections.Generic;

namespace Table.Achievement
{
    public class Table
    {
        public int id;
        public string title;
        public string desc;
        public Requirement requirement;
        public List<Reward> rewards;
        public Int64 progress;
        public bool recvReward;
        public bool complete;
    }

    public class Requirement
    {
        public string type;
        public Int64 value;
        public string slotId;
    }
}
