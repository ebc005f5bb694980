/*
 * Orders friends by topWin from lowest to highest; equal values compare as 0.
 */
using System.Collections.Generic;

public class sortWinAscendingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		long topWinA = a.topWin;
		long topWinB = b.topWin;
		return topWinA.CompareTo(topWinB);
	}
}
