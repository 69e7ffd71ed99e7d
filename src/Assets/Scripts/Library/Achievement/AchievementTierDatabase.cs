using UnityEngine;

/// <summary>
/// The tiers of every achievement (goal and reward of each). Ships in Resources; a newer dump from
/// the server replaces it.
/// </summary>
[CreateAssetMenu(fileName = "AchievementTierDatabase", menuName = "College Football/Database/Achievement Tier Database")]
public class AchievementTierDatabase : SerializableDatabase<AchievementTierDefinition>
{
    public const string ResourcePath = "Data/AchievementTierDatabase";

    public override string Path
    {
        get { return Application.persistentDataPath + "/AchievementTierDatabase.db"; }
    }

    public override string DataKey
    {
        get { return "achievement_tier_database"; }
    }
}
