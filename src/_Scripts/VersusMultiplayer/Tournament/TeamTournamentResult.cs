using System.Collections.Generic;

/// <summary>
/// The user's result in a division tournament that has ended: the division the user played in, the final
/// line of the user on the leaderboard, the prize tier it reached and that tier's reward, and the top teams.
/// The reward is claimed through the inbox message RewardMessageID.
/// </summary>
public class TeamTournamentResult : TournamentResult {

    private List<CFLeaderboardScore> m_topScores;

    public TeamTournamentResult(TournamentEvent tournamentEvent, int messageId, int division) {
        ResultType = TournamentResultType.Team;
        RewardMessageID = messageId;
        Tournament = tournamentEvent;
        UserDivision = division;

        m_topScores = new List<CFLeaderboardScore>(3);
        Reward = null;
        m_rewardReady = false;
        m_leaderboardReady = false;
    }

    public int UserDivision { get; private set; }

    public List<CFLeaderboardScore> TopScores {
        get { return m_topScores; }
    }

    public CFLeaderboardScore UserScore { get; private set; }

    public TournamentTier UserTier { get; private set; }

    public void LoadLeaderboardData(IDictionary<string, object> user, IList<object> leaderboard) {

        m_topScores.Clear();
        UserScore = new CFLeaderboardScore(Tournament, UserDivision, user);
        UserScore.SetUser();

        for (int i = 0; leaderboard != null && i < leaderboard.Count; i++) {

            var score = new CFLeaderboardScore(Tournament, UserDivision, leaderboard[i] as IDictionary<string, object>);

            if (score.Rank >= 1 && score.Rank <= 3) {
                m_topScores.Add(score);
            }
        }
        m_topScores.Sort();

        m_leaderboardReady = true;

        if (UserScore.Rank < 1 || Tournament == null) {
            return;
        }

        UserTier = Tournament.GetTierForRank(UserDivision, UserScore.Rank);
        if (UserTier == null) {
            return;
        }

        UserScore.Tier = UserTier.ID;
        Reward = UserTier.Reward;
        m_rewardReady = (Reward != null);
    }
}
