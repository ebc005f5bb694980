/// <summary>
/// Sentinel values meaning no contest and no place.
/// </summary>
public class ContestConsts
{
    public const int CONTEST_TIME_ID_NULL = -1;
	public const int RANKING_NOT_RANKED = -1;
}
