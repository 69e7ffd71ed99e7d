/// <summary>
/// The broad categories of plays that skill trigger conditions name (a pass, a run, a punt, a field goal).
/// Conditions compare them with a play's AthleteStyle as numbers, so each has the value of the AthleteStyle
/// that stands for the whole category.
/// </summary>
public enum PlayCategory
{
    Run = (int)AthleteStyle.AnyRun,
    Pass = (int)AthleteStyle.AnyPass,
    Punt = (int)AthleteStyle.Punt,
    FieldGoal = (int)AthleteStyle.FieldGoal
}
