// Stand-in for the Facebook SDK for Unity's result interfaces (Facebook.Unity.IResult and the
// per-call results), with the members the game reads, and the SDK's delegate and enum types.
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { SEND, ASKFOR, TURN }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IPayResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppLinkResult : IResult { string Url { get; } }

    /// <summary>
    /// One answer of the stand-in service: the raw JSON text, its parsed dictionary, and an error
    /// text or a cancelled flag.
    /// </summary>
    class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IShareResult, IPayResult, IAppRequestResult, IAppLinkResult
    {
        public Result(string rawResult, string error = null, bool cancelled = false)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = Json.Deserialize(rawResult) as Dictionary<string, object> ?? new Dictionary<string, object>();
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; set; }
        public string Url { get; set; }
    }
}
