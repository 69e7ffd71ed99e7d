/// <summary>
/// How a skill's EffectAmount is applied: as a multiplier of the target's stat or of the
/// skill owner's own stat.
/// </summary>
public enum AthleteSkillEffectApplication
{
    AddMultiplierOfTargetStat,
    AddMultiplierOfMyStat,
}
