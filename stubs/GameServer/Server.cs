// Stand-in for the game's server (not a rebuild): a plain HTTP server on 127.0.0.1 at a free port,
// started in-process by the player and by tests. It answers every WWWManager.URL_* endpoint a job
// calls with replies {code, code_msg, data} shaped as each caller reads them, from in-memory state
// per session seeded from the data files in stubs/GameServer/data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;

namespace StandIn.GameServer
{
    public partial class Server
    {
        public const int SUCCESS = 0, FAIL = 1, INVALID_INPUT = 2, NEW_VERSION = 4, SERVER_LOCK = 5,
            SESSION_INVALID = 10, INVALID_GAME_DATA = 12, LOGIN_FAIL = 200, NOT_FOUND_ACCOUNT = 201,
            MULTIPLE_ACCOUNT = 204, PLAY_FREE_GAME = 502, PLAY_BONUS_GAME = 503, NOT_ENOUGH_COINS = 504,
            INVALID_BETTING_LINE = 505;

        delegate JsonData Handler(Request req);

        /// <summary>Base address, e.g. "http://127.0.0.1:40123" (no trailing slash).</summary>
        public string Url { get; private set; }
        public string DataDir { get; private set; }

        /// <summary>Every request path the server answered, in order (for tests).</summary>
        public readonly List<string> RequestLog = new List<string>();

        readonly object gate = new object();
        readonly Random random;
        HttpListener listener;
        readonly Dictionary<string, Handler> routes = new Dictionary<string, Handler>();
        readonly Dictionary<string, Queue<JsonData>> queued = new Dictionary<string, Queue<JsonData>>();
        readonly Dictionary<string, int> failures = new Dictionary<string, int>();
        bool acceptPayments;

        Server(string dataDir, int seed)
        {
            DataDir = dataDir ?? FindDataDir();
            random = seed == 0 ? new Random() : new Random(seed);
            LoadData();
            Routes();
        }

        /// <summary>Starts a server on a free port; dataDir defaults to the data folder next to the assembly.</summary>
        public static Server Start(string dataDir = null, int seed = 0)
        {
            Server server = new Server(dataDir, seed);
            server.Listen();
            return server;
        }

        public void Stop()
        {
            HttpListener l = listener;
            listener = null;
            if (l != null)
            {
                try { l.Stop(); l.Close(); } catch (Exception) { }
            }
        }

        #region test hooks
        /// <summary>The next answer to this endpoint (path like "/game/spin") is this reply.
        /// A full reply has "code"; anything else is the data of a success reply.</summary>
        public void QueueReply(string path, string json) { QueueReply(path, JsonMapper.ToObject(json)); }
        public void QueueReply(string path, JsonData reply)
        {
            lock (gate)
            {
                if (!queued.ContainsKey(path)) queued[path] = new Queue<JsonData>();
                queued[path].Enqueue(reply.Keys.Contains("code") ? reply : Reply(SUCCESS, reply));
            }
        }

        /// <summary>The next spin (base or free) uses these fields over what the server would draw:
        /// a given detail.window is evaluated on the machine's rules, and the given keys replace
        /// the computed ones. The state (coins, free games, bonus, jackpot) follows the result.</summary>
        public void QueueSpinReply(string json) { QueueSpinReply(JsonMapper.ToObject(json)); }
        public void QueueSpinReply(JsonData data) { Enqueue("spin", data); }
        /// <summary>The next bonus game (URL_BONUS_GAME) answer uses these fields.</summary>
        public void QueueBonusReply(string json) { QueueBonusReply(JsonMapper.ToObject(json)); }
        public void QueueBonusReply(JsonData data) { Enqueue("bonus", data); }
        /// <summary>The next jackpot game (URL_JACKPOT_GAME) answer uses these fields.</summary>
        public void QueueJackpotReply(string json) { QueueJackpotReply(JsonMapper.ToObject(json)); }
        public void QueueJackpotReply(JsonData data) { Enqueue("jackpot", data); }

        /// <summary>The next `count` requests to this path fail at the transport (HTTP 500).</summary>
        public void FailNext(string path, int count = 1) { lock (gate) failures[path] = count; }

        /// <summary>Only a test's own call makes purchasePayment/purchaseTransfer pay.</summary>
        public void AcceptPayments(bool accept) { lock (gate) acceptPayments = accept; }

