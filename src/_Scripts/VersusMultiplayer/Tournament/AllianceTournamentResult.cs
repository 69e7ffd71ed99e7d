/*
 * Holds the user's outcome of an alliance tournament: the top-ranked alliances, the user's own
 * alliance score and the reward for its tier. It starts empty and not ready. LoadLeaderboardData
 * parses the leaderboard dictionaries into scores and marks the leaderboard ready. When the user's
 * alliance has a non-negative rank and the tournament has an alliance partition and a matching
 * tier, it also sets Reward and the reward flag, which together make IsReady true.
 */
using System.Collections.Generic;

public class AllianceTournamentResult : TournamentResult {

    private List<CFAllianceLeaderboardScore> m_topAlliances;

    public AllianceTournamentResult(TournamentEvent tournamentEvent, int messageId) {
        ResultType = TournamentResultType.Alliance;
        RewardMessageID = messageId;
        Tournament = tournamentEvent;

        m_topAlliances = new List<CFAllianceLeaderboardScore>(3);
        Reward = null;
        m_rewardReady = false;
        m_leaderboardReady = false;
    }

    public List<CFAllianceLeaderboardScore> TopAlliances {
        get { return m_topAlliances; }
    }

    public CFAllianceLeaderboardScore UserAllianceScore { get; private set; }

    public TournamentTier AllianceTier { get; private set; }

    public void LoadLeaderboardData(IDictionary<string, object> userAlliance, IList<object> leaderboard) {

        m_topAlliances.Clear();
        UserAllianceScore = new CFAllianceLeaderboardScore(Tournament, userAlliance);
        UserAllianceScore.SetUserAlliance();

        for (int i = 0; i < leaderboard.Count; i++) {

            var allianceScore = new CFAllianceLeaderboardScore(this.Tournament, leaderboard[i] as IDictionary<string, object>);

            // Keeps every entry ranked 3 or better, so tied ranks can make the list longer than
            // three.
            if (allianceScore.Rank <= 3) {
                m_topAlliances.Add(allianceScore);
            }
        }

        m_leaderboardReady = true;

        // A negative rank, a missing partition or a missing tier leaves the reward unset by this
        // call.
        if (UserAllianceScore.Rank >= 0) {

            var partition = Tournament.GetPartition(MatchType.TourneyAlliance);
            if (partition == null) {
                return;
            }

            var rewardTier = Tournament.GetTier(MatchType.TourneyAlliance, UserAllianceScore.Tier);
            if (rewardTier == null) {
                return;
            }

            Reward = rewardTier.Reward;
            m_rewardReady = (Reward != null);
        }
    }
}
