/// <summary>
/// The player's result on one campaign level (a match of a season): how many trophies it earned.
/// A negative trophy count means the level has not been played yet.
/// </summary>
public class CampaignLevelData
{
    private readonly int m_levelIndex;
    private int m_trophiesEarned;

    /// <summary>
    /// Creates the data for a level.
    /// </summary>
    /// <param name="levelIndex">The level's index over the whole campaign (season * levels in a season + match).</param>
    /// <param name="trophiesEarned">Trophies earned on it, or -1 when unplayed.</param>
    public CampaignLevelData(int levelIndex, int trophiesEarned)
    {
        m_levelIndex = levelIndex;
        m_trophiesEarned = trophiesEarned;
    }

    /// <summary>
    /// The level's index over the whole campaign.
    /// </summary>
    public int LevelIndex
    {
        get { return m_levelIndex; }
    }

    /// <summary>
    /// Trophies earned on the level (0..3), or -1 when the level is unplayed.
    /// </summary>
    public int TrophiesEarned
    {
        get { return m_trophiesEarned; }
        set { m_trophiesEarned = value; }
    }
}
