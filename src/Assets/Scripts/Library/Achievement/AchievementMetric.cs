/// <summary>
/// What an achievement counts. The achievement manager records each metric as the player plays;
/// every achievement of that metric moves forward. The number is the one the achievement data carries.
/// OLD_CHEEVO marks achievements of an earlier version, which are kept but not shown.
/// </summary>
public enum AchievementMetric
{
    OLD_CHEEVO = 0,
    CompleteNuf = 1,
    MatchesPlayed = 2,
    MatchesWon = 3,
    OvertimeWins = 4,
    ComebackWins = 5,
    Touchdowns = 6,
    PassingTouchdowns = 7,
    RushingTouchdowns = 8,
    YardsGained = 9,
    CriticalSuccesses = 10,
    DefensiveStops = 11,
    AthletesCollected = 12,
    LegendsMade = 13,
    CampaignSeasonsCompleted = 14,
    FreeGiftsClaimed = 15,
    AllianceTournamentsCompleted = 16,
    Shares = 17,
}
