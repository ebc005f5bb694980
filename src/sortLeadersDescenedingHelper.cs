/*
 * Orders friends by contestFirstWin from highest to lowest: a friend with fewer returns 1 and goes
 * later, one with more returns −1, and ties give 0.
 */
using System.Collections.Generic;

public class sortLeadersDescenedingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		long contestFirstWinA = a.contestFirstWin;
		long contestFirstWinB = b.contestFirstWin;

		if (contestFirstWinA < contestFirstWinB)
		{
			return 1;
		}
		else if (contestFirstWinA > contestFirstWinB)
		{
			return -1;
		}

		return 0;
	}
}
