/// <summary>
/// The moment in a match at which a skill checks its trigger conditions, in match order.
/// Passive skills are checked once or after each play (see MatchAthleteSkill).
/// </summary>
public enum AthleteSkillConditionCheck
{
    MatchStart,
    ClashesAssigned,
    DiceRolled,
    ClashesResolved,
    PlayResolved,
    AfterPlay,
    Passive,
    MAX,
}
