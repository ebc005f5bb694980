/*
 * Orders friends by coins from fewest to most; equal balances compare as 0.
 */
using System.Collections.Generic;

public class sortBalanceAscenedingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		long coinsA = a.coins;
		long coinsB = b.coins;
		return coinsA.CompareTo(coinsB);
	}
}
