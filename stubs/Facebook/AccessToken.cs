// Stand-in for Facebook.Unity.AccessToken (Facebook SDK for Unity): the signed-in user's token.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions != null ? new List<string>(permissions) : new List<string>();
            LastRefresh = lastRefresh;
        }

        /// <summary>The token of the signed-in user; null when nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public DateTime? LastRefresh { get; private set; }
    }
}
