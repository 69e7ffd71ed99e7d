/// <summary>
/// Whether the user's alliance data describes an alliance the user is in.
/// </summary>
public enum AllianceState
{
	NotInAlliance,
	InAlliance
}
