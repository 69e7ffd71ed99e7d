/// <summary>
/// What an alliance chat message is: a team's own words, or a line the game posts about the alliance
/// (a team joined, left, was kicked, promoted or demoted, or played a friendly match).
/// </summary>
public enum AllianceMessageType
{
	User,
	SystemUserJoined,
	SystemUserLeft,
	SystemUserKicked,
	SystemUserPromoted,
	SystemUserDemoted,
	SystemFriendlyMatch
}
