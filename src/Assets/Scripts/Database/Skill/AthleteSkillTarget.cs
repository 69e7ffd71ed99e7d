/// <summary>
/// Who or what a skill's effect is applied to.
/// </summary>
public enum AthleteSkillTarget
{
    Self,
    Position,
    ClashOpponent,
    OpponentPosition,
    Team,
    OpposingTeam,
    AllOffense,
    AllDefence,
    Play,
    AllFriendlyPlays,
    AllOpponentPlays,
}
