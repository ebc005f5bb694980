/*
 * Orders friends by contestFirstWin from lowest to highest using long CompareTo, with ties
 * returning 0.
 */
using System.Collections.Generic;

public class sortLeadersAscenedingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		long contestFirstWinA = a.contestFirstWin;
		long contestFirstWinB = b.contestFirstWin;
		return contestFirstWinA.CompareTo(contestFirstWinB);
	}
}
