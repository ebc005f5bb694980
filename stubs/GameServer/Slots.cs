// Stand-in for the game's server: machine list and info, spins, free games, bonus and jackpot games.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace StandIn.GameServer
{
    public partial class Server
    {
        void Routes()
        {
            AccountRoutes();
            TableRoutes();
            SlotRoutes();
            MetaRoutes();
        }

        void SlotRoutes()
        {
            OnSession("/game/slotMachine/list", (req, s) => Ok(Copy(machines)));
            OnSession("/game/slotMachine", SelectMachine);
            OnSession("/game/spin", (req, s) => Spin(req, s, "base"));
            OnSession("/game/freeGame", (req, s) => Spin(req, s, "freeGame"));
            OnSession("/game/jackpotGame", (req, s) => Spin(req, s, "jackpotGame"));
            OnSession("/game/bonusGame", BonusGame);
            OnSession("/game/slotMachine/bonusGame", (req, s) =>
            {
                string type = req.Str("type");
                if (string.IsNullOrEmpty(type) || !HasKey(bonusGames, type)) return Reply(INVALID_GAME_DATA);
                return Reply(SUCCESS, new JsonData(Encrypt(bonusGames[type].ToJson(), s.Token)));
            });
            OnSession("/game/freeGameChoice/select", (req, s) =>
            {
                Game g = s.User.game;
                string id = req.Str("freeGameId");
                if (string.IsNullOrEmpty(id)) return Reply(INVALID_INPUT);
                int count;
                if (!g.choices.TryGetValue(id, out count)) count = g.choiceCount > 0 ? g.choiceCount : 10;
                g.choices.Clear();
                g.freeLeft = count;
                g.freeTotalWin = 0;
                g.freeBet = g.lastBet; g.freeLines = g.lastLines;
                string reel = ReelTypeOf(s.User, id);
                g.freeReelType = reel;
                return Ok(Obj(
                    "result", Obj("reward", Arr(new[] { Obj("value", count, "type", "freeGame", "freeGameId", id, "reelType", reel) })),
                    "nextGame", Obj("gameType", "freeGame", "reelType", reel, "ruleType", reel)));
            });
            OnSession("/game/jackpot/prizeList", (req, s) => Ok(Copy(jackpots["pool"])));
            OnSession("/game/jackpot", (req, s) => Ok(Obj("hasJackpot", true, "list", Copy(jackpots["prizes"]))));
        }

        JsonData SelectMachine(Request req, Session s)
        {
            string type = req.Str("type");
            if (string.IsNullOrEmpty(type) || MachineEntry(type) == null) return Reply(500, null, "invalid slot machine version");
            Game g = s.User.game;
            if (g.type != type)
            {
                s.User.game = g = new Game();
                g.type = type;
            }
            g.version = (string)MachineEntry(type)["version"];
            JsonData def = Copy(MachineDefinition(type));
            def["BettingCost"]["section"] = Arr(BetSteps(s.User, def));
            return Reply(SUCCESS, new JsonData(Encrypt(def.ToJson(), s.Token)));
        }

        /// <summary>The machine's bet steps whose total bet is within the maxBettingCost of the player's level; the first step at least.</summary>
        List<long> BetSteps(User u, JsonData def)
        {
            int multiplier = (int)def["BasicPlay"]["requiredBetMultiplier"][0];
            JsonData row = LevelRow(u.level);
            List<long> steps = new List<long>();
            foreach (JsonData b in def["BettingCost"]["section"])
                if (steps.Count == 0 || row == null || AsLong(b) * multiplier <= AsLong(row["maxBettingCost"])) steps.Add(AsLong(b));
            return steps;
        }

        /// <summary>A reel type named after a free game choice when the machine has it, else "freeGame".</summary>
        string ReelTypeOf(User u, string name)
        {
            foreach (JsonData r in MachineDefinition(u.game.type)["Reels"])
                if ((string)r["type"] == name) return name;
            return "freeGame";
        }

        #region spin
        JsonData Spin(Request req, Session s, string kind)
        {
            User u = s.User;
            Game g = u.game;
            if (string.IsNullOrEmpty(g.type)) return Reply(INVALID_GAME_DATA);
            JsonData def = MachineDefinition(g.type);
            int multiplier = (int)def["BasicPlay"]["requiredBetMultiplier"][0];
            long bet;
            int lines;
            if (kind == "base")
            {
                if (g.freeLeft > 0) return Reply(PLAY_FREE_GAME);
                if (g.bonusPending) return Reply(PLAY_BONUS_GAME);
                bet = req.Long("bettingCost");
                lines = req.Int("bettingLine", def["PayLines"].Count);
                if (!BetSteps(u, def).Contains(bet)) return Reply(INVALID_INPUT, null, "invalid bettingCost");
                if (lines < 1 || lines > def["PayLines"].Count) return Reply(INVALID_BETTING_LINE);
                if (u.coins < bet * multiplier) return Reply(NOT_ENOUGH_COINS);
            }
            else if (kind == "freeGame")
            {
                if (g.freeLeft <= 0) return Reply(INVALID_GAME_DATA);
                bet = g.freeBet; lines = g.freeLines;
            }
            else
            {
                if (!g.jackpotPending) return Reply(INVALID_GAME_DATA);
                bet = g.jackpotBet; lines = g.jackpotLines;
            }
            long totalBet = bet * multiplier;

            JsonData overlay = Dequeue(kind == "jackpotGame" ? "jackpot" : "spin");
            JsonData forcedWindow = overlay != null && HasKey(overlay, "detail") && HasKey(overlay["detail"], "window") ? overlay["detail"]["window"] : null;
            string reelType = kind == "base" ? "base" : kind == "freeGame" ? g.freeReelType ?? "freeGame" : "jackpotGame";
            if (!HasReelType(def, reelType)) reelType = "base";

            JsonData reply = BuildSpin(u, def, reelType, bet, lines, totalBet, forcedWindow, kind);
            if (overlay != null) Merge(reply, overlay);
            ApplySpin(u, def, reply, kind, bet, lines, totalBet);
            return Ok(reply);
        }

        static bool HasReelType(JsonData def, string type)
        {
            foreach (JsonData r in def["Reels"]) if ((string)r["type"] == type) return true;
            return false;
        }

        /// <summary>Random stops on the reels (or a given window), the hits on the rules, and the reply.</summary>
        JsonData BuildSpin(User u, JsonData def, string reelType, long bet, int lines, long totalBet, JsonData forcedWindow, string kind)
        {
            Game g = u.game;
            Dictionary<string, int> ids = new Dictionary<string, int>();
            HashSet<int> wilds = new HashSet<int>();
            foreach (JsonData sym in def["Symbols"])
            {
                ids[(string)sym["symbol"]] = (int)sym["id"];
                if (HasKey(sym, "type") && (string)sym["type"] == "wild") wilds.Add((int)sym["id"]);
            }
            List<int> heights = Heights(def);
            List<List<int>> strips = Strips(def, reelType, ids);
            int reels = heights.Count;

            JsonData reelIdx = Arr();
            int[][] window = new int[reels][];
            for (int c = 0; c < reels; c++)
            {
                window[c] = new int[heights[c]];
                if (forcedWindow != null)
                {
                    for (int r = 0; r < heights[c]; r++) window[c][r] = (int)forcedWindow[c][r];
                    reelIdx.Add(0);
                }
                else
                {
                    List<int> strip = strips[c];
                    int stop = random.Next(strip.Count);
                    reelIdx.Add(stop);
                    for (int r = 0; r < heights[c]; r++) window[c][r] = strip[(stop + r) % strip.Count];
                }
            }

            JsonData rewardLists = Obj();
            long win = 0;
            int freeGames = 0, bonusStage = 0, jackpotGames = 0;
            // Bonus symbols award a bonus game only in a machine that has one to play.
            bool hasBonusGame = HasKey(def, "BonusGame") && !string.IsNullOrEmpty((string)def["BonusGame"]);
            foreach (JsonData rule in RulesOf(def, reelType))
            {
                string ruleType = (string)rule["type"];
                foreach (JsonData entry in rule["rewards"])
                {
                    List<int> set = new List<int>();
                    set.Add(ids[(string)entry["symbol"]]);
                    if (HasKey(entry, "replaceSymbols"))
                        foreach (string n in ((string)entry["replaceSymbols"]).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                            set.Add(ids[n]);
                    int target = set[0];
                    foreach (JsonData reward in entry["reward"])
                    {
                        string rewardType = (string)reward["type"];
                        if (rewardType == "bonusGame" && !hasBonusGame) continue;
                        if (ruleType == "ContinuousHit")
                        {
                            for (int line = 0; line < lines && line < def["PayLines"].Count; line++)
                            {
                                int[] rows = PayLine(def, line, reels);
                                int count = 0, wildCount = 0;
                                for (int c = 0; c < reels; c++)
                                {
                                    int sym = window[c][rows[c]];
                                    if (!set.Contains(sym)) break;
                                    count++;
                                    if (sym != target) wildCount++;
                                }
                                if (count == wildCount) continue;   // a line of wilds alone pays nothing here
                                long value = Pay(reward, count);
                                if (value <= 0) continue;
                                long coins = rewardType == "coin" ? value * bet : value;
                                AddHit(rewardLists, rewardType, ruleType, line, target, count - wildCount, wilds, wildCount, window, rows, coins, reelType);
                                if (rewardType == "coin") win += coins;
                                Count(rewardType, value, ref freeGames, ref bonusStage, ref jackpotGames);
                            }
                        }
                        else
                        {
                            int count = 0;
                            for (int c = 0; c < reels; c++)
                                for (int r = 0; r < heights[c]; r++)
                                    if (set.Contains(window[c][r])) count++;
                            long value = Pay(reward, count);
                            if (value <= 0) continue;
                            long coins = rewardType == "coin" ? value * totalBet : value;
                            JsonData hit = Obj("ruleType", ruleType, "bettingId", -1, "symbols", Obj(target.ToString(), count), "direction", "leftmost");
                            Append(rewardLists, rewardType, Obj("hitInfo", hit, "reward", Obj("type", rewardType, "value", coins, "reelType", rewardType == "freeGame" ? "freeGame" : reelType, "multiple", 1, "rewardId", 0)));
                            if (rewardType == "coin") win += coins;
                            Count(rewardType, value, ref freeGames, ref bonusStage, ref jackpotGames);
                        }
                    }
                }
            }

            int multiple = kind == "freeGame" ? Math.Max(1, g.freeMultiple) : 1;
            win *= multiple;

            JsonData windowJson = Arr();
            for (int c = 0; c < reels; c++) windowJson.Add(Arr(window[c]));

            JsonData reply = Obj(
                "winCoins", win,
                "remainCoins", u.coins,
                "totalWinCoins", win,
                "multiple", multiple,
                "remainCount", 0,
                "endFreeGame", false,
                "endJackpotGame", false,
                "result", Obj("winCoins", win, "hasJackpot", false, "list", Obj(), "reward", Arr()),
                "detail", Obj("bettingCost", bet, "bettingLine", lines, "reelIdx", reelIdx, "window", windowJson, "reward", rewardLists),
                "gameData", Obj("reward", Obj(), "burningTime", Obj("isBurningTime", false, "count", 0, "gauge", 0)),
                "nextGame", Obj("gameType", "base"));

            // Features the window started, read back by ApplySpin from the reply.
            JsonData gameReward = reply["gameData"]["reward"];
            if (freeGames > 0 || kind == "freeGame")
            {
                int left = (kind == "freeGame" ? g.freeLeft - 1 : 0) + freeGames;
                long total = (kind == "freeGame" ? g.freeTotalWin : 0) + win;
                gameReward["freeGame"] = Obj("value", left, "multiple", Math.Max(1, g.freeMultiple), "reelType", "freeGame",
                    "bettingCost", bet, "bettingLine", lines, "totalWinCoins", total);
                reply["remainCount"] = left;
                if (left > 0)
                    reply["nextGame"] = Obj("gameType", "freeGame");
                else
                {
                    reply["endFreeGame"] = true;
                    reply["totalWinCoins"] = total;
                }
            }
            if (bonusStage > 0)
                gameReward["bonusGame"] = Obj("value", 1, "stage", bonusStage);
            if (jackpotGames > 0 && kind != "jackpotGame")
            {
                gameReward["jackpotGame"] = Obj("value", jackpotGames, "reelType", "jackpotGame", "bettingCost", bet, "bettingLine", lines, "totalWinCoins", 0);
                reply["nextGame"] = Obj("gameType", "jackpotGame");
            }
            if (kind == "jackpotGame")
            {
                JsonData jp = JackpotDraw(totalBet);
                reply["jackpot"] = jp;
                // The client counts up winCoins and adds the jackpot's coin itself when the jackpot popup closes.
                reply["totalWinCoins"] = win + AsLong(jp["coin"]);
                reply["endJackpotGame"] = true;
                reply["result"]["hasJackpot"] = true;
                reply["result"]["list"] = Obj((string)jp["type"], AsLong(jp["coin"]));
            }
            return reply;
        }

        static void Count(string rewardType, long value, ref int freeGames, ref int bonusStage, ref int jackpotGames)
        {
            if (rewardType == "freeGame") freeGames += (int)value;
            else if (rewardType == "bonusGame") bonusStage = Math.Max(bonusStage, (int)value);
            else if (rewardType == "jackpotGame") jackpotGames += (int)value;
        }

        static void AddHit(JsonData lists, string rewardType, string ruleType, int line, int target, int targetCount, HashSet<int> wilds,
            int wildCount, int[][] window, int[] rows, long coins, string reelType)
        {
            // The hit's symbols and how many of each lie on the counted cells: the paying symbol first, then wilds.
            JsonData symbols = Obj(target.ToString(), targetCount);
            for (int c = 0; c < targetCount + wildCount; c++)
            {
                int sym = window[c][rows[c]];
                if (sym == target) continue;
                string key = sym.ToString();
                symbols[key] = symbols.Keys.Contains(key) ? (int)symbols[key] + 1 : 1;
            }
            JsonData hit = Obj("ruleType", ruleType, "bettingId", line, "symbols", symbols, "direction", "leftmost");
            Append(lists, rewardType, Obj("hitInfo", hit, "reward", Obj("type", rewardType, "value", coins, "reelType", reelType, "multiple", 1, "rewardId", 0)));
        }

        static void Append(JsonData lists, string key, JsonData item)
        {
            if (!lists.Keys.Contains(key)) lists[key] = Arr();
            lists[key].Add(item);
        }

        static long Pay(JsonData reward, int count)
        {
            long best = 0;
            int bestCount = 0;
            foreach (JsonData d in reward["data"])
            {
                int c = (int)d["count"];
                if (c <= count && c > bestCount) { bestCount = c; best = AsLong(d["value"]); }
            }
            return best;
        }

        static List<int> Heights(JsonData def)
        {
            JsonData ws = def["WindowSize"];
            List<int> h = new List<int>();
            if (HasKey(ws, "customSize"))
                foreach (string s in ((string)ws["customSize"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) h.Add(int.Parse(s));
            if (HasKey(ws, "width") && HasKey(ws, "height"))
            {
                h.Clear();
                for (int i = 0; i < (int)ws["width"]; i++) h.Add((int)ws["height"]);
            }
            return h;
        }

        static List<List<int>> Strips(JsonData def, string reelType, Dictionary<string, int> ids)
        {
            Dictionary<string, JsonData> table = new Dictionary<string, JsonData>();
            foreach (JsonData r in def["Reels"])
            {
                JsonData subs = r["reels"].IsString ? table[(string)r["reels"]] : r["reels"];
                table[(string)r["type"]] = subs;
            }
            List<List<int>> strips = new List<List<int>>();
            foreach (JsonData sub in table[reelType])
                strips.Add(((string)sub["reel"]).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n => ids[n]).ToList());
            return strips;
        }

        static IEnumerable<JsonData> RulesOf(JsonData def, string reelType)
        {
            string names = "";
            foreach (JsonData r in def["Reels"]) if ((string)r["type"] == reelType) names = (string)r["rules"];
            foreach (string name in names.Split(new[] { ',', '>', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                foreach (JsonData rule in def["Rules"])
                    if ((string)rule["name"] == name) yield return rule;
        }

        static int[] PayLine(JsonData def, int id, int reels)
        {
            foreach (JsonData l in def["PayLines"])
                if ((int)l["id"] == id)
                    return ((string)l["line"]).Split(',').Take(reels).Select(int.Parse).ToArray();
            return new int[reels];
        }

        /// <summary>The state follows the (possibly test-given) reply: bet, win, features, level, vault, missions.</summary>
        void ApplySpin(User u, JsonData def, JsonData reply, string kind, long bet, int lines, long totalBet)
        {
            Game g = u.game;
            if (kind == "base")
            {
                u.coins -= totalBet;
                u.spins++;
                u.totalBet += totalBet;
                u.maxBet = Math.Max(u.maxBet, totalBet);
                u.lastTotalBet = totalBet;
                g.lastBet = bet; g.lastLines = lines;
                long n;
                u.slotSpins[g.type] = u.slotSpins.TryGetValue(g.type, out n) ? n + 1 : 1;
                u.contestPoints += totalBet / 100;
                // Vault saves a share of each bet up to its limit.
                JsonData vaultRow = VaultRow(u.vaultLevel, "upgrade");
                if (vaultRow != null)
                    u.vaultCoins = Math.Min(AsLong(vaultRow["coinLimit"]), u.vaultCoins + (long)(totalBet * AsDouble(vaultRow["saveRatio"])));
            }
            else if (kind == "jackpotGame") u.coins -= totalBet;   // the client pays the jackpot game's spin (GameScene.OnJackpotGame)
            long win = AsLong(reply["winCoins"]);
            if (HasKey(reply, "jackpot")) win += AsLong(reply["jackpot"]["coin"]);   // paid beside winCoins
            u.coins += win;
            if (win > 0) { u.wins++; u.totalWin += win; u.topWin = Math.Max(u.topWin, win); }

            // Features.
            JsonData gr = HasKey(reply, "gameData") && HasKey(reply["gameData"], "reward") ? reply["gameData"]["reward"] : Obj();
            if (HasKey(gr, "freeGame"))
            {
                JsonData fg = gr["freeGame"];
                int left = (int)AsLong(fg["value"]);
                if (kind != "freeGame" && left > 0) { g.freeBet = bet; g.freeLines = lines; g.freeTotalWin = 0; u.freeGames++; }
                if (kind == "freeGame") g.freeTotalWin += win; else g.freeTotalWin = 0;
                g.freeLeft = HasKey(reply, "endFreeGame") && (bool)reply["endFreeGame"] ? 0 : left;
                if (HasKey(fg, "multiple")) g.freeMultiple = Math.Max(1, (int)AsLong(fg["multiple"]));
            }
            else if (kind == "freeGame")
                g.freeLeft = Math.Max(0, g.freeLeft - 1);
            if (g.freeLeft == 0) g.freeReelType = null;
            if (HasKey(gr, "bonusGame") || (HasKey(reply, "detail") && HasKey(reply["detail"], "reward") && HasKey(reply["detail"]["reward"], "bonusGame")))
            {
                g.bonusPending = true; g.bonusBet = bet; g.bonusTotalBet = totalBet; u.bonusGames++;
            }
            if (kind == "jackpotGame") g.jackpotPending = false;
            if (HasKey(gr, "jackpotGame") && AsLong(gr["jackpotGame"]["value"]) > 0 && kind != "jackpotGame")
            {
                g.jackpotPending = true; g.jackpotBet = bet; g.jackpotLines = lines;
            }
            if (HasKey(reply, "result") && HasKey(reply["result"], "reward"))
            {
                foreach (JsonData r in reply["result"]["reward"])
                    if (HasKey(r, "choice"))
                        foreach (JsonData c in r["choice"]) g.choices[(string)c["type"]] = (int)AsLong(c["value"]);
            }
            if (HasKey(reply, "jackpot") && AsLong(reply["jackpot"]["coin"]) > 0)
            {
                u.jackpots++; u.jackpotCoins += AsLong(reply["jackpot"]["coin"]);
                WinNotice(u, (string)reply["jackpot"]["type"], AsLong(reply["jackpot"]["coin"]));
            }

            // Level and exp: a test-given level block wins, else exp grows with the bet.
            int levelBefore = u.level;
            if (HasKey(reply, "level"))
            {
                JsonData lv = reply["level"];
                if (HasKey(lv, "level")) u.level = (int)AsLong(lv["level"]);
                if (HasKey(lv, "exp")) u.exp = AsLong(lv["exp"]);
                if (HasKey(lv, "rewards"))
                    foreach (JsonData r in lv["rewards"]) if (HasKey(r, "reward")) Credit(u, r["reward"]);
            }
            else if (kind == "base")
                reply["level"] = GainExp(u, (long)(totalBet * AsDouble(levels["ExpGainRatio"])));
            if (u.level != levelBefore && HasKey(reply, "gameData"))
                reply["gameData"]["bettingCost"] = Obj("section", Arr(BetSteps(u, def)));
            if (kind == "base" && !HasKey(reply, "vault"))
                reply["vault"] = Obj("level", u.vaultLevel, "coins", (int)u.vaultCoins);

            if (!HasKey(reply, "dailyMission"))
            {
                JsonData dm = MissionProgress(u, kind == "base" ? 1 : 0, win);
                if (dm != null) reply["dailyMission"] = dm;
            }
            reply["remainCoins"] = u.coins;
        }

        JsonData GainExp(User u, long exp)
        {
            u.exp += exp;
            int levelup = 0;
            JsonData rewards = Arr();
            while (true)
            {
                JsonData row = LevelRow(u.level);
                if (row == null || u.exp < AsLong(row["maxExp"]) || LevelRow(u.level + 1) == null) break;
                u.level++;
                levelup++;
                JsonData reward = Copy(LevelRow(u.level)["reward"]);
                Credit(u, reward);
                rewards.Add(Obj("level", (long)u.level, "reward", reward));
            }
            JsonData d = Obj("level", u.level, "levelup", levelup, "exp", u.exp);
            if (levelup > 0)
            {
                d["rewards"] = rewards;
                d["benefit"] = Obj("type", "levelUp", "multiple", 1);
            }
            return d;
        }

        JsonData LevelRow(int level)
        {
            foreach (JsonData l in levels["Level"]) if ((int)l["level"] == level) return l;
            return null;
        }

        JsonData VaultRow(int level, string type)
        {
            foreach (JsonData r in vault["table"]) if ((int)r["level"] == level && (string)r["type"] == type) return r;
            return null;
        }

        /// <summary>A jackpot game's picks: the winner shows three times, the last pick being its third.</summary>
        JsonData JackpotDraw(long totalBet)
        {
            List<string> names = jackpots["prizes"].Keys.ToList();
            string winner = names[random.Next(names.Count)];
            List<string> picks = new List<string> { winner, winner };
            foreach (string n in names) if (n != winner && random.Next(2) == 0) picks.Add(n);
            picks = picks.OrderBy(x => random.Next()).ToList();
            picks.Add(winner);
            JsonData prize = jackpots["prizes"][winner];
            double acc = double.Parse((string)prize["accPrize"], System.Globalization.CultureInfo.InvariantCulture);
            long coin = HasKey(prize, "unit") && (string)prize["unit"] == "totalBet" ? (long)(acc * totalBet) : (long)acc;
            return Obj("type", winner, "coin", coin, "data", Arr(picks));
        }

        /// <summary>The win notice the notice server sends every client, shaped as WWWManager's handler reads it.</summary>
        void WinNotice(User u, string type, long coin)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "userId", u.userId ?? "" },
                { "userType", u.type ?? "" },
                { "userName", Name(u) },
                { "myEmblem", (long)u.emblem },
                { "portrait", (long)u.portrait },
                { "slotId", u.game.type },
                { "multiple", 1L },
                { "winCoin", coin },
                { "jackpotData", new Dictionary<string, object> { { "type", type }, { "coin", coin } } }
            };
            Dictionary<string, object> notice = new Dictionary<string, object> { { "code", 0L }, { "data", data } };
            // The notice hub (BestHTTP.SocketIO.NoticeHub.Push) is wired here by the player and tests.
            PushNotice("win_notice_s2c", notice);
        }
        #endregion

        #region bonus game
        JsonData BonusGame(Request req, Session s)
        {
            User u = s.User;
            Game g = u.game;
            JsonData overlay = Dequeue("bonus");
            if (!g.bonusPending && overlay == null) return Reply(INVALID_GAME_DATA);
            JsonData def = string.IsNullOrEmpty(g.type) ? null : MachineDefinition(g.type);
            string kind = def != null && HasKey(def, "BonusGame") ? (string)def["BonusGame"] : "";
            long totalBet = g.bonusTotalBet > 0 ? g.bonusTotalBet : u.lastTotalBet;

            long reward = 1, win;
            JsonData miniGame = Arr();
            if (kind == "LuckyWheel")
            {
                JsonData values = bonusGames["LuckyWheel"]["values"];
                reward = AsLong(values[random.Next(values.Count)]);
                win = reward * totalBet;
            }
            else if (HasKey(bonusGames, kind))
            {
                JsonData info = bonusGames[kind];
                List<string> keys = new List<string>();
                Dictionary<string, long> value = new Dictionary<string, long>();
                foreach (JsonData item in info["Rewards"])
                    foreach (string k in item.Keys)
                    {
                        keys.Add(k);
                        value[k] = 0;
                        foreach (JsonData r in item[k]) if ((string)r["type"] == "coin") value[k] += AsLong(r["value"]);
                    }
                JsonData play = info["play"];
                List<string> picks = new List<string>();
                win = 0;
                if ((string)play["method"] == "SymbolMatch")
                {
                    // Picks until one prize shows `value` times; that prize pays.
                    int need = (int)play["value"];
                    Dictionary<string, int> seen = new Dictionary<string, int>();
                    while (true)
                    {
                        string k = keys[random.Next(keys.Count)];
                        picks.Add(k);
                        seen[k] = seen.TryGetValue(k, out int n) ? n + 1 : 1;
                        if (seen[k] >= need) { win = value[k] * totalBet; reward = value[k]; break; }
                    }
                }
                else
                {
                    // Picks until every exit key came up; each prize before pays.
                    List<string> exit = play["exit"]["value"].IsArray ? play["exit"]["value"].Cast<JsonData>().Select(x => (string)x).ToList() : new List<string>();
                    int max = (int)play["value"];
                    reward = 0;
                    for (int i = 0; i < max; i++)
                    {
                        string k = i == max - 1 && exit.Count > 0 ? exit[0] : keys[random.Next(keys.Count)];
                        picks.Add(k);
                        reward += value[k];
                        if (exit.Remove(k) && exit.Count == 0) break;
                    }
                    win = reward * totalBet;
                }
                miniGame = Arr(picks);
            }
            else
                win = totalBet;

            JsonData reply = Obj("reward", reward, "bettingCost", totalBet, "winCoins", win, "remainCoins", u.coins,
                "endBonusGame", true, "miniGame", miniGame,
                "nextGame", Obj("gameType", g.freeLeft > 0 ? "freeGame" : "base"));
            if (overlay != null) Merge(reply, overlay);
            win = AsLong(reply["winCoins"]);
            u.coins += win;
            if (win > 0) { u.totalWin += win; u.topWin = Math.Max(u.topWin, win); }
            if (!HasKey(reply, "endBonusGame") || (bool)reply["endBonusGame"]) g.bonusPending = false;
            if (HasKey(reply, "jackpot") && AsLong(reply["jackpot"]["coin"]) > 0)
                WinNotice(u, (string)reply["jackpot"]["type"], AsLong(reply["jackpot"]["coin"]));
            reply["remainCoins"] = u.coins;
            return Ok(reply);
        }
        #endregion
    }
}
