// Stands in for the GameSparks backend (the game's server and its cloud scripts), run in this process: it
// answers the requests the game sends, computed from the request and a store of accounts kept in
// <GSServer.StoreFolder>/gamesparks_store.json (read at each request, written after each change, so a second device or
// a fresh install finds its account). Not a GameSparks type: the host sets GSServer.StoreFolder.
// The store: { "players": [ { id, deviceIds[], playAccount, userName, passwordHash, displayName,
//   currencies[6] (1 coins, 2 ski passes, 6 the last-update file time), virtualGoods {shortCode: count},
//   achievements[], stats {name: text} (scriptData.stats), skill, scores {leaderboard: {value, when}} } ] }.
// The virtual goods catalogue is the game's product list (Resources/sis_products.json): a good costs the amount
// its virtualPrice names for currency "coins" (1) or "skipass" (2), nothing in a currency it does not name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GSServer
    {
        /// <summary>Folder of the server's store file; null keeps the store in memory only.</summary>
        public static string StoreFolder;

        internal const string StoreFileName = "gamesparks_store.json";
        internal const string MainLeaderboard = "SR_Leaderboard_Main";

        internal static string SessionPlayerId { get; private set; }
        internal static string SessionToken { get; private set; }
        internal static bool Reachable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

        // Durable requests made while the server was out of reach, oldest first. Kept on the device as the SDK keeps
        // them, in <Engine.PersistentDataPath>/gamesparks_queue.json, so a quit does not lose them; only this run's
        // have a callback.
        sealed class Held { public string Type; public Dictionary<string, object> Request; public Action<GSData> Answer; }
        static List<Held> queue;
        static Store memory;
        static Dictionary<string, Good> catalogue;

        static GSServer() { Engine.FrameStarted += SendHeld; }

        /// <summary>A request from the SDK: answered on a later frame; a durable one waits while the server is out of reach.</summary>
        internal static void Send(string type, Dictionary<string, object> request, bool durable, Action<GSData> answer)
        {
            if (durable && !Reachable) { Queue.Add(new Held { Type = type, Request = request, Answer = answer }); SaveQueue(); }
            else Engine.Post(() => answer(new GSData(Answer(type, request))));
        }

        static void SendHeld()
        {
            if (!Reachable || SessionPlayerId == null || Queue.Count == 0) return;
            List<Held> now = new List<Held>(Queue);
            Queue.Clear();
            SaveQueue();
            foreach (Held h in now)
            {
                var answer = new GSData(Answer(h.Type, h.Request));
                if (h.Answer != null) h.Answer(answer);
            }
        }

        static string QueuePath { get { return Path.Combine(Engine.PersistentDataPath, "gamesparks_queue.json"); } }

        static List<Held> Queue
        {
            get
            {
                if (queue == null) queue = !File.Exists(QueuePath) ? new List<Held>() : ((IList<object>)GSJson.From(File.ReadAllText(QueuePath)))
                    .Cast<Dictionary<string, object>>().Select(d => new Held { Type = (string)d["type"], Request = (Dictionary<string, object>)d["request"] }).ToList();
                return queue;
            }
        }

        static void SaveQueue()
        {
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllText(QueuePath, GSJson.To(queue.Select(h => new Dictionary<string, object> { { "type", h.Type }, { "request", h.Request } })));
        }

        static Dictionary<string, object> Answer(string type, Dictionary<string, object> rq)
        {
            var r = new Dictionary<string, object>();
            if (!Reachable) return Error(r, "error", "timeout");
            Store store = Load();
            bool changed;
            switch (type)
            {
                case "DeviceAuthenticationRequest": changed = DeviceAuthentication(store, rq, r); break;
                case "RegistrationRequest": changed = Registration(store, rq, r); break;
                case "AuthenticationRequest": changed = Authentication(store, rq, r); break;
                case "GooglePlayConnectRequest": changed = GooglePlayConnect(store, rq, r); break;
                default:
                    Account me = store.Players.Find(p => p.Id == SessionPlayerId);
                    if (me == null) return Error(r, "authentication", "NOTAUTHORIZED");
                    changed = Handle(type, store, me, rq, r);
                    break;
            }
            if (changed) Save(store);
            return r;
        }

        static bool Handle(string type, Store store, Account me, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            switch (type)
            {
                case "AccountDetailsRequest": AccountDetails(me, r); return false;
                case "ChangeUserDetailsRequest":
                    if (Text(rq, "displayName") == null) return false;
                    me.DisplayName = Text(rq, "displayName");
                    return true;
                case "LogEventRequest": return LogEvent(me, rq, r);
                case "BuyVirtualGoodsRequest": return BuyVirtualGoods(me, rq, r);
                case "ListVirtualGoodsRequest": ListVirtualGoods(rq, r); return false;
                case "LeaderboardDataRequest": LeaderboardData(store, me, rq, r, false); return false;
                case "AroundMeLeaderboardRequest": LeaderboardData(store, me, rq, r, true); return false;
                case "LeaderboardsEntriesRequest": LeaderboardsEntries(store, me, rq, r); return false;
                case "MatchmakingRequest": Matchmaking(me, rq, r); return false;
                case "FindPendingMatchesRequest": PendingMatches(me, rq, r); return false;
                default: Error(r, "@class", "UNKNOWN_REQUEST"); return false;
            }
        }

        // ---------------------------------------------------------------- sign-in

        static bool DeviceAuthentication(Store store, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            string deviceId = Text(rq, "deviceId");
            if (string.IsNullOrEmpty(deviceId)) { Error(r, "deviceId", "REQUIRED"); return false; }
            Account a = store.Players.Find(p => p.DeviceIds.Contains(deviceId));
            bool isNew = a == null;
            if (isNew) a = store.Add(new Account { DeviceIds = { deviceId } });
            Login(a, isNew, r);
            return isNew;
        }

        static bool Registration(Store store, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            string user = Text(rq, "userName"), password = Text(rq, "password");
            r["newPlayer"] = false;
            if (string.IsNullOrEmpty(user)) { Error(r, "USERNAME", "REQUIRED"); return false; }
            if (string.IsNullOrEmpty(password)) { Error(r, "PASSWORD", "REQUIRED"); return false; }
            if (store.Players.Any(p => p.UserName == user)) { Error(r, "USERNAME", "TAKEN"); return false; }
            Account a = store.Add(new Account { UserName = user, PasswordHash = Hash(user, password), DisplayName = Text(rq, "displayName") });
            Login(a, true, r);
            return true;
        }

        static bool Authentication(Store store, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            string user = Text(rq, "userName");
            Account a = store.Players.Find(p => user != null && p.UserName == user && p.PasswordHash == Hash(user, Text(rq, "password")));
            if (a == null) { Error(r, "DETAILS", "UNRECOGNISED"); return false; }
            Login(a, false, r);
            return false;
        }

        /// <summary>
        /// The code names the Play account (GooglePlayGames.ServerAuthCode). The account linked to it signs in and
        /// this device becomes that player; unless a switch is asked, signing in a Play account that belongs to
        /// another player than this session's (or this device's) is refused with ACCOUNT_SWITCH and that player's
        /// summary. A Play account nobody has yet is linked to the current player, or to a new one.
        /// </summary>
        static bool GooglePlayConnect(Store store, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            string play = GooglePlayGames.ServerAuthCode.Account(Text(rq, "code"));
            if (play == null) { Error(r, "code", "NOTAUTHORIZED"); return false; }
            string deviceId = Text(rq, "deviceId");
            Account current = store.Players.Find(p => p.Id == SessionPlayerId) ?? store.Players.Find(p => p.DeviceIds.Contains(deviceId));
            Account owner = store.Players.Find(p => p.PlayAccount == play);
            bool isNew = false;
            if (owner == null && current != null) { owner = current; owner.PlayAccount = play; }
            else if (owner == null) { owner = store.Add(new Account { PlayAccount = play, DisplayName = Text(rq, "displayName") }); isNew = true; }
            else if (current != null && current != owner && !Flag(rq, "switchIfPossible"))
            {
                Error(r, "errorOnSwitch", "ACCOUNT_SWITCH");
                r["switchSummary"] = Summary(owner);
                return false;
            }
            foreach (Account p in store.Players) p.DeviceIds.Remove(deviceId);
            if (!string.IsNullOrEmpty(deviceId)) owner.DeviceIds.Add(deviceId);
            Login(owner, isNew, r);
            return true;
        }

        static void Login(Account a, bool isNew, Dictionary<string, object> r)
        {
            SessionPlayerId = a.Id;
            SessionToken = Guid.NewGuid().ToString("N");
            r["authToken"] = SessionToken;
            r["userId"] = a.Id;
            r["newPlayer"] = isNew;
            if (a.DisplayName != null) r["displayName"] = a.DisplayName;
        }

        static Dictionary<string, object> Summary(Account a)
        {
            var s = new Dictionary<string, object> { { "id", a.Id } };
            if (a.DisplayName != null) s["displayName"] = a.DisplayName;
            s["scriptData"] = ScriptData(a);
            return s;
        }

        static Dictionary<string, object> ScriptData(Account a)
        {
            var d = new Dictionary<string, object>();
            if (a.Stats.Count > 0) d["stats"] = a.Stats.ToDictionary(kv => kv.Key, kv => (object)kv.Value);
            return d;
        }

        // ---------------------------------------------------------------- account

        static void AccountDetails(Account a, Dictionary<string, object> r)
        {
            r["userId"] = a.Id;
            if (a.DisplayName != null) r["displayName"] = a.DisplayName;
            for (int i = 0; i < 6; i++) r["currency" + (i + 1)] = a.Currencies[i];
            r["virtualGoods"] = a.VirtualGoods.Where(kv => kv.Value > 0).ToDictionary(kv => kv.Key, kv => (object)kv.Value);
            r["achievements"] = a.Achievements.Cast<object>().ToList();
            if (a.Stats.Count > 0) r["scriptData"] = ScriptData(a);
        }

        /// <summary>The cloud scripts of the events the game logs.</summary>
        static bool LogEvent(Account a, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            string key = Text(rq, "eventKey") ?? "";
            long n;
            if ((key.StartsWith("ADD_CURR_") || key.StartsWith("REM_CURR_")) && long.TryParse(key.Substring(9), out n) && n >= 1 && n <= 6)
            {
                long? q = Number(rq, "QUANTITY");
                if (q == null || q < 0) { Error(r, "QUANTITY", "INVALID"); return false; }
                long sign = key[0] == 'A' ? 1 : -1;
                if (a.Currencies[n - 1] + sign * q.Value < 0) { Error(r, "currency" + n, "INSUFFICIENT_FUNDS"); return false; }
                a.Currencies[n - 1] += sign * q.Value;
                return true;
            }
            switch (key)
            {
                case "SKILL_GET":
                    r["scriptData"] = new Dictionary<string, object> { { "skill", a.Skill } };
                    return false;
                case "SKILL_SET":
                    if (Number(rq, "SET") == null) { Error(r, "SET", "REQUIRED"); return false; }
                    a.Skill = Math.Max(0, a.Skill + Number(rq, "SET").Value);
                    r["scriptData"] = new Dictionary<string, object> { { "skill", a.Skill } };
                    return true;
                case "SUBMIT_SCORE":
                    long? score = Number(rq, "SCORE");
                    if (score == null) { Error(r, "SCORE", "REQUIRED"); return false; }
                    Score best;
                    if (a.Scores.TryGetValue(MainLeaderboard, out best) && best.Value >= score.Value) return false;
                    a.Scores[MainLeaderboard] = new Score { Value = score.Value, When = DateTime.UtcNow };
                    var message = new Dictionary<string, object> { { "leaderboardShortCode", MainLeaderboard }, { "leaderboardName", MainLeaderboard }, { "score", score.Value } };
                    Engine.Post(() => { if (NewHighScoreMessage.Listener != null) NewHighScoreMessage.Listener(new NewHighScoreMessage(new GSData(message))); });
                    return true;
                case "SET_STATS":
                    var stats = rq.TryGetValue("stats", out object s) ? s as IDictionary<string, object> : null;
                    if (stats == null) { Error(r, "stats", "REQUIRED"); return false; }
                    foreach (var kv in stats) a.Stats[kv.Key] = kv.Value as string ?? Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                case "AWARD_ACHIEVEMENT":
                    string title = Text(rq, "ENUM_TITLE");
                    if (string.IsNullOrEmpty(title)) { Error(r, "ENUM_TITLE", "REQUIRED"); return false; }
                    if (a.Achievements.Contains(title)) return false;
                    a.Achievements.Add(title);
                    return true;
                case "RESET_ACHIEVEMENTS":
                    a.Achievements.Clear();
                    return true;
                case "SET_UPDATE_TIME":
                    if (Number(rq, "TIME") == null) { Error(r, "TIME", "REQUIRED"); return false; }
                    a.Currencies[5] = Number(rq, "TIME").Value;
                    return true;
                default:
                    Error(r, "eventKey", "INVALID");
                    return false;
            }
        }

        // ---------------------------------------------------------------- virtual goods

        sealed class Good { public string ShortCode, Name, Description; public long[] Cost = new long[6]; }

        static Dictionary<string, Good> Catalogue
        {
            get
            {
                if (catalogue != null) return catalogue;
                catalogue = new Dictionary<string, Good>();
                // The product list as SIS (stubs/SIS/IAPManager.cs) reads it.
                foreach (SIS.IAPObject p in SIS.IAPManager.Products.Values)
                {
                    var g = new Good { ShortCode = p.id, Name = p.title, Description = p.description };
                    foreach (SIS.IAPCurrency c in p.virtualPrice)
                    {
                        int i = Array.IndexOf(new[] { "coins", "skipass" }, c.name);
                        if (i >= 0) g.Cost[i] = c.amount;
                    }
                    catalogue[g.ShortCode] = g;
                }
                return catalogue;
            }
        }

        static bool BuyVirtualGoods(Account a, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            Good g;
            if (Text(rq, "shortCode") == null || !Catalogue.TryGetValue(Text(rq, "shortCode"), out g)) { Error(r, "shortCode", "UNKNOWN"); return false; }
            long type = Number(rq, "currencyType") ?? 0, quantity = Number(rq, "quantity") ?? 1;
            if (type < 1 || type > 6) { Error(r, "currencyType", "INVALID"); return false; }
            if (quantity < 1) { Error(r, "quantity", "INVALID"); return false; }
            long cost = g.Cost[type - 1] * quantity;
            if (a.Currencies[type - 1] < cost) { Error(r, "currency" + type, "INSUFFICIENT_FUNDS"); return false; }
            a.Currencies[type - 1] -= cost;
            a.VirtualGoods[g.ShortCode] = (a.VirtualGoods.TryGetValue(g.ShortCode, out long owned) ? owned : 0) + quantity;
            r["boughtItems"] = new List<object> { new Dictionary<string, object> { { "shortCode", g.ShortCode }, { "quantity", quantity } } };
            r["currencyConsumed"] = cost;
            r["currencyType"] = type;
            return true;
        }

        static void ListVirtualGoods(Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            // No good is disabled or tagged, so includeDisabled changes nothing and a tag filter matches none.
            bool tagged = rq.TryGetValue("tags", out object t) && t is IList<object> tags && tags.Count > 0;
            r["virtualGoods"] = Catalogue.Values.Where(g => !tagged).Select(g =>
            {
                var d = new Dictionary<string, object> { { "shortCode", g.ShortCode }, { "name", g.Name }, { "description", g.Description } };
                for (int i = 0; i < 6; i++) if (g.Cost[i] > 0) d["currency" + (i + 1) + "Cost"] = g.Cost[i];
                return (object)d;
            }).ToList();
        }

        // ---------------------------------------------------------------- leaderboards

        /// <summary>The board's rows, best first (an earlier score first among equals), ranked from 1.</summary>
        static List<Dictionary<string, object>> Rows(Store store, string board)
        {
            return store.Players.Where(p => p.Scores.ContainsKey(board))
                .OrderByDescending(p => p.Scores[board].Value).ThenBy(p => p.Scores[board].When)
                .Select((p, i) => new Dictionary<string, object> {
                    { "userId", p.Id }, { "userName", p.DisplayName ?? "" }, { "rank", (long)(i + 1) },
                    { "SCORE", p.Scores[board].Value }, { "when", p.Scores[board].When.ToString("o") } })
                .ToList();
        }

        static void LeaderboardData(Store store, Account me, Dictionary<string, object> rq, Dictionary<string, object> r, bool aroundMe)
        {
            string board = Text(rq, "leaderboardShortCode");
            // Only the main leaderboard is served here, and any other short code is answered with
            // an INVALID error; the real GameSparks service answers for every leaderboard
            // configured for the game.
            if (board != MainLeaderboard) { Error(r, "leaderboardShortCode", "INVALID"); return; }
            List<Dictionary<string, object>> rows = Rows(store, board);
            int count = (int)Math.Max(0, Number(rq, "entryCount") ?? 0);
            r["leaderboardShortCode"] = board;
            if (!aroundMe) { r["data"] = rows.Take(count).Cast<object>().ToList(); return; }
            // Around me: the player's row with entryCount rows above and below it (none when the player has no score).
            int mine = rows.FindIndex(row => (string)row["userId"] == me.Id);
            r["data"] = mine < 0 ? new List<object>() : rows.Skip(Math.Max(0, mine - count)).Take(mine - Math.Max(0, mine - count) + count + 1).Cast<object>().ToList();
            long first = Number(rq, "includeFirst") ?? 0;
            if (first > 0) r["first"] = rows.Take((int)first).Cast<object>().ToList();
        }

        static void LeaderboardsEntries(Store store, Account me, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            if (!(rq.TryGetValue("leaderboards", out object l) && l is IList<object> boards)) return;
            // Short codes other than the main leaderboard are skipped without an error, so the
            // response has no entry for them; the real service looks up the player's entry on each
            // leaderboard it has configured.
            foreach (string board in boards.OfType<string>().Where(b => b == MainLeaderboard))
            {
                Dictionary<string, object> row = Rows(store, board).Find(x => (string)x["userId"] == me.Id);
                if (row != null) r[board] = row;
            }
        }

        // ---------------------------------------------------------------- matchmaking

        static void Matchmaking(Account me, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            string code = Text(rq, "matchShortCode");
            if (string.IsNullOrEmpty(code)) { Error(r, "matchShortCode", "REQUIRED"); return; }
            Matchmaker.Enter(new MatchSeeker
            {
                PlayerId = me.Id, DisplayName = me.DisplayName, ShortCode = code, Skill = Number(rq, "skill") ?? 0,
                Online = () => Reachable,
                Found = d => { if (MatchFoundMessage.Listener != null) MatchFoundMessage.Listener(new MatchFoundMessage(d)); },
                NotFound = d => { if (MatchNotFoundMessage.Listener != null) MatchNotFoundMessage.Listener(new MatchNotFoundMessage(d)); }
            });
        }

        static void PendingMatches(Account me, Dictionary<string, object> rq, Dictionary<string, object> r)
        {
            Dictionary<string, object> pending = Matchmaker.Pending(Text(rq, "matchShortCode"), me.Id);
            if (pending == null) Error(r, "match", "NOT_IN_PROGRESS");
            else r["pendingMatches"] = new List<object> { pending };
        }

        // ---------------------------------------------------------------- store

        sealed class Store
        {
            public List<Account> Players { get; set; } = new List<Account>();
            public Account Add(Account a) { a.Id = Guid.NewGuid().ToString("N").Substring(0, 24); Players.Add(a); return a; }
        }

        sealed class Account
        {
            public string Id { get; set; }
            public List<string> DeviceIds { get; set; } = new List<string>();
            public string PlayAccount { get; set; }
            public string UserName { get; set; }
            public string PasswordHash { get; set; }
            public string DisplayName { get; set; }
            public long[] Currencies { get; set; } = new long[6];
            public Dictionary<string, long> VirtualGoods { get; set; } = new Dictionary<string, long>();
            public List<string> Achievements { get; set; } = new List<string>();
            public Dictionary<string, string> Stats { get; set; } = new Dictionary<string, string>();
            public long Skill { get; set; }
            public Dictionary<string, Score> Scores { get; set; } = new Dictionary<string, Score>();
        }

        sealed class Score
        {
            public long Value { get; set; }
            public DateTime When { get; set; }
        }

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

        static string StorePath { get { return string.IsNullOrEmpty(StoreFolder) ? null : Path.Combine(StoreFolder, StoreFileName); } }

        static Store Load()
        {
            if (StorePath == null) return memory ?? (memory = new Store());
            return File.Exists(StorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath), json) : new Store();
        }

        static void Save(Store store)
        {
            if (StorePath == null) return;
            Directory.CreateDirectory(StoreFolder);
            string temp = StorePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(store, json));
            File.Move(temp, StorePath, true);
        }

        // ---------------------------------------------------------------- helpers

        static Dictionary<string, object> Error(Dictionary<string, object> r, string key, string value)
        {
            r["error"] = new Dictionary<string, object> { { key, value } };
            return r;
        }

        static string Text(Dictionary<string, object> rq, string key) { return new GSData(rq).GetString(key); }
        static bool Flag(Dictionary<string, object> rq, string key) { return rq.TryGetValue(key, out object v) && v is bool b && b; }
        static long? Number(Dictionary<string, object> rq, string key) { return new GSData(rq).GetLong(key); }

        static string Hash(string user, string password)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(user + "\n" + password)));
        }
    }
}
