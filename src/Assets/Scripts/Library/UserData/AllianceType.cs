/// <summary>
/// How a team gets into an alliance. The value is the server's "application_type" and indexes
/// AllianceManager.AllianceTypeNamesLUT; None stands for "any type" in the search options.
/// </summary>
public enum AllianceType
{
	None = -1,
	Open = 0,
	InviteOnly = 1,
	Apply = InviteOnly,
	Closed = 2
}