        /// <summary>Pushes a notice to the connected sockets, as the notice server would.</summary>
        void PushNotice(string eventName, params object[] args)
        {
            BestHTTP.SocketIO.NoticeHub.Push(eventName, args);
        }
        #endregion

        #region http
        void Listen()
        {
            for (int attempt = 0; ; attempt++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                HttpListener l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException)
                {
                    if (attempt > 20) throw;
                    continue;
                }
                listener = l;
                Url = "http://127.0.0.1:" + port;
                break;
            }
            HttpListener current = listener;
            Task.Run(() => Loop(current));
        }

        async Task Loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            int status = 200;
            byte[] body;
            string contentType = "application/json; charset=utf-8";
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                string text;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();

                JsonData reply = null;
                lock (gate)
                {
                    RequestLog.Add(path);
                    int fail;
                    if (failures.TryGetValue(path, out fail) && fail > 0)
                    {
                        failures[path] = fail - 1;
                        status = 500;
                    }
                    else if (ctx.Request.HttpMethod == "POST" && routes.ContainsKey(path))
                    {
                        Queue<JsonData> q;
                        if (queued.TryGetValue(path, out q) && q.Count > 0)
                            reply = q.Dequeue();
                        else
                            reply = routes[path](new Request(this, ParseParams(ctx.Request.ContentType, text)));
                    }
                }

