/*
 * Result codes the client checks in server replies, plus a lookup from a code to a short English
 * description.
 */
using System.Collections.Generic;

public class WWWResult {
    public static readonly int SUCCESS = 0;
    public static readonly int NEW_VERSION = 4;
    public static readonly int SERVER_LOCK = 5;
    public static readonly int SESSION_INVALID = 10;
    public static readonly int SESSION_TIMEOUT = 11;
    public static readonly int MULTIPLE_ACCOUNT = 204;

    /// <summary>
    /// Codes 103 and 105 map to the same text.
    /// </summary>
    private static readonly Dictionary<int, string> _errorCode = new Dictionary<int, string>() {
        { 0, "success" },
        { 1, "fail" },
        { 2, "invalid input" },
        { 3, "couchbase error" },
        { 4, "new version" },
        { 10, "invalid session" },
        { 11, "session timeout" },
        { 12, "invalid game data" },
        { 100, "join fail" },
        { 101, "invalid user id length" },
        { 102, "deny user id character" },
        { 103, "already exists account" },
        { 104, "deny platform" },
        { 105, "already exists account" },
        { 200, "login fail" },
        { 201, "not found account" },
        { 202, "duplicated login" },
        { 210, "logout fail" },
        { 300, "facebook auth fail" },
        { 500, "invalid slot machine version" },
        { 501, "selected different type or version" },
        { 502, "play free game" },
        { 503, "play bonus game" },
        { 504, "not enough coins" },
        { 505, "invalid bettingLine" },
        { 9998, "internal error" },
        { 9999, "unknown error" }
    };

    /// <summary>
    /// Returns the description, or an empty string for unlisted codes; SERVER_LOCK (5) and
    /// MULTIPLE_ACCOUNT (204) have constants but no entry, so ErrorMessage(5) returns an empty
    /// string.
    /// </summary>
    public static string ErrorMessage( int code )
    {
        if( _errorCode.ContainsKey( code ) )
        {
            return _errorCode[ code ];
        }

        return string.Empty;
    }
}
