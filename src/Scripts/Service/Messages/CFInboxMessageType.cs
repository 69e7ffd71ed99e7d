/// <summary>
/// The kinds of inbox message of the game, as the message's type number on the server. Pinned
/// messages stay at the top of the inbox; tournament rewards are claimed from the tournament result
/// popups; inbox tips are the game's own hints and never expire.
/// </summary>
public enum CFInboxMessageType
{
    Pinned = 1,
    InboxTip = 2,
    RewardGacha = 3,
    ProductEventGacha = 4,
    TournamentReward = 5,
    AllianceTournamentReward = 6,
    AllianceRankChange = 7,
    AllianceRoleChange = 8,
    AllianceReward = 9,
}
