// Stand-in for the game's server: bonuses, mail, friends, shop, vault, missions, lottery, contests,
// leaderboard.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace StandIn.GameServer
{
    public partial class Server
    {
        /// <summary>
        /// MetaRoutes registers the session routes for bonuses, mail, friends, shop, vault,
        /// missions with lottery, and contests with leaderboard. Each handler reads or changes the
        /// caller's User from the session and answers with JSON built from the server's seeded
        /// tables, such as dailyBonus, products, missions and contests. All shop handlers encrypt
        /// their reply with the session token, and a purchase runs in three calls: purchaseOrder
        /// stores an Order under a new uuid, purchasePayment marks it paid, and purchaseTransfer
        /// credits its rewards only while it is paid and not yet transferred. Contest rankings hold
        /// every user whose userId starts with "npc", plus the caller once they have contest
        /// points.
        /// </summary>
        void MetaRoutes()
        {
            BonusRoutes();
            MailRoutes();
            FriendRoutes();
            ShopRoutes();
            VaultRoutes();
            MissionRoutes();
            ContestRoutes();
        }

        #region bonuses
        void BonusRoutes()
        {
            OnSession("/user/dailyBonus/spinBonus", (req, s) =>
            {
                User u = s.User;
                if (u.nextDailyBonusMs > NowMs) return Reply(FAIL, null, "Daily bonus is not ready yet.");
                JsonData table = dailyBonus["DailyBonus"]["spinBonus"];
                JsonData pick = WeightedPick(table["reward"]);
                long value = AsLong(pick["value"]);
                int day = Math.Max(1, Math.Min(table["loginCount"].Count, u.loginCount));
                double login = HasKey(table["loginCount"], day.ToString()) ? AsDouble(table["loginCount"][day.ToString()]["value"]) : 1.0;
                double vipFactor = VipBenefit(u, "dailyBonus");
                long total = (long)(value * login * vipFactor);
                u.coins += total;
                u.nextDailyBonusMs = NowMs + AsLong(userSeed["dailyBonusIntervalSec"]) * 1000;
                return Ok(Obj(
                    "spinRemainTime", (int)AsLong(userSeed["dailyBonusIntervalSec"]),
                    "reward", Obj("id", (int)pick["id"], "type", (string)pick["type"], "value", value,
                        "loginReward", Obj("value", login, "loginCount", day),
                        "vipReward", Obj("value", vipFactor),
                        "totalCoin", total),
                    "remainCoins", u.coins));
            });
            OnSession("/user/dailyBonus/coinBonus", (req, s) =>
            {
                User u = s.User;
                if (u.nextDailyBonusMs > NowMs) return Reply(FAIL, null, "Daily bonus is not ready yet.");
                JsonData pick = dailyBonus["DailyBonus"]["spinBonus"]["reward"][0];
                long value = AsLong(pick["value"]);
                u.coins += value;
                u.nextDailyBonusMs = NowMs + AsLong(userSeed["dailyBonusIntervalSec"]) * 1000;
                return Ok(Obj("reward", Obj("type", "coin", "value", value), "remainTime", (int)AsLong(userSeed["dailyBonusIntervalSec"]), "remainCoins", u.coins));
            });
            OnSession("/user/timeBonus", (req, s) =>
            {
                User u = s.User;
                if (u.nextTimeBonusMs > NowMs) return Reply(FAIL, null, "Time bonus is not ready yet.");
                JsonData table = timeBonus["TimeBonus"];
                string key = u.timeBonusOrder.ToString();
                JsonData bonus = HasKey(table["reward"], key) ? table["reward"][key] : table["reward"]["0"];
                JsonData reward = bonus["reward"][0];
                int value = (int)AsLong(reward["value"]);
                double vipFactor = VipBenefit(u, "timeBonus");
                if ((string)reward["type"] == "coin") u.coins += (long)(value * vipFactor);
                long period = HasKey(table["period"], "1") ? AsLong(table["period"]["1"]) : 7200;
                long nextMs = period * 1000;
                u.nextTimeBonusMs = NowMs + nextMs;
                int maxOrder = table["reward"].Keys.Select(k => (int)table["reward"][k]["count"]).Max();
                u.timeBonusOrder = u.timeBonusOrder < maxOrder ? u.timeBonusOrder + 1 : 0;
                return Ok(Obj("reward", Obj("type", (string)reward["type"], "value", value, "vipReward", Obj("value", vipFactor)),
                    "nextRemainTime", nextMs, "remainCoins", u.coins));
            });
            OnSession("/shop/freeShopBonus/check", (req, s) =>
                Ok(Obj("coolTime", Math.Max(0, s.User.nextShopBonusMs - NowMs), "reward", Copy(userSeed["freeShopBonus"]))));
            OnSession("/shop/freeShopBonus/recvAttachment", (req, s) =>
            {
                User u = s.User;
                long cool = Math.Max(0, u.nextShopBonusMs - NowMs);
                if (cool > 0)
                    return Reply(FAIL, Obj("coolTime", cool, "reward", Arr()), "Free bonus is not ready yet.");
                JsonData reward = Copy(userSeed["freeShopBonus"]);
                Credit(u, reward);
                u.nextShopBonusMs = NowMs + AsLong(userSeed["freeShopBonusCoolMs"]);
                return Ok(Obj("coolTime", AsLong(userSeed["freeShopBonusCoolMs"]), "reward", reward, "remainCoins", u.coins));
            });
        }

        JsonData WeightedPick(JsonData list)
        {
            int total = 0;
            foreach (JsonData r in list) total += (int)r["chance"];
            int roll = random.Next(Math.Max(1, total));
            foreach (JsonData r in list)
            {
                roll -= (int)r["chance"];
                if (roll < 0) return r;
            }
            return list[0];
        }
        #endregion

        #region mail
        void MailRoutes()
        {
            OnSession("/mail/list", (req, s) =>
            {
                JsonData list = Arr();
                foreach (Mail m in s.User.mails)
                {
                    list.Add(Obj("mailId", m.id, "type", m.type, "uid", s.User.uid, "sender", m.sender ?? "", "senderPicture", "",
                        "senderType", "facebook", "createTime", m.createTime, "expiryTime", m.createTime + 7L * 86400000L,
                        "deleted", false, "recvAttachment", m.recvAttachment, "attachment", Copy(m.attachment),
                        "contents", Obj("message", m.message ?? "", "title", m.title ?? "", "place", 0, "slotId", "", "friendUserId", m.senderUid ?? ""),
                        "link", m.link != null ? Copy(m.link) : Obj("type", "", "value", "", "imageUrl", "")));
                }
                return Ok(list);
            });
            OnSession("/mail/getCount", (req, s) => Ok(Obj("count", s.User.mails.Count)));
            OnSession("/mail/send", (req, s) =>
            {
                User to = FindUserId(req.Str("userId") ?? "");
                if (to == null) return Reply(NOT_FOUND_ACCOUNT);
                JsonData attachment = req.Has("attachment") && req.p["attachment"].IsArray ? Copy(req.p["attachment"]) : Arr();
                long coins = 0;
                foreach (JsonData a in attachment) if ((string)a["type"] == "coin") coins += AsLong(a["value"]);
                if (coins > s.User.coins) return Reply(NOT_ENOUGH_COINS);
                s.User.coins -= coins;
                AddMail(to, "gift", "Gift", req.Str("message") ?? "", Name(s.User), s.User.userId, attachment);
                return Ok(Obj("remainCoins", s.User.coins));
            });
            OnSession("/mail/delete", (req, s) =>
            {
                int removed = s.User.mails.RemoveAll(m => m.id == req.Int("id", -1));
                return removed > 0 ? Ok() : Reply(INVALID_INPUT);
            });
            OnSession("/mail/recvAttachment", (req, s) =>
            {
                Mail m = s.User.mails.FirstOrDefault(x => x.id == req.Int("id", -1));
                if (m == null) return Reply(INVALID_INPUT, null, "The mail is gone.");
                s.User.mails.Remove(m);
                Credit(s.User, m.attachment);
                return Ok(Obj("attachment", Copy(m.attachment), "remainCoins", s.User.coins));
            });
        }

        static string Name(User u)
        {
            if (!string.IsNullOrEmpty(u.nickName)) return u.nickName;
            if (!string.IsNullOrEmpty(u.facebookName)) return u.facebookName;
            return "Guest" + (u.uid.Length > 3 ? u.uid.Substring(3) : u.uid);
        }
        #endregion

        #region friends
        const long GiftCoolMs = 24L * 3600 * 1000;

        void FriendRoutes()
        {
            OnSession("/friend/list", (req, s) =>
            {
                JsonData list = Arr();
                foreach (KeyValuePair<string, int> f in s.User.friends)
                {
                    User o = FindUserId(f.Key);
                    if (o == null) continue;
                    long sent;
                    bool hasGift = s.User.giftSentMs.TryGetValue(f.Key, out sent);
                    list.Add(Obj("uid", o.uid, "userId", o.userId, "type", o.type ?? "facebook", "nickName", o.nickName ?? "",
                        "facebookName", o.facebookName ?? "", "level", o.level, "emblem", o.emblem, "portrait", o.portrait, "picture", "",
                        "state", f.Value, "inviteUserId", s.User.invitedBy.ContainsKey(f.Key) ? f.Key : "",
                        "coins", o.coins, "topWin", o.topWin, "contestFirstWin", 0L,
                        "remainTime", hasGift ? (int)Math.Max(0, (sent + GiftCoolMs - NowMs) / 1000) : 0,
                        "ranking", 0, "giftTime", hasGift ? sent : -1L));
                }
                return Ok(list);
            });
            OnSession("/friend/invite", (req, s) =>
            {
                User o = FindUserId(req.Str("userId") ?? "");
                if (o == null || o == s.User) return Reply(NOT_FOUND_ACCOUNT);
                if (!s.User.friends.ContainsKey(o.userId)) s.User.friends[o.userId] = 1;
                if (!o.friends.ContainsKey(s.User.userId)) { o.friends[s.User.userId] = 1; o.invitedBy[s.User.userId] = s.User.userId; }
                return Ok();
            });
            OnSession("/friend/accept", (req, s) => MakeFriends(s.User, req.Str("userId"), true));
            OnSession("/friend/join", (req, s) => MakeFriends(s.User, req.Str("userId"), false));
            OnSession("/friend/delete", (req, s) =>
            {
                string id = req.Str("userId") ?? "";
                if (!s.User.friends.Remove(id)) return Reply(INVALID_INPUT);
                User o = FindUserId(id);
                if (o != null && s.User.userId != null) o.friends.Remove(s.User.userId);
                return Ok();
            });
            OnSession("/friend/sendGift", (req, s) =>
            {
                User u = s.User;
                string id = req.Str("userId") ?? "";
                User o = FindUserId(id);
                if (o == null) return Reply(NOT_FOUND_ACCOUNT);
                long sent;
                if (u.giftSentMs.TryGetValue(id, out sent) && sent + GiftCoolMs > NowMs)
                    return Reply(FAIL, Obj("remainTime", (int)((sent + GiftCoolMs - NowMs) / 1000)), "You already sent a gift to this friend.");
                u.giftSentMs[id] = NowMs;
                u.gifts++;
                AddMail(o, "gift", "Gift", "A gift from " + Name(u), Name(u), u.userId, Arr(new[] { Obj("type", "coin", "value", 1000) }));
                return Ok(Obj("attachment", Arr(), "remainCoins", u.coins, "remainTime", (int)(GiftCoolMs / 1000)));
            });
        }

        JsonData MakeFriends(User u, string id, bool mustBeInvited)
        {
            User o = FindUserId(id ?? "");
            if (o == null) return Reply(NOT_FOUND_ACCOUNT);
            if (mustBeInvited && !u.invitedBy.ContainsKey(o.userId)) return Reply(INVALID_INPUT);
            u.friends[o.userId] = 2;
            u.invitedBy.Remove(o.userId);
            if (u.userId != null) o.friends[u.userId] = 2;
            return Ok();
        }
        #endregion

        #region shop
        void ShopRoutes()
        {
            OnSession("/shop/productTable", (req, s) =>
            {
                string subType = req.Decrypted("subType", s);
                string productId = req.Decrypted("productId", s);
                JsonData d;
                if (subType != null || productId != null)
                {
                    JsonData list = Arr();
                    foreach (JsonData p in AllProducts())
                        if ((subType != null && (string)p["subType"] == subType) || (productId != null && ((int)p["id"]).ToString() == productId))
                            list.Add(Copy(p));
                    d = Obj("products", list);
                }
                else
                {
                    d = Obj("applyBeginnerPack", (bool)products["applyBeginnerPack"], "beginnerPackBuffMultiple", (int)products["beginnerPackBuffMultiple"],
                        "products", Copy(products["products"]), "events_multiple", Copy(products["events_multiple"]));
                }
                return Reply(SUCCESS, new JsonData(Encrypt(d.ToJson(), s.Token)));
            });
            OnSession("/shop/mobileProductTable", (req, s) =>
            {
                JsonData list = Arr();
                foreach (JsonData p in AllProducts()) list.Add(Obj("google_id", (string)p["google_Id"]));
                return Reply(SUCCESS, new JsonData(Encrypt(Obj("products", list).ToJson(), s.Token)));
            });
            OnSession("/shop/getSpecialOffer", (req, s) =>
            {
                string type = req.Decrypted("type", s);
                JsonData list = Arr();
                foreach (JsonData p in products["offers"])
                    if (type == null ? (string)p["subType"] != "continueOffer" : (string)p["subType"] == type) list.Add(Copy(p));
                if (type == null)
                    foreach (JsonData p in products["products"]) if ((string)p["subType"] == "beginnerPack") list.Add(Copy(p));
                JsonData d = Obj("products", list, "beginnerPackBuffMultiple", (int)products["beginnerPackBuffMultiple"]);
                return Reply(SUCCESS, new JsonData(Encrypt(d.ToJson(), s.Token)));
            });
            OnSession("/shop/purchaseOrder", (req, s) =>
            {
                string id = req.Decrypted("productId", s);
                JsonData product = AllProducts().FirstOrDefault(p => ((int)p["id"]).ToString() == id);
                if (product == null) return Reply(INVALID_INPUT, null, "Unknown product.");
                Order o = new Order { uuid = Guid.NewGuid().ToString(), productId = (int)product["id"] };
                s.User.orders[o.uuid] = o;
                return Reply(SUCCESS, new JsonData(Encrypt(Obj("uuid", o.uuid).ToJson(), s.Token)));
            });
            OnSession("/shop/purchasePayment", (req, s) =>
            {
                // Every receipt is refused unless a test's own call set the server to accept.
                Order o;
                string uuid = req.Decrypted("uuid", s);
                if (uuid == null || !s.User.orders.TryGetValue(uuid, out o)) return Reply(INVALID_INPUT, null, "Unknown order.");
                if (!acceptPayments || !req.Has("receipt")) return Reply(FAIL, null, "The receipt could not be verified.");
                o.paid = true;
                return Reply(SUCCESS, new JsonData(Encrypt(Obj("uuid", o.uuid).ToJson(), s.Token)));
            });
            OnSession("/shop/purchaseTransfer", (req, s) =>
            {
                Order o;
                string uuid = req.Decrypted("uuid", s);
                if (uuid == null || !s.User.orders.TryGetValue(uuid, out o)) return Reply(INVALID_INPUT, null, "Unknown order.");
                if (!acceptPayments || !o.paid || o.transferred) return Reply(FAIL, null, "The payment is not confirmed.");
                o.transferred = true;
                JsonData product = AllProducts().First(p => (int)p["id"] == o.productId);
                JsonData reward = Copy(product["rewards"]);
                long vipBonus = 0;
                double factor = VipBenefit(s.User, "buyCoin");
                foreach (JsonData r in reward)
                    if ((string)r["type"] == "coin" && factor > 1.0)
                    {
                        vipBonus = (long)(AsLong(r["value"]) * (factor - 1.0));
                        r["value"] = AsLong(r["value"]) + vipBonus;
                    }
                Credit(s.User, reward);
                JsonData d = Obj("reward", reward, "productType", (string)product["subType"], "productId", o.productId, "vip", VipData(s.User));
                if (vipBonus > 0) d["vipBonus"] = vipBonus;
                if ((string)product["subType"] == "coinCharger" && HasKey(product, "dailyRewards"))
                {
                    d["dailyReward"] = Copy(product["dailyRewards"]);
                    Credit(s.User, product["dailyRewards"]);
                }
                return Reply(SUCCESS, new JsonData(Encrypt(d.ToJson(), s.Token)));
            });
            OnSession("/shop/inquiryPayments", (req, s) =>
            {
                JsonData list = Arr(s.User.orders.Values.Where(o => o.paid && !o.transferred).Select(o => o.uuid).ToList());
                return Reply(SUCCESS, new JsonData(Encrypt(Obj("uuid", list).ToJson(), s.Token)));
            });
        }

        IEnumerable<JsonData> AllProducts()
        {
            foreach (JsonData p in products["products"]) yield return p;
            foreach (JsonData p in products["offers"]) yield return p;
        }
        #endregion

        #region vault
        void VaultRoutes()
        {
            OnSession("/vault/unlock", (req, s) =>
            {
                User u = s.User;
                if (u.vaultCoolEnd > NowSec) return Reply(FAIL, null, "The vault is cooling down.");
                long saved = u.vaultCoins;
                u.coins += saved;
                u.vaultCoins = 0;
                JsonData row = VaultRow(u.vaultLevel, "upgrade");
                u.vaultCoolEnd = NowSec + (row != null ? (int)row["coolTime"] : 14400);
                return Ok(Obj("coinsSaved", (int)saved, "coolTime", (int)u.vaultCoolEnd, "remainCoins", u.coins));
            });
            OnSession("/vault/resetCoolTime", (req, s) =>
            {
                JsonData row = VaultRow(s.User.vaultLevel, "resetCoolTime");
                if (row != null && (int)row["productId"] > 0) return Reply(FAIL, null, "This needs a purchase.");
                s.User.vaultCoolEnd = 0;
                return Ok(Obj("coolTime", 0));
            });
            OnSession("/vault/upgrade", (req, s) =>
            {
                User u = s.User;
                JsonData row = VaultRow(u.vaultLevel, "upgrade");
                if (row != null && (int)row["productId"] > 0) return Reply(FAIL, null, "This needs a purchase.");
                if (VaultRow(u.vaultLevel + 1, "upgrade") == null) return Reply(FAIL, null, "The vault is at its top grade.");
                u.vaultLevel++;
                return Ok(Obj("vaultLevel", u.vaultLevel, "coolTime", (int)u.vaultCoolEnd));
            });
        }
        #endregion

        #region missions and lottery
        void MissionRoutes()
        {
            OnSession("/mission/getDetails", (req, s) =>
            {
                JsonData list = Arr();
                foreach (JsonData m in missions["missions"])
                {
                    JsonData e = Copy(m);
                    int p;
                    e["progress"] = s.User.missionProgress.TryGetValue((string)m["id"], out p) ? p : 0;
                    list.Add(e);
                }
                JsonData streak = Copy(missions["streak"]);
                streak["progress"] = s.User.streakProgress;
                long reset = (NowSec / 86400 + 1) * 86400;
                return Ok(Obj("missions", list, "streak", streak, "finishedConditionCount", (int)missions["finishedConditionCount"], "reset", reset));
            });
            OnSession("/lottery/getDetails", (req, s) =>
            {
                int daysAgo = Math.Abs(req.Int("from", 0));
                long day = (NowSec / 86400 - daysAgo + 1) * 86400;   // the draw, at the end of that day (seconds)
                JsonData winners = Arr();
                List<User> npcs = usersByUid.Values.Where(x => x.userId != null && x.userId.StartsWith("npc")).ToList();
                for (int i = 0; i < lottery["prizes"].Count && i < npcs.Count; i++)
                {
                    User w = npcs[(i + daysAgo) % npcs.Count];
                    winners.Add(Obj("uid", w.uid, "userId", w.userId, "nickName", w.nickName, "level", w.level, "emblem", w.emblem, "portrait", w.portrait,
                        "place", i + 1, "serial", 900000L + day / 86400 * 10 + i, "prize", AsLong(lottery["prizes"][i])));
                }
                JsonData lot = Obj("date", day, "phase", daysAgo == 0 ? "ongoing" : "closed", "prizePool", AsLong(lottery["prizePool"]),
                    "winners", daysAgo == 0 ? Arr() : winners, "myTickets", daysAgo == 0 ? Arr(s.User.lotteryTickets) : Arr());
                return Ok(Obj("lotteries", Arr(new[] { lot }), "validDays", 7));
            });
            OnSession("/lottery/getCurrentPrizePool", (req, s) =>
                Ok(Obj("prizePool", AsLong(lottery["prizePool"]), "prizes", Copy(lottery["prizes"]))));
        }

        /// <summary>Counts a spin and its win on the missions; returns what changed (null when nothing).</summary>
        JsonData MissionProgress(User u, int spins, long win)
        {
            JsonData changed = Arr();
            foreach (JsonData m in missions["missions"])
            {
                string id = (string)m["id"];
                JsonData req = m["requirement"];
                int goal = (int)AsLong(req["value"]);
                int p;
                u.missionProgress.TryGetValue(id, out p);
                if (p >= goal) continue;
                JsonData slots = HasKey(req, "slots") ? req["slots"] : Arr();
                bool slotOk = slots.Count == 0 || slots.Cast<JsonData>().Any(x => (string)x == u.game.type);
                if (!slotOk) continue;
                int add = (string)req["type"] == "spin" ? spins : (string)req["type"] == "win" ? (int)Math.Min(int.MaxValue, win) : 0;
                if (add <= 0) continue;
                p = Math.Min(goal, p + add);
                u.missionProgress[id] = p;
                if (p >= goal && u.missionsRewarded.Add(id)) Credit(u, m["rewards"]);
                changed.Add(Obj("id", id, "progress", p));
            }
            if (changed.Count == 0) return null;
            JsonData d = Obj("missions", changed);
            int done = missions["missions"].Cast<JsonData>().Count(m => u.missionsRewarded.Contains((string)m["id"]));
            if (done == missions["missions"].Count && changed.Cast<JsonData>().Any(c => u.missionsRewarded.Contains((string)c["id"]) && (int)c["progress"] > 0))
            {
                u.streakProgress++;
                JsonData streak = missions["streak"];
                if (u.streakProgress >= (int)streak["requirement"]) Credit(u, streak["rewards"]);
                d["streak"] = Obj("progress", u.streakProgress, "requirement", (int)streak["requirement"], "rewards", Copy(streak["rewards"]));
            }
            return d;
        }
        #endregion

        #region contests and leaderboard
        void ContestRoutes()
        {
            OnSession("/contest/getOngoings", (req, s) =>
            {
                JsonData list = Arr();
                foreach (JsonData c in contests["contests"]) list.Add(ContestDetails(s.User, c));
                return Ok(list);
            });
            OnSession("/contest/getMyHistory", (req, s) =>
                Ok(Obj("myHistory", Arr(), "statistics", Obj("totalTopWin", 0, "totalWin", 0, "totalPrize", 0L))));
            OnSession("/contest/getCurrentState", (req, s) =>
            {
                JsonData c = ContestOf(req.Str("type") ?? s.User.game.type);
                return c == null ? Ok(Obj("contestId", -1)) : Ok(ContestDetails(s.User, c));
            });
            OnSession("/contest/getTopPlayersExt", (req, s) =>
            {
                JsonData c = ContestOf(req.Str("type") ?? s.User.game.type);
                if (c == null) return Ok(Obj("contestId", -1, "topPlayers", Arr()));
                List<User> ranked = Ranked(s.User);
                JsonData top = Arr();
                for (int i = 0; i < ranked.Count && i < 10; i++) top.Add(Ranking(ranked[i], i, c));
                int mine = ranked.IndexOf(s.User);
                return Ok(Obj("contestId", AsLong(c["contestId"]), "topPlayers", top, "myPlaceData", Ranking(s.User, s.User.contestPoints > 0 ? mine : -1, c)));
            });
            OnSession("/contest/takeBreak", (req, s) =>
            {
                Game g = s.User.game;
                g.freeLeft = 0; g.bonusPending = false; g.jackpotPending = false;
                return Ok(Obj("coins", s.User.coins));
            });
            OnSession("/leaderBoard/list", (req, s) =>
            {
                string type = req.Str("type", "totalWin"), period = req.Str("period", "daily");
                int offset = req.Int("offsetPeriod", 0);
                Func<User, long> value = type == "topWin" ? (Func<User, long>)(x => x.topWin) : type == "exp" ? (x => x.exp) : type == "balance" ? (x => x.coins) : (x => x.totalWin);
                List<User> all = usersByUid.Values.Where(x => x.userId != null).OrderByDescending(value).ToList();
                JsonData list = Arr();
                for (int i = 0; i < all.Count && i < 50; i++)
                {
                    User x = all[i];
                    list.Add(Obj("uid", x.uid, "userId", x.userId, "nickName", Name(x), "level", x.level, "myEmblem", x.emblem, "portrait", x.portrait, "value", value(x)));
                }
                DateTime today = DateTimeOffset.FromUnixTimeMilliseconds(NowMs).UtcDateTime.Date;
                DateTime start = today, end = today;
                if (period == "daily") { start = today.AddDays(-offset); end = start; }   // offsetPeriod counts back: 1 is the last period
                else if (period == "weekly") { start = today.AddDays(-(((int)today.DayOfWeek + 6) % 7) - 7 * offset); end = start.AddDays(6); }
                else if (period == "monthly") { start = new DateTime(today.Year, today.Month, 1).AddMonths(-offset); end = start.AddMonths(1).AddDays(-1); }
                int rank = all.IndexOf(s.User);
                return Ok(Obj(
                    "myInfo", Obj("uid", s.User.uid, "userId", s.User.userId ?? "", "nickName", Name(s.User), "level", s.User.level, "myEmblem", s.User.emblem, "value", value(s.User), "rank", rank),
                    "rankList", list, "numDataTotal", all.Count, "rangeFrom", 0, "searchKey", type + ":" + period,
                    "period", Obj("start", start.ToString("yyyy-MM-dd"), "end", end.ToString("yyyy-MM-dd"))));
            });
        }

        JsonData ContestOf(string slot)
        {
            foreach (JsonData c in contests["contests"])
                foreach (JsonData id in c["slotIds"]) if ((string)id == slot) return c;
            return null;
        }

        List<User> Ranked(User me)
        {
            return usersByUid.Values.Where(x => (x == me && me.contestPoints > 0) || (x.userId != null && x.userId.StartsWith("npc"))).OrderByDescending(x => x.contestPoints).ToList();
        }

        JsonData Ranking(User u, int place, JsonData contest)
        {
            long prize = 0;
            foreach (JsonData p in contest["prizes"]) if ((int)p["place"] == place) prize = AsLong(p["prize"]);
            return Obj("uid", u.uid, "userId", u.userId ?? "", "nickName", Name(u), "level", u.level, "emblem", u.emblem, "portrait", u.portrait,
                "place", place, "points", u.contestPoints, "prize", prize);
        }

        JsonData ContestDetails(User me, JsonData c)
        {
            List<User> ranked = Ranked(me);
            JsonData players = Arr();
            for (int i = 0; i < ranked.Count; i++) players.Add(Ranking(ranked[i], i, c));
            long prizePool = 0;
            foreach (JsonData p in c["prizes"]) prizePool += AsLong(p["prize"]);
            long duration = AsLong(c["durationSec"]);
            long opened = NowSec / duration * duration;   // seconds
            int mine = ranked.IndexOf(me);
            long myPrize = 0;
            foreach (JsonData p in c["prizes"]) if ((int)p["place"] == mine) myPrize = AsLong(p["prize"]);
            return Obj("contestId", AsLong(c["contestId"]), "title", (string)c["title"], "slotIds", Copy(c["slotIds"]),
                "playerLimit", (int)c["playerLimit"], "playerCount", ranked.Count, "order", 0, "myPlace", me.contestPoints > 0 ? mine : -1,
                "prizePool", prizePool, "opened", opened, "closed", opened + duration, "prizes", Copy(c["prizes"]),
                "players", players, "rule", Copy(c["rule"]), "myPrize", myPrize);
        }
        #endregion
    }
}
