/*
 * Plain data holders for contest state: a player's ongoing ranking, ranking rows, prize tiers,
 * room details, history and top ranks. Places are zero-based and read back as one-based rankings
 * through place + 1, so the not-ranked sentinel -1 turns into ranking 0. ContestHistory creates
 * its statistics lazily so that reads never return null.
 */
using System.Collections.Generic;

public class OngoingContestRanking
{
    public string type;
    public int currentTimeId = ContestConsts.CONTEST_TIME_ID_NULL;
	public int ranking = ContestConsts.RANKING_NOT_RANKED;

	public bool HasRanking()
	{
		// Here ranking is already one-based, so both the -1 sentinel and 0 count as having no
		// ranking.
		return ranking > 0;
	}
}

public class ContestRanking : UserInfo
{
	/// <summary>
	/// Zero-based place; -1 means not ranked.
	/// </summary>
	public int place = ContestConsts.RANKING_NOT_RANKED;		// [0, ...N]
	public long points;
    public long prize;

    public ContestRanking()
    {
        ;
    }
    
	public ContestRanking(UserInfo src) : base(src)
    {
        ;
    }

	public int ranking
	{
		get
		{
			// Place 0 gives ranking 1, and the unranked place -1 gives 0.
			return place + 1;
		}
	}
}

public class ContestPrizePool
{
    public int place;       // [0, ...N]
    public long prize;      // Prize money

    public int ranking      // [1, 2, 3, ...]
    {
        get
        {
            return place + 1;
        }
    }
}

public class ContestRule
{
    public int vipLevelFrom;
    public int vipLevelTo;
}

public class ContestRoomDetails
{
	/// <summary>
	/// The long id starts at the int sentinel -1, which IsContestOngoing compares against.
	/// </summary>
	public long contestId = ContestConsts.CONTEST_TIME_ID_NULL;
    public string title;
    public List<string> slotIds;
    public int playerLimit;
    public int playerCount;

    public int order = 0;
	public int myPlace = ContestConsts.RANKING_NOT_RANKED;
	
    public long prizePool;
    public long opened;
    public long closed;

    public List<ContestPrizePool> prizes;
    public List<ContestRanking> players;
    public ContestRule rule;

    public long myPrize;
	
	public bool IsContestOngoing()
    {
        return contestId != ContestConsts.CONTEST_TIME_ID_NULL;
    }

    // 조회하고자 하는 방에 참여하고 있는지 판별
    public bool IsContestJoined()
    {
        // Any non-negative place counts as joined, because myPlace keeps its -1 default until a
        // place is set.
        return myPlace >= 0;
    }

    public int myRanking            // [1, 2, ...]
    {
        get
        {
            // Place 0 reads as ranking 1; a room not joined reads as 0.
            return myPlace + 1;
        }
    }
}

public class ContestHistoryStatistics
{
    public int totalTopWin;
    public int totalWin;
    public long totalPrize;
}

public class ContestHistory
{
    public List<ContestRoomDetails> myHistory;

    private ContestHistoryStatistics _statistics;
    public ContestHistoryStatistics statistics
    {
        get
        {
            // An empty statistics object is created on first read, even after null was assigned,
            // so callers always get zero totals instead of null.
            if(_statistics == null)
                _statistics = new ContestHistoryStatistics();
                
            return _statistics;
        }
        set
        {
            _statistics = value;
        }
    }

	public bool IsEmpty()
	{
		// A null list and an empty list both count as empty.
		return myHistory == null || myHistory.Count == 0;
	}
}

public class ContestTopRank
{
    public long contestId = ContestConsts.CONTEST_TIME_ID_NULL;
    public List<ContestRanking> topPlayers;
    public ContestRanking myPlaceData;
}
