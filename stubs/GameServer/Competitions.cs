// Stand-in for the CF game API and the FenbeLio platform API: the campaign, the daily bracket, the daily
// gifts, and the division and alliance tournaments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
    internal partial class Game
    {
        #region Constants
        private const int LevelsPerSeason = 13;
        private const int BracketOpponents = 15;
        private const int BracketRounds = 4;
        private const int GiftsPerDay = 3;
        private const int GiftClaimsPerDay = 2;
        private const long TournamentLength = 3 * SecondsPerDay;
        private const int TopDivision = 1;
        private const int LowestDivision = 4;
        private const int TournamentGamesLimit = 10;
        private const int FindMatchupsCost = 20;
        private const int NumMatchups = 3;
        private const int LeaderboardSize = 50;
        private const int TournamentRewardMessage = 5;
        private const int AllianceTournamentRewardMessage = 6;

        // The daily gifts: currency, amount by description (string_id 1, 2...)
        private static readonly Dictionary<string, int[]> s_giftAmounts = new Dictionary<string, int[]>
        {
            { Wallet.Premium, new[] { 5, 10, 20, 40, 80 } },
            { Wallet.Soft, new[] { 100, 250, 500, 1000, 2500 } },
            { Wallet.Training, new[] { 20, 50, 100, 200 } },
            { Wallet.ScoutTickets, new[] { 1, 2 } }
        };

        // The tournament rewards' keys (TournamentReward) and the wallet keys they credit
        private static readonly Dictionary<string, string> s_rewardKeys = new Dictionary<string, string>
        {
            { "SoftCurrency", Wallet.Soft },
            { "PremiumCurrency", Wallet.Premium },
            { "TrainingPoints", Wallet.Training },
            { "DraftTokens", Wallet.ScoutTickets },
            { "RecruitPoints", Wallet.Recruit },
            { "NewTalent", Wallet.NewTalent }
        };
        #endregion Constants

        #region Fields
        private readonly HashSet<int> m_playedTournaments = new HashSet<int>();
        #endregion Fields

        private void RegisterCompetitions()
        {
            On("/cf/campaign/details", true, call => AddCampaign(call, PlayerOf(call)));
            On("/cf/campaign/result", true, CampaignResult);
            On("/cf/bracket/details", true, call => AddBracket(call, PlayerOf(call)));
            On("/cf/bracket/start", true, StartBracket);
            On("/cf/bracket/result", true, BracketResult);
            On("/cf/bracket/claim_consolation", true, ClaimConsolation);
            On("/cf/bracket/reset", true, ResetBracket);
            On("/cf/gifts/update", true, UpdateGifts);
            On("/cf/gifts/claim", true, ClaimGift);
            On("/cf/tournament/leaderboard", true, TournamentLeaderboard);
            On("/cf/tournament/games_limit", true, call => AddGamesLimit(call, PlayerOf(call)));
            On("/cf/tournament/find_matchups", true, call => FindMatchups(call, false));
            On("/cf/tournament/buy_find_matchups", true, call => FindMatchups(call, true));
            On("/cf/tournament/result", true, TournamentResult);
            On("/cf/tournament/claim", true, call => ClaimTournamentReward(call, false));
            On("/cf/alliance_tournament/leaderboard", true, AllianceLeaderboard);
            On("/cf/alliance_tournament/contributions", true, AllianceContributions);
            On("/cf/alliance_tournament/claim", true, call => ClaimTournamentReward(call, true));
        }

        #region Campaign
        private static void AddCampaign(Call call, Player player)
        {
            call.Answer["campaign"] = new Dictionary<string, object>
            {
                { "trophies", player.Trophies.Select(t => (object)(long)t).ToList() }
            };
        }

        // The level the user plays next: after the last one won, or the last one if it was lost
        private static int CampaignProgress(Player player)
        {
            int count = player.Trophies.Count;
            return count > 0 && player.Trophies[count - 1] <= 0 ? count - 1 : count;
        }

        // The user's records as the client keeps them after the match, serialised: {stats, monthly_stats}
        private static void KeepStats(Player player, IDictionary<string, object> args)
        {
            player.Stats = Args.GetString(args, "stats", player.Stats);
            player.MonthlyStats = Args.GetString(args, "monthly_stats", player.MonthlyStats);
        }

        // {season, level, level_index, playoff, won, user_score, opponent_score, ...} -> {campaign, wallet, user,
        // season_complete_reward?, campaign_reward?}: trophies by the margin of a win (the best one kept); the
        // bowl game needs the season's cups, and its first win pays the season's rewards
        private void CampaignResult(Call call)
        {
            Player player = PlayerOf(call);
            KeepStats(player, call.Args);
            int seasonId = Args.GetInt(call.Args, "season", -1);
            int level = Args.GetInt(call.Args, "level", -1);
            int levelIndex = Args.GetInt(call.Args, "level_index", seasonId * LevelsPerSeason + level);
            GameData.CampaignSeason season = m_data.GetSeason(seasonId);
            if (season == null || level < 0 || level > season.NumMatches || levelIndex != seasonId * LevelsPerSeason + level)
            {
                throw Invalid(string.Format("no campaign level {0} of season {1}", level, seasonId));
            }
            if (levelIndex > CampaignProgress(player))
            {
                throw BadState("campaign level " + levelIndex + " is not open yet");
            }

            bool playoff = level == season.NumMatches;
            if (playoff)
            {
                int cups = 0;
                for (int i = seasonId * LevelsPerSeason; i < seasonId * LevelsPerSeason + season.NumMatches && i < player.Trophies.Count; i++)
                {
                    cups += Math.Max(0, player.Trophies[i]);
                }
                if (cups < season.CupRequirement)
                {
                    throw BadState(string.Format("the bowl game needs {0} cups, the user has {1}", season.CupRequirement, cups));
                }
            }

            bool won = Args.GetBool(call.Args, "won", false);
            int margin = Args.GetInt(call.Args, "user_score", 0) - Args.GetInt(call.Args, "opponent_score", 0);
            int earned = !won ? 0 : margin >= 21 ? 3 : margin >= 10 ? 2 : 1;
            int previous = levelIndex < player.Trophies.Count ? player.Trophies[levelIndex] : -1;
            if (levelIndex == player.Trophies.Count)
            {
                player.Trophies.Add(earned);
            }
            else
            {
                player.Trophies[levelIndex] = Math.Max(previous, earned);
            }

            ApplyMatch(call, player, "campaign");
            int newCups = earned - Math.Max(0, previous);
            if (newCups > 0)
            {
                AddPrestige(call, player, newCups);
            }
            if (playoff && won && previous <= 0)
            {
                PaySeasonRewards(call, player, seasonId);
            }

            AddCampaign(call, player);
            AddWallet(call, player);
        }

        private void PaySeasonRewards(Call call, Player player, int seasonId)
        {
            Dictionary<string, long> total = new Dictionary<string, long>();
            List<object> athletes = new List<object>();
            List<object> plays = new List<object>();
            foreach (GameData.CampaignReward reward in m_data.CampaignRewards.Where(r => r.Season == seasonId))
            {
                AddAmount(total, Wallet.Premium, Args.GetLong(reward.Data, "premium_currency", 0));
                AddAmount(total, Wallet.Soft, Args.GetLong(reward.Data, "soft_currency", 0));
                AddAmount(total, Wallet.Training, Args.GetLong(reward.Data, "training_points", 0));
                AddAmount(total, Wallet.Recruit, Args.GetLong(reward.Data, "recruit_points", 0));
                AddAmount(total, Wallet.ScoutTickets, Args.GetLong(reward.Data, "premium_scout_tokens", 0));
                AddAmount(total, Wallet.NewTalent, Args.GetLong(reward.Data, "new_talent_tokens", 0));

                foreach (object id in Args.GetList(reward.Data, "athletes") ?? new List<object>())
                {
                    GameData.AthleteDef athlete = m_data.GetAthlete((int)Args.ToLong(id, -1));
                    if (athlete != null)
                    {
                        athletes.Add(DraftAthlete(player, athlete));
                    }
                }
                foreach (object id in Args.GetList(reward.Data, "plays") ?? new List<object>())
                {
                    GameData.PlayDef play = m_data.GetPlay((int)Args.ToLong(id, -1));
                    if (play != null)
                    {
                        plays.Add(DraftPlay(player, play));
                    }
                }
            }

            Grant(player, "campaign season " + seasonId, total);
            call.Answer["season_complete_reward"] = total.ToDictionary(t => t.Key, t => (object)t.Value);
            if (athletes.Count > 0 || plays.Count > 0)
            {
                call.Answer["campaign_reward"] = new Dictionary<string, object> { { "athletes", athletes }, { "plays", plays } };
            }
        }

        private static void AddAmount(Dictionary<string, long> amounts, string key, long amount)
        {
            if (amount != 0)
            {
                long held;
                amounts.TryGetValue(key, out held);
                amounts[key] = held + amount;
            }
        }
        #endregion Campaign

        #region Daily bracket
        private static bool IsBracketRunning(BracketState bracket)
        {
            return bracket.Bracket >= 0 && bracket.CanContinue && bracket.Round < BracketRounds && bracket.Opponents.Count > 0;
        }

        // The slot of the round's opponent: round 0 plays slot 0, round 1 the winner of slots 1-2, round 2 of
        // 3-6, round 3 of 7-14 (the server decides those matches)
        private static int BracketOpponentSlot(BracketState bracket)
        {
            int start = (1 << bracket.Round) - 1;
            int size = 1 << bracket.Round;
            return start + Math.Abs(bracket.Bracket * 7 + bracket.Round * 3) % size;
        }

        private static Dictionary<string, object> BracketTeam(int teamId, int strength)
        {
            return new Dictionary<string, object> { { "bracket_team_id", (long)teamId }, { "strength", (long)strength } };
        }

        private static void AddBracket(Call call, Player player)
        {
            BracketState bracket = player.Bracket;
            int strength = Math.Max(0, bracket.Bracket);
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "bracket", (long)bracket.Bracket },
                { "round", (long)bracket.Round },
                { "end_time", bracket.EndTime },
                { "can_continue", bracket.CanContinue },
                { "opponents", bracket.Opponents.Select(id => (object)BracketTeam(id, strength)).ToList() }
            };
            if (IsBracketRunning(bracket))
            {
                int slot = BracketOpponentSlot(bracket);
                if (slot < bracket.Opponents.Count)
                {
                    data["current_opponent"] = BracketTeam(bracket.Opponents[slot], strength);
                }
            }
            call.Answer["daily_bracket"] = data;
        }

        // {} -> {daily_bracket}: the next bracket, with 15 teams of different schools; one a day
        private void StartBracket(Call call)
        {
            Player player = PlayerOf(call);
            BracketState bracket = player.Bracket;
            if (IsBracketRunning(bracket))
            {
                throw BadState("a bracket is running");
            }
            if (bracket.EndTime > Now)
            {
                throw BadState("the next bracket starts in " + (bracket.EndTime - Now) + " seconds");
            }
            BeginBracket(player, bracket.Bracket + 1);
            AddBracket(call, player);
        }

        private void BeginBracket(Player player, int number)
        {
            BracketState bracket = player.Bracket;
            bracket.Bracket = number;
            bracket.Round = 0;
            bracket.CanContinue = true;
            bracket.ConsolationClaimed = false;
            bracket.EndTime = (Today + 1) * SecondsPerDay;
            bracket.Opponents.Clear();

            List<int> teams = m_data.BracketTeamIds.OrderBy(id => m_random.Next()).ToList();
            HashSet<int> schools = new HashSet<int>();
            foreach (int team in teams)
            {
                if (bracket.Opponents.Count < BracketOpponents && schools.Add(m_data.BracketTeamSchools[team]))
                {
                    bracket.Opponents.Add(team);
                }
            }
            for (int i = 0; bracket.Opponents.Count < BracketOpponents && teams.Count > 0; i++)
            {
                bracket.Opponents.Add(teams[i % teams.Count]);
            }
        }

        // {bracket, round, won, ...} -> {daily_bracket, wallet, user}: a win moves to the next round, and winning
        // the last round pays every round's reward; a loss ends the bracket (its consolation can be claimed)
        private void BracketResult(Call call)
        {
            Player player = PlayerOf(call);
            KeepStats(player, call.Args);
            BracketState bracket = player.Bracket;
            if (!IsBracketRunning(bracket))
            {
                throw BadState("no bracket is running");
            }
            if (Args.GetInt(call.Args, "bracket", bracket.Bracket) != bracket.Bracket || Args.GetInt(call.Args, "round", bracket.Round) != bracket.Round)
            {
                throw BadState(string.Format("the bracket is at {0} round {1}", bracket.Bracket, bracket.Round));
            }

            if (Args.GetBool(call.Args, "won", false))
            {
                bracket.Round++;
                if (bracket.Round >= BracketRounds)
                {
                    bracket.CanContinue = false;
                    bracket.ConsolationClaimed = true;
                    Grant(player, "bracket won", Wallet.Premium, BracketRewards(player, BracketRounds));
                }
            }
            else
            {
                bracket.CanContinue = false;
            }

            ApplyMatch(call, player, "bracket");
            AddBracket(call, player);
            AddWallet(call, player);
        }

        // {} -> {daily_bracket, wallet}: the rewards of the rounds won in the bracket lost
        private void ClaimConsolation(Call call)
        {
            Player player = PlayerOf(call);
            BracketState bracket = player.Bracket;
            if (bracket.Bracket < 0 || bracket.CanContinue || bracket.ConsolationClaimed || bracket.Round >= BracketRounds)
            {
                throw BadState("no consolation to claim");
            }
            bracket.ConsolationClaimed = true;
            Grant(player, "bracket consolation", Wallet.Premium, BracketRewards(player, bracket.Round));
            AddBracket(call, player);
            AddWallet(call, player);
        }

        private long BracketRewards(Player player, int roundsWon)
        {
            int[] rewards = PriceRowOf(player).DailyBracketRoundRewards;
            long total = 0;
            for (int i = 0; i < roundsWon && i < rewards.Length; i++)
            {
                total += rewards[i];
            }
            return total;
        }

        // QA: {bracket, start_new} -> {daily_bracket}: back at that bracket, with none running or a new one started
        private void ResetBracket(Call call)
        {
            Player player = PlayerOf(call);
            int number = Math.Max(-1, Args.GetInt(call.Args, "bracket", 0));
            if (Args.GetBool(call.Args, "start_new", false))
            {
                BeginBracket(player, Math.Max(0, number));
            }
            else
            {
                player.Bracket = new BracketState { Bracket = number, EndTime = 0 };
            }
            AddBracket(call, player);
        }
        #endregion Daily bracket

        #region Daily gifts
        private void RefreshGifts(Player player)
        {
            if (player.GiftsExpiry > Now && player.Gifts.Count == GiftsPerDay)
            {
                return;
            }

            player.Gifts.Clear();
            player.ClaimedGifts.Clear();
            player.GiftsExpiry = (Today + 1) * SecondsPerDay;
            List<string> types = s_giftAmounts.Keys.ToList();
            for (int i = 0; i < GiftsPerDay; i++)
            {
                string type = types[RandomRange(0, types.Count)];
                int[] amounts = s_giftAmounts[type];
                // The smaller gifts come more often
                int tier = PickWeighted(amounts.Select((a, index) => 1.0 / (index + 1)).ToList());
                player.Gifts.Add(new DailyGift { Type = type, Amount = amounts[tier], StringId = tier + 1 });
            }
        }

        private static void AddGifts(Call call, Player player)
        {
            call.Answer["daily_gifts"] = new Dictionary<string, object>
            {
                { "timestamp", player.GiftsExpiry },
                { "gifts", player.Gifts.Select(g => (object)new Dictionary<string, object>
                    {
                        { "type", g.Type }, { "amount", (long)g.Amount }, { "string_id", (long)g.StringId }
                    }).ToList() },
                { "claimed_ids", player.ClaimedGifts.Select(i => (object)(long)i).ToList() }
            };
        }

        // {} -> {daily_gifts}: the day's gifts, new ones once the old have expired
        private void UpdateGifts(Call call)
        {
            Player player = PlayerOf(call);
            RefreshGifts(player);
            AddGifts(call, player);
        }

        // {ivi_watched} -> {daily_gifts, wallet}: the server opens one of the day's gifts at random, two a day
        private void ClaimGift(Call call)
        {
            Player player = PlayerOf(call);
            RefreshGifts(player);
            if (player.ClaimedGifts.Count >= GiftClaimsPerDay)
            {
                throw BadState("today's gifts are all claimed");
            }

            List<int> open = Enumerable.Range(0, player.Gifts.Count).Where(i => !player.ClaimedGifts.Contains(i)).ToList();
            int index = open[RandomRange(0, open.Count)];
            DailyGift gift = player.Gifts[index];
            player.ClaimedGifts.Add(index);
            Grant(player, "daily gift", gift.Type, gift.Amount);

            AddGifts(call, player);
            AddWallet(call, player);
        }
        #endregion Daily gifts

        #region Division tournaments
        private int CurrentTournamentId
        {
            get { return (int)(Now / TournamentLength); }
        }

        // The division by prestige: the price row's division_brackets hold each division's highest prestige,
        // from the lowest division up
        private int DivisionFor(Player player)
        {
            int[] brackets = PriceRowOf(player).DivisionBrackets;
            int division = LowestDivision;
            for (int i = 0; i < brackets.Length && player.PrestigeLevel > brackets[i]; i++)
            {
                division--;
            }
            return Math.Max(TopDivision, Math.Min(LowestDivision, division));
        }

        private static Dictionary<string, object> Reward(params object[] pairs)
        {
            Dictionary<string, object> reward = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                reward[(string)pairs[i]] = Convert.ToInt64(pairs[i + 1]);
            }
            return reward;
        }

        private static Dictionary<string, object> Tier(int minRank, int maxRank, Dictionary<string, object> reward)
        {
            return new Dictionary<string, object> { { "min_rank", (long)minRank }, { "max_rank", (long)maxRank }, { "reward", reward } };
        }

        // A division's prize tiers: the higher the division, the bigger the prizes
        private static List<object> DivisionTiers(int division)
        {
            int scale = LowestDivision + 1 - division;
            return new List<object>
            {
                Tier(1, 1, Reward("PremiumCurrency", 50 * scale, "SoftCurrency", 1000 * scale)),
                Tier(2, 3, Reward("PremiumCurrency", 25 * scale, "SoftCurrency", 500 * scale)),
                Tier(4, 10, Reward("SoftCurrency", 250 * scale, "TrainingPoints", 50)),
                Tier(11, LeaderboardSize, Reward("SoftCurrency", 100 * scale))
            };
        }

        private static List<object> AllianceTiers()
        {
            return new List<object>
            {
                Tier(1, 1, Reward("PremiumCurrency", 100, "DraftTokens", 1)),
                Tier(2, 3, Reward("PremiumCurrency", 50)),
                Tier(4, 10, Reward("SoftCurrency", 1000))
            };
        }

        private static Dictionary<string, object> TournamentEventData(int id, bool alliance)
        {
            List<object> partitions = new List<object>();
            if (alliance)
            {
                partitions.Add(new Dictionary<string, object> { { "id", 1L }, { "tiers", AllianceTiers() } });
            }
            else
            {
                for (int division = TopDivision; division <= LowestDivision; division++)
                {
                    partitions.Add(new Dictionary<string, object> { { "id", (long)division }, { "tiers", DivisionTiers(division) } });
                }
            }

            return new Dictionary<string, object>
            {
                { "id", (long)id },
                { "name", alliance ? "Tournament_Alliance" : "Tournament_Name" },
                { "end", (id + 1) * TournamentLength },
                { "rules", new Dictionary<string, object>
                    {
                        { "games_limit", (long)TournamentGamesLimit }, { "find_matchups_cost", (long)FindMatchupsCost }
                    } },
                { "partitions", partitions }
            };
        }

        private static Dictionary<string, object> TierRewardForRank(List<object> tiers, int rank)
        {
            foreach (Dictionary<string, object> tier in tiers)
            {
                if (rank >= Args.GetInt(tier, "min_rank", 1) && rank <= Args.GetInt(tier, "max_rank", 1))
                {
                    return (Dictionary<string, object>)tier["reward"];
                }
            }
            return null;
        }

        private void AddTournamentState(Call call, Player player, bool withResults)
        {
            int current = CurrentTournamentId;
            Dictionary<string, object> state = new Dictionary<string, object>
            {
                { "division", (long)player.Division },
                { "joined", player.TournamentScores.ContainsKey(current) },
                { "tournament", TournamentEventData(current, false) },
                { "limited_time_events", RunningLimitedTimeEvents() }
            };
            if (withResults)
            {
                state["results"] = player.TeamResults.Select(r => (object)ResultData(r, false)).ToList();
            }
            call.Answer["tournament_state"] = state;
        }

        private void AddAllianceTournament(Call call, Player player)
        {
            call.Answer["alliance_tournament"] = new Dictionary<string, object>
            {
                { "tournament", TournamentEventData(CurrentTournamentId, true) },
                { "results", player.AllianceResults.Select(r => (object)ResultData(r, true)).ToList() }
            };
        }

        private static Dictionary<string, object> ResultData(PendingResult result, bool alliance)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "tournament", result.Tournament },
                { "message_id", (long)result.MessageId },
                { alliance ? "alliance" : "user", result.Own },
                { "leaderboard", result.Leaderboard }
            };
            if (!alliance)
            {
                data["division"] = (long)result.Division;
            }
            return data;
        }

        private int GamesPlayed(Player player)
        {
            return player.TournamentEventPlayed == CurrentTournamentId ? player.TournamentGamesPlayed : 0;
        }

        private void AddGamesLimit(Call call, Player player)
        {
            call.Answer["games_limit"] = new Dictionary<string, object>
            {
                { "played", (long)GamesPlayed(player) }, { "limit", (long)TournamentGamesLimit }
            };
        }

        private void CheckCurrentEvent(Call call)
        {
            int eventId = Args.GetInt(call.Args, "event", CurrentTournamentId);
            if (eventId != CurrentTournamentId)
            {
                throw BadState("tournament " + eventId + " is not running");
            }
        }

        // The players of a division in an event, best first, as leaderboard lines
        private List<Dictionary<string, object>> DivisionStandings(int eventId, int division)
        {
            List<Player> players = AllPlayers
                .Where(p => p.TournamentScores.ContainsKey(eventId) && TournamentDivision(p, eventId) == division)
                .OrderByDescending(p => p.TournamentScores[eventId]).ThenBy(p => p.Id).ToList();
            return players.Select((p, index) => ScoreLine(p, p.TournamentScores[eventId], index + 1)).ToList();
        }

        private static int TournamentDivision(Player player, int eventId)
        {
            int division;
            return player.TournamentDivisions.TryGetValue(eventId, out division) ? division : player.Division;
        }

        private Dictionary<string, object> ScoreLine(Player player, long score, int rank)
        {
            Alliance alliance = AllianceOf(player);
            return new Dictionary<string, object>
            {
                { "user_id", player.Id },
                { "name", Escape(player.TeamName) },
                { "score", score },
                { "rank", (long)rank },
                { "prestige", (long)player.PrestigeLevel },
                { "team_design", (long)player.TeamDesign },
                { "team_colour", (long)player.TeamColor },
                { "team_logo", (long)player.TeamLogo },
                { "alliance_name", alliance != null ? Escape(alliance.Name) : string.Empty },
                { "alliance_logo", alliance != null ? (long)alliance.Logo : -1L },
                { "alliance_colour", alliance != null ? (long)alliance.Colour : -1L }
            };
        }

        // GET {event} -> {tournament_leaderboard: {division, user, leaderboard}}
        private void TournamentLeaderboard(Call call)
        {
            Player player = PlayerOf(call);
            CheckCurrentEvent(call);
            int eventId = CurrentTournamentId;
            int division = TournamentDivision(player, eventId);
            List<Dictionary<string, object>> standings = DivisionStandings(eventId, division);

            Dictionary<string, object> leaderboard = new Dictionary<string, object>
            {
                { "division", (long)division },
                { "leaderboard", standings.Take(LeaderboardSize).Cast<object>().ToList() }
            };
            Dictionary<string, object> own = standings.Find(line => Args.GetLong(line, "user_id", -1) == player.Id);
            leaderboard["user"] = own ?? ScoreLine(player, 0, -1);
            call.Answer["tournament_leaderboard"] = leaderboard;
        }

        // {event} -> {matchups, games_limit, tournament_state}: teams of the user's division to play (bracket
        // teams when too few users); buying pays premium currency for a new set of games
        private void FindMatchups(Call call, bool buy)
        {
            Player player = PlayerOf(call);
            CheckCurrentEvent(call);
            if (buy)
            {
                player.Wallet.Spend(Wallet.Premium, FindMatchupsCost);
                player.TournamentEventPlayed = CurrentTournamentId;
                player.TournamentGamesPlayed = 0;
                AddWallet(call, player);
            }
            else if (GamesPlayed(player) >= TournamentGamesLimit)
            {
                throw BadState("no tournament games left");
            }

            List<object> matchups = new List<object>();
            List<Player> rivals = AllPlayers.Where(p => p != player && p.Division == player.Division && p.Athletes.Count > 0)
                .OrderBy(p => m_random.Next()).Take(NumMatchups).ToList();
            foreach (Player rival in rivals)
            {
                matchups.Add(OpponentData(rival));
            }
            List<int> teams = m_data.BracketTeamIds.OrderBy(id => m_random.Next()).ToList();
            for (int i = 0; matchups.Count < NumMatchups && i < teams.Count; i++)
            {
                matchups.Add(BracketTeam(teams[i], player.PrestigeLevel));
            }

            call.Answer["matchups"] = matchups;
            AddGamesLimit(call, player);
            AddTournamentState(call, player, false);
        }

        // Another user's team as CFOpponent.LoadFromDictionary reads it, with its leaderboard rank
        private Dictionary<string, object> OpponentData(Player player)
        {
            Dictionary<string, object> record = PlayerRecord(player);
            Dictionary<string, object> opponent = new Dictionary<string, object>();
            foreach (string key in new[] { "id", "name", "team_design", "team_color", "team_logo", "prestige_level", "team_rating",
                "alliance_icon", "alliance_color", "alliance_boost", "alliance_boost_level", "athletes", "team", "plays", "playbook" })
            {
                opponent[key] = record[key];
            }
            int eventId = CurrentTournamentId;
            Dictionary<string, object> line = DivisionStandings(eventId, TournamentDivision(player, eventId))
                .Find(l => Args.GetLong(l, "user_id", -1) == player.Id);
            opponent["rank"] = line != null ? line["rank"] : -1L;
            return opponent;
        }

        // {event, points, opponent_rank, won, ...} -> {tournament_state, games_limit, wallet, user}
        private void TournamentResult(Call call)
        {
            Player player = PlayerOf(call);
            KeepStats(player, call.Args);
            CheckCurrentEvent(call);
            int eventId = CurrentTournamentId;
            if (GamesPlayed(player) >= TournamentGamesLimit)
            {
                throw BadState("no tournament games left");
            }

            player.TournamentGamesPlayed = GamesPlayed(player) + 1;
            player.TournamentEventPlayed = eventId;
            long points = Math.Max(0, Args.GetLong(call.Args, "points", 0));
            if (!player.TournamentScores.ContainsKey(eventId))
            {
                player.TournamentScores[eventId] = 0;
                player.TournamentDivisions[eventId] = player.Division;
            }
            player.TournamentScores[eventId] += points;
            m_playedTournaments.Add(eventId);

            Alliance alliance = AllianceOf(player);
            if (alliance != null)
            {
                Dictionary<long, long> scores;
                if (!alliance.TournamentScores.TryGetValue(eventId, out scores))
                {
                    scores = new Dictionary<long, long>();
                    alliance.TournamentScores[eventId] = scores;
                }
                long held;
                scores.TryGetValue(player.Id, out held);
                scores[player.Id] = held + points;
            }

            ApplyMatch(call, player, "tournament");
            AddGamesLimit(call, player);
            AddTournamentState(call, player, false);
        }

        // {event, message_id[, alliance_id]} -> {wallet, tournament_state|alliance_tournament}
        private void ClaimTournamentReward(Call call, bool alliance)
        {
            Player player = PlayerOf(call);
            int messageId = Args.GetInt(call.Args, "message_id", -1);
            List<PendingResult> results = alliance ? player.AllianceResults : player.TeamResults;
            PendingResult result = results.Find(r => r.MessageId == messageId);
            if (result == null)
            {
                throw BadState("no tournament reward " + messageId + " to claim");
            }

            Dictionary<string, long> amounts = new Dictionary<string, long>();
            foreach (KeyValuePair<string, object> entry in result.Reward)
            {
                string key;
                if (s_rewardKeys.TryGetValue(entry.Key, out key))
                {
                    AddAmount(amounts, key, Args.ToLong(entry.Value, 0));
                }
            }
            Grant(player, (alliance ? "alliance tournament " : "tournament ") + result.EventId, amounts);
            results.Remove(result);

            Account account = FindAccount(player.Id);
            InboxMessage message = account != null ? account.Messages.Find(m => m.Id == messageId) : null;
            if (message != null)
            {
                message.Read = true;
                message.Claimed = true;
            }

            AddWallet(call, player);
            if (alliance)
            {
                AddAllianceTournament(call, player);
            }
            else
            {
                AddTournamentState(call, player, true);
            }
        }
        #endregion Division tournaments

        #region Alliance tournaments
        // The alliances that scored in an event, best first
        private List<Dictionary<string, object>> AllianceStandings(int eventId)
        {
            List<KeyValuePair<Alliance, long>> scored = m_alliances.Values
                .Where(a => a.TournamentScores.ContainsKey(eventId))
                .Select(a => new KeyValuePair<Alliance, long>(a, a.TournamentScores[eventId].Values.Sum()))
                .OrderByDescending(p => p.Value).ThenBy(p => p.Key.Id).ToList();
            return scored.Select((p, index) => AllianceScoreLine(p.Key, p.Value, index + 1)).ToList();
        }

        private static Dictionary<string, object> AllianceScoreLine(Alliance alliance, long score, int rank)
        {
            return new Dictionary<string, object>
            {
                { "alliance_id", (long)alliance.Id },
                { "alliance_name", Escape(alliance.Name) },
                { "alliance_logo", (long)alliance.Logo },
                { "alliance_colour", (long)alliance.Colour },
                { "score", score },
                { "rank", (long)rank }
            };
        }

        // GET {event, alliance_id} -> {alliance_leaderboard: {alliance, leaderboard}}
        private void AllianceLeaderboard(Call call)
        {
            Player player = PlayerOf(call);
            CheckCurrentEvent(call);
            List<Dictionary<string, object>> standings = AllianceStandings(CurrentTournamentId);
            Dictionary<string, object> leaderboard = new Dictionary<string, object>
            {
                { "leaderboard", standings.Take(LeaderboardSize).Cast<object>().ToList() }
            };
            Alliance alliance = AllianceOf(player);
            if (alliance != null)
            {
                Dictionary<string, object> own = standings.Find(line => Args.GetLong(line, "alliance_id", -1) == alliance.Id);
                leaderboard["alliance"] = own ?? AllianceScoreLine(alliance, 0, -1);
            }
            call.Answer["alliance_leaderboard"] = leaderboard;
        }

        // GET {event, alliance_id} -> {contributions: [{user_id, score, rank}]}: the user's alliance members
        private void AllianceContributions(Call call)
        {
            CheckCurrentEvent(call);
            Alliance alliance = MyAlliance(call, Alliance.Member);
            Dictionary<long, long> scores;
            if (!alliance.TournamentScores.TryGetValue(CurrentTournamentId, out scores))
            {
                scores = new Dictionary<long, long>();
            }
            call.Answer["contributions"] = scores.OrderByDescending(s => s.Value).ThenBy(s => s.Key)
                .Select((s, index) => (object)new Dictionary<string, object>
                {
                    { "user_id", s.Key }, { "score", s.Value }, { "rank", (long)(index + 1) }
                }).ToList();
        }
        #endregion Alliance tournaments

        #region Ended tournaments
        // Each ended tournament pays out once: the ranked teams of each division and the members of the ranked
        // alliances get a result and an inbox message carrying their tier's reward
        private void ProcessEndedTournaments()
        {
            int current = CurrentTournamentId;
            foreach (int eventId in m_playedTournaments.Where(id => id < current).ToList())
            {
                m_playedTournaments.Remove(eventId);
                Dictionary<string, object> teamEvent = TournamentEventData(eventId, false);
                for (int division = TopDivision; division <= LowestDivision; division++)
                {
                    List<Dictionary<string, object>> standings = DivisionStandings(eventId, division);
                    List<object> top = standings.Take(LeaderboardSize).Cast<object>().ToList();
                    foreach (Dictionary<string, object> line in standings)
                    {
                        Dictionary<string, object> reward = TierRewardForRank(DivisionTiers(division), Args.GetInt(line, "rank", -1));
                        Player player = FindPlayer(Args.GetLong(line, "user_id", -1));
                        if (reward != null && player != null)
                        {
                            AddPendingResult(player, player.TeamResults, TournamentRewardMessage, eventId, division, teamEvent, line, top, reward);
                        }
                    }
                }

                Dictionary<string, object> allianceEvent = TournamentEventData(eventId, true);
                List<Dictionary<string, object>> allianceStandings = AllianceStandings(eventId);
                List<object> allianceTop = allianceStandings.Take(LeaderboardSize).Cast<object>().ToList();
                foreach (Dictionary<string, object> line in allianceStandings)
                {
                    Dictionary<string, object> reward = TierRewardForRank(AllianceTiers(), Args.GetInt(line, "rank", -1));
                    Alliance alliance;
                    if (reward == null || !m_alliances.TryGetValue(Args.GetInt(line, "alliance_id", -1), out alliance))
                    {
                        continue;
                    }
                    foreach (AllianceMemberState member in alliance.Members)
                    {
                        Player player = FindPlayer(member.UserId);
                        if (player != null)
                        {
                            AddPendingResult(player, player.AllianceResults, AllianceTournamentRewardMessage, eventId, 1, allianceEvent, line, allianceTop, reward);
                        }
                    }
                }
            }
        }

        private void AddPendingResult(Player player, List<PendingResult> results, int messageType, int eventId, int division,
            Dictionary<string, object> tournament, Dictionary<string, object> own, List<object> leaderboard, Dictionary<string, object> reward)
        {
            Account account = FindAccount(player.Id);
            if (account == null)
            {
                return;
            }

            Dictionary<string, object> content = new Dictionary<string, object>(reward);
            content["event"] = (long)eventId;
            content["rank"] = own["rank"];
            content["division"] = (long)division;
            InboxMessage message = SendToUser(account, messageType, content, 0, -1);
            message.EventId = eventId;

            results.Add(new PendingResult
            {
                EventId = eventId,
                MessageId = message.Id,
                Division = division,
                Tournament = tournament,
                Own = own,
                Leaderboard = leaderboard,
                Reward = reward
            });
        }
        #endregion Ended tournaments
    }
}
