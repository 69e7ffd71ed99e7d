// Stand-in for the CF game API and the FenbeLio platform API: achievements, the new user flow, the CF inbox
// calls and the QA calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
    internal partial class Game
    {
        #region Constants
        private const int InboxTipMessage = 2;

        // Gift keys that inbox messages use for the wallet's currencies
        private static readonly Dictionary<string, string> s_giftKeys = new Dictionary<string, string>
        {
            { Wallet.Premium, Wallet.Premium }, { Wallet.Soft, Wallet.Soft }, { Wallet.Training, Wallet.Training },
            { Wallet.Recruit, Wallet.Recruit }, { Wallet.ScoutTickets, Wallet.ScoutTickets }, { Wallet.NewTalent, Wallet.NewTalent },
            { "PremiumCurrency", Wallet.Premium }, { "SoftCurrency", Wallet.Soft }, { "TrainingPoints", Wallet.Training },
            { "RecruitPoints", Wallet.Recruit }, { "NewTalentToken", Wallet.NewTalent }, { "tokens", Wallet.ScoutTickets },
            { "talent", Wallet.NewTalent }
        };
        #endregion Constants

        private void RegisterMisc()
        {
            On("/cf/achievement/complete", true, CompleteAchievement);
            On("/cf/nuf/update", true, call => UpdateNuf(call, false));
            On("/cf/nuf/update_reset_slots", true, call => UpdateNuf(call, true));
            On("/cf/inbox/send_tip", true, SendTip);
            On("/cf/inbox/claim_global_gift", true, ClaimGlobalGift);
            On("/cf/qa/get_user", true, QAGetUser);
            On("/cf/qa/update_user", true, QAUpdateUser);
            On("/cf/qa/copy_user", true, QACopyUser);
            On("/cf/qa/reward_records", true, QARewardRecords);
            On("/cf/qa/sync_alliance", true, QASyncAlliance);
            On("/cf/qa/alliance_treasury", true, QAAllianceTreasury);
            On("/cf/qa/alliance_treasury_settings", true, QAAllianceTreasurySettings);
        }

        #region Achievements
        // {id, tier, progress, reward} -> {wallet, achievements}: the reward of the achievement's next tier, once
        // its goal is reached (the reward is the tier database's, in premium currency)
        private void CompleteAchievement(Call call)
        {
            Player player = PlayerOf(call);
            int id = Args.GetInt(call.Args, "id", -1);
            int collected;
            player.AchievementTiers.TryGetValue(id, out collected);

            GameData.AchievementTier tier = m_data.GetAchievementTier(id, collected);
            if (tier == null)
            {
                throw m_data.AchievementTiers.Any(t => t.AchievementId == id) ? BadState("achievement " + id + " is complete") : Invalid("no achievement " + id);
            }
            if (Args.GetInt(call.Args, "tier", collected) != collected)
            {
                throw BadState(string.Format("achievement {0} is at tier {1}", id, collected));
            }
            double progress = Args.GetDouble(call.Args, "progress", 0.0);
            if (progress < tier.Goal)
            {
                throw BadState(string.Format("achievement {0} tier {1} needs {2}, progress is {3}", id, collected, tier.Goal, progress));
            }

            Grant(player, "achievement " + id, Wallet.Premium, tier.Reward);
            player.AchievementTiers[id] = collected + 1;
            AddWallet(call, player);
            call.Answer["achievements"] = new List<object>
            {
                new Dictionary<string, object> { { "id", (long)id }, { "tier", (long)(collected + 1) }, { "progress", progress } }
            };
        }
        #endregion Achievements

        #region New user flow
        // {nuf_step, context_nuf} -> {user: {nuf, context_nuf}}; resetting the slots also gives a new set of
        // tournament games
        private void UpdateNuf(Call call, bool resetSlots)
        {
            Player player = PlayerOf(call);
            player.NufStep = Args.GetInt(call.Args, "nuf_step", player.NufStep);
            player.ContextNuf = Args.GetLong(call.Args, "context_nuf", player.ContextNuf);
            AddUserFields(call, new Dictionary<string, object> { { "nuf", (long)player.NufStep }, { "context_nuf", player.ContextNuf } });

            if (resetSlots)
            {
                player.TournamentEventPlayed = CurrentTournamentId;
                player.TournamentGamesPlayed = 0;
                AddGamesLimit(call, player);
            }
        }
        #endregion New user flow

        #region Inbox
        // {character, text, type} -> {}: the tip goes into the user's own inbox
        private void SendTip(Call call)
        {
            string text = Args.GetString(call.Args, "text", string.Empty);
            if (string.IsNullOrEmpty(text))
            {
                throw Invalid("the tip has no text");
            }
            SendToUser(call.Account, Args.GetInt(call.Args, "type", InboxTipMessage), new Dictionary<string, object>
            {
                { "character", Args.GetString(call.Args, "character", string.Empty) },
                { "text", text }
            }, 0, -1);
        }

        // {guid} -> {wallet}: the gift of an app-wide message, once a user
        private void ClaimGlobalGift(Call call)
        {
            Player player = PlayerOf(call);
            string guid = Args.GetString(call.Args, "guid", string.Empty);
            InboxMessage message = m_appMessages.Find(m => "app:" + m.Id == guid);
            if (message == null)
            {
                throw Invalid("no global gift " + guid);
            }
            if (call.Account.ReadAppMessages.Contains(message.Id))
            {
                throw BadState("the gift was already claimed");
            }
            if (IsExpired(message, Now))
            {
                throw BadState("the gift has expired");
            }

            Dictionary<string, long> amounts = new Dictionary<string, long>();
            foreach (KeyValuePair<string, object> entry in message.Content)
            {
                string key;
                if (s_giftKeys.TryGetValue(entry.Key, out key))
                {
                    AddAmount(amounts, key, Args.ToLong(entry.Value, 0));
                }
            }
            Grant(player, "global gift " + guid, amounts);
            call.Account.ReadAppMessages.Add(message.Id);
            AddWallet(call, player);
        }
        #endregion Inbox

        #region QA
        private Player QATarget(Call call)
        {
            long id = Args.GetLong(call.Args, "user_id", 0);
            if (id <= 0)
            {
                string teamName = Args.GetString(call.Args, "team_name", null);
                if (!string.IsNullOrEmpty(teamName))
                {
                    Player named = AllPlayers.FirstOrDefault(p => string.Equals(p.TeamName, teamName, StringComparison.OrdinalIgnoreCase));
                    if (named == null)
                    {
                        throw new ServerError(ServerError.UserNotFound, "no team called " + teamName);
                    }
                    return named;
                }
                return PlayerOf(call);
            }

            Account account = FindAccount(id);
            if (account == null)
            {
                throw new ServerError(ServerError.UserNotFound, "no user " + id);
            }
            if (account.Player == null)
            {
                account.Player = CreatePlayer(account);
            }
            return account.Player;
        }

        // A user as the QA menus read it; the caller's own also updates the client's record
        private void AddQAUser(Call call, Player target)
        {
            call.Answer["user_id"] = target.Id;
            call.Answer["team_name"] = target.TeamName;
            call.Answer["record"] = PlayerRecord(target);
            call.Answer["can_continue"] = target.Bracket.CanContinue;
            call.Answer["bracket"] = (long)target.Bracket.Bracket;
            call.Answer["round"] = (long)target.Bracket.Round;
            call.Answer["trophies"] = target.Trophies.Select(t => (object)(long)t).ToList();
            call.Answer["alliance_id"] = (long)target.AllianceId;

            if (target == call.Player)
            {
                AddFullState(call, target);
            }
            else
            {
                call.Answer["qa_wallet"] = target.Wallet.ToData();
            }
        }

        // {user_id, copy} or {team_name} -> the user; with copy, the user's game is copied onto the caller
        private void QAGetUser(Call call)
        {
            Player target = QATarget(call);
            if (Args.GetBool(call.Args, "copy", false) && target != PlayerOf(call))
            {
                CopyPlayer(target, PlayerOf(call));
            }
            AddQAUser(call, target);
        }

        // {user_id, data: {wallet: {key: amount}, nuf, prestige_level, trophies, bracket, can_continue, ...}} -> the user
        private void QAUpdateUser(Call call)
        {
            Player target = QATarget(call);
            IDictionary<string, object> data = Args.GetDictionary(call.Args, "data");
            if (data == null)
            {
                throw Invalid("no data");
            }

            IDictionary<string, object> wallet = Args.GetDictionary(data, "wallet");
            if (wallet != null)
            {
                foreach (KeyValuePair<string, object> entry in wallet)
                {
                    target.Wallet.Set(entry.Key, Args.ToLong(entry.Value, target.Wallet.Get(entry.Key)));
                }
            }

            target.NufStep = Args.GetInt(data, "nuf", Args.GetInt(data, "nuf_step", target.NufStep));
            target.ContextNuf = Args.GetLong(data, "context_nuf", target.ContextNuf);
            target.PrestigeLevel = Math.Max(0, Args.GetInt(data, "prestige_level", target.PrestigeLevel));
            target.PrestigePoints = Math.Max(0, Args.GetInt(data, "prestige_points", target.PrestigePoints));
            target.Fans = Math.Max(0, Args.GetInt(data, "fans", target.Fans));
            target.StadiumLevel = Math.Max(1, Args.GetInt(data, "stadium_level", target.StadiumLevel));
            target.TrainingLevel = Math.Max(1, Args.GetInt(data, "training_level", target.TrainingLevel));
            target.CostRow = Args.GetInt(data, "cost_row", target.CostRow);
            target.TeamName = Args.GetString(data, "team_name", Args.GetString(data, "name", target.TeamName));
            target.Division = DivisionFor(target);

            IList<object> trophies = Args.GetList(data, "trophies");
            if (trophies != null)
            {
                target.Trophies = trophies.Select(t => (int)Args.ToLong(t, 0)).TakeWhile(t => t >= 0).ToList();
            }
            if (Args.Has(data, "bracket"))
            {
                target.Bracket.Bracket = Args.GetInt(data, "bracket", target.Bracket.Bracket);
            }
            if (Args.Has(data, "round"))
            {
                target.Bracket.Round = Math.Max(0, Math.Min(BracketRounds, Args.GetInt(data, "round", target.Bracket.Round)));
            }
            if (Args.Has(data, "can_continue"))
            {
                target.Bracket.CanContinue = Args.GetBool(data, "can_continue", target.Bracket.CanContinue);
            }

            IList<object> athletes = Args.GetList(data, "athletes");
            if (athletes != null)
            {
                foreach (IDictionary<string, object> entry in athletes.OfType<IDictionary<string, object>>())
                {
                    int id = Args.GetInt(entry, "id", -1);
                    if (m_data.GetAthlete(id) == null)
                    {
                        continue;
                    }
                    AthleteState athlete = GiveAthlete(target, id);
                    athlete.NumDupes = Math.Max(1, Args.GetInt(entry, "num_dupes", athlete.NumDupes - 1));
                    athlete.Level = Math.Max(1, Args.GetInt(entry, "level", athlete.Level));
                    athlete.EvoLevel = Math.Max(0, Args.GetInt(entry, "evo_level", athlete.EvoLevel));
                    athlete.IsLegend = Args.GetBool(entry, "is_legend", athlete.IsLegend);
                    athlete.DreamProgress = Args.GetDouble(entry, "dream_progress", athlete.DreamProgress);
                }
            }

            AddQAUser(call, target);
        }

        // {user_id: destination, source_user_id} -> the destination user, now playing the source's game
        private void QACopyUser(Call call)
        {
            Player destination = QATarget(call);
            Account sourceAccount = FindAccount(Args.GetLong(call.Args, "source_user_id", 0));
            if (sourceAccount == null || sourceAccount.Player == null)
            {
                throw new ServerError(ServerError.UserNotFound, "no source user " + Args.GetLong(call.Args, "source_user_id", 0));
            }
            if (sourceAccount.Player == destination)
            {
                throw Invalid("a user cannot be copied onto itself");
            }
            CopyPlayer(sourceAccount.Player, destination);
            AddQAUser(call, destination);
        }

        // The game of one user onto another (not the alliance membership nor the tournament standings)
        private static void CopyPlayer(Player source, Player destination)
        {
            destination.TeamName = source.TeamName;
            destination.NufStep = source.NufStep;
            destination.ContextNuf = source.ContextNuf;
            destination.CostRow = source.CostRow;
            destination.PrestigeLevel = source.PrestigeLevel;
            destination.PrestigePoints = source.PrestigePoints;
            destination.Fans = source.Fans;
            destination.StadiumLevel = source.StadiumLevel;
            destination.TrainingLevel = source.TrainingLevel;
            destination.TeamDesign = source.TeamDesign;
            destination.TeamColor = source.TeamColor;
            destination.TeamLogo = source.TeamLogo;
            destination.Division = source.Division;
            destination.Wallet.CopyFrom(source.Wallet);
            destination.Athletes = source.Athletes.Values.ToDictionary(a => a.Id, a => a.Clone());
            destination.Team = (int[])source.Team.Clone();
            destination.Plays = source.Plays.Values.ToDictionary(p => p.Id, p => p.Clone());
            destination.Playbook = new List<int>(source.Playbook);
            destination.Trophies = new List<int>(source.Trophies);
            destination.AchievementTiers = new Dictionary<int, int>(source.AchievementTiers);
        }

        // {user_id?, since?} -> {records: [{reason, time, <wallet key>: amount...}]}
        private void QARewardRecords(Call call)
        {
            Player target = QATarget(call);
            long since = Args.GetLong(call.Args, "since", 0);
            call.Answer["records"] = target.RewardRecords.Where(r => Args.GetLong(r, "time", 0) >= since).Cast<object>().ToList();
        }

        // {alliance_id} -> the alliance with its members' state made consistent
        private void QASyncAlliance(Call call)
        {
            Alliance alliance = FindAlliance(Args.GetInt(call.Args, "alliance_id", -1));
            alliance.Members.RemoveAll(m => FindPlayer(m.UserId) == null || (FindPlayer(m.UserId).AllianceId != alliance.Id && FindPlayer(m.UserId).AllianceId >= 0));
            foreach (AllianceMemberState member in alliance.Members)
            {
                FindPlayer(member.UserId).AllianceId = alliance.Id;
            }
            alliance.Applicants.RemoveAll(id => FindPlayer(id) == null || FindPlayer(id).AllianceId >= 0);
            if (alliance.Members.Count == 0)
            {
                DeleteAlliance(alliance);
                throw new ServerError(ServerError.AllianceNotFound, "the alliance had no members left");
            }
            if (!alliance.Members.Any(m => m.Role == Alliance.Leader))
            {
                alliance.Members.OrderByDescending(m => m.Role).First().Role = Alliance.Leader;
            }

            Player player = PlayerOf(call);
            if (alliance.Id == player.AllianceId)
            {
                AddAllianceState(call, player);
            }
            else
            {
                call.Answer["selected_alliance"] = AllianceData(alliance, player, true);
            }
        }

        // {alliance_id?, wins?, previous_wins?, boost?} -> {alliance_boost}: sets the treasury's wins and the
        // previous event's boost roll
        private void QAAllianceTreasury(Call call)
        {
            Alliance alliance = Args.Has(call.Args, "alliance_id") ? FindAlliance(Args.GetInt(call.Args, "alliance_id", -1)) : MyAlliance(call, Alliance.Member);
            long currentId = CurrentTreasuryEventId;
            if (Args.Has(call.Args, "wins"))
            {
                TreasuryEvent current = GetTreasuryEvent(alliance, currentId, true);
                current.ExtraWins = Args.GetInt(call.Args, "wins", 0) - (current.Wins - current.ExtraWins);
            }
            if (Args.Has(call.Args, "previous_wins") || Args.Has(call.Args, "boost"))
            {
                TreasuryEvent previous = GetTreasuryEvent(alliance, currentId - 1, true);
                if (Args.Has(call.Args, "previous_wins"))
                {
                    previous.ExtraWins = Args.GetInt(call.Args, "previous_wins", 0) - (previous.Wins - previous.ExtraWins);
                }
                previous.BoostRoll = Math.Max(0, Math.Min(m_data.TotalBoostWeight - 1, Args.GetInt(call.Args, "boost", Math.Max(0, previous.BoostRoll))));
            }
            AddTreasury(call, alliance);
        }

        // {} -> {settings: {event_length, wins_per_level, boosts}}
        private void QAAllianceTreasurySettings(Call call)
        {
            call.Answer["settings"] = new Dictionary<string, object>
            {
                { "event_length", TreasuryEventLength },
                { "current_event", CurrentTreasuryEventId },
                { "wins_per_level", m_data.WinsPerBoostLevel.Select(w => (object)(long)w).ToList() },
                { "boosts", m_data.Boosts.Select(b => (object)new Dictionary<string, object> { { "id", (long)b.Id }, { "weight", (long)b.Weight } }).ToList() }
            };
        }
        #endregion QA
    }
}
