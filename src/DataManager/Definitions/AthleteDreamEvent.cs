/// <summary>
/// The match event that moves an athlete's dream on (counted up to the dream's EventAmount).
/// </summary>
public enum AthleteDreamEvent
{
    MatchesPlayed,
    MatchWins,
    BracketWins,
    ClashWins,
    PlaySuccesses,
    PlayFailures,
    PlayCriticalFailures,
    PointsScored,
    YardsMade,
    YardsLost,
    SkillUsed,
}
