// Stand-in for Unity's engine: WWW (real HTTP through Engine.MapUrl), WWWForm, Caching and AssetBundle.
// The request runs on a background task; its result becomes visible to the game only when the frame loop
// publishes it at the start of a frame (Engine.Step waits for requests in flight, up to RequestWaitSeconds).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        /// application/x-www-form-urlencoded body.
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        internal Task m_Task;
        internal bool m_GaveUpWaiting;

        // Written by the background task, published by the frame loop.
        volatile bool m_Finished;
        string m_ResultError;
        byte[] m_ResultBytes;

        bool m_IsDone;
        string m_Error;
        byte[] m_Bytes;
        Texture2D m_Texture;
        AssetBundle m_AssetBundle;
        readonly bool m_WantsBundle;
        readonly int m_BundleVersion;

        public WWW(string url) : this(url, null, null, false, 0) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, false, 0) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, false, 0) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, bool wantsBundle, int version)
        {
            m_Url = url;
            m_WantsBundle = wantsBundle;
            m_BundleVersion = version;
            if (wantsBundle && Caching.Has(url, version))
            {
                m_ResultBytes = new byte[0];
                m_Finished = true;
                m_Task = Task.CompletedTask;
            }
            else m_Task = Task.Run(() => Fetch(Engine.MapUrl(url), postData, headers));
            Web.Track(this);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, null, null, true, version);
        /// <summary>
        /// The crc argument is ignored in this stub, unlike Unity, which checks the downloaded
        /// bundle against it.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url, null, null, true, version);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s ?? "");

        public string url => m_Url;
        public bool isDone => m_IsDone;
        /// <summary>
        /// Progress is 0 until the result is published and then 1, unlike Unity, which reports
        /// partial progress while the download runs.
        /// </summary>
        public float progress => m_IsDone ? 1f : 0f;
        public string error => m_Error;
        public byte[] bytes => m_IsDone ? m_Bytes ?? new byte[0] : new byte[0];
        public int size => bytes.Length;
        public string text => m_IsDone && m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : "";

        /// A blank texture (the image is not decoded).
        public Texture2D texture
        {
            get
            {
                if (!m_IsDone) return null;
                if (m_Texture == null) m_Texture = new Texture2D();
                return m_Texture;
            }
        }

        /// An empty bundle for a bundle download that succeeded, else null.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_IsDone || m_Error != null) return null;
                if (m_AssetBundle == null) m_AssetBundle = new AssetBundle(m_Url);
                return m_AssetBundle;
            }
        }

        public override bool keepWaiting => !m_IsDone;

        /// <summary>
        /// Empty in this stub, unlike Unity, whose Dispose aborts a request still running and frees
        /// its data.
        /// </summary>
        public void Dispose() { }

        async Task Fetch(string target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
                string contentType = null;
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                }
                using HttpResponseMessage resp = await Web.Client.SendAsync(req).ConfigureAwait(false);
                m_ResultBytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                int code = (int)resp.StatusCode;
                if (code < 200 || code > 299) m_ResultError = code + " " + (resp.ReasonPhrase ?? resp.StatusCode.ToString());
            }
            catch (Exception ex)
            {
                m_ResultError = ex is TaskCanceledException ? "Request timeout" : (ex.InnerException?.Message ?? ex.Message);
            }
            m_Finished = true;
        }

        internal bool Finished => m_Finished;

        /// Runs on the frame loop.
        internal void Publish()
        {
            m_Bytes = m_ResultBytes;
            m_Error = m_ResultError;
            if (m_WantsBundle && m_Error == null) Caching.Add(m_Url, m_BundleVersion);
            m_IsDone = true;
        }
    }

    public static class Caching
    {
        static readonly HashSet<string> s_Cached = new HashSet<string>();

        public static bool ready => true;

        public static bool IsVersionCached(string url, int version) => Has(url, version);

        /// <summary>
        /// Only reports whether the entry is cached, unlike Unity, which also updates the entry's
        /// last-used time.
        /// </summary>
        public static bool MarkAsUsed(string url, int version) => Has(url, version);

        public static bool CleanCache()
        {
            // Only the in-memory set of url and version pairs is emptied; no cached files are
            // removed.
            lock (s_Cached) s_Cached.Clear();
            return true;
        }

        internal static bool Has(string url, int version) { lock (s_Cached) return s_Cached.Contains(version + "|" + url); }
        internal static void Add(string url, int version) { lock (s_Cached) s_Cached.Add(version + "|" + url); }
    }

    /// A downloaded bundle; its contents are not available, so it holds no assets.
    public sealed class AssetBundle : Object
    {
        readonly string m_Url;

        internal AssetBundle(string url)
        {
            m_Url = url;
            name = url;
        }

        public bool Contains(string name) => false;

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            Engine.RaiseResourceMissing("assetbundle:" + m_Url + "/" + name);
            return null;
        }

        /// <summary>
        /// The argument is ignored in this stub, unlike Unity, which with true also destroys assets
        /// loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => m_Destroyed = true;
    }
}

namespace UnityEngine.StandIn
{
    internal static class Web
    {
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseCookies = false,
            AllowAutoRedirect = true,
        })
        { Timeout = TimeSpan.FromSeconds(30) };

        static readonly List<WWW> s_InFlight = new List<WWW>();

        internal static void Track(WWW www)
        {
            lock (s_InFlight) s_InFlight.Add(www);
        }

        /// Waits (bounded) for requests still in flight, then publishes every finished one.
        internal static void CompletePending()
        {
            WWW[] pending;
            lock (s_InFlight) pending = s_InFlight.ToArray();
            if (pending.Length == 0) return;
            DateTime deadline = DateTime.UtcNow.AddSeconds(Engine.RequestWaitSeconds);
            foreach (WWW w in pending)
            {
                if (w.Finished || w.m_GaveUpWaiting) continue;
                TimeSpan left = deadline - DateTime.UtcNow;
                if (left < TimeSpan.Zero || !w.m_Task.Wait(left) && !w.Finished) w.m_GaveUpWaiting = true;
            }
            foreach (WWW w in pending)
            {
                if (!w.Finished) continue;
                w.Publish();
                lock (s_InFlight) s_InFlight.Remove(w);
            }
        }

        internal static void Clear()
        {
            lock (s_InFlight) s_InFlight.Clear();
            Caching.CleanCache();
        }
    }
}
