using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A database of CampaignRewardsDefinitions
/// </summary>
[CreateAssetMenu(fileName = "CampaignRewardsDatabase", menuName = "College Football/Database/Campaign Rewards Database")]
public class CampaignRewardsDatabase : SerializableDatabase<CampaignRewardsDefinition>
{
	/// <summary>
	/// Gets the storage path for CampaignRewardsDatabase.
	/// </summary>
	/// <value>The storage path.</value>
	public static string StoragePath
	{
		get { return Application.persistentDataPath + "/CampaignRewardsDatabase.db"; }
	}


	#region implemented abstract members of Database

    /// <summary>
    /// Gets the path to the database file.
    /// </summary>
    /// <value>The path.</value>
    public override string Path { get { return StoragePath; } }

    /// <summary>
    /// Gets the data key used to fetch the database file from the bundles.
    /// </summary>
    /// <value>The data key.</value>
    public override string DataKey { get { return "campaign_rewards_database"; } }

	#endregion
	
    public CampaignRewardsDefinition GetReward(CampaignRewardsDefinition.RewardType type, int season)
    {
        for (int i = 0; i < m_definitions.Count; ++i)
        {
            CampaignRewardsDefinition def = m_definitions[i];

            if (def.Season == season && def.Type == type)
             {
                 return def;
             }
        }

        return null;
    }


    /// <summary>
    /// Gets all campaign rewards of a given type
    /// </summary>
    public void GetDefinitionsOfType(CampaignRewardsDefinition.RewardType type, out List<CampaignRewardsDefinition> list) 
    {
        list = new List<CampaignRewardsDefinition>();

        for (int i = 0; i < m_definitions.Count; ++i)
        {
            CampaignRewardsDefinition def = m_definitions[i];

            if (def.Type == type)
            {
                list.Add(def);
            }
        }
    }
}
