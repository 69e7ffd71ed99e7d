/// <summary>
/// The on/off policies of AIControlValues that the auto-play reads.
/// </summary>
public enum AIControlBool
{
    AutoUseSkills,
    DisableAutoplayOnTurnover,
    DisableAutoplayOnSkillAvailable,
    DisableAutoplayOn4thDown,
    DisableAutoplayOnTouchdown,
    DisableAutoplayOnNewQuarter,
}
