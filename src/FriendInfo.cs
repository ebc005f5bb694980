/*
 * Extends UserInfo with friend-list data: relationship state, inviter, coin and win totals,
 * ranking and gift timing.
 */
using System;
using UnityEngine;

public class FriendInfo : UserInfo
{
    public enum STATE
    {
        NONE = 0,
        INVITE,
        FRIEND,
        LEAVE,
    };

    public FriendInfo()
    {
    }

    public FriendInfo(UserInfo src) : base(src)
    {
    }

    /// <summary>
    /// Copies state, inviter, ranking and both gift times, but not coins, topWin, contestFirstWin
    /// or remainTime, which keep their default of 0.
    /// </summary>
    public FriendInfo(FriendInfo src) : base(src)
    {
        state = src.state;
        inviteUserId = src.inviteUserId;

        ranking = src.ranking;

        GiftTime = src.GiftTime;
        NextGiftTime = src.NextGiftTime;
    }

    public int state = (int)STATE.NONE;
    public string inviteUserId;
    public long coins = 0;
    public long topWin = 0;
    public long contestFirstWin = 0;
    public int remainTime = 0;
    public int ranking;

    public long giftTime
    {
        // -1 means no gift time and maps to the default DateTime; any other value is read as a
        // Unix timestamp.
        set { this._giftTime = value != -1 ? DateTimeUtil.UnixTimeStampToDateTime(value) : new DateTime(); }
    }

    private DateTime _giftTime;
    public DateTime GiftTime
    {
        get { return _giftTime; }
        set { _giftTime = value; }
    }

    private DateTime _nextGiftTime;
    
    public System.DateTime NextGiftTime
    {
        get { return _nextGiftTime; }
        set { _nextGiftTime = value; }
    }
}
