/*
 * Data shapes for a free-game choice response: a result holding reward entries with value, type,
 * free game id and reel type, plus next-game information.
 */
using System.Collections.Generic;
using LitJson;

public class MonSterPicnic_FreeGameChoice
{
    public FreeGameChoice_Result result { get; set; }
    public SpinResult_NextGame nextGame { get; set; }
}

public class FreeGameChoice_Result
{
    public List<FreeGameChoice_Reward> reward { get; set; }
}

public class FreeGameChoice_Reward
{
    public int value { get; set; }

    public string type { get; set; }

    public string freeGameId { get; set; }

    public string reelType { get; set; }
}
