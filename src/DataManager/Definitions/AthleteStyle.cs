/// <summary>
/// The style of a play, and the stat an athlete uses for it. The four stats come first
/// (InsideRun..LongPass); the special-team styles and the groupings that dreams test follow.
/// </summary>
public enum AthleteStyle
{
    InsideRun,
    OutsideRun,
    ShortPass,
    LongPass,
    Kneel,
    Punt,
    FieldGoal,
    OnePointKick,
    AnyRun,
    AnyPass,
    AllStyles,
    END,
}
