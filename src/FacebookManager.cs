/*
 * Wraps the Facebook SDK for the game as a singleton: initialization, read and publish permission
 * prompts, login that can rebuild a session from a token that AccountManager keeps, Graph API
 * reads of profile, friends and names, score posting, feed sharing, app requests for invites and
 * gifts, and app links. Most public calls are asynchronous and report through BaseDelegate,
 * FriendListDelegate or string callbacks once the SDK answers. Calls that need permissions go
 * first through the Using*Permission helpers, which answer at once or open a login prompt. Names
 * fetched from the Graph API are cached in userNamePool.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;

public class FacebookManager : SingletonPattern.Singleton<FacebookManager>
{
    /// <summary>
    /// Holds only the latest callback passed to Init while the SDK initializes; a second Init
    /// before InitCallback runs replaces it, and it is not cleared after use.
    /// </summary>
    private System.Action initCallback;

    public bool IsLoggedIn
    {
        get
        {
            return FB.IsLoggedIn;
        }
    }

    /// <summary>
    /// TokenString and AppUserId both read the SDK's current access token and return the empty
    /// string when there is none, so callers compare against string.Empty rather than null.
    /// </summary>
    public string TokenString
    {
        get
        {
            return AccessToken.CurrentAccessToken != null ?
                AccessToken.CurrentAccessToken.TokenString : string.Empty;
        }
    }

    public string AppUserId
    {
        get
        {
            return AccessToken.CurrentAccessToken != null ?
                AccessToken.CurrentAccessToken.UserId : string.Empty;
        }
    }

    /// <summary>
    /// Replaces the current token with one that carries the new token string and expiry but keeps
    /// the user id, permissions and last-refresh time of the old one; a current token must exist,
    /// since its fields are read without a null check.
    /// </summary>
    public void RefreshAccessToken(string token, DateTime expires)
    {
        AccessToken at = AccessToken.CurrentAccessToken;
        AccessToken at_ref = new AccessToken(token, at.UserId, expires, at.Permissions, at.LastRefresh);
        AccessToken.CurrentAccessToken = at_ref;
    }

    /// <summary>
    /// When the SDK is not initialized yet, the callback is deferred to InitCallback; otherwise it
    /// runs synchronously before ActivateApp, so callers get it in both cases but at different
    /// times.
    /// </summary>
    public void Init(System.Action callback = null)
    {
        if (FB.IsInitialized == false)
        {
            initCallback = callback;
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            if (callback != null)
                callback();

            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Called by the SDK once FB.Init finishes; the stored callback and ActivateApp run only if
    /// initialization succeeded, so on failure the Init caller never gets its callback.
    /// </summary>
    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            if (initCallback != null)
                initCallback();

            FB.ActivateApp();
        }
        else
        {
        }
    }

    /// <summary>
    /// Registered with FB.Init as the hide handler: it freezes game time with timeScale 0 while the
    /// SDK covers the game and sets it to 1 when the game is shown again, so any other time scale
    /// in effect before is not restored.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
            Time.timeScale = 0;
        else
            Time.timeScale = 1;
    }
    #region Initialize/Permission

    /// <summary>
    /// True only when logged in and the current token's permission list contains "email" as an
    /// exact, case-sensitive match; public_profile is not checked.
    /// </summary>
    public bool HasBasePermission()
    {
        if (FB.IsLoggedIn == true)
        {
            foreach (string str in AccessToken.CurrentAccessToken.Permissions)
            {
                if (str.Equals("email"))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Answers true synchronously when email is already granted; otherwise opens a read-permission
    /// login for public_profile and email. Success means the login returned with no error and was
    /// not cancelled; the granted list is not inspected again.
    /// </summary>
    public void UsingBasePermission(BaseDelegate callback = null)
    {
        if (HasBasePermission())
        {
            if (callback != null)
                callback(true);
        }
        else
        {
            FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email" }, result =>
            {
                if (((result.Error != null) || result.Cancelled))
                {
                    if (callback != null)
                        callback(false);
                }
                else
                {
                    if (callback != null)
                        callback(true);
                }
            });
        }
    }

    /// <summary>
    /// Same check as HasBasePermission, looking for "user_friends".
    /// </summary>
    public bool HasFriendsPermission()
    {
        if (FB.IsLoggedIn == true)
        {
            foreach (string str in AccessToken.CurrentAccessToken.Permissions)
            {
                if (str.Equals("user_friends"))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Requests only user_friends when it is missing; result handling matches UsingBasePermission.
    /// </summary>
    public void UsingFriendsPermission(BaseDelegate callback = null)
    {
        if (HasFriendsPermission())
        {
            if (callback != null)
                callback(true);
        }
        else
        {
            FB.LogInWithReadPermissions(new List<string>() { "user_friends" }, result =>
            {
                if (((result.Error != null) || result.Cancelled))
                {
                    if (callback != null)
                        callback(false);
                }
                else
                {
                    if (callback != null)
                        callback(true);
                }
            });
        }
    }

    /// <summary>
    /// Same check, looking for "publish_actions".
    /// </summary>
    public bool HasPublishPermission()
    {
        if (FB.IsLoggedIn == true)
        {
            foreach (string str in AccessToken.CurrentAccessToken.Permissions)
            {
                if (str.Equals("publish_actions"))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the read helpers, this goes through the publish-permission login, because
    /// publish_actions is a publish permission.
    /// </summary>
    public void UsingPublishPermission(BaseDelegate callback = null)
    {
        if (HasPublishPermission())
        {
            if (callback != null)
                callback(true);
        }
        else
        {
            FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, result =>
            {
                if (((result.Error != null) || result.Cancelled))
                {
                    if (callback != null)
                        callback(false);
                }
                else
                {
                    if (callback != null)
                        callback(true);
                }
            });
        }
    }

    public bool HasFriendshipPermission()
    {
        return HasFriendsPermission();
    }

    /// <summary>
    /// Forwards only success: when the friends request fails or is cancelled the callback is never
    /// invoked, so callers cannot wait on it to learn of failure.
    /// </summary>
    public void UseFriendshipPermission(BaseDelegate callback = null)
    {
        UsingFriendsPermission((fp_success) =>
        {
            if (fp_success)
            {
                if (callback != null)
                    callback(true);
            }
        });
    }

    /// <summary>
    /// Requests read permissions, then publish permissions if any are given, and reports through
    /// one callback. An error logs out any existing session and reports false; a cancel reports
    /// false but leaves the session intact.
    /// </summary>
    public void UsePermissions(List<string> readPermissions, List<string> publishPermissions, BaseDelegate callback = null)
    {
        FB.LogInWithReadPermissions(readPermissions, result_read =>
        {
            if (result_read.Error != null)
            {
                if (FB.IsLoggedIn)
                    FB.LogOut();

                if (callback != null)
                    callback(false);
            }
            else if (result_read.Cancelled)
            {
                if (callback != null)
                    callback(false);
            }
            else
            {
                if (publishPermissions != null && publishPermissions.Count > 0)
                {
                    // The publish step's outcome is not examined: the callback gets true whether
                    // publish permissions were granted, declined or cancelled, since the read step
                    // already succeeded.
                    FB.LogInWithPublishPermissions(publishPermissions, result_publish =>
                    {
                        if (callback != null)
                            callback(true);
                    });
                }
                else
                {
                    if (callback != null)
                        callback(true);
                }
            }
        });
    }

    #endregion

    #region Login/Logoff


    /// <summary>
    /// Clears the login data kept by AccountManager before ending the SDK session, so that Login's
    /// stored-token branch will not reuse it.
    /// </summary>
    public void Logout()
    {
        AccountManager.Instance.ResetLoginInfo();
        FB.LogOut();
    }

    /// <summary>
    /// Chooses how to restore a session before asking for permissions; every branch ends in
    /// LoginWithPermission, which prompts only if the SDK still reports no login.
    /// </summary>
    public void Login (BaseDelegate callback = null)
    {
        // An SDK session exists on a mobile device but AccountManager holds no token: fetch a
        // fresh token from the SDK and make it current.
        if (FB.IsLoggedIn == true && Application.isMobilePlatform == true && AccountManager.Instance.AccessToken == string.Empty)
        {
            FB.Mobile.RefreshCurrentAccessToken(result =>
            {
                AccessToken.CurrentAccessToken = result.AccessToken;
                LoginWithPermission(callback);
            });
        }
        else if(AccountManager.Instance.AccessToken != string.Empty)
        {
            // AccountManager holds a token: ask the Graph API which permissions it carries, so
            // that an SDK token can be rebuilt from it.
            FB.API("/me/permissions?access_token=" + AccountManager.Instance.AccessToken, HttpMethod.GET, permResult =>
             {

                 // A failed query means the held token cannot be used, so the login info is
                 // cleared and a normal login follows.
                 if (!string.IsNullOrEmpty(permResult.Error))
                 {
                     AccountManager.Instance.ResetLoginInfo();
                     LoginWithPermission(callback);
                     return;
                 }

                 List<string> grantedPermissions = new List<string>();
                 List<string> declinedPermissions = new List<string>();
                 // Each data entry is a dictionary with permission and status; entries whose
                 // status is granted go into the rebuilt token, and any other status is collected
                 // as declined. Example: email granted and user_friends declined gives a token
                 // holding only email.
                 var data = permResult.ResultDictionary["data"] as List<object>;
                 foreach (Dictionary<string, object> dic in data)
                 {
                     if (dic["status"] as string == "granted")
                     {
                         grantedPermissions.Add(dic["permission"] as string);
                     }
                     else
                     {
                         declinedPermissions.Add(dic["permission"] as string);
                     }
                 }
                 // The expiry is set to 60 days after the current UTC time and the last refresh to
                 // now; neither value comes from the permissions response.
                 AccessToken at = new AccessToken(AccountManager.Instance.AccessToken, AccountManager.Instance.AppUserId, System.DateTime.UtcNow.AddDays(60), grantedPermissions, System.DateTime.UtcNow);
                 AccessToken.CurrentAccessToken = at;
                 LoginWithPermission(callback);
             });
        }
        else
        {
            LoginWithPermission(callback);
        }
    }

    /// <summary>
    /// Requests public_profile, email and user_friends in one read login when no session exists,
    /// passing an empty publish list so UsePermissions skips the publish step; an existing session
    /// is reported as success with no prompt.
    /// </summary>
    void LoginWithPermission(BaseDelegate callback = null)
    {
        List<string> readPermission = new List<string>();
        List<string> publishPermission = new List<string>();
        if (FB.IsLoggedIn == false)
        {
            readPermission.Add("public_profile");
            readPermission.Add("email");
            readPermission.Add("user_friends");
            UsePermissions(readPermission, publishPermission, callback);
        }
        else
        {
            if (callback != null)
                callback(true);
        }
    }

    #endregion

    #region GraphAPI

    /// <summary>
    /// Ensures email access, then reads id, name and email of the current user. The name goes to
    /// AccountManager's user info and to the name cache; email is stored only when the response
    /// includes it.
    /// </summary>
    public void GetUserProfile(BaseDelegate callback = null)
    {
        UsingBasePermission((success) =>
        {
            if (success)
            {
                FB.API("/me?fields=id,name,email", HttpMethod.GET, result =>
                {
                    if ((result.Error != null) || result.Cancelled)
                    {
                  
                        if (callback != null)
                            callback(false);
                    }
                    else
                    {
                        string name = result.ResultDictionary["name"].ToString();
                        AccountManager.Instance.userInfo.name = name;
                        
                        object outValue = null;
                        if (result.ResultDictionary.TryGetValue("email", out outValue))
                        {
                            AccountManager.Instance.email = outValue.ToString();
                        }

                        // The cache key is AppUserId, the current token's user id, so later
                        // GetProfileName calls for the player are answered without a request.
                        if (userNamePool.ContainsKey(AppUserId))
                            userNamePool[AppUserId] = name;
                        else
                            userNamePool.Add(AppUserId, name);

                        if (callback != null)
                            callback(true);
                    }
                });
            }
            else
            {
                if (callback != null)
                    callback(false);
            }
        });
    }

    /// <summary>
    /// Returns null for a null or empty id instead of a URL; otherwise builds a picture URL asking
    /// for a 130 by 130 image.
    /// </summary>
    public string GetProfilePictureUrl(string userId)
    {
        if (string.IsNullOrEmpty(userId) == true)
            return null;

        return "https://graph.facebook.com/" + userId + "/picture?type=normal" + "&width=130&height=130";
    }

    /// <summary>
    /// Cache of user id to display name shared by GetUserProfile and GetProfileName; entries are
    /// added or overwritten but never removed.
    /// </summary>
    private Dictionary<string, string> userNamePool = new Dictionary<string, string>();

    /// <summary>
    /// Returns a cached name synchronously; otherwise fetches the name from the Graph API, caches
    /// it and passes it on. On error the callback gets null and nothing is cached, so the next call
    /// for that id queries again.
    /// </summary>
    public void GetProfileName(string userId, Action<string> callback)
    {
        string name;
        if (userNamePool.TryGetValue(userId, out name))
        {
            if (callback != null)
                callback(name);
            return;
        }

        FB.API(string.Format("/{0}?fields=name", userId), HttpMethod.GET, result =>
        {
            if ((result.Error != null) || result.Cancelled)
            {
                if (callback != null)
                    callback(null);
            }
            else
            {
                name = result.ResultDictionary["name"].ToString();
                if (userNamePool.ContainsKey(userId))
                    userNamePool[userId] = name;
                else
                    userNamePool.Add(userId, name);

                if (callback != null)
                    callback(name);
            }
        });
    }

    /// <summary>
    /// Coroutine that must be run with StartCoroutine; it downloads the default-size picture for
    /// userId and hands the resulting texture to the callback once the download completes.
    /// </summary>
    public IEnumerator GetProfilePicture(string userId, LoadPictureDelegate callback)
    {
        WWW www = new WWW("https://graph.facebook.com/" + userId + "/picture");
        yield return www;
        if (callback != null)
            callback(www.texture);
    }

    public void GetInvitableFriends(int count, FriendListDelegate callback)
    {
        UsingFriendsPermission((success) =>
        {
            if (success)
            {
                // Asks for id, name and a 130 by 130 picture of each invitable friend, with a page
                // limit of 5000 entries.
                string api_url = "/me/invitable_friends?fields=id,name,picture.width(130).height(130)";
                api_url += "&limit=5000";

                FB.API(api_url, HttpMethod.GET, result =>
                {

                    if (callback != null)
                    {
                        // The raw JSON is parsed with MiniJSON; the callback gets null on an SDK
                        // error, JSON that is not an object, or a missing data key, and otherwise
                        // the data value, which may be an empty list, or null if data is not an
                        // array.
                        var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                        if (result.Error != null || dict == null || !dict.ContainsKey("data"))
                        {
                            callback(null);
                            return;
                        }
                        var data = dict["data"] as List<object>;
                        if (data != null && data.Count > 0)
                        {
                            var paging = dict["paging"] as Dictionary<string, object>;
                            var cursors = paging["cursors"] as Dictionary<string, object>;
                        }
                        else
                        {
                        }

                        callback(data);
                    }
                });
            }
            else
            {
                callback(null);
            }
        });
    }

    /// <summary>
    /// Lists friends after ensuring user_friends; parsing and failure handling match
    /// GetInvitableFriends, but no fields or limit are passed in the query.
    /// </summary>
    public void GetFriends(FriendListDelegate callback)
    {
        UsingFriendsPermission((success) =>
        {
            if (success)
            {
                FB.API("/me/friends", HttpMethod.GET, result =>
                {
                    var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                    if (result.Error != null || dict == null || !dict.ContainsKey("data"))
                    {
                        callback(null);
                        return;
                    }
                    var data = dict["data"] as List<object>;
                    callback(data);
                });
            }
            else
            {
                callback(null);
            }
        });
    }

    #endregion

    #region SetScore

    /// <summary>
    /// Posts the score as its decimal string to the current user's scores once publish permission
    /// is available; if permission is not obtained, nothing is sent and nothing is reported.
    /// </summary>
    public void SetScore(int score)
    {
        UsingPublishPermission((success) =>
        {
            if (success)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("score", score.ToString());

                FB.API("/me/scores", HttpMethod.POST, SetScoreCallback, dic);
            }
        });
    }

    /// <summary>
    /// Receives the POST result and takes no action, so SetScore callers learn no outcome.
    /// </summary>
    void SetScoreCallback(IGraphResult result)
    {
    }

    #endregion

    #region ShareWithFriends

    /// <summary>
    /// Opens a feed share dialog with the given title, message and thumbnail; thumb must be an
    /// absolute URI, because the Uri constructor throws on malformed input before the dialog opens.
    /// </summary>
    public void ShareWithFriends(string title, string msg, string thumb)
    {
        Uri url = new Uri("https://fb.me/YOUR_APP_LINK_ID");
        FB.FeedShare(string.Empty, url, title, "Slots Station Live", msg, new Uri(thumb), string.Empty, ShareWithFriendsCallback);
    }

    void ShareWithFriendsCallback(IShareResult result)
    {
    }

    #endregion

    /// <summary>
    /// Callback shapes used across this class: a success flag, a list whose items depend on the
    /// call (Graph data dictionaries or recipient ids), and a downloaded texture.
    /// </summary>
    public delegate void BaseDelegate(bool success);
    public delegate void FriendListDelegate(List<object> list);
    public delegate void LoadPictureDelegate(Texture texture);

    #region MessengerAppRequest

    /// <summary>
    /// Opens a request dialog limited to people who do not use the app, with at most 50 recipients.
    /// The callback runs only when there is no error and the result contains to; otherwise it is
    /// not called.
    /// </summary>
    public void InviteFriends(FriendListDelegate callback = null)
    {
        var title = DisplayTextUtil.FindDisplayText("invite_msg");

        FB.AppRequest(title, null, new string[] { "app_non_users" }, null, 50, string.Empty, "Invite your friends", (result) =>
        {
            if (result.Error == null)
            {
                object invites = null;
                if (result.ResultDictionary.TryGetValue("to", out invites))
                {
                    if (callback != null)
                    {
                        List<object> list = null;
                        // The to value can arrive as one comma-separated string or as a list, so
                        // both become a list. Example: "11,22" becomes ["11", "22"]; a space after
                        // a comma stays in the id here.
                        if (invites.GetType().Equals(typeof(string)))
                        {
                            string invitesStr = invites as string;
                            list = new List<object>(invitesStr.Split(new char[] { ',' }));
                        }
                        else
                        {
                            list = invites as List<object>;
                        }

                        callback(list);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Sends the same invite message to the given receivers with no recipient filter, title or
    /// limit; result handling matches InviteFriends.
    /// </summary>
    public void InviteFriendsToRequest(string[] receivers = null, FriendListDelegate callback = null)
    {
        var title = DisplayTextUtil.FindDisplayText("invite_msg");
        
        FB.AppRequest(title, receivers, null, null, null, string.Empty, string.Empty, (result) =>
        {
            if (result.Error == null)
            {
                object invites = null;
                if (result.ResultDictionary.TryGetValue("to", out invites))
                {
                    if (callback != null)
                    {
                        List<object> list = null;
                        if (invites.GetType().Equals(typeof(string)))
                        {
                            string invitesStr = invites as string;
                            list = new List<object>(invitesStr.Split(new char[] { ',' }));
                        }
                        else
                        {
                            list = invites as List<object>;
                        }

                        callback(list);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Opens a gift request dialog for the given object with a send action, limited to app users,
    /// leaving out excludeIds, with at most 25 recipients; the callback gets the recipients only on
    /// success with a to value.
    /// </summary>
    public void SendItemRequest(string object_id, string[] excludeIds = null, FriendListDelegate callback = null)
    {
        FB.AppRequest(
            DisplayTextUtil.FindDisplayText("send_gift_msg"),
            OGActionType.SEND,
            object_id,
            new string[] { "app_users" },
            excludeIds,
            25,
            string.Empty,
            "Send Gift",
            result =>
            {
                if (result.Error == null)
                {
                    object gifts = null;
                    if (result.ResultDictionary.TryGetValue("to", out gifts))
                    {
                        if (callback != null)
                        {
                            List<object> list = null;
                            if (gifts is List<object>)
                            {
                                list = gifts as List<object>;
                            }
                            else
                            {
                                string resultStr = gifts.ToString();
                                // A to value that is not a list is split on commas and spaces with
                                // empty pieces dropped. Example: "11, 22" gives ["11", "22"].
                                list = new List<object>(resultStr.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                            }
                            callback(list);
                        }
                    }
                }
            }
        );
    }

    /// <summary>
    /// Sends the gift request straight to the given receivers; unlike the other request methods,
    /// every outcome reaches the callback, with null for an error or a missing to value.
    /// </summary>
    public void SendItemToRequest(string object_id, string[] receivers = null, FriendListDelegate callback = null)
    {
        FB.AppRequest(
            DisplayTextUtil.FindDisplayText("send_gift_msg"),
            OGActionType.SEND,
            object_id,
            receivers,
            string.Empty,
            "Send Gift",
            result =>
            {
                if (result.Error == null)
                {
                    object gifts = null;
                    if (result.ResultDictionary.TryGetValue("to", out gifts))
                    {
                        if (callback != null)
                        {
                            List<object> list = null;
                            if (gifts is List<object>)
                            {
                                list = gifts as List<object>;
                            }
                            else
                            {
                                string resultStr = gifts.ToString();
                                list = new List<object>(resultStr.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                            }
                            callback(list);
                        }
                    }
                    else
                    {
                        if (callback != null)
                            callback(null);
                    }
                }
                else
                {
                    if (callback != null)
                        callback(null);
                }
            }
        );
    }

    /// <summary>
    /// Fetches the user's pending app requests and issues a DELETE for each id found, without
    /// waiting for or checking the delete results.
    /// </summary>
    public void DeleteRequests()
    {
        FB.API("/me/apprequests", HttpMethod.GET, result =>
        {
            if (result.Error == null)
            {
                var results = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                var requestList = results["data"] as List<object>;

                foreach (var data in requestList)
                {
                    var requestObj = data as Dictionary<string, object>;
                    object outValue = null;

                    if (requestObj.TryGetValue("id", out outValue))
                    {
                        string conId = outValue.ToString();
                        FB.API(conId, HttpMethod.DELETE, null);
                    }
                }
            }
        });
    }

    #endregion

    #region Get URL String method for Auto_Login

    /// <summary>
    /// Hands the app link URL from the SDK to the callback; callback must not be null, since it is
    /// invoked without a check.
    /// </summary>
    public void GetURLString(Action<string> callback)
    {
        FB.GetAppLink(result => {
            callback(result.Url);
        });
    }


    #endregion
}
