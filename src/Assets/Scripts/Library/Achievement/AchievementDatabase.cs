using UnityEngine;

/// <summary>
/// The achievements of the game. Ships in Resources; a newer dump from the server replaces it.
/// </summary>
[CreateAssetMenu(fileName = "AchievementDatabase", menuName = "College Football/Database/Achievement Database")]
public class AchievementDatabase : SerializableDatabase<AchievementDefinition>
{
    public const string ResourcePath = "Data/AchievementDatabase";

    public override string Path
    {
        get { return Application.persistentDataPath + "/AchievementDatabase.db"; }
    }

    public override string DataKey
    {
        get { return "achievement_database"; }
    }
}
