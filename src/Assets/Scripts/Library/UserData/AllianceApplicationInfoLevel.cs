/// <summary>
/// How much the server sends back about the applications to the user's alliance: only their count,
/// or the applying teams themselves.
/// </summary>
public enum AllianceApplicationInfoLevel
{
	Count,
	UserInfo
}
