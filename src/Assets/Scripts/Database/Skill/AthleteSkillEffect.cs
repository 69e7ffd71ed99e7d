/// <summary>
/// What a skill changes: an athlete stat (or all four), a play's rates, yards or cooldown,
/// the team's morale, or another skill's charge.
/// </summary>
public enum AthleteSkillEffect
{
    InsideRun,
    OutsideRun,
    ShortPass,
    LongPass,
    AllStats,
    SuccessRate,
    CriticalSuccessRate,
    CriticalFailureRate,
    BothCriticalRates,
    PlayYards,
    PlayCooldown,
    Morale,
    ChargeSkill,
}
