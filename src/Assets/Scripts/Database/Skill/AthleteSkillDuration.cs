/// <summary>
/// The unit that a skill's DurationLength counts in.
/// </summary>
public enum AthleteSkillDuration
{
    Plays,
}
