/*
 * Orders friends by topWin from highest to lowest: returning 1 when a's value is smaller puts
 * larger wins first.
 */
using System.Collections.Generic;

public class sortWinDescendingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		long topWinA = a.topWin;
		long topWinB = b.topWin;

		if (topWinA < topWinB)
		{
			return 1;
		}
		else if (topWinA > topWinB)
		{
			return -1;
		}

		return 0;
	}
}
