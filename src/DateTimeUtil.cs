/*
 * Static time helpers: a clock that follows server time by adding the local time elapsed since it
 * was last set. It also converts between DateTime, Unix milliseconds or seconds, and fixed date
 * and time strings.
 */
using System;
using UnityEngine;

public class DateTimeUtil
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
   
    private static DateTime serverTime;
    private static DateTime localTime;

    /// <summary>
    /// Set it with a server time; reading it returns that time plus the local UTC time elapsed
    /// since the set. E.g. set to 12:00:00 and read 30 s later, it gives 12:00:30. Before any set,
    /// both fields are DateTime.MinValue, so it yields the current UTC clock value.
    /// </summary>
    public static DateTime currentTime
    {
        get 

        {
            return serverTime.Add(DateTime.UtcNow - localTime);
        }
        set 
        {
            serverTime = value;
            localTime = DateTime.UtcNow;
        }
    }

    public static DateTime today { get { return currentTime.Date; } } 

    /// <summary>
    /// Input is milliseconds since the epoch; the result is UTC.
    /// </summary>
    public static DateTime UnixTimeStampToDateTime(long _unixTimeStamp)
    {
        DateTime dateTime = UnixEpoch; 
        dateTime = dateTime.AddMilliseconds(_unixTimeStamp);
        return dateTime;
    }

    public static DateTime UnixTimeSecondsToDateTime(long _unixTimeStamp)
    {
        DateTime dateTime = UnixEpoch;
        dateTime = dateTime.AddSeconds(_unixTimeStamp);
        return dateTime;
    }

    public static DateTime CurrentTimeAddSecondsToDateTime(long _unixTimeStamp)
    {
        DateTime dateTime = currentTime;
        dateTime = dateTime.AddSeconds(_unixTimeStamp);
        return dateTime;
    }

    public static long DateTimeToUnixTimeStamp(DateTime _dateTime)
    {
        return (long)(_dateTime - UnixEpoch).TotalMilliseconds;
    }

    public static long DateTimeToUnixTimeStampSecond(DateTime _dateTime)
    {
        return (long)(_dateTime - UnixEpoch).TotalSeconds;
    }

    public static TimeSpan MillisecondsToTimeSpan(long _milliseconds)
    {
        return TimeSpan.FromMilliseconds(_milliseconds);
    }

    public static DateTime DateStringToDateTime(string _dateString)
    {
        // ParseExact gives an Unspecified kind, which ToUniversalTime treats as local, so the
        // result shifts by the device's UTC offset.
        return DateTime.ParseExact(_dateString, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime();
    }

    public static DateTime TimeStringToDateTime(string _timeString)
    {
        // With only hours and minutes parsed, the date part is the current date, and the same
        // local-to-UTC shift applies.
        return DateTime.ParseExact(_timeString, "HH:mm", System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime();
    }
}
