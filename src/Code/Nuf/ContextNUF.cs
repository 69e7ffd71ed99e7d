/// <summary>
/// The contextual tutorial prompts, each shown once when its situation first comes up. The value is
/// the prompt's bit in the user's ContextNUF flags, which the server keeps; NONE is no prompt.
/// </summary>
public enum ContextNUF
{
    NONE = -1,
    Match_AtLeastOneSkillAffectingPlay = 0,
    Campaign_ExplainQualification = 1,
    PlayHub_DailyKnockoutIntro = 2,
    Dream_CompleteExplained = 3,
    Team_BetterUnequippedAthlete = 15,
}
