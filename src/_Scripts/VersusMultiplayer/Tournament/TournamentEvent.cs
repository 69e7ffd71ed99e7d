using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.FenbeLio;

/// <summary>
/// A limited time tournament: its id, the localisation key of its leaderboard name, when it ends, its rules
/// values, and its prize partitions. A division tournament has one partition a division (partition id = division);
/// an alliance tournament has the single partition 1. Each partition lists prize tiers by rank.
///
/// Read from the server's dictionary:
/// { "id": 7, "name": "Tournament_Name", "end": 1700600000, "rules": { "key": value... },
///   "partitions": [ { "id": 1, "tiers": [ { "min_rank": 1, "max_rank": 1, "reward": { "PremiumCurrency": 100... } } ] } ] }
/// where a tier's reward may also be the same JSON as a string.
/// </summary>
public class TournamentEvent
{
	private const int c_alliancePartition = 1;

	private readonly List<TournamentPartition> m_partitions = new List<TournamentPartition>();

	public TournamentEvent(IDictionary<string, object> data)
	{
		RulesData = new Dictionary<string, object>();
		LeaderboardName = string.Empty;
		LoadFromData(data);
	}

	public int ID { get; private set; }

	// Localisation key of the tournament's name
	public string LeaderboardName { get; private set; }

	// Server time when the tournament ends, in seconds
	public long EndTimestamp { get; private set; }

	// The tournament's rule values by name, as live event texts show them
	public Dictionary<string, object> RulesData { get; private set; }

	public void LoadFromData(IDictionary<string, object> data)
	{
		if (data == null)
		{
			ID = -1;
			return;
		}

		int id;
		Helpers.TryGetNumericValue<int>(data, "id", -1, out id);
		ID = id;

		string name;
		if (Helpers.TryGetTypedValue(data, "name", out name) && name != null)
		{
			LeaderboardName = name;
		}

		long time;
		if (Helpers.TryGetNumericValue<long>(data, "end", 0L, out time))
		{
			EndTimestamp = time;
		}

		IDictionary<string, object> rules;
		if (Helpers.TryGetTypedValue(data, "rules", out rules) && rules != null)
		{
			RulesData = new Dictionary<string, object>(rules);
		}

		IList<object> partitions;
		if (Helpers.TryGetTypedValue(data, "partitions", out partitions) && partitions != null)
		{
			m_partitions.Clear();
			for (int i = 0; i < partitions.Count; i++)
			{
				ParsePartition(partitions[i] as IDictionary<string, object>, i + 1);
			}
		}
	}

	private void ParsePartition(IDictionary<string, object> data, int defaultId)
	{
		if (data == null)
		{
			return;
		}

		int id;
		Helpers.TryGetNumericValue<int>(data, "id", defaultId, out id);

		TournamentPartition partition = new TournamentPartition(id);

		IList<object> tiers;
		if (Helpers.TryGetTypedValue(data, "tiers", out tiers) && tiers != null)
		{
			for (int i = 0; i < tiers.Count; i++)
			{
				IDictionary<string, object> tierData = tiers[i] as IDictionary<string, object>;
				if (tierData == null)
				{
					continue;
				}

				int minRank, maxRank;
				Helpers.TryGetNumericValue<int>(tierData, "min_rank", 1, out minRank);
				Helpers.TryGetNumericValue<int>(tierData, "max_rank", minRank, out maxRank);

				string reward = null;
				object rawReward;
				if (tierData.TryGetValue("reward", out rawReward) && rawReward != null)
				{
					reward = rawReward as string ?? JSON.Serialise(rawReward, false, false);
				}

				partition.Tiers.Add(new TournamentTier(partition.Tiers.Count + 1, minRank, maxRank, reward));
			}
		}

		m_partitions.Add(partition);
	}

	#region Partitions and tiers

	public TournamentPartition GetPartition(int id)
	{
		for (int i = 0; i < m_partitions.Count; i++)
		{
			if (m_partitions[i].ID == id)
			{
				return m_partitions[i];
			}
		}

		return null;
	}

	/// <summary>
	/// The partition a match of this type plays in: the alliance partition for alliance tournament matches,
	/// else the user's division.
	/// </summary>
	public TournamentPartition GetPartition(MatchType matchType)
	{
		return GetPartition(GetPartitionId(matchType));
	}

	public TournamentTier GetTier(int partitionId, int tierId)
	{
		TournamentPartition partition = GetPartition(partitionId);
		return partition != null ? partition.GetTier(tierId) : null;
	}

	public TournamentTier GetTier(MatchType matchType, int tierId)
	{
		return GetTier(GetPartitionId(matchType), tierId);
	}

	public TournamentTier GetTierForRank(int partitionId, int rank)
	{
		TournamentPartition partition = GetPartition(partitionId);
		return partition != null ? partition.GetTierForRank(rank) : null;
	}

	private static int GetPartitionId(MatchType matchType)
	{
		if (matchType == MatchType.TourneyAlliance)
		{
			return c_alliancePartition;
		}

		return AppManager.MultiplayerManager != null ? AppManager.MultiplayerManager.CurrentDivision : 1;
	}

	#endregion
}
