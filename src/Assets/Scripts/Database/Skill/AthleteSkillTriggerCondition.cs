/// <summary>
/// A condition that must hold for a skill to activate; each comes with a value (a threshold,
/// a position, a skill id, a style...). OR starts an alternative group.
/// </summary>
public enum AthleteSkillTriggerCondition
{
    // Time
    Time_Always,
    Time_Quarter,
    Time_Half,
    Time_MinutesPassedAtLeast,
    Time_MinutesRemainingAtLeast,
    CurrentDown,
    // Field position
    YardsToEndzone_AboveOrAtThreshold,
    YardsToEndzone_BelowOrAtThreshold,
    YardsToFirstDown_AboveOrAtThreshold,
    YardsToFirstDown_BelowOrAtThreshold,
    // Score and morale
    Team_Winning,
    Opponent_Winning,
    Team_Score_AboveThreshold,
    Team_Score_BelowThreshold,
    Opponent_Score_AboveThreshold,
    Opponent_Score_BelowThreshold,
    Team_Morale_AboveThreshold,
    Team_Morale_BelowThreshold,
    Opponent_Morale_AboveThreshold,
    Opponent_Morale_BelowThreshold,
    // The play
    Play_Type,
    Play_UsesPosition_Team,
    Play_UsesPosition_Opponent,
    Athlete_UsedByPlay,
    Athlete_NotUsedByPlay,
    Previous_Play_Was_Turnover,
    // The play's result
    Play_Result_AnySuccess,
    Play_Result_AnyFailure,
    Play_Result_CritSuccess,
    Play_Result_CritFailure,
    Play_Result_PointsScored,
    Play_Result_YardsGainedAtLeast,
    Play_Result_YardsGainedLessThan,
    // Clashes
    Clash_Won,
    Clash_Lost,
    Clash_Opponent_Is_Position,
    Clash_Opponent_SkillActive,
    Clash_Opponent_IsLegend,
    Clash_Opponent_DreamComplete,
    // Legends and dreams
    Athlete_IsLegend,
    Athlete_DreamComplete,
    Position_Team_IsLegend,
    Position_Team_DreamComplete,
    Position_Opponent_IsLegend,
    Position_Opponent_DreamComplete,
    // Skill charge and activation
    Skill_ChargesAboveThreshold,
    Skill_NotActivated,
    Skill_Activation_This_Athlete,
    Skill_Activation_Team_Position,
    Skill_Activation_Opponent_Opponent,
    Skill_Activation_Either_Position,
    Skill_Activation_Team_Skill,
    Skill_Activation_Opponent_Skill,
    Skill_Activation_Either_Skill,
    Skill_Activation_Clash_Opponent,
    // Logic
    OR,
}
