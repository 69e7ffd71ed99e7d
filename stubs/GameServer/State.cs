// Stand-in for the CF game API and the FenbeLio platform API: what the server keeps in memory.
using System;
using System.Collections.Generic;

namespace GameServerStub
{
    /// <summary>
    /// A FenbeLio platform user: the ID, the alias, the auth services it logs in with, the session its last
    /// login opened, its private state and inbox, and its CF game record once it has logged in to the game.
    /// </summary>
    internal class Account
    {
        public long Id;
        public string Alias = string.Empty;
        public string SessionId = string.Empty;
        public string ClientVersion = string.Empty;
        public List<AuthEntry> Auths = new List<AuthEntry>();
        public Dictionary<string, PrivateState> PrivateStates = new Dictionary<string, PrivateState>();
        public List<InboxMessage> Messages = new List<InboxMessage>();
        public HashSet<int> ReadAppMessages = new HashSet<int>();
        public HashSet<string> ReadAllianceMessages = new HashSet<string>();
        public Player Player;
    }

    internal class AuthEntry
    {
        public string Type;
        public string Id;
        public string Token;
    }

    internal class PrivateState
    {
        public int Version;
        public Dictionary<string, object> Data = new Dictionary<string, object>();
    }

    /// <summary>
    /// A message in an inbox (the platform's messaging service): app-wide, to a user, or to an alliance.
    /// </summary>
    internal class InboxMessage
    {
        public int Id;
        public int Type;
        public Dictionary<string, object> Content = new Dictionary<string, object>();
        public bool Read;
        public long SenderId;
        public long Created;
        public long Expiry = -1;
        public int EventId;
        public bool Claimed;
    }

    /// <summary>
    /// The user's currencies, by the wallet keys the client reads: pc, sc, tp, rp, gt1, ntt and pt0..pt8.
    /// </summary>
    internal class Wallet
    {
        public const string Premium = "pc";
        public const string Soft = "sc";
        public const string Training = "tp";
        public const string Recruit = "rp";
        public const string ScoutTickets = "gt1";
        public const string NewTalent = "ntt";
        public const int NumPepTalks = 9;

        public static readonly string[] Keys = BuildKeys();

        private readonly Dictionary<string, long> m_amounts = new Dictionary<string, long>();

        public Wallet()
        {
            foreach (string key in Keys)
            {
                m_amounts[key] = 0;
            }
        }

        private static string[] BuildKeys()
        {
            List<string> keys = new List<string> { Premium, Soft, Training, Recruit, ScoutTickets, NewTalent };
            for (int i = 0; i < NumPepTalks; i++)
            {
                keys.Add("pt" + i);
            }
            return keys.ToArray();
        }

        public static bool IsKey(string key)
        {
            return Array.IndexOf(Keys, key) >= 0;
        }

        public long Get(string key)
        {
            long amount;
            return m_amounts.TryGetValue(key, out amount) ? amount : 0;
        }

        public void Set(string key, long amount)
        {
            if (IsKey(key))
            {
                m_amounts[key] = Math.Max(0, amount);
            }
        }

        public void Add(string key, long amount)
        {
            if (IsKey(key) && amount != 0)
            {
                m_amounts[key] = Math.Max(0, Get(key) + amount);
            }
        }

        /// <summary>
        /// Takes the amount out, or fails with NotEnoughCurrency.
        /// </summary>
        public void Spend(string key, long amount)
        {
            if (amount <= 0)
            {
                return;
            }
            if (Get(key) < amount)
            {
                throw new ServerError(ServerError.NotEnoughCurrency, string.Format("not enough {0}: {1} needed, {2} held", key, amount, Get(key)));
            }
            m_amounts[key] = Get(key) - amount;
        }

        public Dictionary<string, object> ToData()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach (string key in Keys)
            {
                data[key] = m_amounts[key];
            }
            return data;
        }

