/// <summary>
/// What the player did last on the campaign map: nothing yet, played a level for the first time,
/// or replayed a beaten level to earn more trophies.
/// </summary>
public enum CampaignMapActionType
{
    None,
    FirstPlay,
    AttemptMoreTrophies,
}
