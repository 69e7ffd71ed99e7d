/// <summary>
/// The kind of a coach skill (pep talk, alliance boost): for both sides of the ball, for the
/// offense only or for the defense only.
/// </summary>
public enum AthleteSkillCategory
{
    CoachGlobal,
    CoachOffense,
    CoachDefense,
}
