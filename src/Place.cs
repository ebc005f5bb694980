/*
 * Leaderboard data: ranked entries and the player's own entry, both extending UserInfo, plus the
 * list, totals and period that hold them.
 */
using System.Collections.Generic;

public class Place : UserInfo
{	
	public long value;

	//rankdata
	public int myEmblem
	{
		// Write-only; assigning stores into the inherited emblem.
		set { this.emblem = value; }
	}
}
public class MyPlace : UserInfo
{
	public long value;
	public int rank;

	//rank data
	public int myEmblem
	{
		set { this.emblem = value; }
	}
}

//rank data
public class Period
{
	public string start;
	public string end;
}
public class LeaderBoardData
{
	public MyPlace myInfo;
	public List<Place> rankList;
	public int numDataTotal;
	public int rangeFrom;
	public string searchKey;
	public Period period;
}
