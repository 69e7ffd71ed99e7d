// Stand-in for the CF game API and the FenbeLio platform API: the routing and the state every area shares.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServerStub
{
    /// <summary>
    /// One request being answered: its URL, arguments and caller, and the answer being built.
    /// </summary>
    internal class Call
    {
        public string Method;
        public string Path;
        public IDictionary<string, object> Args;
        public Account Account;
        public Dictionary<string, object> Answer = new Dictionary<string, object>();

        public Player Player { get { return Account != null ? Account.Player : null; } }
    }

    /// <summary>
    /// The servers' logic: each URL the client sends is routed to its handler, which reads the arguments,
    /// changes the state and writes the answer. The areas (users and platform, game data and team, store and
    /// recruiting, alliances, tournaments and the other modes, misc) are the other parts of this class.
    /// Not thread-safe: the HTTP side calls it under a lock.
    /// </summary>
    internal partial class Game
    {
        #region Types
        private delegate void Handler(Call call);

        private class Route
        {
            public bool NeedsSession;
            public Handler Handler;
        }
        #endregion Types

        #region Constants
        public const long SecondsPerDay = 86400;
        private const long FirstAccountId = 100001;
        #endregion Constants

        #region Fields
        private readonly GameData m_data;
        private readonly Dictionary<string, Route> m_routes = new Dictionary<string, Route>();
        private readonly Dictionary<string, Route> m_prefixRoutes = new Dictionary<string, Route>();
        private readonly Dictionary<long, Account> m_accounts = new Dictionary<long, Account>();
        private readonly Dictionary<string, Account> m_sessions = new Dictionary<string, Account>();
        private readonly Random m_random = new Random();
        private long m_nextAccountId = FirstAccountId;
        private int m_nextMessageId = 1;
        private long m_timeOffset;
        #endregion Fields

        public Game(GameData data, string minVersion)
        {
            m_data = data;
            MinVersion = minVersion;

            RegisterUsers();
            RegisterTeam();
            RegisterStore();
            RegisterAlliances();
            RegisterCompetitions();
            RegisterMisc();
            RegisterEvents();
        }

        #region Properties
        public GameData Data { get { return m_data; } }

        public string MinVersion { get; set; }

        /// <summary>The server's clock in seconds since 1970 (UTC): the real clock, moved on by AdvanceTime.</summary>
        public long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + m_timeOffset; } }

        public long Today { get { return Now / SecondsPerDay; } }
        #endregion Properties

        #region Routing
        private void On(string path, bool needsSession, Handler handler)
        {
            m_routes[path] = new Route { NeedsSession = needsSession, Handler = handler };
        }

        private void OnPrefix(string prefix, bool needsSession, Handler handler)
        {
            m_prefixRoutes[prefix] = new Route { NeedsSession = needsSession, Handler = handler };
        }

        public void AdvanceTime(long seconds)
        {
            m_timeOffset += Math.Max(0, seconds);
        }

        /// <summary>
        /// Answers a request: the handler's answer, or {"error": {...}}. Unknown URLs are logged.
        /// </summary>
        public Dictionary<string, object> Handle(string method, string path, IDictionary<string, object> args, string sessionId, Action<string> log)
        {
            Route route;
            if (!m_routes.TryGetValue(path ?? string.Empty, out route))
            {
                route = null;
                foreach (KeyValuePair<string, Route> prefix in m_prefixRoutes)
                {
                    if (path != null && path.StartsWith(prefix.Key, StringComparison.Ordinal) && path.Length > prefix.Key.Length)
                    {
                        route = prefix.Value;
                        break;
                    }
                }
            }

            if (route == null)
            {
                log(string.Format("[GameServer] unknown url {0} {1}", method, path));
                return ErrorAnswer(ServerError.InvalidRequest, "unknown url " + path);
            }

            Call call = new Call { Method = method, Path = path, Args = args ?? new Dictionary<string, object>() };
            Account account;
            if (!string.IsNullOrEmpty(sessionId) && m_sessions.TryGetValue(sessionId, out account))
            {
                call.Account = account;
            }

            try
            {
                if (route.NeedsSession && call.Account == null)
                {
                    throw new ServerError(ServerError.InvalidSession, string.IsNullOrEmpty(sessionId) ? "no session" : "unknown session");
                }

                ProcessEndedEvents();
                route.Handler(call);
                log(string.Format("[GameServer] {0} {1}: ok", method, path));
                return call.Answer;
            }
            catch (ServerError e)
            {
                log(string.Format("[GameServer] {0} {1}: error {2} {3}", method, path, e.Code, e.Message));
                return ErrorAnswer(e.Code, e.Message);
            }
            catch (Exception e) when (e is InvalidCastException || e is NullReferenceException || e is ArgumentException || e is KeyNotFoundException || e is InvalidOperationException || e is FormatException)
            {
                log(string.Format("[GameServer] {0} {1}: failed: {2}", method, path, e));
                return ErrorAnswer(ServerError.Unknown, e.Message);
            }
        }

        public static Dictionary<string, object> ErrorAnswer(int code, string message)
        {
            return new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "code", (long)code }, { "message", message ?? string.Empty } } }
            };
        }
        #endregion Routing

        #region Shared helpers
        private static ServerError Invalid(string message)
        {
            return new ServerError(ServerError.InvalidRequest, message);
        }

        private static ServerError BadState(string message)
        {
            return new ServerError(ServerError.InvalidGameState, message);
        }

        private Account FindAccount(long id)
        {
            Account account;
            return m_accounts.TryGetValue(id, out account) ? account : null;
        }

        /// <summary>
        /// The caller's CF record, made on first use.
        /// </summary>
        private Player PlayerOf(Call call)
        {
            if (call.Account.Player == null)
            {
                call.Account.Player = CreatePlayer(call.Account);
            }
            return call.Account.Player;
        }

        private Player FindPlayer(long id)
        {
            Account account = FindAccount(id);
            return account != null ? account.Player : null;
        }

        private IEnumerable<Player> AllPlayers
        {
            get { return m_accounts.Values.Where(a => a.Player != null).Select(a => a.Player); }
        }

        private GameData.PriceRow PriceRowOf(Player player)
        {
            return m_data.GetPriceRow(player.CostRow);
        }

        private int RandomRange(int min, int maxExclusive)
        {
            return maxExclusive <= min ? min : m_random.Next(min, maxExclusive);
        }

        /// <summary>
        /// An index picked with the given weights; -1 when they are all zero.
        /// </summary>
        private int PickWeighted(IList<double> weights)
        {
            double total = weights.Sum(w => Math.Max(0.0, w));
            if (total <= 0.0)
            {
                return -1;
            }
            double roll = m_random.NextDouble() * total;
            for (int i = 0; i < weights.Count; i++)
            {
                roll -= Math.Max(0.0, weights[i]);
                if (roll < 0.0)
                {
                    return i;
                }
            }
            return weights.Count - 1;
        }

        private string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Gives the player currencies (wallet keys) and notes it in the reward records.
        /// </summary>
        private void Grant(Player player, string reason, IDictionary<string, long> amounts)
        {
            Dictionary<string, object> record = new Dictionary<string, object> { { "reason", reason }, { "time", Now } };
            foreach (KeyValuePair<string, long> amount in amounts)
            {
                if (amount.Value != 0 && Wallet.IsKey(amount.Key))
                {
                    player.Wallet.Add(amount.Key, amount.Value);
                    record[amount.Key] = amount.Value;
                }
            }
            player.RewardRecords.Add(record);
        }

        private void Grant(Player player, string reason, string key, long amount)
        {
            Grant(player, reason, new Dictionary<string, long> { { key, amount } });
        }

        private static void AddWallet(Call call, Player player)
        {
            call.Answer["wallet"] = player.Wallet.ToData();
        }

        /// <summary>
        /// Adds fields to the answer's partial user record.
        /// </summary>
        private static void AddUserFields(Call call, Dictionary<string, object> fields)
        {
            object existing;
            Dictionary<string, object> user = call.Answer.TryGetValue("user", out existing) ? existing as Dictionary<string, object> : null;
            if (user == null)
            {
                user = new Dictionary<string, object>();
                call.Answer["user"] = user;
            }
            foreach (KeyValuePair<string, object> field in fields)
            {
                user[field.Key] = field.Value;
            }
        }

        /// <summary>
        /// -1, 0 or 1 as version a is below, equal to or above version b ("1.10.2" above "1.9").
        /// </summary>
        public static int CompareVersions(string a, string b)
        {
            string[] left = (a ?? string.Empty).Split('.', '-', ' ');
            string[] right = (b ?? string.Empty).Split('.', '-', ' ');
            for (int i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                long l = i < left.Length ? LeadingNumber(left[i]) : 0;
                long r = i < right.Length ? LeadingNumber(right[i]) : 0;
                if (l != r)
                {
                    return l < r ? -1 : 1;
                }
            }
            return 0;
        }

        private static long LeadingNumber(string part)
        {
            int length = 0;
            while (length < part.Length && char.IsDigit(part[length]))
            {
                length++;
            }
            long number;
            return length > 0 && long.TryParse(part.Substring(0, length), NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
        }

        private void CheckClientVersion(Call call)
        {
            string version = Args.GetString(call.Args, "client_version", string.Empty);
            if (!string.IsNullOrEmpty(MinVersion) && CompareVersions(version, MinVersion) < 0)
            {
                throw new ServerError(ServerError.ForceUpgrade, string.Format("client version {0} is below {1}", version, MinVersion));
            }
        }

        /// <summary>
        /// Runs what ends with time: ended tournaments pay out, ended treasury events pick their boost.
        /// </summary>
        private void ProcessEndedEvents()
        {
            ProcessEndedTournaments();
            ProcessEndedTreasuryEvents();
        }
        #endregion Shared helpers
    }
}
