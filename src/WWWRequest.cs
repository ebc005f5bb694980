/*
 * Holds one queued request: target, payload, callback, retry counters and whether param is a
 * dictionary or JSON string.
 */
using System.Collections.Generic;

public class WWWRequest
{
    public enum DATA_TYPE
    {
        Dictionary,
        JsonString,
    }

    public int id;
    public string url;
    public object param;
    public WWWManager.DelegateFunction callback;

    public int retryCountMax = 0;
    public int retryCount = 0;

    public DATA_TYPE dataType = DATA_TYPE.Dictionary;
}
