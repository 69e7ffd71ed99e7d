/// <summary>
/// Where a user's achievement stands: no tier to work on, working on a tier, a tier reached and
/// its reward waiting to be collected, or every tier done.
/// </summary>
public enum AchievementTierState
{
    NONE,
    InProgress,
    AwaitingCollection,
    Complete,
}
