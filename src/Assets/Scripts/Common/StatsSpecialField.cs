/// <summary>
/// The match-level fields of a UserStatsRecord.
/// </summary>
public enum StatsSpecialField
{
    MatchesWon,
    MatchesLost,
    PointsScored,
    PointsLost,
    CurrentMonth,
}
