/// <summary>
/// The campus buildings that can be upgraded.
/// </summary>
public enum CampusUpgradeType
{
    Stadium,
    Training,
}
