// Stand-in for the CF game API and the FenbeLio platform API: alliances, their members and applicants, the
// news a user is told (accepted, kicked), promoting an alliance, and the alliance treasury.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
    internal partial class Game
    {
        #region Constants
        private const long TreasuryEventLength = 7 * SecondsPerDay;
        private const long PromotingLength = SecondsPerDay;
        private const int MaxSearchResults = 50;
        private const int AllianceRankChangeMessage = 7;
        private const int AllianceRewardMessage = 9;
        private const int AllianceTypeOpen = 0;
        private const int AllianceTypeApply = 1;
        private const int AllianceTypeClosed = 2;
        #endregion Constants

        #region Fields
        private readonly Dictionary<int, Alliance> m_alliances = new Dictionary<int, Alliance>();
        private int m_nextAllianceId = 1;
        #endregion Fields

        private void RegisterAlliances()
        {
            On("/cf/alliance/search", true, SearchAlliances);
            On("/cf/alliance/create", true, CreateAlliance);
            On("/cf/alliance/update", true, UpdateAlliance);
            On("/cf/alliance/join", true, JoinAlliance);
            On("/cf/alliance/quick_join", true, QuickJoinAlliance);
            On("/cf/alliance/leave", true, LeaveAlliance);
            On("/cf/alliance/disband", true, DisbandAlliance);
            On("/cf/alliance/applications_sent", true, call => AddAppliedIds(call, PlayerOf(call)));
            On("/cf/alliance/kick", true, KickMember);
            On("/cf/alliance/promote", true, PromoteMember);
            On("/cf/alliance/respond", true, RespondToApplicant);
            On("/cf/alliance/promote_alliance", true, PromoteAlliance);
            On("/cf/alliance/promoting_status", true, call => AddPromoting(call, MyAlliance(call, Alliance.Member)));
            On("/cf/alliance/members", true, GetMembers);
            On("/cf/alliance/applicants", true, call => AddAllianceState(call, PlayerOf(call)));
            On("/cf/alliance/message", true, call => AddAllianceMessage(call, PlayerOf(call)));
            On("/cf/alliance/claim_message", true, ClaimAllianceMessage);
            On("/cf/alliance/treasury", true, call => AddTreasury(call, MyAlliance(call, Alliance.Member)));
        }

        #region Lookups
        private Alliance AllianceOf(Player player)
        {
            Alliance alliance;
            return player != null && player.AllianceId >= 0 && m_alliances.TryGetValue(player.AllianceId, out alliance) ? alliance : null;
        }

        private Alliance FindAlliance(int id)
        {
            Alliance alliance;
            if (!m_alliances.TryGetValue(id, out alliance))
            {
                throw new ServerError(ServerError.AllianceNotFound, "no alliance " + id);
            }
            return alliance;
        }

        // The caller's alliance, where the caller holds at least the role
        private Alliance MyAlliance(Call call, int role)
        {
            Player player = PlayerOf(call);
            Alliance alliance = AllianceOf(player);
            if (alliance == null)
            {
                throw BadState("the user is in no alliance");
            }
            AllianceMemberState member = alliance.GetMember(player.Id);
            if (member == null || member.Role < role)
            {
                throw BadState("the user's role cannot do this");
            }
            return alliance;
        }

        private static string Escape(string text)
        {
            return Uri.EscapeDataString(text ?? string.Empty);
        }

        // The client escapes alliance names and descriptions; they are kept plain
        private static string Unescape(string text)
        {
            try
            {
                return Uri.UnescapeDataString(text ?? string.Empty);
            }
            catch (UriFormatException)
            {
                return text ?? string.Empty;
            }
        }
        #endregion Lookups

        #region Answers
        /// <summary>
        /// An alliance as AllianceData.LoadFromData reads it; the user's own comes with its members, and with
        /// its applicants for a leader or elder.
        /// </summary>
        private Dictionary<string, object> AllianceData(Alliance alliance, Player viewer, bool withMembers)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "id", (long)alliance.Id },
                { "name", Escape(alliance.Name) },
                { "description", Escape(alliance.Description) },
                { "member_cap", (long)alliance.MemberCap },
                { "member_count", (long)alliance.Members.Count },
                { "level_req", (long)alliance.LevelReq },
                { "logo", (long)alliance.Logo },
                { "colour", (long)alliance.Colour },
                { "rating", alliance.Members.Sum(m => { Player p = FindPlayer(m.UserId); return p != null ? TeamRating(p) : 0.0; }) },
                { "application_type", (long)alliance.Type },
                { "language", alliance.Language },
                { "region", alliance.Region },
                { "applied", viewer != null && viewer.Applications.Contains(alliance.Id) }
            };

            if (withMembers)
            {
                data["members"] = alliance.Members.Select(m => (object)MemberData(m.UserId, m.Role)).ToList();
                AllianceMemberState viewerMember = viewer != null ? alliance.GetMember(viewer.Id) : null;
                if (viewerMember != null && viewerMember.Role >= Alliance.Elder)
                {
                    data["applications"] = new Dictionary<string, object>
                    {
                        { "count", (long)alliance.Applicants.Count },
                        { "users", alliance.Applicants.Select(id => (object)MemberData(id, 0)).ToList() }
                    };
                }
            }
            return data;
        }

        private Dictionary<string, object> MemberData(long userId, int role)
        {
            Player player = FindPlayer(userId);
            return new Dictionary<string, object>
            {
                { "user_id", userId },
                { "name", Escape(player != null ? player.TeamName : string.Empty) },
                { "role", (long)role },
                { "prestige", player != null ? (long)player.PrestigeLevel : 0L },
                { "team_design", player != null ? (long)player.TeamDesign : 0L },
                { "team_colour", player != null ? (long)player.TeamColor : 0L },
                { "team_logo", player != null ? (long)player.TeamLogo : 0L }
            };
        }

        /// <summary>
        /// The user's alliance (null when none), with its members unless left out, its news for the user, and its treasury.
        /// </summary>
        private void AddAllianceState(Call call, Player player, bool withMembers = true)
        {
            Alliance alliance = AllianceOf(player);
            call.Answer["alliance"] = alliance != null ? AllianceData(alliance, player, withMembers) : null;
            AddAllianceMessage(call, player);
            if (alliance != null)
            {
                AddTreasury(call, alliance);
            }
            AddUserFields(call, new Dictionary<string, object>
            {
                { "alliance_icon", alliance != null ? (long)alliance.Logo : -1L },
                { "alliance_color", alliance != null ? (long)alliance.Colour : -1L }
            });
        }

        private static void AddAllianceMessage(Call call, Player player)
        {
            call.Answer["alliance_message"] = player.AllianceMessage;
        }

        private static void AddAppliedIds(Call call, Player player)
        {
            call.Answer["applied_ids"] = player.Applications.OrderBy(id => id).Select(id => (object)(long)id).ToList();
        }

        private void AddPromoting(Call call, Alliance alliance)
        {
            call.Answer["promoting"] = new Dictionary<string, object>
            {
                { "active", alliance.PromotingUntil > Now },
                { "expiry", alliance.PromotingUntil }
            };
        }

        // Tells a user its news: accepted into an alliance, or out of one
        private void SetAllianceMessage(long userId, string type, string allianceName, int reason)
        {
            Player player = FindPlayer(userId);
            if (player == null)
            {
                return;
            }
            Dictionary<string, object> data = new Dictionary<string, object> { { "AllianceName", allianceName } };
            if (type == "kicked")
            {
                data["Reason"] = (long)reason;
            }
            player.AllianceMessage = new Dictionary<string, object>
            {
                { "id", (long)m_nextMessageId++ },
                { "type", type },
                { "data", data }
            };
        }
        #endregion Answers

        #region Membership
        // GET {name, type, level_req, region, language} -> {alliances: [...], applied_ids}
        private void SearchAlliances(Call call)
        {
            Player player = PlayerOf(call);
            string name = Unescape(Args.GetString(call.Args, "name", string.Empty)).Trim();
            int type = Args.GetInt(call.Args, "type", -1);
            int levelReq = Args.GetInt(call.Args, "level_req", 0);
            string region = Args.GetString(call.Args, "region", string.Empty);
            string language = Args.GetString(call.Args, "language", string.Empty);

            IEnumerable<Alliance> found = m_alliances.Values.Where(a =>
                a.Id != player.AllianceId
                && (name.Length == 0 || a.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                && (type < 0 || a.Type == type)
                && a.LevelReq >= levelReq
                && (string.IsNullOrEmpty(region) || a.Region == region)
                && (string.IsNullOrEmpty(language) || string.IsNullOrEmpty(a.Language) || a.Language == language));

            call.Answer["alliances"] = found.OrderByDescending(a => a.Members.Count).ThenBy(a => a.Id).Take(MaxSearchResults)
                .Select(a => (object)AllianceData(a, player, false)).ToList();
            AddAppliedIds(call, player);
        }

        // {name, description, application_type, level_req, region, logo, colour} -> {alliance, wallet, ...}
        private void CreateAlliance(Call call)
        {
            Player player = PlayerOf(call);
            if (AllianceOf(player) != null)
            {
                throw BadState("the user is already in an alliance");
            }
            string name = Unescape(Args.GetString(call.Args, "name", string.Empty)).Trim();
            if (name.Length == 0)
            {
                throw Invalid("the alliance has no name");
            }
            if (m_alliances.Values.Any(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw BadState("an alliance is already called " + name);
            }
            player.Wallet.Spend(Wallet.Soft, PriceRowOf(player).CreateAllianceCost);

            Alliance alliance = new Alliance();
            alliance.Id = m_nextAllianceId++;
            alliance.Name = name;
            alliance.Description = Unescape(Args.GetString(call.Args, "description", string.Empty));
            alliance.Language = Args.GetString(call.Args, "language", string.Empty);
            ReadAllianceOptions(call, alliance);
            m_alliances[alliance.Id] = alliance;

            AddMember(alliance, player, Alliance.Leader);
            AddAllianceState(call, player);
            AddWallet(call, player);
        }

        // {alliance_id, description, application_type, level_req, region, logo, colour} -> {alliance}
        private void UpdateAlliance(Call call)
        {
            Alliance alliance = MyAlliance(call, Alliance.Elder);
            if (Args.Has(call.Args, "description"))
            {
                alliance.Description = Unescape(Args.GetString(call.Args, "description", string.Empty));
            }
            ReadAllianceOptions(call, alliance);
            AddAllianceState(call, PlayerOf(call));
        }

        private static void ReadAllianceOptions(Call call, Alliance alliance)
        {
            int type = Args.GetInt(call.Args, "application_type", alliance.Type);
            alliance.Type = type >= AllianceTypeOpen && type <= AllianceTypeClosed ? type : AllianceTypeOpen;
            alliance.LevelReq = Math.Max(0, Args.GetInt(call.Args, "level_req", alliance.LevelReq));
            alliance.Region = Args.GetString(call.Args, "region", alliance.Region) ?? string.Empty;
            alliance.Logo = Math.Max(0, Args.GetInt(call.Args, "logo", alliance.Logo));
            alliance.Colour = Math.Max(0, Args.GetInt(call.Args, "colour", alliance.Colour));
        }

        // {alliance_id} -> {alliance} when it is open, {applied_ids} when it takes applications
        private void JoinAlliance(Call call)
        {
            Player player = PlayerOf(call);
            Alliance alliance = FindAlliance(Args.GetInt(call.Args, "alliance_id", -1));
            CheckCanJoin(player, alliance);

            if (alliance.Type == AllianceTypeOpen)
            {
                AddMember(alliance, player, Alliance.Member);
            }
            else if (!alliance.Applicants.Contains(player.Id))
            {
                alliance.Applicants.Add(player.Id);
                player.Applications.Add(alliance.Id);
            }
            AddAllianceState(call, player);
            AddAppliedIds(call, player);
        }

        // {region} -> {alliance}: the fullest open alliance of the region with room for the user (null when none has room)
        private void QuickJoinAlliance(Call call)
        {
            Player player = PlayerOf(call);
            string region = Args.GetString(call.Args, "region", string.Empty);
            if (AllianceOf(player) != null)
            {
                throw BadState("the user is already in an alliance");
            }
            Alliance alliance = m_alliances.Values
                .Where(a => a.Type == AllianceTypeOpen && a.Members.Count < a.MemberCap && a.LevelReq <= player.PrestigeLevel
                    && (string.IsNullOrEmpty(region) || string.IsNullOrEmpty(a.Region) || a.Region == region))
                .OrderByDescending(a => a.Members.Count).ThenBy(a => a.Id).FirstOrDefault();
            // None found is no error: the user stays out of alliances, and the client offers to create one
            if (alliance != null)
            {
                AddMember(alliance, player, Alliance.Member);
            }
            AddAllianceState(call, player);
        }

        private static void CheckCanJoin(Player player, Alliance alliance)
        {
            if (player.AllianceId >= 0)
            {
                throw BadState("the user is already in an alliance");
            }
            if (alliance.Type == AllianceTypeClosed)
            {
                throw BadState("the alliance is closed");
            }
            if (player.PrestigeLevel < alliance.LevelReq)
            {
                throw BadState("the alliance needs prestige " + alliance.LevelReq);
            }
            if (alliance.Members.Count >= alliance.MemberCap)
            {
                throw new ServerError(ServerError.AllianceFull, "the alliance is full");
            }
        }

        private void AddMember(Alliance alliance, Player player, int role)
        {
            alliance.Members.Add(new AllianceMemberState { UserId = player.Id, Role = role });
            alliance.Applicants.Remove(player.Id);
            player.AllianceId = alliance.Id;
            foreach (int applied in player.Applications)
            {
                Alliance other;
                if (m_alliances.TryGetValue(applied, out other))
                {
                    other.Applicants.Remove(player.Id);
                }
            }
            player.Applications.Clear();
        }

        // Takes a member out; a leaving leader hands over to the highest member, and an empty alliance ends
        private void RemoveMember(Alliance alliance, long userId)
        {
            AllianceMemberState member = alliance.GetMember(userId);
            if (member == null)
            {
                return;
            }
            alliance.Members.Remove(member);
            Player player = FindPlayer(userId);
            if (player != null)
            {
                player.AllianceId = -1;
            }

            if (alliance.Members.Count == 0)
            {
                DeleteAlliance(alliance);
            }
            else if (member.Role == Alliance.Leader)
            {
                alliance.Members.OrderByDescending(m => m.Role).First().Role = Alliance.Leader;
            }
        }

        private void DeleteAlliance(Alliance alliance)
        {
            foreach (long applicant in alliance.Applicants)
            {
                Player player = FindPlayer(applicant);
                if (player != null)
                {
                    player.Applications.Remove(alliance.Id);
                }
            }
            m_alliances.Remove(alliance.Id);
            m_allianceMessages.Remove(alliance.Id);
        }

        // {alliance_id} -> {alliance: null}
        private void LeaveAlliance(Call call)
        {
            Player player = PlayerOf(call);
            Alliance alliance = MyAlliance(call, Alliance.Member);
            RemoveMember(alliance, player.Id);
            AddAllianceState(call, player);
        }

        // {alliance_id} -> {alliance: null}; every other member is told
        private void DisbandAlliance(Call call)
        {
            Player player = PlayerOf(call);
            Alliance alliance = MyAlliance(call, Alliance.Leader);
            foreach (AllianceMemberState member in alliance.Members.ToList())
            {
                if (member.UserId != player.Id)
                {
                    SetAllianceMessage(member.UserId, "kicked", alliance.Name, 2);
                }
                Player other = FindPlayer(member.UserId);
                if (other != null)
                {
                    other.AllianceId = -1;
                }
            }
            alliance.Members.Clear();
            DeleteAlliance(alliance);
            AddAllianceState(call, player);
        }
        #endregion Membership

        #region Leading
        // The answers to a leader's kick, promotion and answer to an applicant carry no alliance: the client
        // changes its own copy of the members (AllianceManager.MemberKicked, MemberPromotedOrDemoted, RespondedToApplicant)
        // {user_id, reason} -> {}: a leader kicks anyone, an elder only members; the member is told
        private void KickMember(Call call)
        {
            Player player = PlayerOf(call);
            Alliance alliance = MyAlliance(call, Alliance.Elder);
            AllianceMemberState target = alliance.GetMember(Args.GetLong(call.Args, "user_id", -1));
            if (target == null || target.UserId == player.Id)
            {
                throw BadState("no such member to kick");
            }
            if (target.Role >= alliance.GetMember(player.Id).Role)
            {
                throw BadState("the user's role cannot kick this member");
            }
            RemoveMember(alliance, target.UserId);
            SetAllianceMessage(target.UserId, "kicked", alliance.Name, Args.GetInt(call.Args, "reason", 0));
        }

        // {user_id, promote} -> {}: the leader makes a member an elder (or back), and an elder the leader
        private void PromoteMember(Call call)
        {
            Player player = PlayerOf(call);
            Alliance alliance = MyAlliance(call, Alliance.Leader);
            AllianceMemberState target = alliance.GetMember(Args.GetLong(call.Args, "user_id", -1));
            if (target == null || target.UserId == player.Id)
            {
                throw BadState("no such member to promote");
            }

            bool promote = Args.GetBool(call.Args, "promote", true);
            if (promote)
            {
                if (target.Role == Alliance.Elder)
                {
                    target.Role = Alliance.Leader;
                    alliance.GetMember(player.Id).Role = Alliance.Elder;
                }
                else
                {
                    target.Role = Alliance.Elder;
                }
            }
            else
            {
                if (target.Role != Alliance.Elder)
                {
                    throw BadState("only an elder can be demoted");
                }
                target.Role = Alliance.Member;
            }

            Account account = FindAccount(target.UserId);
            if (account != null)
            {
                SendToUser(account, AllianceRankChangeMessage, new Dictionary<string, object>
                {
                    { "AllianceName", alliance.Name }, { "Role", (long)target.Role }
                }, player.Id, -1);
            }
        }

        // {user_id, accept} -> {}: the applicant joins (and is told) or is turned away
        private void RespondToApplicant(Call call)
        {
            Player player = PlayerOf(call);
            Alliance alliance = MyAlliance(call, Alliance.Elder);
            long applicantId = Args.GetLong(call.Args, "user_id", -1);
            Player applicant = FindPlayer(applicantId);
            if (applicant == null || !alliance.Applicants.Contains(applicantId))
            {
                throw BadState("no such applicant");
            }

            bool accept = Args.GetBool(call.Args, "accept", false);
            if (accept && alliance.Members.Count >= alliance.MemberCap)
            {
                throw new ServerError(ServerError.AllianceFull, "the alliance is full");
            }

            alliance.Applicants.Remove(applicantId);
            applicant.Applications.Remove(alliance.Id);
            if (accept && applicant.AllianceId < 0)
            {
                AddMember(alliance, applicant, Alliance.Member);
                SetAllianceMessage(applicantId, "accepted", alliance.Name, 0);
            }
        }

        // {alliance_id} -> {promoting}: the alliance is shown to other teams for a day
        private void PromoteAlliance(Call call)
        {
            Alliance alliance = MyAlliance(call, Alliance.Elder);
            if (alliance.PromotingUntil > Now)
            {
                throw BadState("the alliance is already being promoted");
            }
            alliance.PromotingUntil = Now + PromotingLength;
            AddPromoting(call, alliance);
        }

        // GET {alliance_id} -> {alliance} for the user's own, else {selected_alliance}, with the members
        private void GetMembers(Call call)
        {
            Player player = PlayerOf(call);
            Alliance alliance = FindAlliance(Args.GetInt(call.Args, "alliance_id", -1));
            if (alliance.Id == player.AllianceId)
            {
                AddAllianceState(call, player);
            }
            else
            {
                call.Answer["selected_alliance"] = AllianceData(alliance, player, true);
            }
        }

        // {message_id} -> {alliance_message: null}
        private void ClaimAllianceMessage(Call call)
        {
            Player player = PlayerOf(call);
            int id = Args.GetInt(call.Args, "message_id", -1);
            if (player.AllianceMessage == null || (id >= 0 && Args.GetInt(player.AllianceMessage, "id", -1) != id))
            {
                throw BadState("no such alliance message");
            }
            player.AllianceMessage = null;
            AddAllianceState(call, player);
        }
        #endregion Leading

        #region Treasury
        private long CurrentTreasuryEventId
        {
            get { return Now / TreasuryEventLength; }
        }

        private TreasuryEvent GetTreasuryEvent(Alliance alliance, long id, bool create)
        {
            TreasuryEvent treasuryEvent;
            if (!alliance.Treasury.TryGetValue((int)id, out treasuryEvent) && create)
            {
                treasuryEvent = new TreasuryEvent { Id = (int)id, Expiry = (id + 1) * TreasuryEventLength };
                alliance.Treasury[(int)id] = treasuryEvent;
            }
            return treasuryEvent;
        }

        // A match won counts for the user's alliance in the current treasury event
        private void AddTreasuryWin(Player player)
        {
            Alliance alliance = AllianceOf(player);
            if (alliance == null)
            {
                return;
            }
            TreasuryEvent current = GetTreasuryEvent(alliance, CurrentTreasuryEventId, true);
            int wins;
            current.Contributions.TryGetValue(player.Id, out wins);
            current.Contributions[player.Id] = wins + 1;
        }

        // Ended events pick their boost (a weighted roll over the boosts); the alliance hears of a boost won
        private void ProcessEndedTreasuryEvents()
        {
            long current = CurrentTreasuryEventId;
            foreach (Alliance alliance in m_alliances.Values.ToList())
            {
                foreach (TreasuryEvent ended in alliance.Treasury.Values.Where(e => e.Id < current && e.BoostRoll < 0))
                {
                    ended.BoostRoll = RandomRange(0, m_data.TotalBoostWeight);
                    int level = m_data.BoostLevelForWins(ended.Wins);
                    if (level > 0)
                    {
                        SendToAlliance(alliance.Id, AllianceRewardMessage, new Dictionary<string, object>
                        {
                            { "boost", (long)m_data.BoostIdForRoll(ended.BoostRoll) }, { "level", (long)level }, { "wins", (long)ended.Wins }
                        });
                    }
                }
            }
        }

        // {alliance_boost: {current: {event...}, previous: {event...}}}
        private void AddTreasury(Call call, Alliance alliance)
        {
            long currentId = CurrentTreasuryEventId;
            TreasuryEvent current = GetTreasuryEvent(alliance, currentId, true);
            TreasuryEvent previous = GetTreasuryEvent(alliance, currentId - 1, false);

            call.Answer["alliance_boost"] = new Dictionary<string, object>
            {
                { "current", TreasuryData(current, false) },
                { "previous", previous != null ? TreasuryData(previous, true)
                    : new Dictionary<string, object> { { "event", -1L }, { "wins", 0L }, { "boost", -1L } } }
            };
        }

        private static Dictionary<string, object> TreasuryData(TreasuryEvent treasuryEvent, bool ended)
        {
            return new Dictionary<string, object>
            {
                { "event", (long)treasuryEvent.Id },
                { "expiry", treasuryEvent.Expiry },
                { "wins", (long)treasuryEvent.Wins },
                { "boost", ended ? (long)treasuryEvent.BoostRoll : -1L },
                { "contributions", treasuryEvent.Contributions.Select(c => (object)new Dictionary<string, object>
                    {
                        { "user", c.Key }, { "wins", (long)c.Value }
                    }).ToList() }
            };
        }
        #endregion Treasury
    }
}
