/// <summary>
/// The display strings of a campaign season's two rewards: the one for winning its playoff (bowl)
/// match and the one for completing the season with every trophy.
/// </summary>
public struct CampaignSeasonRewardStrings
{
    public string completionReward;
    public string playOffWinReward;
}
