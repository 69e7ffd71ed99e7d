using UnityEngine;


/// <summary>
/// A database of CampaignSeasonDefinitions
/// </summary>
[CreateAssetMenu(fileName = "CampaignSeasonDatabase", menuName = "College Football/Database/Campaign Season Database")]
public class CampaignSeasonDatabase : Database<CampaignSeasonDefinition>
{
	#region private data

	private const int k_nodesPerSeason = 13;

	#endregion	

	/// <summary>
	/// Gets the season that a node is in
	/// </summary>
	/// <returns>The season for node.</returns>
	/// <param name="node">Node.</param>
	public CampaignSeasonDefinition GetSeasonForNode(int node)
	{
		return GetDefinition(node / k_nodesPerSeason);
	}

    public void Initialise(AssetBundle bundle)
    {
        for (int i = 0; i < m_definitions.Count; ++i)
        {
            m_definitions[i].Initialise(bundle);
        }
    }

    public bool Initialised
    {
        get
        {
            for (int i = 0; i < m_definitions.Count; ++i)
            {
                if (!m_definitions[i].Initialised)
                {
                    return false;
                }
            }
            return true;
        }
    }

}
