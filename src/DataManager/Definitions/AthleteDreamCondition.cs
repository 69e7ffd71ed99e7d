/// <summary>
/// The extra condition under which a dream event counts (with the dream's ConditionValue).
/// </summary>
public enum AthleteDreamCondition
{
    NoCondition,
    CurrentPlayStyle,
    DuringQuarter,
    DuringDown,
    AgainstBetterOpponent,
    MatchWasComeBack,
    MatchWasShutout,
    LeaderboardTier,
}