        public void CopyFrom(Wallet other)
        {
            foreach (string key in Keys)
            {
                m_amounts[key] = other.Get(key);
            }
        }
    }

    internal class AthleteState
    {
        public int Id;
        public int Level = 1;
        public int EvoLevel;
        public double DreamProgress;
        public bool IsLegend;
        public int NumDupes = 1;

        public Dictionary<string, object> ToData()
        {
            return new Dictionary<string, object>
            {
                { "id", (long)Id },
                { "level", (long)Level },
                { "evo_level", (long)EvoLevel },
                { "dream_progress", DreamProgress },
                { "is_legend", IsLegend },
                { "num_dupes", (long)NumDupes }
            };
        }

        public AthleteState Clone()
        {
            return (AthleteState)MemberwiseClone();
        }
    }

    internal class PlayState
    {
        public int Id;
        public int Level = 1;
        public int Knowledge;

        public Dictionary<string, object> ToData()
        {
            return new Dictionary<string, object> { { "id", (long)Id }, { "level", (long)Level }, { "knowledge", (long)Knowledge } };
        }

        public PlayState Clone()
        {
            return (PlayState)MemberwiseClone();
        }
    }

    internal class BracketState
    {
        public int Bracket = -1;
        public int Round;
        public long EndTime;
        public bool CanContinue;
        public List<int> Opponents = new List<int>();
        public bool ConsolationClaimed = true;
    }

    internal class DailyGift
    {
        public string Type;
        public int Amount;
        public int StringId;
    }

    internal class DirectOffer
    {
        public int Slot;
        public bool IsAthlete;
        public int TalentId;
        public int Cost;
        public bool Purchased;
    }

    internal class SubscriptionState
    {
        public long Expires = -1;
        public long DeliveredThroughDay = -1;
        public int LifetimeSubs;
    }

    /// <summary>
    /// An ended tournament whose reward waits to be claimed: the message that carries it and the standings.
    /// </summary>
    internal class PendingResult
    {
        public int EventId;
        public int MessageId;
        public int Division;
        public Dictionary<string, object> Tournament;
        public Dictionary<string, object> Own;
        public List<object> Leaderboard;
        public Dictionary<string, object> Reward;
    }

    /// <summary>
    /// The CF game record of a user (what CFUser.LoadFromData reads), and the state of the game modes the
    /// server runs for the user.
    /// </summary>
    internal class Player
    {
        public long Id;
        public string TeamName = string.Empty;
        public string Stats = "{}";
        public string MonthlyStats = "{}";
        public int NufStep;
        public long ContextNuf;
        public int CostRow;
        public int PrestigeLevel;
        public int PrestigePoints;
        public int Fans;
        public int StadiumLevel = 1;
        public int TrainingLevel = 1;
        public int TeamDesign;
        public int TeamColor;
        public int TeamLogo;
        public Wallet Wallet = new Wallet();
        public Dictionary<int, AthleteState> Athletes = new Dictionary<int, AthleteState>();
        public int[] Team = new int[GameData.NumPositions];
        public Dictionary<int, PlayState> Plays = new Dictionary<int, PlayState>();
        public List<int> Playbook = new List<int>();
        public int MatchesWon;
        public int MatchesLost;

        // Campaign: trophies per level played, in level order (0: played and lost)
        public List<int> Trophies = new List<int>();

        public BracketState Bracket = new BracketState();

        public long GiftsExpiry;
        public List<DailyGift> Gifts = new List<DailyGift>();
        public List<int> ClaimedGifts = new List<int>();

        public long NextFreeScout;
        public Dictionary<string, object> LastGacha;

        public long OffersDay = -1;
        public List<DirectOffer> Offers = new List<DirectOffer>();

        public SubscriptionState Subscription = new SubscriptionState();

        // Achievement id: the tiers already collected
        public Dictionary<int, int> AchievementTiers = new Dictionary<int, int>();

        // Division tournaments: score per event, games played since the last reset
        public Dictionary<int, long> TournamentScores = new Dictionary<int, long>();
        public Dictionary<int, int> TournamentDivisions = new Dictionary<int, int>();
        public int TournamentEventPlayed = -1;
        public int TournamentGamesPlayed;
        public int Division = 4;
        public List<PendingResult> TeamResults = new List<PendingResult>();
        public List<PendingResult> AllianceResults = new List<PendingResult>();

        // Alliances
        public int AllianceId = -1;
        public HashSet<int> Applications = new HashSet<int>();
        public Dictionary<string, object> AllianceMessage;

        public List<Dictionary<string, object>> RewardRecords = new List<Dictionary<string, object>>();
    }

    internal class AllianceMemberState
    {
        public long UserId;
        public int Role;
    }

    internal class TreasuryEvent
    {
        public int Id;
        public long Expiry;
        public Dictionary<long, int> Contributions = new Dictionary<long, int>();
        public int BoostRoll = -1;

        public int Wins
        {
            get
            {
                int wins = 0;
                foreach (int contribution in Contributions.Values)
                {
                    wins += contribution;
                }
                return wins + ExtraWins;
            }
        }

        // Wins set by QA on top of the members' contributions
        public int ExtraWins;
    }

    /// <summary>
    /// An alliance: its settings, members and applicants, treasury events and tournament contributions.
    /// </summary>
    internal class Alliance
    {
        public const int Member = 1;
        public const int Elder = 2;
        public const int Leader = 3;

        public int Id;
        public string Name = string.Empty;
        public string Description = string.Empty;
        public int Type;
        public int LevelReq;
        public string Region = string.Empty;
        public string Language = string.Empty;
        public int Logo;
        public int Colour;
        public int MemberCap = 20;
        public List<AllianceMemberState> Members = new List<AllianceMemberState>();
        public List<long> Applicants = new List<long>();
        public long PromotingUntil;
        public Dictionary<int, TreasuryEvent> Treasury = new Dictionary<int, TreasuryEvent>();

        // Tournament event: member user id -> points scored for the alliance
        public Dictionary<int, Dictionary<long, long>> TournamentScores = new Dictionary<int, Dictionary<long, long>>();

        public AllianceMemberState GetMember(long userId)
        {
            return Members.Find(m => m.UserId == userId);
        }
    }

    /// <summary>
    /// A refusal, answered as {"error": {"code", "message"}} with the client's error codes.
    /// </summary>
    internal class ServerError : Exception
    {
        public const int Unknown = 1000;
        public const int InvalidRequest = 1100;
        public const int InvalidSession = 1102;
        public const int ForceUpgrade = 1104;
        public const int LoginFailed = 1200;
        public const int UserNotFound = 1201;
        public const int InvalidFacebookToken = 1202;
        public const int InvalidGoogleToken = 1203;
        public const int AuthServiceAlreadyLinked = 1204;
        public const int NotEnoughCurrency = 2000;
        public const int InvalidGameState = 2001;
        public const int AllianceNotFound = 2100;
        public const int AllianceFull = 2101;

        public int Code { get; private set; }

        public ServerError(int code, string message)
            : base(message)
        {
            Code = code;
        }
    }
}
