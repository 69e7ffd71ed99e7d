/// <summary>
/// The grouped values of a Play_Type trigger condition. Any other value of that condition is
/// an AthleteStyle, so these start above the styles.
/// </summary>
public enum AthleteSkillPlayTypeCheck
{
    IsPassrun = 100,
    IsPassOrRunPlay,
    Is_Anything,
}
