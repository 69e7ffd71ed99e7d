/*
 * One owned instance of a PlayDefinition with its level, knowledge and new/seen flags; yardage
 * queries combine the definition's ranges with the level.
 */
using System.Diagnostics;

[DebuggerDisplay("ID:{Definition.Id} Lv:{Level} R: {Definition.Rarity}")]
public class PlayInstance
{
	private PlayDefinition m_playData;
	public PlayDefinition Definition	{ get { return m_playData; } }

	public int Level					{ get { return m_level; } }
	private int m_level = 0;

	public int Knowledge				{ get { return m_knowledge; } }
	private int m_knowledge = 0;

	/// <summary>
	/// Level times a per-user cost multiplier; at level 0 this is 0, so the float division in
	/// KnowledgePercent gives infinity or NaN instead of throwing.
	/// </summary>
	public int MaxKnowledge				{ get { return m_level * AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().PlayKnowledgeRequiredPerLevelMultiplier; } }
	public float KnowledgePercent		{ get { return (float)m_knowledge/(float)MaxKnowledge; } }

	public const int PlayMaxLevel = 10;

	public bool IsNew
	{
		get { return m_isNew; }
		// Clearing IsNew also sets Seen; setting it to true leaves Seen alone, which is why the
		// constructor's Seen = false survives.
		set { m_isNew = value; if (!m_isNew) Seen = true; }
	}

	private bool m_isNew;
	
	public bool Seen { get; set; }

	public PlayInstance()
	{
		Seen = false;
		IsNew = true;
	}

	public void Initialise(PlayDefinition playDefinition, int level, int knowledge = 0)
	{
		m_playData = playDefinition;
		m_level = level;
		m_knowledge = knowledge;
	}

	public void GetYardageRangeForResult(PlayResult theResult, out float minYards, out float maxYards)
	{
		// The level bonus applies only to success results; for example YardagePerLevel 2 at level
		// 4 adds 6 to both bounds of critical and normal success, while failures use the raw
		// ranges.
		float levelAdditionalYards = m_playData.YardagePerLevel * (m_level - 1);

		switch(theResult)
		{
		case PlayResult.CriticalSuccess:
			minYards = m_playData.CritSuccessYardsMin + levelAdditionalYards;
			maxYards = m_playData.CritSuccessYardsMax + levelAdditionalYards;
			break;
		case PlayResult.Success:
			minYards = m_playData.SuccessYardsMin + levelAdditionalYards;
			maxYards = m_playData.SuccessYardsMax + levelAdditionalYards;
			break;
		case PlayResult.Failure:
			minYards = m_playData.FailYardsMin;
			maxYards = m_playData.FailYardsMax;
			break;
		// Covers CriticalFailure and any other PlayResult value.
		default:
			minYards = m_playData.CritFailYardsMin;
			maxYards = m_playData.CritFailYardsMax;
			break;
		}
	}

	public float AverageYards
	{
		get { return m_playData.GetAverageYardsForLevel(m_level); }
	}

	public void SetLevel(int level)
	{
		m_level = level;
	}
	
	public void SetKnowlege(int knowledge)
	{
		m_knowledge = knowledge;
	}
}
