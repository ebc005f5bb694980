using System;

/// <summary>
/// Summary of one account, shown when a Facebook login finds a guest account too.
/// </summary>
public class AccountShortInfo
{
    public int level;
    public Int64 coin;
    public int vipLevel;
}
