// Stand-in for Facebook.Unity.FB (Facebook SDK for Unity), a sign-in service, plain and local.
// Init succeeds. Nobody is signed in until a LogInWith*Permissions call, which signs in the one
// stand-in user (StandInUser) who grants every permission asked. Graph calls answer from that
// user: "me" gives its id/name/email fields, "me/permissions" its granted permissions, any other
// edge of "me" empty data ({"data":[]}); another object id answers a Graph error. App requests and
// feed shares answer cancelled, unless a test's own call (StandInUser.SendNextRequestTo) picked the
// recipients of the next app request; Canvas.Pay answers cancelled (unpaid). Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; internal set; }

        /// <summary>Signed in while there is a current token that has not expired.</summary>
        public static bool IsLoggedIn
        {
            get
            {
                return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime.ToUniversalTime() > DateTime.UtcNow;
            }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result = Graph(query, method);
            if (callback != null)
                callback(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, RequestAnswer());
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, RequestAnswer());
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, RequestAnswer());
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Answer(callback, Cancelled());
        }

        /// <summary>The app link that opened the game: empty unless a test set StandInUser.AppLinkUrl.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback, new Result("{}") { Url = StandInUser.AppLinkUrl ?? string.Empty });
        }

        public static class Mobile
        {
            /// <summary>Answers with the current token as it is (an error when nobody is signed in).</summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                AccessToken current = AccessToken.CurrentAccessToken;
                Result result = current != null
                    ? new Result(LoginJson(current)) { AccessToken = current }
                    : Error("No current access token to refresh.", 190);
                Answer(callback, result);
            }
        }

        public static class Canvas
        {
            /// <summary>Unpaid: the payment dialog answers cancelled.</summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Answer(callback, Cancelled());
            }
        }

        static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
        {
            if (callback != null)
                callback((T)(IResult)result);
        }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (permissions != null)
            {
                foreach (string p in permissions)
                    StandInUser.Granted.Add(p);
            }
            var token = new AccessToken(StandInUser.Token, StandInUser.Id, DateTime.UtcNow.AddDays(60), StandInUser.Granted, DateTime.UtcNow);
            AccessToken.CurrentAccessToken = token;
            Answer(callback, new Result(LoginJson(token)) { AccessToken = token });
        }

        static string LoginJson(AccessToken token)
        {
            var dict = new Dictionary<string, object>();
            dict["access_token"] = token.TokenString;
            dict["user_id"] = token.UserId;
            dict["expiration_timestamp"] = new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds();
            dict["granted_permissions"] = new List<string>(token.Permissions);
            return JsonSerializer.Serialize(dict);
        }

        /// <summary>Cancelled, or sent to the recipients a test's own call picked for this request.</summary>
        static Result RequestAnswer()
        {
            string[] to = StandInUser.NextRequestTo;
            StandInUser.NextRequestTo = null;
            if (to == null)
                return Cancelled();
            return new Result(JsonSerializer.Serialize(new Dictionary<string, object> { { "request", "1" }, { "to", new List<string>(to) } }));
        }

        static Result Cancelled()
        {
            return new Result("{\"cancelled\":true}", null, true);
        }

        static Result Error(string message, int code)
        {
            var error = new Dictionary<string, object>();
            error["message"] = message;
            error["type"] = "OAuthException";
            error["code"] = code;
            return new Result(JsonSerializer.Serialize(new Dictionary<string, object> { { "error", error } }), message);
        }

        /// <summary>The Graph API of the stand-in: only the stand-in user exists.</summary>
        static Result Graph(string query, HttpMethod method)
        {
            string path = query ?? string.Empty;
            var args = new Dictionary<string, string>();
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string pair in path.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        args[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
                path = path.Substring(0, q);
            }
            string[] segments = path.Trim('/').Split('/');
            string node = segments[0];
            string edge = segments.Length > 1 ? segments[1] : null;

            if (node != "me" && node != StandInUser.Id)
                return Error(string.Format("Unsupported {0} request. Object with ID '{1}' does not exist.", method.ToString().ToLowerInvariant(), node), 100);
            if (!IsLoggedIn && !args.ContainsKey("access_token"))
                return Error("An active access token must be used to query information about the current user.", 2500);

            var answer = new Dictionary<string, object>();
            if (method != HttpMethod.GET)
            {
                answer["success"] = true;
            }
            else if (edge == null)
            {
                string fields;
                if (!args.TryGetValue("fields", out fields))
                    fields = "id,name";
                foreach (string field in fields.Split(','))
                {
                    if (field == "id")
                        answer["id"] = StandInUser.Id;
                    else if (field == "name")
                        answer["name"] = StandInUser.Name;
                    else if (field == "email" && StandInUser.Granted.Contains("email"))
                        answer["email"] = StandInUser.Email;
                }
            }
            else if (edge == "permissions")
            {
                var data = new List<object>();
                foreach (string p in StandInUser.Granted)
                    data.Add(new Dictionary<string, object> { { "permission", p }, { "status", "granted" } });
                answer["data"] = data;
            }
            else
            {
                answer["data"] = new List<object>();
            }
            return new Result(JsonSerializer.Serialize(answer));
        }
    }

    /// <summary>
    /// Not Facebook API: the one local user of the sign-in stand-in, and a reset for tests.
    /// </summary>
    public static class StandInUser
    {
        public const string Id = "100000000000001";
        public const string Name = "Stand-in User";
        public const string Email = "standin.user@example.invalid";
        public const string Token = "standin-facebook-access-token";

        /// <summary>Permissions the user has granted so far (every one asked is granted).</summary>
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        /// <summary>Test hook: the app link GetAppLink answers (none by default).</summary>
        public static string AppLinkUrl;

        internal static string[] NextRequestTo;

        /// <summary>A test's call: the next app request is sent to these ids instead of cancelled.</summary>
        public static void SendNextRequestTo(params string[] ids)
        {
            NextRequestTo = ids;
        }

        /// <summary>Uninitialized, signed out, nothing granted, no request answer picked.</summary>
        public static void Reset()
        {
            NextRequestTo = null;
            FB.IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            Granted.Clear();
            AppLinkUrl = null;
        }
    }
}
