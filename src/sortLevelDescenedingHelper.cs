/*
 * Orders friends by level from highest to lowest: returning 1 when a's level is lower puts higher
 * levels first.
 */
using System.Collections.Generic;

public class sortLevelDescenedingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		int levelA = a.level;
		int levelB = b.level;

		if (levelA < levelB)
		{
			return 1;
		}
		else if (levelA > levelB)
		{
			return -1;
		}

		return 0;
	}
}
