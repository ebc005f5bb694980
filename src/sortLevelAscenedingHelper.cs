/*
 * Orders friends by level from lowest to highest; equal levels compare as 0.
 */
using System.Collections.Generic;

public class sortLevelAscenedingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		int levelA = a.level;
		int levelB = b.level;
		return levelA.CompareTo(levelB);
	}
}
