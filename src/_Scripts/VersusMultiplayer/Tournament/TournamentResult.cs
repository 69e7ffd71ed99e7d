/// <summary>
/// Base for tournament results: subclasses fill in the type, message ID, tournament and reward, and
/// set the two protected flags; IsReady is true only once both flags are set.
/// </summary>
public abstract class TournamentResult {

    public enum TournamentResultType {
        Team,
        Alliance
    };

    protected bool m_rewardReady;
    protected bool m_leaderboardReady;

    protected TournamentResult() { }

    public TournamentResultType ResultType { get; protected set; }

    public int RewardMessageID { get; protected set; }
    
    public TournamentEvent Tournament { get; protected set; }

    public TournamentReward Reward { get; protected set; }

    public bool IsReady {
        get { return m_rewardReady && m_leaderboardReady; }
    }
}
