// Stand-in for the CF game API and the FenbeLio platform API: the game data, the CF user record, the team,
// athlete training and the campus.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
    internal partial class Game
    {
        #region Constants
        private const int StartPremium = 50;
        private const int StartSoft = 1000;
        private const int StartTraining = 200;
        private const int StartScoutTickets = 1;
        private const int StartPepTalks = 1;
        private const int MaxTeamNameLength = 32;
        private const int CampusStadium = 0;
        private const int CampusTraining = 1;
        #endregion Constants

        private void RegisterTeam()
        {
            OnPrefix("/cf/game_data/", false, GetGameData);
            On("/cf/user/login", true, CFLogin);
            On("/cf/user/refresh", true, CFRefresh);
            On("/cf/user/update_team", true, UpdateTeam);
            On("/cf/user/update_team_design", true, UpdateTeamDesign);
            On("/cf/athlete/train", true, TrainAthlete);
            On("/cf/athlete/update_dream", true, UpdateDream);
            On("/cf/campus/upgrade", true, UpgradeCampus);
        }

        #region Game data
        // GET /cf/game_data/<data key>?version=N -> the database dump; only its version when the client's is current
        private void GetGameData(Call call)
        {
            string key = call.Path.Substring("/cf/game_data/".Length);
            Dictionary<string, object> dump = m_data.GetDump(key);
            if (dump == null)
            {
                throw Invalid("no game data " + key);
            }

            long version = Args.GetLong(dump, "version", 0);
            if (Args.GetLong(call.Args, "version", -1) >= version)
            {
                call.Answer["version"] = version;
                return;
            }
            foreach (KeyValuePair<string, object> entry in dump)
            {
                call.Answer[entry.Key] = entry.Value;
            }
        }
        #endregion Game data

        #region The user record
        /// <summary>
        /// A new team: the first athlete of each position (lowest rarity), the common plays, a starting wallet.
        /// </summary>
        private Player CreatePlayer(Account account)
        {
            Player player = new Player();
            player.Id = account.Id;
            player.TeamName = account.Alias ?? string.Empty;
            player.CostRow = m_data.PriceRows[0].Id;
            player.NextFreeScout = Now;

            player.Wallet.Set(Wallet.Premium, StartPremium);
            player.Wallet.Set(Wallet.Soft, StartSoft);
            player.Wallet.Set(Wallet.Training, StartTraining);
            player.Wallet.Set(Wallet.ScoutTickets, StartScoutTickets);
            for (int i = 0; i < Wallet.NumPepTalks; i++)
            {
                player.Wallet.Set("pt" + i, StartPepTalks);
            }

            for (int position = 0; position < GameData.NumPositions; position++)
            {
                GameData.AthleteDef starter = m_data.Athletes.Where(a => a.Position == position)
                    .OrderBy(a => a.Rarity).ThenBy(a => a.Id).FirstOrDefault();
                if (starter != null)
                {
                    player.Athletes[starter.Id] = new AthleteState { Id = starter.Id };
                    player.Team[position] = starter.Id;
                }
            }

            int lowestRarity = m_data.Plays.Count > 0 ? m_data.Plays.Min(p => p.Rarity) : 0;
            foreach (GameData.PlayDef play in m_data.Plays.Where(p => p.Rarity == lowestRarity).OrderBy(p => p.Id))
            {
                player.Plays[play.Id] = new PlayState { Id = play.Id };
                if (!play.IsSpecialTeams && player.Playbook.Count < 8)
                {
                    player.Playbook.Add(play.Id);
                }
            }

            player.Division = DivisionFor(player);
            return player;
        }

        /// <summary>
        /// The whole CF user record, as CFUser.LoadFromData reads it.
        /// </summary>
        private Dictionary<string, object> PlayerRecord(Player player)
        {
            Alliance alliance = AllianceOf(player);
            int boostId = -1;
            int boostLevel = 0;
            if (alliance != null)
            {
                TreasuryEvent previous = GetTreasuryEvent(alliance, CurrentTreasuryEventId - 1, false);
                if (previous != null)
                {
                    boostId = m_data.BoostIdForRoll(previous.BoostRoll);
                    boostLevel = boostId >= 0 ? m_data.BoostLevelForWins(previous.Wins) : 0;
                }
            }

            int designs = Math.Max(1, m_data.NumTeamDesigns - 1);
            return new Dictionary<string, object>
            {
                { "id", player.Id },
                { "name", player.TeamName },
                { "nuf", (long)player.NufStep },
                { "context_nuf", player.ContextNuf },
                { "cost_row", (long)player.CostRow },
                { "prestige_level", (long)player.PrestigeLevel },
                { "prestige_points", (long)player.PrestigePoints },
                { "prestige_next", (long)PrestigeForNextLevel(player.PrestigeLevel) },
                { "fans", (long)player.Fans },
                { "stadium_level", (long)player.StadiumLevel },
                { "training_level", (long)player.TrainingLevel },
                { "team_design", (long)player.TeamDesign },
                { "team_color", (long)player.TeamColor },
                { "team_logo", (long)player.TeamLogo },
                { "designs", Enumerable.Range(0, designs).Select(i => (object)(long)i).ToList() },
                { "vip_designs", Enumerable.Range(designs, m_data.NumTeamDesigns - designs).Select(i => (object)(long)i).ToList() },
                { "team_rating", TeamRating(player) },
                { "alliance_icon", alliance != null ? (long)alliance.Logo : -1L },
                { "alliance_color", alliance != null ? (long)alliance.Colour : -1L },
                { "alliance_boost", (long)boostId },
                { "alliance_boost_level", (long)boostLevel },
                { "wallet", player.Wallet.ToData() },
                { "athletes", player.Athletes.Values.OrderBy(a => a.Id).Select(a => (object)a.ToData()).ToList() },
                { "team", TeamData(player) },
                { "plays", player.Plays.Values.OrderBy(p => p.Id).Select(p => (object)p.ToData()).ToList() },
                { "playbook", player.Playbook.Select(id => (object)(long)id).ToList() },
                { "stats", player.Stats },
                { "monthly_stats", player.MonthlyStats }
            };
        }

        private static List<object> TeamData(Player player)
        {
            return player.Team.Select(id => (object)(long)id).ToList();
        }

        /// <summary>
        /// The record and the state of every mode, as a login or refresh answers.
        /// </summary>
        private void AddFullState(Call call, Player player, bool withAllianceMembers = true)
        {
            call.Answer["user"] = PlayerRecord(player);
            call.Answer["wallet"] = player.Wallet.ToData();
            AddCampaign(call, player);
            AddBracket(call, player);
            if (player.Gifts.Count > 0)
            {
                AddGifts(call, player);
            }
            AddTournamentState(call, player, true);
            AddAllianceTournament(call, player);
            AddAllianceState(call, player, withAllianceMembers);
            AddRecruitStatus(call, player);
            AddDirectOffers(call, player);
            call.Answer["last_gacha"] = player.LastGacha ?? new Dictionary<string, object>();
        }

        // {client_version, platform, language} -> {user: {record}, ...every mode's state}
        private void CFLogin(Call call)
        {
            CheckClientVersion(call);
            AddFullState(call, PlayerOf(call));
            // The treasury's boosts are game data, which the client loads after the login: its later answers bring it
            call.Answer.Remove("alliance_boost");
        }

        // {} -> {user: {record}, ...}; the alliance without its members, whom the client keeps while the user manages them
        private void CFRefresh(Call call)
        {
            AddFullState(call, PlayerOf(call), false);
        }

        // The team's rating: the mean power of its athletes (their stats grown with their levels)
        private double TeamRating(Player player)
        {
            double total = 0.0;
            int count = 0;
            foreach (int id in player.Team)
            {
                GameData.AthleteDef definition = m_data.GetAthlete(id);
                AthleteState athlete;
                if (definition == null || !player.Athletes.TryGetValue(id, out athlete))
                {
                    continue;
                }
                double power = 1.0 + 0.05 * (athlete.Level - 1) + (athlete.IsLegend ? 0.1 : 0.0);
                total += definition.Stats.Average() * power;
                count++;
            }
            return count > 0 ? Math.Round(total / count, 1) : 0.0;
        }
        #endregion The user record

        #region Team
        // {team: [athlete definition ids by position, 0 for none], playbook?: [play ids]} -> {user: {team, playbook}}
        private void UpdateTeam(Call call)
        {
            Player player = PlayerOf(call);
            IList<object> ids = Args.GetList(call.Args, "team");
            if (ids == null)
            {
                throw Invalid("no team");
            }

            int[] team = (int[])player.Team.Clone();
            HashSet<int> positionsSet = new HashSet<int>();
            foreach (object raw in ids)
            {
                int id = (int)Args.ToLong(raw, 0);
                if (id <= 0)
                {
                    continue;
                }
                GameData.AthleteDef definition = m_data.GetAthlete(id);
                if (definition == null || !player.Athletes.ContainsKey(id))
                {
                    throw BadState("the user has no athlete " + id);
                }
                if (!positionsSet.Add(definition.Position))
                {
                    throw BadState("two athletes for position " + definition.Position);
                }
                team[definition.Position] = id;
            }

            IList<object> playIds = Args.GetList(call.Args, "playbook");
            List<int> playbook = playIds != null ? playIds.Select(raw => (int)Args.ToLong(raw, 0)).ToList() : player.Playbook;
            foreach (int id in playbook.Where(id => !player.Plays.ContainsKey(id)))
            {
                throw BadState("the user has no play " + id);
            }

            player.Team = team;
            player.Playbook = playbook;
            AddUserFields(call, new Dictionary<string, object>
            {
                { "team", TeamData(player) },
                { "playbook", player.Playbook.Select(id => (object)(long)id).ToList() },
                { "team_rating", TeamRating(player) }
            });
        }

        // {team_name, team_design, team_color, team_logo} -> {user: {name, team_design, team_color, team_logo}}
        private void UpdateTeamDesign(Call call)
        {
            Player player = PlayerOf(call);
            string name = Args.GetString(call.Args, "team_name", string.Empty).Trim();
            int design = Args.GetInt(call.Args, "team_design", player.TeamDesign);
            int color = Args.GetInt(call.Args, "team_color", player.TeamColor);
            int logo = Args.GetInt(call.Args, "team_logo", player.TeamLogo);

            if (name.Length > MaxTeamNameLength)
            {
                throw Invalid("the team name is longer than " + MaxTeamNameLength);
            }
            int freeDesigns = Math.Max(1, m_data.NumTeamDesigns - 1);
            bool designAllowed = design >= 0 && (design < freeDesigns || (design < m_data.NumTeamDesigns && IsSubscribed(player)));
            if (!designAllowed)
            {
                throw BadState("uniform design " + design + " is locked");
            }
            if (color < 0 || logo < 0 || logo >= m_data.NumTeamLogos)
            {
                throw Invalid("no such colour or logo");
            }

            if (name.Length > 0)
            {
                player.TeamName = name;
            }
            player.TeamDesign = design;
            player.TeamColor = color;
            player.TeamLogo = logo;
            AddUserFields(call, new Dictionary<string, object>
            {
                { "name", player.TeamName },
                { "team_design", (long)design },
                { "team_color", (long)color },
                { "team_logo", (long)logo }
            });
        }
        #endregion Team

        #region Athletes
        // {athlete_id} -> {athlete, user: {prestige...}, wallet, prestige_reward?}: one level (tp), or the star up
        // (sc and copies) that a full level bar waits for; the last star up makes a legend (rp reward)
        private void TrainAthlete(Call call)
        {
            Player player = PlayerOf(call);
            AthleteState athlete = OwnedAthlete(player, Args.GetInt(call.Args, "athlete_id", -1));
            GameData.AthleteDef definition = m_data.GetAthlete(athlete.Id);
            GameData.PriceRow row = PriceRowOf(player);
            if (athlete.IsLegend)
            {
                throw BadState("a legend trains no more");
            }

            int maxLevel = (definition.Rarity + 1) * GameData.LevelsPerEvo;
            if (athlete.Level % GameData.LevelsPerEvo == 0 && athlete.Level / GameData.LevelsPerEvo > athlete.EvoLevel)
            {
                int copiesNeeded = GameData.ValueAt(row.DupesRequiredPerEvo, athlete.EvoLevel);
                if (athlete.NumDupes < copiesNeeded)
                {
                    throw BadState(string.Format("the star up needs {0} copies, the user has {1}", copiesNeeded, athlete.NumDupes));
                }
                player.Wallet.Spend(Wallet.Soft, GameData.ValueAt(row.StarUpCostPerEvo, athlete.EvoLevel));
                athlete.EvoLevel++;
                if (athlete.Level >= maxLevel)
                {
                    athlete.IsLegend = true;
                    Grant(player, "legend", Wallet.Recruit, 50 * (definition.Rarity + 1));
                }
                AddPrestige(call, player, 5);
            }
            else
            {
                if (athlete.Level >= maxLevel)
                {
                    throw BadState("the athlete is at its highest level");
                }
                player.Wallet.Spend(Wallet.Training, GameData.ValueAt(row.TrainingCostPerLevel, athlete.Level - 1));
                athlete.Level++;
                AddPrestige(call, player, 1);
            }

            call.Answer["athlete"] = athlete.ToData();
            AddUserFields(call, new Dictionary<string, object> { { "team_rating", TeamRating(player) } });
            AddWallet(call, player);
        }

        // {athlete_id, dream_progress (0 to 1)} -> {athlete}
        private void UpdateDream(Call call)
        {
            Player player = PlayerOf(call);
            AthleteState athlete = OwnedAthlete(player, Args.GetInt(call.Args, "athlete_id", -1));
            double progress = Args.GetDouble(call.Args, "dream_progress", athlete.DreamProgress);
            athlete.DreamProgress = Math.Max(0.0, Math.Min(1.0, progress));
            call.Answer["athlete"] = athlete.ToData();
        }

        private static AthleteState OwnedAthlete(Player player, int id)
        {
            AthleteState athlete;
            if (!player.Athletes.TryGetValue(id, out athlete))
            {
                throw BadState("the user has no athlete " + id);
            }
            return athlete;
        }

        /// <summary>
        /// Adds prestige points; each level reached pays premium and soft currency ("prestige_reward").
        /// </summary>
        private void AddPrestige(Call call, Player player, int points)
        {
            player.PrestigePoints += points;
            long premium = 0;
            long soft = 0;
            while (player.PrestigePoints >= PrestigeForNextLevel(player.PrestigeLevel))
            {
                player.PrestigePoints -= PrestigeForNextLevel(player.PrestigeLevel);
                player.PrestigeLevel++;
                premium += 10 + 5 * player.PrestigeLevel;
                soft += 250 * player.PrestigeLevel;
            }

            if (premium > 0 || soft > 0)
            {
                Grant(player, "prestige", new Dictionary<string, long> { { Wallet.Premium, premium }, { Wallet.Soft, soft } });
                call.Answer["prestige_reward"] = new Dictionary<string, object> { { Wallet.Premium, premium }, { Wallet.Soft, soft } };
                player.Division = DivisionFor(player);
            }

            AddUserFields(call, new Dictionary<string, object>
            {
                { "prestige_level", (long)player.PrestigeLevel },
                { "prestige_points", (long)player.PrestigePoints },
                { "prestige_next", (long)PrestigeForNextLevel(player.PrestigeLevel) }
            });
        }

        private static int PrestigeForNextLevel(int level)
        {
            return 20 * (level + 1);
        }
        #endregion Athletes

        #region Campus
        // {type: 0 stadium, 1 training} -> {user: {stadium_level|training_level}, wallet}
        private void UpgradeCampus(Call call)
        {
            Player player = PlayerOf(call);
            int type = Args.GetInt(call.Args, "type", -1);
            if (type != CampusStadium && type != CampusTraining)
            {
                throw Invalid("no campus building " + type);
            }

            int level = type == CampusStadium ? player.StadiumLevel : player.TrainingLevel;
            GameData.CampusUpgrade upgrade = m_data.GetCampusUpgrade(type, level + 1);
            if (upgrade == null)
            {
                throw BadState("the building is at its highest level");
            }
            if (player.PrestigeLevel < upgrade.PrestigeRequired)
            {
                throw BadState("the upgrade needs prestige " + upgrade.PrestigeRequired);
            }
            player.Wallet.Spend(Wallet.Soft, upgrade.Cost);

            if (type == CampusStadium)
            {
                player.StadiumLevel++;
                AddUserFields(call, new Dictionary<string, object> { { "stadium_level", (long)player.StadiumLevel } });
            }
            else
            {
                player.TrainingLevel++;
                AddUserFields(call, new Dictionary<string, object> { { "training_level", (long)player.TrainingLevel } });
            }
            AddWallet(call, player);
        }

        private int CampusEffect(int type, int level)
        {
            GameData.CampusUpgrade upgrade = m_data.GetCampusUpgrade(type, level);
            return upgrade != null ? upgrade.Effect : 0;
        }
        #endregion Campus

        #region Matches
        /// <summary>
        /// What every match played pays, whatever its mode: the record, fans up to the stadium's capacity and
        /// the soft currency they bring, training points from the training ground, and a treasury win for the
        /// alliance. Adds the changed user fields and the wallet to the answer.
        /// </summary>
        private void ApplyMatch(Call call, Player player, string mode)
        {
            bool won = Args.GetBool(call.Args, "won", false);
            int userScore = Args.GetInt(call.Args, "user_score", 0);
            int opponentScore = Args.GetInt(call.Args, "opponent_score", 0);

            int trainingEffect = Math.Max(1, CampusEffect(CampusTraining, player.TrainingLevel));
            if (won)
            {
                player.MatchesWon++;
                int capacity = Math.Max(0, CampusEffect(CampusStadium, player.StadiumLevel));
                int margin = Math.Max(0, userScore - opponentScore);
                player.Fans = Math.Min(capacity, player.Fans + 50 + 5 * margin);
                long soft = player.Fans / PriceRowOf(player).FansScRewardDenominator;
                Grant(player, mode + " win", new Dictionary<string, long> { { Wallet.Soft, soft }, { Wallet.Training, 5 * trainingEffect } });
                AddTreasuryWin(player);
            }
            else
            {
                player.MatchesLost++;
                Grant(player, mode + " match", Wallet.Training, trainingEffect);
            }

            AddUserFields(call, new Dictionary<string, object> { { "fans", (long)player.Fans } });
            AddWallet(call, player);
        }
        #endregion Matches
    }
}
