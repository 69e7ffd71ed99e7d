using UnityEngine;

/// <summary>
/// Container for all CostRow definitions.
/// Any user data refers to a single CostRow, allowing quick changes to crates/player costs etc... (and you can switch back anytime)
/// </summary>
[CreateAssetMenu(fileName = "CostDatabase", menuName = "College Football/Editor/Cost Database")]
public class CostDatabase : SerializableDatabase<CostRowDefinition>
{
    /// <summary>
    /// Control where the file is stored on disk
    /// </summary>
    public static string StoragePath
    {
        get
        {
            return Application.persistentDataPath + "/CostDatabase.db";
        }
    }

    /// <summary>
    /// Where the storage file is
    /// </summary>
    public override string Path
    {
        get
        {
            return StoragePath;
        }
    }

    /// <summary>
    /// Where to look for the data once parsed from the file
    /// </summary>
    public override string DataKey
    {
        get
        {
            return "price_database";
        }
    }

    /// <summary>
    /// Cached so the user's row is not searched for on every request
    /// </summary>
    [System.NonSerialized]
    CostRowDefinition m_userRow;

    /// <summary>
    /// Looks for the user's cost row (or the live event's one if an event is running).  if can't resolve defaults to the first one in the database
    /// </summary>
    public CostRowDefinition GetDefinitionForUser()
    {
        if(m_userRow == null)
        {
			int row = AppManager.User.CostRowId;
			if (AppManager.LiveEventsManager.EventAvailable && AppManager.LiveEventsManager.CurrentEventCostRow >= 0)
				row = AppManager.LiveEventsManager.CurrentEventCostRow;
            for(int i=0; i<m_definitions.Count; i++)
            {
                if (m_definitions[i].Id == row || row < 0)
                {
                    if(row >= 0)
                        m_userRow = m_definitions[i];
                    return m_definitions[i];
                }
            }

            if(m_definitions.Count > 0)
                return m_definitions[0];
            else
                return new CostRowDefinition();
        }
        return m_userRow;
    }

    /// <summary>
    /// For components that are persistent (not recreated each time) we need to clear it, since it's lazy created
    /// </summary>
    public void RefreshUserCostRow()
    {
        m_userRow = null;
    }
}
