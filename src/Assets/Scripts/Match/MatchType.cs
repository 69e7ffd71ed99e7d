/// <summary>
/// The kind of match being played: it decides where the result is sent and which rewards and tables it
/// counts for.
/// </summary>
public enum MatchType
{
	NONE,
	Campaign,			//	a match of the campaign season map
	Knockout,			//	a round of the daily bracket
	Tournament,			//	a division tournament match against another user's team
	AllianceFriendly,	//	a friendly against an alliance member, reported in the alliance chat
	TourneyAlliance		//	a match of the alliance tournament
}