                if (status != 200)
                    body = Encoding.UTF8.GetBytes("server error");
                else if (reply != null)
                    body = Encoding.UTF8.GetBytes(reply.ToJson());
                else if (ctx.Request.HttpMethod == "GET")
                {
                    // Files the client downloads (asset bundles, textures, banners): plain bytes.
                    contentType = "application/octet-stream";
                    // In this stub, every GET path that has no queued reply gets status 200 and
                    // this fixed text, whether or not such a file exists, where the game's server
                    // sends the file's own bytes. A client that loads or checks the download gets
                    // no real asset.
                    body = Encoding.UTF8.GetBytes("stand-in file " + path);
                }
                else
                {
                    status = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.ToString());
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = contentType;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception) { }
        }

        static JsonData ParseParams(string contentType, string text)
        {
            if (!string.IsNullOrEmpty(text) && text.TrimStart().StartsWith("{"))
                return JsonMapper.ToObject(text);

            JsonData p = Obj();
            if (!string.IsNullOrEmpty(text))
            {
                foreach (string pair in text.Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                    string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                    p[key] = value;
                }
            }
            return p;
        }
        #endregion

        #region request and json helpers
        class Request
        {
            readonly Server server;
            public readonly JsonData p;
            public Request(Server server, JsonData p) { this.server = server; this.p = p; }

            public bool Has(string key) { return p.IsObject && p.Keys.Contains(key) && p[key] != null; }
            public string Str(string key, string def = null)
            {
                if (!Has(key)) return def;
                JsonData v = p[key];
                return v.IsString ? (string)v : v.ToJson();
            }
            public long Long(string key, long def = 0)
            {
                string s = Str(key);
                long v;
                return s != null && long.TryParse(s, out v) ? v : def;
            }
            public int Int(string key, int def = 0) { return (int)Long(key, def); }
            public bool Bool(string key)
            {
                string s = Str(key);
                return s != null && (s == "true" || s == "True" || s == "1");
            }
            /// <summary>A parameter the client encrypted with the session's AES key.</summary>
            public string Decrypted(string key, Session s)
            {
                string v = Str(key);
                if (string.IsNullOrEmpty(v) || s == null) return v;
                try { return server.Decrypt(v, s.Token); } catch (Exception) { return null; }
            }
        }

        internal static JsonData Obj(params object[] kv)
        {
            JsonData o = new JsonData();
            o.SetJsonType(JsonType.Object);
            for (int i = 0; i + 1 < kv.Length; i += 2)
                o[(string)kv[i]] = J(kv[i + 1]);
            return o;
        }

        internal static JsonData Arr(System.Collections.IEnumerable items = null)
        {
            JsonData a = new JsonData();
            a.SetJsonType(JsonType.Array);
            if (items != null)
                foreach (object item in items) a.Add(J(item));
            return a;
        }

        internal static JsonData J(object v)
        {
            if (v == null) return null;
            if (v is JsonData) return (JsonData)v;
            if (v is string) return new JsonData((string)v);
            if (v is int) return new JsonData((int)v);
            if (v is long) return new JsonData((long)v);
            if (v is double) return new JsonData((double)v);
            if (v is float) return new JsonData((double)(float)v);
            if (v is bool) return new JsonData((bool)v);
            if (v is System.Collections.IEnumerable) return Arr((System.Collections.IEnumerable)v);
            return new JsonData(v.ToString());
        }

        /// <summary>A deep copy through text, so data tables are never shared with replies.</summary>
        internal static JsonData Copy(JsonData d) { return d == null ? null : JsonMapper.ToObject(d.ToJson()); }

        /// <summary>Objects merge key by key; any other value replaces.</summary>
        internal static void Merge(JsonData target, JsonData overlay)
        {
            foreach (string key in overlay.Keys)
            {
                JsonData v = overlay[key];
                if (v != null && v.IsObject && target.Keys.Contains(key) && target[key] != null && target[key].IsObject)
                    Merge(target[key], v);
                else
                    target[key] = v != null && (v.IsObject || v.IsArray) ? Copy(v) : v;
            }
        }

        internal static bool HasKey(JsonData d, string key) { return d != null && d.IsObject && d.Keys.Contains(key) && d[key] != null; }
        internal static long AsLong(JsonData d) { return d == null ? 0 : d.IsInt ? (int)d : d.IsLong ? (long)d : d.IsDouble ? (long)(double)d : d.IsString ? long.Parse((string)d) : 0; }
        internal static double AsDouble(JsonData d) { return d == null ? 0 : d.IsDouble ? (double)d : AsLong(d); }

        static JsonData Reply(int code, JsonData data = null, string msg = null)
        {
            JsonData r = Obj("code", code, "code_msg", msg ?? CodeMessage(code));
            r["data"] = data ?? Obj();
            return r;
        }

        static JsonData Ok(JsonData data = null) { return Reply(SUCCESS, data); }

        static string CodeMessage(int code)
        {
            switch (code)
            {
                case SUCCESS: return "success";
                case FAIL: return "fail";
                case INVALID_INPUT: return "invalid input";
                case NEW_VERSION: return "new version";
                case SERVER_LOCK: return "server is under maintenance";
                case SESSION_INVALID: return "invalid session";
                case INVALID_GAME_DATA: return "invalid game data";
                case LOGIN_FAIL: return "login fail";
                case NOT_FOUND_ACCOUNT: return "not found account";
                case MULTIPLE_ACCOUNT: return "multiple account";
                case PLAY_FREE_GAME: return "play free game";
                case PLAY_BONUS_GAME: return "play bonus game";
                case NOT_ENOUGH_COINS: return "not enough coins";
                case INVALID_BETTING_LINE: return "invalid bettingLine";
                default: return "fail";
            }
        }

        void Enqueue(string kind, JsonData data)
        {
            lock (gate)
            {
                if (!queued.ContainsKey("#" + kind)) queued["#" + kind] = new Queue<JsonData>();
                queued["#" + kind].Enqueue(data);
            }
        }

        JsonData Dequeue(string kind)
        {
            Queue<JsonData> q;
            return queued.TryGetValue("#" + kind, out q) && q.Count > 0 ? q.Dequeue() : null;
        }

        long NowMs { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }
        long NowSec { get { return NowMs / 1000; } }

        string Encrypt(string text, string token)
        {
            CryptographySSL.AES aes = new CryptographySSL.AES();
            return aes.AESEncrypt256(text, aes.getKey(token), aes.getIV(token));
        }

        string Decrypt(string text, string token)
        {
            CryptographySSL.AES aes = new CryptographySSL.AES();
            return aes.AESDecrypt256(text, aes.getKey(token), aes.getIV(token));
        }

        static string FindDataDir()
        {
            string here = Path.Combine(AppContext.BaseDirectory, "data");
            if (File.Exists(Path.Combine(here, "machines.json"))) return here;
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "stubs", "GameServer", "data");
                if (File.Exists(Path.Combine(candidate, "machines.json"))) return candidate;
            }
            throw new DirectoryNotFoundException("stubs/GameServer/data not found");
        }
        #endregion
    }
}
