/*
 * Picks alliance boosts at random by weight and maps win counts to boost levels. Entry i of
 * m_winsPerLevel is the win threshold for level i, and level 0 is the floor.
 */
using UnityEngine;
using MelriLor.FenbeLio;

[CreateAssetMenu(fileName="AllianceBoostDatabase", menuName="College Football/Database/Alliance Boost Database")]
public class AllianceBoostDatabase : Database<AllianceBoostDefinition>
{
	[SerializeField]
	private int[] m_winsPerLevel;
	
	public int MaxLevel
	{
		get { return m_winsPerLevel == null ? 0 : m_winsPerLevel.Length - 1; }
	}

	public int TotalWeight
	{
		get
		{
			int tw = 0;
			for(int i = 0; i < m_definitions.Count; i++)
			{
				tw += m_definitions[i].Weight;
			}

			return tw;
		}
	}

	/// <summary>
	/// weightedRandom should lie in [0, TotalWeight). With weights 3 and 5, values 0–2 pick the
	/// first entry and 3–7 the second. Larger values fall back to the last entry.
	/// </summary>
	public AllianceBoostDefinition GetBoostByWeight(int weightedRandom)
	{		
		if (m_definitions.Count == 0)
			return null;

		int sumWeights = 0;
		for(int i = 0; i < m_definitions.Count; i++)
		{
			sumWeights += m_definitions[i].Weight;
			if(weightedRandom < sumWeights)
			{				
				return m_definitions[i];
			}
		}

		return m_definitions[m_definitions.Count - 1];
	}

	public int GetLevelForWins(int numWins)
	{
		if (m_winsPerLevel == null)
			return 0;

		// Scans down from the top level. With thresholds {0,10,25}, 12 wins gives level 1.
		for(int i = m_winsPerLevel.Length - 1; i > 0; i--)
		{
			if(numWins >= m_winsPerLevel[i])
				return i;
		}
		return 0;
	}

	public int GetMaxWinsForLevel(int level)
	{
		if (m_winsPerLevel == null)
			return 0;

		// Clamps so level+1 stays in range. With {0,10,25}, levels 1 and 2 both return 25.
		if(level >= m_winsPerLevel.Length - 1)
			level = m_winsPerLevel.Length - 2;

		return m_winsPerLevel[level + 1];
	}
}
