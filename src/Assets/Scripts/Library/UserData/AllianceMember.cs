using System;
using System.Collections.Generic;
using MelriLor.FenbeLio;

/// <summary>
/// One team in an alliance (or applying to it): who it is, its role, its team look, and what it has
/// given to the alliance in the current alliance tournament and treasury event.
/// Members sort by tournament contribution first, then treasury wins, role and prestige.
/// </summary>
public class AllianceMember : IComparable<AllianceMember>
{
	long m_id = -1;
	string m_name = string.Empty;
	string m_allianceName = string.Empty;
	AllianceRole m_role = AllianceRole.None;
	int m_prestigeLevel;
	int m_teamDesign;
	int m_teamColor;
	int m_teamLogo;

	int m_contributionRank = -1;
	long m_contributionScore;
	int m_treasuryWins = -1;

	public long ID { get { return m_id; } }
	public string Name { get { return m_name; } }
	public string AllianceName { get { return m_allianceName; } }
	public AllianceRole Role { get { return m_role; } set { m_role = value; } }
	public int PrestigeLevel { get { return m_prestigeLevel; } }
	public int TeamDesign { get { return m_teamDesign; } }
	public int TeamColor { get { return m_teamColor; } }
	public int TeamLogo { get { return m_teamLogo; } }

	public bool IsApplicant { get { return m_role == AllianceRole.None; } }
	public bool IsUser { get { return AppManager.User != null && m_id == AppManager.User.ID; } }

	// Rank of this member's score inside the alliance in the current alliance tournament, -1 when it has none
	public int CurrentContributionRank { get { return m_contributionRank; } }
	public long CurrentContributionScore { get { return m_contributionScore; } }
	public bool HasContribution { get { return m_contributionRank > 0; } }

	// Wins given to the current treasury event, -1 when none were counted
	public int TreasuryWins { get { return m_treasuryWins; } }
	public bool HasTreasuryContribution { get { return m_treasuryWins >= 0; } }

	public void LoadFromData(IDictionary<string, object> data, string allianceName)
	{
		if (data == null)
		{
			return;
		}

		m_allianceName = allianceName ?? string.Empty;

		if (!Helpers.TryGetNumericValue<long>(data, "user_id", -1, out m_id))
		{
			Helpers.TryGetNumericValue<long>(data, "id", -1, out m_id);
		}

		string name;
		if (Helpers.TryGetTypedValue(data, "name", out name) && name != null)
		{
			m_name = Uri.UnescapeDataString(name);
		}

		int role;
		Helpers.TryGetNumericValue<int>(data, "role", (int)AllianceRole.None, out role);
		m_role = (AllianceRole)role;

		Helpers.TryGetNumericValue<int>(data, "prestige", 0, out m_prestigeLevel);
		Helpers.TryGetNumericValue<int>(data, "team_design", 0, out m_teamDesign);
		Helpers.TryGetNumericValue<int>(data, "team_colour", 0, out m_teamColor);
		Helpers.TryGetNumericValue<int>(data, "team_logo", 0, out m_teamLogo);
	}

	public void ClearContribution()
	{
		m_contributionRank = -1;
		m_contributionScore = 0;
	}

	public void UpdateContribution(int rank, long score)
	{
		m_contributionRank = rank;
		m_contributionScore = score;
	}

	public void ClearTreasuryContribution()
	{
		m_treasuryWins = -1;
	}

	public void UpdateTreasuryContribution(int wins)
	{
		m_treasuryWins = wins;
	}

	public int CompareTo(AllianceMember other)
	{
		if (other == null)
		{
			return -1;
		}

		// Ranked contributors first, best rank first
		if (HasContribution != other.HasContribution)
		{
			return HasContribution ? -1 : 1;
		}

		if (HasContribution && m_contributionRank != other.m_contributionRank)
		{
			return m_contributionRank.CompareTo(other.m_contributionRank);
		}

		if (m_treasuryWins != other.m_treasuryWins)
		{
			return other.m_treasuryWins.CompareTo(m_treasuryWins);
		}

		if (m_role != other.m_role)
		{
			return ((int)other.m_role).CompareTo((int)m_role);
		}

		if (m_prestigeLevel != other.m_prestigeLevel)
		{
			return other.m_prestigeLevel.CompareTo(m_prestigeLevel);
		}

		return string.Compare(m_name, other.m_name, StringComparison.OrdinalIgnoreCase);
	}
}
