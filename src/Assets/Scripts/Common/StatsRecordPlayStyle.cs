/// <summary>
/// The play styles that a UserStatsRecord keeps apart (the AthleteStyle of the plays).
/// </summary>
public enum StatsRecordPlayStyle
{
    InsideRun,
    OutsideRun,
    ShortPass,
    LongPass,
    Kneel,
    Punt,
    FieldGoal,
    OnePointKick,
}
