/*
 * Funnels the game's HTTP calls and a Socket.IO notice channel through one singleton. RequestPost
 * gives each call an id, stores it in msgMap and hands it to a child WWWHelper. The helper reports
 * back by id to Helper_OnHttpRequest or Helper_OnHttpsRequest, which look up the stored request,
 * retry or report failures, route session and server-lock codes to dialogs, and run the caller's
 * callback before dropping the entry. URL constants are built once from the default base and
 * rewritten at send time by ResolveUrl after RedirectGameServer. NoticeSocketInit opens the socket
 * and forwards pushed notices to PopupManager.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using UnityEngine;

public class WWWManager : SingletonPattern.Singleton<WWWManager>
{
    /// <summary>
    /// Receives the parsed JSON body of a successful reply; for WWW replies it runs only when the
    /// code is neither a session code nor the server-lock code.
    /// </summary>
    public delegate void DelegateFunction( JsonData data );
    /// <summary>
    /// Default number of automatic retries: with 2, a failing request gets up to three attempts
    /// before the network-error dialog appears.
    /// </summary>
    private const int RetryCountMax = 2;

    /// <summary>
    /// Pending requests keyed by request id; an entry lives from RequestPost until its reply is
    /// handled, the user closes the error dialog, or a failure arrives with a zero retry maximum.
    /// </summary>
    private Dictionary<int, WWWRequest> msgMap = new Dictionary<int, WWWRequest>();

    private SocketManager Manager;
    private BestHTTP.WebSocket.WebSocket webSocket;

    /// <summary>
    /// Upper bound for request ids, which cycle through 1 to 9999.
    /// </summary>
    private int ID_REQ_MAX = 9999;
    int requestId = 1;

    /// <summary>
    /// Static initializers run in textual order, so URL_BASE_DEFAULT and every URL_ constant
    /// capture this starting value; later changes reach requests only through ResolveUrl.
    /// </summary>
    static string URL_BASE = "https://game.example";
    static readonly string URL_BASE_DEFAULT = URL_BASE;

    public static readonly string URL_VERSION = URL_BASE + "/version";
    public static readonly string URL_JOIN = URL_BASE + "/user/join";
    public static readonly string URL_LOGIN_NCG = URL_BASE + "/user/login";
    public static readonly string URL_LOGIN_FB = URL_BASE + "/user/login/facebook";
    public static readonly string URL_LOGIN_GUEST = URL_BASE + "/user/login/guest";
    public static readonly string URL_LOGOUT = URL_BASE + "/user/logout";
    public static readonly string URL_USER_DATA = URL_BASE + "/user/data";
    public static readonly string URL_USER_PROFILE = URL_BASE + "/user/saveProfile";
    public static readonly string URL_LEVEL_TABLE = URL_BASE + "/level/table";
    public static readonly string URL_DAILY_BONUS_SPIN = URL_BASE + "/user/dailyBonus/spinBonus";
    public static readonly string URL_DAILY_BONUS_COIN = URL_BASE + "/user/dailyBonus/coinBonus";
    public static readonly string URL_DAILY_BONUS_TABLE = URL_BASE + "/dailyBonus/table";
    public static readonly string URL_TIME_BONUS = URL_BASE + "/user/timeBonus";
    public static readonly string URL_TIME_BONUS_TABLE = URL_BASE + "/timeBonus/table";

    public static readonly string URL_CONTACT_US = URL_BASE + "/user/contactUs";

    public static readonly string URL_MACH_LIST = URL_BASE + "/game/slotMachine/list";
    public static readonly string URL_MACH_SELECT = URL_BASE + "/game/slotMachine/select";
    public static readonly string URL_MACH_INFO = URL_BASE + "/game/slotMachine";
    public static readonly string URL_REEL_SPIN = URL_BASE + "/game/spin";
    public static readonly string URL_REEL_FREESPIN = URL_BASE + "/game/freeGame";
    public static readonly string URL_FREEGAME_CHOICE = URL_BASE + "/game/freeGameChoice/select";
    public static readonly string URL_BONUS_GAME_INFO = URL_BASE + "/game/slotMachine/bonusGame";
    public static readonly string URL_BONUS_GAME = URL_BASE + "/game/bonusGame";
    public static readonly string URL_JACKPOT_LIST = URL_BASE + "/game/jackpot/prizeList";
    public static readonly string URL_JACKPOT = URL_BASE + "/game/jackpot";
    public static readonly string URL_JACKPOT_GAME = URL_BASE + "/game/jackpotGame";

    public static readonly string URL_CONTEST_LIST = URL_BASE + "/contest/getOngoings";
    public static readonly string URL_CONTEST_HISTORY = URL_BASE + "/contest/getMyHistory";
    public static readonly string URL_RANKING = URL_BASE + "/contest/getCurrentState";
    public static readonly string URL_RANKING_TOP = URL_BASE + "/contest/getTopPlayersExt";
    public static readonly string URL_LOBBY_OUT = URL_BASE + "/contest/takeBreak";

    public static readonly string URL_MAIL_LIST = URL_BASE + "/mail/list";
    public static readonly string URL_MAIL_COUNT = URL_BASE + "/mail/getCount";
    public static readonly string URL_MAIL_SEND = URL_BASE + "/mail/send";
    public static readonly string URL_MAIL_DELETE = URL_BASE + "/mail/delete";
    public static readonly string URL_MAIL_RECV_ATTACHMENT = URL_BASE + "/mail/recvAttachment";

    public static readonly string URL_FRIEND_LIST = URL_BASE + "/friend/list";
    public static readonly string URL_FRIEND_INVITE = URL_BASE + "/friend/invite";
    public static readonly string URL_FRIEND_ACCEPT = URL_BASE + "/friend/accept";
    public static readonly string URL_FRIEND_DENY = URL_BASE + "/friend/deny";
    public static readonly string URL_FRIEND_JOIN = URL_BASE + "/friend/join";
    public static readonly string URL_FRIEND_DELETE = URL_BASE + "/friend/delete";
    public static readonly string URL_FRIEND_GIFT = URL_BASE + "/friend/sendGift";

    public static readonly string URL_PRODUCT_TABLE_MOBILE = URL_BASE + "/shop/mobileProductTable";
    public static readonly string URL_PRODUCT_TABLE = URL_BASE + "/shop/productTable";
    public static readonly string URL_PRODUCT_ORDER = URL_BASE + "/shop/purchaseOrder";
    public static readonly string URL_PRODUCT_PAYMENT = URL_BASE + "/shop/purchasePayment";
    public static readonly string URL_PRODUCT_TRANSFER = URL_BASE + "/shop/purchaseTransfer";
    public static readonly string URL_INQUIRY_PAYMENT = URL_BASE + "/shop/inquiryPayments";
    public static readonly string URL_OFFER_LIST = URL_BASE + "/shop/getSpecialOffer";

    public static readonly string URL_FREE_SHOP_CHECK = URL_BASE + "/shop/freeShopBonus/check";
    public static readonly string URL_FREE_SHOP_COLLECT = URL_BASE + "/shop/freeShopBonus/recvAttachment";

    public static readonly string URL_VIP_TABLE = URL_BASE + "/vip/table";
    public static readonly string URL_VAULT_TABLE = URL_BASE + "/vault/table";
    public static readonly string URL_VAULT_UNLOCK = URL_BASE + "/vault/unlock";
    public static readonly string URL_VAULT_RESETCOOL = URL_BASE + "/vault/resetCoolTime";
    public static readonly string URL_VAULT_UPGRADE = URL_BASE + "/vault/upgrade";

    public static readonly string URL_MISSION_DETAIL = URL_BASE + "/mission/getDetails";
    public static readonly string URL_LOTTERY_DETAIL = URL_BASE + "/lottery/getDetails";
    public static readonly string URL_LOTTERY_PRIZE = URL_BASE + "/lottery/getCurrentPrizePool";


    public static readonly string URL_ARCHIEVEMENT = URL_BASE + "/achievement/list";
    public static readonly string URL_ARCHIEVEMENT_RECV = URL_BASE + "/achievement/recvReward";

    public static readonly string URL_EMBLEMLIST = URL_BASE + "/emblem/list";
    public static readonly string URL_EMBLEM_SELECT = URL_BASE + "/emblem/select";
    public static readonly string URL_PORTRAITLIST = URL_BASE + "/portrait/list";

    public static readonly string URL_EVENT_CHECK = URL_BASE + "/event/check";
    public static readonly string URL_EVENT_CHECK_LINK = URL_BASE + "/event/linkCheck";
    public static readonly string URL_EVENT_BANNERS = URL_BASE + "/event/getBanners";

    public static readonly string URL_LEADER_BOARD_LIST = URL_BASE + "/leaderBoard/list";

    public static readonly string URL_COIN_REFILL = URL_BASE + "/_nims_dev/coin";

    /// <summary>
    /// Read only when NoticeSocketInit builds the SocketManager, so RedirectSocketServer affects
    /// the next init, not an already open socket.
    /// </summary>
    public static string SocketUrl = "https://chat.example/socket.io/";

    /// <summary>
    /// Created in Init; its OnHttpRequest and OnHttpsRequest events report replies by request id.
    /// </summary>
    WWWHelper helper;
    static SocketIOCallback sm;
    static SocketIOCallback sn;
    static SocketIOCallback so;
    static SocketIOCallback sq;

    static System.Action ss;
    static System.Action st;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Builds the helper on a new child object and subscribes both reply handlers; Awake runs this,
    /// so the helper exists before any RequestPost.
    /// </summary>
    public void Init()
    {
        GameObject obj = new GameObject();
        helper = obj.AddComponent<WWWHelper>();
        helper.OnHttpRequest += Helper_OnHttpRequest;
        helper.OnHttpsRequest += Helper_OnHttpsRequest;

        obj.name = "WWW Helper";
        obj.transform.SetParent(gameObject.transform);
    }

    /// <summary>
    /// Any earlier manager is closed first; AutoConnect is off so every handler is registered
    /// before Open starts the connection.
    /// </summary>
    public void NoticeSocketInit()
    {
        NoticeSocketClose();

        BestHTTP.SocketIO.SocketOptions socketOpSt = new BestHTTP.SocketIO.SocketOptions();
        socketOpSt.AutoConnect = false;

        Manager = new BestHTTP.SocketIO.SocketManager(new System.Uri(SocketUrl), socketOpSt);

        // On each connect the user is announced to the server through create_c2s.
        Manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Connect, (socket, packet, args) =>
        {
            SocketIo_CreateUser();
        });

        Manager.Socket.On("service_notice_s2c", (socket, packet, args) =>
        {
            // args[0] is expected to be a string-keyed dictionary; the text shown is the message
            // field of its nested data object, and only when a code key is present.
            Dictionary<string, object> data = args[0] as Dictionary<string, object>;

            if (data.ContainsKey("code"))
            {
                int code = int.Parse(data["code"].ToString());

                Dictionary<string, object> result = data["data"] as Dictionary<string, object>;
                PopupManager.ReceivedServiceNotice(result["message"].ToString());
            }
        });

        Manager.Socket.On("win_notice_s2c", (socket, packet, args) =>
        {
            // Win notices are dropped when no PopupManager instance exists.
            var _iManager = PopupManager.Instance;

            if (_iManager != null)
            {
                Dictionary<string, object> data = args[0] as Dictionary<string, object>;

                if (data.ContainsKey("code"))
                {
                    int code = int.Parse(data["code"].ToString());
                    JackpotNotice.NoticeData winData = JackpotNotice.NoticeData.Parse(data["data"] as Dictionary<string, object>);
                    _iManager.ReceivedWinNotice(winData);
                }
            }
        });

        Manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Disconnect, (socket, packet, args) =>
        {

        });

        Manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Error, (socket, packet, args) =>
        {

        });

        Manager.Open();
    }

    /// <summary>
    /// Closes and forgets the manager only when one exists and is not already closed.
    /// </summary>
    public void NoticeSocketClose()
    {
        if (Manager != null && Manager.State != SocketManager.States.Closed)
        {
            Manager.Close();
            Manager = null;
        }
    }

    /// <summary>
    /// Sends the account's userId and uid, a fixed player type and the Unity platform name.
    /// </summary>
    public void SocketIo_CreateUser()
    {
        var parameter = new Dictionary<string, string>();
        parameter["userId"] = SingletonPattern.Singleton<AccountManager>.Instance.userId;
        parameter["uid"] = SingletonPattern.Singleton<AccountManager>.Instance.uid;
        parameter["userType"] = "player";
        parameter["platform"] = Application.platform.ToString();

        SocketIo_Send(parameter);
    }

    // send socket
    public void SocketIo_Send(Dictionary<string, string> data)
    {
        // The dictionary goes out as a JSON string under the create_c2s event; Manager must
        // already be set by NoticeSocketInit.
        string json = JsonMapper.ToJson(data);
        Manager.Socket.Emit("create_c2s", json);
    }

    /// <summary>
    /// Handles replies to WWWHelper.Post; replies whose id is no longer in msgMap are ignored.
    /// </summary>
    void Helper_OnHttpRequest(int id, WWW www)
    {
        if( msgMap.ContainsKey(id) )
        {
            WWWRequest request = msgMap[id];
            if( www.error != null )
            {
                // Trace with the default maximum of 2: the first failure retries with count 1, the
                // second with count 2, and the third reaches the dialog; with a maximum of 0 the
                // failure is dropped silently.
                if( request.retryCount < request.retryCountMax )
                {
                    StartCoroutine( Retry( request ) );
                }
                else if( request.retryCountMax > 0 )
                {
                    PopupManager.Instance.HideLoadingPopUp();

                    PopupManager.Instance.PopupMessageDialog(
                        "Network error! Would you like to try again?",
                        "Retry", () => {
                            // Retry from the dialog resets the counter, giving another full round
                            // of automatic retries under the same id.
                            request.retryCount = 0;
                            SendRequest( request );
                        },
                        "Close", () => {
                            // Close discards the request without calling its callback.
                            msgMap.Remove( id );
                        }
                    );
                }
                else
                {
                    msgMap.Remove( id );
                }
            }
            else
            {
                if( request.callback != null )
                {
                    // The body is parsed only when a callback exists; requests without one are
                    // removed unread.
                    JsonData data = JsonMapper.ToObject( www.text );
                    int code = (int)data["code"];

                    // Session and server-lock codes replace the callback, so callers never see
                    // these codes.
                    if( code == WWWResult.SESSION_INVALID || code == WWWResult.SESSION_TIMEOUT )
                    {
                        InvalidSessionError();
                    }
                    else
                    {
                        if( code == WWWResult.SERVER_LOCK )
                        {
                            ServerLockedError( (string)data["code_msg"] );
                        }
                        else
                        {
                            request.callback(data);
                        }
                    }
                }

                // Removed after the callback returns, on every successful reply.
                msgMap.Remove(id);
            }
        }
    }
    #region Web API Server Url Control
	/// <summary>
	/// 받아온 서버IP/PORT를 반영하는 함수
	/// </summary>
    public void RedirectGameServer(string url)
    {
        // The URL_ fields keep the earlier base; SendRequest maps them onto the current URL_BASE.
        URL_BASE = url;
    }

    /// <summary>
    /// Rebases URLs that start with the default base onto the redirected base: URL_LOGIN_NCG keeps
    /// its /user/login suffix behind the new base. Null, other URLs, or an unchanged base pass
    /// through as they are.
    /// </summary>
    private static string ResolveUrl(string url)
    {
        if (url != null && URL_BASE != URL_BASE_DEFAULT && url.StartsWith(URL_BASE_DEFAULT, System.StringComparison.Ordinal))
        {
            return URL_BASE + url.Substring(URL_BASE_DEFAULT.Length);
        }
        return url;
    }

    public void RedirectSocketServer(string url)
    {
        SocketUrl = url;
    }
    #endregion
    #region POST
    /// <summary>
    /// Form overload: the parameters stay a string dictionary and are posted as form fields.
    /// </summary>
    public void RequestPost( string url, Dictionary<string, string> param, DelegateFunction callback = null, int retryCount = RetryCountMax )
    {
        WWWRequest request = new WWWRequest();
        request.id = requestId;
        request.url = url;
        request.param = param;
        request.callback = callback;
        request.retryCountMax = retryCount;
        request.dataType = WWWRequest.DATA_TYPE.Dictionary;

        msgMap[requestId] = request;
        // Advances the id with wrap-around: 5 becomes 6 and 9999 becomes 1. A still-pending
        // request under a reused id is overwritten.
        requestId = requestId % ID_REQ_MAX + 1;

        SendRequest( request );
    }
    /// <summary>
    /// JSON overload: adds gameSeq, equal to this request's id, to the caller's dictionary, then
    /// serializes it once so retries resend the same string; Dictionary.Add throws if gameSeq is
    /// already present, as when the same dictionary is posted twice.
    /// </summary>
    public void RequestPost( string url, Dictionary<string, object> param, DelegateFunction callback = null, int retryCount = RetryCountMax )
    {
        param.Add("gameSeq", requestId);

        WWWRequest request = new WWWRequest();
        request.id = requestId;
        request.url = url;
        request.param = JsonMapper.ToJson(param);
        request.callback = callback;
        request.retryCountMax = retryCount;
        request.dataType = WWWRequest.DATA_TYPE.JsonString;

        msgMap[requestId] = request;
        requestId = requestId % ID_REQ_MAX + 1;

        SendRequest( request );
    }
    /// <summary>
    /// Chooses Post or PostJson from dataType, casting param back to the form it was stored in, and
    /// resolves the URL on every send so retries follow a redirect.
    /// </summary>
    void SendRequest( WWWRequest request )
    {
        if( request.dataType == WWWRequest.DATA_TYPE.Dictionary )
        {
            helper.Post( request.id, ResolveUrl( request.url ), request.param as IDictionary<string, string> );
        }
        else
        {
            helper.PostJson( request.id, ResolveUrl( request.url ), request.param as string );
        }
    }
    #endregion

    /// <summary>
    /// Handles the helper's string replies: the entry is removed before the callback, with no
    /// retry, error dialog or session-code check.
    /// </summary>
    void Helper_OnHttpsRequest(int id, string response)
    {
        if(msgMap.ContainsKey(id))
        {
            WWWRequest request = msgMap[id];
            msgMap.Remove( id );

            if( request.callback != null )
            {
                request.callback( JsonMapper.ToObject( response ) );
            }
        }
    }

    /// <summary>
    /// Clears account state, then shows a dialog whose only button loads the Login scene.
    /// </summary>
    private void InvalidSessionError()
    {
        SingletonPattern.Singleton<AccountManager>.Instance.Clear();
        PopupManager.Instance.HideLoadingPopUp();
         
        PopupManager.Instance.PopupMessageDialog(
            "Oops! You got disconnected!\nPress OK to reconnect.",
            "OK", () => {
                SingletonPattern.Singleton<SceneLoader>.Instance.LoadScene( "Login" );
            },
            null, null
        );
    }

    /// <summary>
    /// Shows the server's code_msg text; OK quits the application.
    /// </summary>
    private void ServerLockedError( string msg )
    {
        PopupManager.Instance.HideLoadingPopUp();

        PopupManager.Instance.PopupMessageDialog(
            msg,
            "OK", () => {
                Application.Quit();
            },
            null, null
        );
    }

    /// <summary>
    /// Waits half a second, counts the attempt, and resends under the same id.
    /// </summary>
    private IEnumerator Retry( WWWRequest request )
    {
        yield return new WaitForSeconds( 0.5f );

        request.retryCount++;
        SendRequest( request );
    }

    /// <summary>
    /// On quit, drops the socket and, if a session exists, posts a logout without a callback before
    /// clearing account data; a null session parameter skips both.
    /// </summary>
    private void OnApplicationQuit()
    {
        NoticeSocketClose();
        
        if ( AccountManager.CurrentInstance != null && AccountManager.CurrentInstance.hasSession )
        {
            var param = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
            if ( param == null )
            {
                return;
            }
            
            RequestPost( URL_LOGOUT, param );
            SingletonPattern.Singleton<AccountManager>.Instance.Clear();
        }
    }
}
