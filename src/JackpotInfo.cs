/*
 * Holds a jackpot result (type, coin, data) plus per-type progressive values, which are read
 * either raw or as a multiplier on the total bet.
 */
using System.Collections.Generic;

public class JackpotInfo
{
	public Dictionary<string, double> progressiveJackpotData	{ private get; set; }
	public string type;
	public long coin;
    public List<string> data;
    public bool progressiveJackpotDataIsMultiplier;

    public JackpotInfo()
    {
        init();
    }

    private void init()
    {
    }

    public void reset()
    {
        type = null;
        coin = 0;
        if (data != null)
            data.Clear();
    }

	/// <summary>
	/// Example: a stored 2.5 with totalBet 1000 gives 2500; the cast truncates, and an unknown type
	/// or missing table gives 0.
	/// </summary>
	public long ProgressiveJackpotData(string type, long totalBet)
	{
		double multiplier;
		if (progressiveJackpotData != null && progressiveJackpotData.TryGetValue(type, out multiplier))
			 return (long)(multiplier * totalBet);
		else
			return 0;
	}

	public double ProgressiveJackpotStack(string type)
	{
		double value;
		if (progressiveJackpotData != null && progressiveJackpotData.TryGetValue(type, out value))
			return value;

		return 0;
	}
}
