/// <summary>
/// The steps of the new user flow (NUF) funnel, in the order a new player meets them. The number is
/// what the "funnel.nuf" event carries as its Progression, so the values must not be renumbered.
/// </summary>
public enum NufFunnelStep
{
    TapTitleScreen = 1,
    TappedThroughPrematch = 2,
    FirstMatchResultsScreen = 3,
    PlayMenuForFirstCampaignMatch = 4,
    CampaignFirstMatchPlayPressed = 5,
    CampaignSecondMatchPlayPressed = 6,
    SecondMatchResultsScreen = 7,
    SetTeamName = 8,
    ManageScreenForLevelUp = 9,
    PlayMenuForSecondBracketMatch = 10,
    ManageScreenForLegend = 11,
    FreeStatewideSearchDone = 12,
}
