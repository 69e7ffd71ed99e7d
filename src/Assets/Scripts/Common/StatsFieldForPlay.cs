/// <summary>
/// The per-play-style fields of a UserStatsRecord.
/// </summary>
public enum StatsFieldForPlay
{
    Successes,
    CriticalSuccesses,
    Failures,
    CriticalFailures,
    Yardage,
    Touchdowns,
    ConversionSuccess,
    ConversionFailure,
    TimesUsed,
}
