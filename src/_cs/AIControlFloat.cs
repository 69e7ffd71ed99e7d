/// <summary>
/// The preference values of AIControlValues (0..1) that the auto-play reads.
/// </summary>
public enum AIControlFloat
{
    FieldGoalPreference,
    PATPreference,
    DefenseRiskiness,
    FavorPlay,
    AvoidTurnover,
}
