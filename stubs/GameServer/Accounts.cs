// Stand-in for the game's server: accounts, sessions, login and the tables the login chain reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace StandIn.GameServer
{
    public partial class Server
    {
        public class Mail
        {
            public int id;
            public string type, title, message, sender, senderUid;
            public JsonData attachment, link;
            public long createTime;
            public bool recvAttachment;
        }

        public class Order
        {
            public string uuid;
            public int productId;
            public bool paid, transferred;
        }

        /// <summary>One account with everything the endpoints change.</summary>
        public class User
        {
            public string uid, userId, type, deviceId, facebookId, password, nickName = "", facebookName = "";
            public long coins, exp;
            public int level = 1, vipLevel, vipPoint, vipExtraPoint, vaultLevel = 1, emblem = 1, portrait = 1;
            public long vaultCoins, vaultCoolEnd;
            public HashSet<int> emblems = new HashSet<int>(), portraits = new HashSet<int>(), achievementsReceived = new HashSet<int>();
            public List<Mail> mails = new List<Mail>();
            public Dictionary<string, int> friends = new Dictionary<string, int>();   // userId -> FriendInfo.STATE
            public Dictionary<string, string> invitedBy = new Dictionary<string, string>();
            public Dictionary<string, long> giftSentMs = new Dictionary<string, long>();
            public long nextDailyBonusMs, nextTimeBonusMs, nextShopBonusMs;
            public int loginCount, timeBonusOrder;
            public long spins, wins, totalBet, totalWin, maxBet, topWin, freeGames, bonusGames, jackpots, jackpotCoins, gifts, lastTotalBet;
            public Dictionary<string, long> slotSpins = new Dictionary<string, long>();
            public Dictionary<string, int> missionProgress = new Dictionary<string, int>();
            public HashSet<string> missionsRewarded = new HashSet<string>();
            public int streakProgress;
            public List<long> lotteryTickets = new List<long>();
            public long contestPoints;
            public Dictionary<string, Order> orders = new Dictionary<string, Order>();
            public Game game = new Game();
        }

        /// <summary>The machine being played and the feature the last spin started.</summary>
        public class Game
        {
            public string type = "", version = "", freeReelType;
            public long lastBet;
            public int lastLines;
            public int freeLeft, freeMultiple = 1, choiceCount;
            public long freeBet, freeTotalWin;
            public int freeLines;
            public bool bonusPending, jackpotPending;
            public long bonusBet, bonusTotalBet, jackpotBet;
            public int jackpotLines;
            public Dictionary<string, int> choices = new Dictionary<string, int>();
        }

        public class Session
        {
            public string Token;
            public User User;
        }

        readonly Dictionary<string, User> usersByUid = new Dictionary<string, User>();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        int nextUid = 100001;
        long nextTicket = 1000001;

        JsonData version, machines, machineDefault, levels, userSeed, vip, vault, dailyBonus, timeBonus,
            products, achievements, emblems, portraits, banners, jackpots, bonusGames, missions, lottery, contests, players;
        readonly Dictionary<string, JsonData> machineDefs = new Dictionary<string, JsonData>();

        void LoadData()
        {
            version = Load("version.json");
            machines = Load("machines.json");
            machineDefault = Load("machine_default.json");
            levels = Load("levels.json");
            userSeed = Load("user.json");
            vip = Load("vip.json");
            vault = Load("vault.json");
            dailyBonus = Load("daily_bonus.json");
            timeBonus = Load("time_bonus.json");
            products = Load("products.json");
            achievements = Load("achievements.json");
            emblems = Load("emblems.json");
            portraits = Load("portraits.json");
            banners = Load("banners.json");
            jackpots = Load("jackpots.json");
            bonusGames = Load("bonus_games.json");
            missions = Load("missions.json");
            lottery = Load("lottery.json");
            contests = Load("contests.json");
            players = Load("players.json");

            // Other players, for friends, leaderboards and contests.
            foreach (JsonData p in players)
            {
                User u = new User();
                u.uid = (string)p["uid"];
                u.userId = (string)p["userId"];
                u.type = (string)p["type"];
                u.nickName = (string)p["nickName"];
                u.level = (int)p["level"];
                u.coins = AsLong(p["coins"]);
                u.topWin = AsLong(p["topWin"]);
                u.totalWin = AsLong(p["totalWin"]);
                u.exp = AsLong(p["exp"]);
                u.emblem = (int)p["myEmblem"];
                u.portrait = (int)p["myPortrait"];
                u.contestPoints = AsLong(p["points"]);
                usersByUid[u.uid] = u;
            }
        }

        JsonData Load(string name)
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(DataDir, name)));
        }

        /// <summary>A machine's definition: data/machines/&lt;type&gt;.json when present, else the shared one,
        /// with its type, title and bonus game filled from the machine list.</summary>
        JsonData MachineDefinition(string type)
        {
            JsonData def;
            if (machineDefs.TryGetValue(type, out def)) return def;

            string own = Path.Combine(DataDir, "machines", type + ".json");
            def = File.Exists(own) ? JsonMapper.ToObject(File.ReadAllText(own)) : Copy(machineDefault);
            JsonData entry = MachineEntry(type);
            if (entry != null)
            {
                if (string.IsNullOrEmpty((string)def["type"])) def["type"] = type;
                if (string.IsNullOrEmpty((string)def["title"])) def["title"] = (string)entry["title"];
                def["version"] = (string)entry["version"];
                if (HasKey(entry, "bonusGame") && (!HasKey(def, "BonusGame") || string.IsNullOrEmpty((string)def["BonusGame"])))
                    def["BonusGame"] = (string)entry["bonusGame"];
            }
            machineDefs[type] = def;
            return def;
        }

        JsonData MachineEntry(string type)
        {
            foreach (JsonData m in machines)
                if ((string)m["type"] == type) return m;
            return null;
        }

        #region test access
        /// <summary>The account behind a session token (null when unknown).</summary>
        public User UserByToken(string token)
        {
            lock (gate) { Session s; return token != null && sessions.TryGetValue(token, out s) ? s.User : null; }
        }

        public User UserByUserId(string userId)
        {
            lock (gate) { return FindUserId(userId); }
        }
        #endregion

        User FindUserId(string userId)
        {
            foreach (User u in usersByUid.Values)
                if (u.userId == userId) return u;
            return null;
        }

        User NewUser(string type)
        {
            User u = new User();
            u.uid = "uid" + (nextUid++);
            u.type = type;
            u.coins = AsLong(userSeed["coins"]);
            u.level = (int)userSeed["level"];
            u.exp = AsLong(userSeed["exp"]);
            u.vipLevel = (int)userSeed["vip"]["level"];
            u.vipPoint = (int)userSeed["vip"]["point"];
            u.vipExtraPoint = (int)userSeed["vip"]["extraPoint"];
            u.vaultLevel = (int)userSeed["vault"]["level"];
            u.vaultCoins = AsLong(userSeed["vault"]["coins"]);
            u.emblem = (int)userSeed["myEmblem"];
            u.portrait = (int)userSeed["myPortrait"];
            foreach (JsonData e in emblems["owned"]) u.emblems.Add((int)e);
            foreach (JsonData p in portraits["owned"]) u.portraits.Add((int)p);
            foreach (JsonData m in userSeed["welcomeMails"])
            {
                AddMail(u, (string)m["type"], (string)m["title"], (string)m["message"], HasKey(m, "sender") ? (string)m["sender"] : "", "", Copy(m["attachment"]));
                if (HasKey(m, "link")) u.mails.Last().link = Copy(m["link"]);
            }
            // Two of the other players are friends already, one has invited this account.
            List<User> others = usersByUid.Values.Where(x => x.userId != null && x.userId.StartsWith("npc")).ToList();
            for (int i = 0; i < others.Count && i < 3; i++)
            {
                int state = i < 2 ? 2 : 1;
                u.friends[others[i].userId] = state;
                if (state == 1) u.invitedBy[others[i].userId] = others[i].userId;
            }
            usersByUid[u.uid] = u;
            return u;
        }

        void AddMail(User to, string type, string title, string message, string sender, string senderUid, JsonData attachment)
        {
            Mail m = new Mail();
            m.id = to.mails.Count == 0 ? 1 : to.mails.Max(x => x.id) + 1;
            m.type = type; m.title = title; m.message = message; m.sender = sender; m.senderUid = senderUid;
            m.attachment = attachment ?? Arr();
            m.createTime = to.mails.Count == 0 ? NowMs : Math.Max(NowMs, to.mails.Max(x => x.createTime) + 1);   // each later mail is newer
            to.mails.Add(m);
        }

        Session NewSession(User u)
        {
            Session s = new Session();
            s.Token = Guid.NewGuid().ToString("N");
            s.User = u;
            sessions[s.Token] = s;
            u.loginCount++;
            return s;
        }

        Session SessionOf(Request req)
        {
            Session s;
            string token = req.Str("token");
            if (token == null || !sessions.TryGetValue(token, out s)) return null;
            if (req.Has("uid") && req.Str("uid") != s.User.uid) return null;
            return s;
        }

        /// <summary>Routes a session endpoint: an unknown token answers SESSION_INVALID.</summary>
        void OnSession(string path, Func<Request, Session, JsonData> handler)
        {
            routes[path] = req =>
            {
                Session s = SessionOf(req);
                return s == null ? Reply(SESSION_INVALID) : handler(req, s);
            };
        }

        JsonData LoginReply(Session s)
        {
            return Obj("uid", s.User.uid, "token", s.Token, "resourceStorage", Url + "/", "userId", s.User.userId);
        }

        #region login and account endpoints
        void AccountRoutes()
        {
            routes["/version"] = req =>
            {
                JsonData d = Copy(version);
                d["resourceStorage"] = Url + "/";
                return Ok(d);
            };

            routes["/user/join"] = req =>
            {
                string id = req.Str("userId"), pw = req.Str("passwd");
                if (string.IsNullOrEmpty(id) || id.Length < 4) return Reply(101, null, "invalid user id length");
                if (FindUserId(id) != null) return Reply(103, null, "already exists account");
                User u = NewUser("dev");
                u.userId = id; u.password = pw ?? "";
                return Ok(Obj("uid", u.uid, "userId", id));
            };

            routes["/user/login"] = req =>
            {
                User u = FindUserId(req.Str("userId") ?? "");
                if (u == null || u.type != "dev") return Reply(NOT_FOUND_ACCOUNT);
                if (u.password != (req.Str("passwd") ?? "")) return Reply(LOGIN_FAIL);
                return Ok(LoginReply(NewSession(u)));
            };

            routes["/user/login/guest"] = req =>
            {
                string device = req.Str("deviceId") ?? "";
                User u = usersByUid.Values.FirstOrDefault(x => x.type == "guest" && x.deviceId == device);
                if (u == null)
                {
                    u = NewUser("guest");
                    u.deviceId = device;
                    u.userId = "guest" + u.uid.Substring(3);
                }
                return Ok(LoginReply(NewSession(u)));
            };

            routes["/user/login/facebook"] = req =>
            {
                string fbId = req.Str("facebookId"), fToken = req.Str("f_token");
                if (string.IsNullOrEmpty(fbId) || string.IsNullOrEmpty(fToken)) return Reply(300, null, "facebook auth fail");
                string device = req.Str("deviceId");
                User fb = usersByUid.Values.FirstOrDefault(x => x.facebookId == fbId);
                User guest = device == null ? null : usersByUid.Values.FirstOrDefault(x => x.type == "guest" && x.deviceId == device);
                if (fb != null && guest != null && fb != guest && !req.Bool("loadFacebook"))
                {
                    return Reply(MULTIPLE_ACCOUNT, Obj(
                        "guestUserData", Obj("level", guest.level, "coin", guest.coins, "vipLevel", guest.vipLevel),
                        "facebookUserData", Obj("level", fb.level, "coin", fb.coins, "vipLevel", fb.vipLevel)));
                }
                if (fb == null)
                {
                    // A first Facebook login links the device's guest account, or makes a new one.
                    fb = guest ?? NewUser("facebook");
                    fb.type = "facebook";
                    fb.facebookId = fbId;
                    fb.userId = fbId;
                }
                if (req.Has("facebookName")) fb.facebookName = req.Str("facebookName");
                JsonData d = LoginReply(NewSession(fb));
                d["f_tokenData"] = Obj("access_token", fToken, "expires_in", 5184000L);
                return Ok(d);
            };

            OnSession("/user/logout", (req, s) =>
            {
                sessions.Remove(s.Token);
                return Ok();
            });

            OnSession("/user/data", (req, s) =>
            {
                JsonData all = UserData(s.User);
                if (!req.Has("keys")) return Ok(all);
                JsonData some = Obj();
                JsonData keys = req.p["keys"];
                if (keys.IsArray)
                    foreach (JsonData k in keys)
                        if (all.Keys.Contains((string)k)) some[(string)k] = all[(string)k];
                some["timestamp"] = all["timestamp"];
                return Ok(some);
            });

            OnSession("/user/saveProfile", (req, s) =>
            {
                User u = s.User;
                JsonData d = Obj();
                if (req.Has("nickName"))
                {
                    string name = req.Str("nickName").Trim();
                    if (name.Length == 0 || name.Length > 16) return Reply(INVALID_INPUT);
                    u.nickName = name;
                    d["nickName"] = name;
                }
                if (req.Has("emblemId"))
                {
                    int id = req.Int("emblemId");
                    if (!u.emblems.Contains(id)) return Reply(INVALID_INPUT);
                    u.emblem = id;
                    d["myEmblem"] = id;
                }
                if (req.Has("portraitId"))
                {
                    int id = req.Int("portraitId");
                    if (!u.portraits.Contains(id)) return Reply(INVALID_INPUT);
                    u.portrait = id;
                    d["myPortrait"] = id;
                }
                return Ok(d);
            });

            OnSession("/user/contactUs", (req, s) =>
            {
                if (string.IsNullOrEmpty(req.Str("desc"))) return Reply(INVALID_INPUT, null, "Please enter a description.");
                return Ok();
            });

            OnSession("/event/check", (req, s) => Ok(Obj("reward", Arr())));
            OnSession("/event/linkCheck", (req, s) =>
            {
                string type = req.Str("type"), code = req.Str("code");
                if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(code)) return Reply(INVALID_INPUT);
                if (type != "coin") return Reply(FAIL, null, "This link has expired.");
                AddMail(s.User, "linkCoin", "Link reward", "Thanks for visiting", "", "", Arr(new[] { Obj("type", "coin", "value", 5000) }));
                return Ok(Obj("type", type, "code", code));
            });
            OnSession("/event/getBanners", (req, s) =>
            {
                JsonData list = Copy(banners);
                foreach (JsonData b in list)
                {
                    b["startTime"] = NowMs - 3600000L;
                    b["endTime"] = NowMs + 7L * 86400000L;
                    b["link"]["imagePath"] = Url + "/texture/" + (string)b["link"]["imagePath"];
                }
                return Ok(list);
            });
        }

        JsonData UserData(User u)
        {
            long now = NowMs;
            JsonData d = Obj(
                "userId", u.userId ?? "",
                "nickName", u.nickName ?? "",
                "coins", u.coins,
                "level", u.level,
                "exp", u.exp,
                "myEmblem", u.emblem,
                "myPortrait", u.portrait,
                "vip", VipData(u),
                "vault", Obj("level", u.vaultLevel, "coins", u.vaultCoins, "coolTime", (int)u.vaultCoolEnd),
                "timestamp", now,
                "dailyBonusRemainTimeSec", (int)Math.Max(0, (u.nextDailyBonusMs - now) / 1000),
                "friendCount", u.friends.Count(f => f.Value == 2),
                "dailyBonus", Obj("loginCount", Math.Max(1, Math.Min(7, u.loginCount))),
                "timeBonus", Obj("bonusTime", u.nextTimeBonusMs == 0 ? now : u.nextTimeBonusMs, "rewardCount", u.timeBonusOrder),
                "subscriptions", Obj(),
                "statistic", Obj(
                    "TOTAL SPIN COUNT", u.spins, "TOTAL WIN COUNT", u.wins, "TOTAL JACKPOT COUNT", u.jackpots,
                    "TOTAL JACKPOT COIN", u.jackpotCoins, "MAX BETTING COIN", u.maxBet, "TOTAL BETTING COIN", u.totalBet,
                    "TOP WIN", u.topWin, "FREE GAME COUNT", u.freeGames, "BONUS GAME COUNT", u.bonusGames,
                    "TOTAL WIN COIN", u.totalWin, "SEND GIFTS", u.gifts, "LOGIN COUNT", (long)u.loginCount,
                    "CONTEST 1ST RANK", 0L, "CONTEST WIN COUNT", 0L, "CONTEST WIN COINS", 0L, "SHARE COUNT", 0L,
                    "ATTENDANCE", (long)u.loginCount),
                "PlayData", Obj("totalBet", u.lastTotalBet),
                "freeShopBonus", Obj("bonusTime", u.nextShopBonusMs == 0 ? now : u.nextShopBonusMs));
            return d;
        }

        JsonData VipData(User u)
        {
            return Obj("level", u.vipLevel, "point", u.vipPoint, "extraPoint", u.vipExtraPoint);
        }

        /// <summary>Adds VIP points and moves the grade to the table row they fall in.</summary>
        void AddVipPoints(User u, long points)
        {
            u.vipPoint += (int)points;
            foreach (JsonData row in vip["table"])
                if (u.vipPoint >= (int)row["minPoint"] && u.vipPoint <= (int)row["maxPoint"]) u.vipLevel = (int)row["level"];
        }

        double VipBenefit(User u, string key)
        {
            foreach (JsonData row in vip["table"])
                if ((int)row["level"] == u.vipLevel) return AsDouble(row["benefit"][key]);
            return 1.0;
        }

        /// <summary>Credits rewards {type, value} to the account as the client does.</summary>
        void Credit(User u, JsonData rewards)
        {
            foreach (JsonData r in rewards)
            {
                string type = (string)r["type"];
                long value = AsLong(r["value"]);
                if (type == "coin") u.coins += value;
                else if (type == "vipPoint") AddVipPoints(u, value);
                else if (type == "emblem") u.emblems.Add((int)value);
                else if (type == "lottery") for (int i = 0; i < value; i++) u.lotteryTickets.Add(nextTicket++);
            }
        }
        #endregion

        #region tables
        void TableRoutes()
        {
            OnSession("/level/table", (req, s) =>
            {
                int start = req.Int("start", 1), end = req.Int("end", start + 1);
                JsonData list = Arr();
                foreach (JsonData l in levels["Level"])
                    if ((int)l["level"] >= start && (int)l["level"] <= end) list.Add(Copy(l));
                return Ok(Obj("Level", list, "ExpGainRatio", AsDouble(levels["ExpGainRatio"])));
            });
            OnSession("/dailyBonus/table", (req, s) => Ok(Copy(dailyBonus)));
            OnSession("/timeBonus/table", (req, s) => Ok(Copy(timeBonus)));
            OnSession("/vip/table", (req, s) =>
            {
                int from = req.Int("start_level", int.MinValue), to = req.Int("end_level", int.MaxValue);
                JsonData rows = Arr();
                foreach (JsonData r in vip["table"])
                    if ((int)r["level"] >= from && (int)r["level"] <= to) rows.Add(Copy(r));
                return Ok(Obj("total_row", rows.Count, "table", rows));
            });
            OnSession("/vault/table", (req, s) =>
            {
                int from = req.Int("start_level", int.MinValue), to = req.Int("end_level", int.MaxValue);
                JsonData rows = Arr();
                foreach (JsonData r in vault["table"])
                    if ((int)r["level"] >= from && (int)r["level"] <= to) rows.Add(Copy(r));
                return Ok(Obj("coinsSaved", s.User.vaultCoins, "table", rows));
            });
            OnSession("/achievement/list", (req, s) =>
            {
                JsonData list = Arr();
                foreach (JsonData a in achievements["achievements"])
                {
                    JsonData e = Copy(a);
                    long progress = AchievementProgress(s.User, a["requirement"]);
                    e["progress"] = progress;
                    e["complete"] = progress >= AsLong(a["requirement"]["value"]);
                    e["recvReward"] = s.User.achievementsReceived.Contains((int)a["id"]);
                    list.Add(e);
                }
                return Ok(Obj("total_row", list.Count, "achievements", list));
            });
            OnSession("/achievement/recvReward", (req, s) =>
            {
                int id = req.Int("tableId", -1);
                foreach (JsonData a in achievements["achievements"])
                {
                    if ((int)a["id"] != id) continue;
                    if (s.User.achievementsReceived.Contains(id)) return Reply(FAIL, null, "Already received.");
                    if (AchievementProgress(s.User, a["requirement"]) < AsLong(a["requirement"]["value"])) return Reply(FAIL, null, "Not completed yet.");
                    s.User.achievementsReceived.Add(id);
                    Credit(s.User, a["rewards"]);
                    return Ok(Obj("rewards", Copy(a["rewards"])));
                }
                return Reply(INVALID_INPUT);
            });
            OnSession("/emblem/list", (req, s) => Ok(Obj("total_row", emblems["emblems"].Count, "emblems", Owned(emblems["emblems"], s.User.emblems))));
            OnSession("/portrait/list", (req, s) => Ok(Obj("total_row", portraits["portraits"].Count, "portraits", Owned(portraits["portraits"], s.User.portraits))));
            OnSession("/emblem/select", (req, s) =>
            {
                int id = req.Int("tableId", -1);
                if (!s.User.emblems.Contains(id)) return Reply(INVALID_INPUT);
                s.User.emblem = id;
                return Ok(Obj("myEmblem", id));
            });
        }

        JsonData Owned(JsonData table, HashSet<int> owned)
        {
            JsonData list = Arr();
            foreach (JsonData e in table)
            {
                JsonData c = Copy(e);
                c["imagePath"] = Url + "/texture/" + (string)e["imagePath"];
                if (owned.Contains((int)e["id"])) c["keep"] = true;
                list.Add(c);
            }
            return list;
        }

        long AchievementProgress(User u, JsonData requirement)
        {
            switch ((string)requirement["type"])
            {
                case "SPIN": return u.spins;
                case "WIN": return u.totalWin;
                case "LEVEL": return u.level;
                case "SLOT-SPIN":
                    long n;
                    return u.slotSpins.TryGetValue((string)requirement["slotId"], out n) ? n : 0;
                default: return 0;
            }
        }
        #endregion
    }
}
