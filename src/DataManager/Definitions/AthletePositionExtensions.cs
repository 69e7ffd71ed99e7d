/// <summary>
/// Questions about an AthletePosition.
/// </summary>
public static class AthletePositionExtensions
{
    /// <summary>
    /// True for the five defenders (MLB to DT).
    /// </summary>
    public static bool IsDefensivePosition(this AthletePosition position)
    {
        return position >= AthletePosition.MLB && position <= AthletePosition.DT;
    }
}
