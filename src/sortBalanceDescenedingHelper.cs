/*
 * Orders friends by coins from most to fewest: returning 1 when a has fewer places larger balances
 * first.
 */
using System.Collections.Generic;

public class sortBalanceDescenedingHelper : IComparer<FriendInfo>
{
	public int Compare(FriendInfo a, FriendInfo b)
	{
		long coinsA = a.coins;
		long coinsB = b.coins;

		if (coinsA < coinsB)
		{
			return 1;
		}
		else if (coinsA > coinsB)
		{
			return -1;
		}

		return 0;
	}
}
