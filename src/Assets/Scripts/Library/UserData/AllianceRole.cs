/// <summary>
/// A team's rank inside its alliance, as the server's "role". None is an applicant that is not a member yet;
/// promoting adds one and demoting takes one away, between Member and Leader.
/// </summary>
public enum AllianceRole
{
	None = 0,
	Member = 1,
	Normal = Member,
	Elder = 2,
	Leader = 3
}
