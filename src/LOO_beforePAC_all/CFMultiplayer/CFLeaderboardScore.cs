using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// One team's line on a division tournament leaderboard: the team, its alliance's flag, its score, rank,
/// and the prize tier that rank falls in. Scores order best first.
///
/// Read from the server's dictionary:
/// { "user_id": 12, "name": "TEAM", "score": 340, "rank": 4, "prestige": 3, "team_design": 1, "team_colour": 2,
///   "team_logo": 0, "alliance_name": "...", "alliance_logo": 3, "alliance_colour": 1 } (alliance values -1 when none).
/// </summary>
public class CFLeaderboardScore : IComparable<CFLeaderboardScore>
{
	private int m_rank = -1;

	public CFLeaderboardScore()
	{
		UserID = -1;
		Name = string.Empty;
		AllianceName = string.Empty;
		AllianceLogo = -1;
		AllianceColor = -1;
		Tier = -1;
	}

	public CFLeaderboardScore(TournamentEvent te, int division, IDictionary<string, object> data) : this()
	{
		LoadFromData(te, division, data);
	}

	public long UserID { get; private set; }
	public string Name { get; private set; }
	public long Score { get; set; }
	public int Tier { get; set; }
	public int Division { get; private set; }
	public int PrestigeLevel { get; private set; }
	public int TeamDesign { get; private set; }
	public int TeamColor { get; private set; }
	public int TeamLogo { get; private set; }
	public string AllianceName { get; private set; }
	public int AllianceLogo { get; private set; }
	public int AllianceColor { get; private set; }

	public bool IsUser { get; private set; }

	public bool HasAlliance
	{
		get { return AllianceLogo >= 0 && AllianceColor >= 0; }
	}

	public int Rank
	{
		get { return m_rank; }
		set
		{
			m_rank = value;
			UpdateTier(AppManager.MultiplayerManager != null ? AppManager.MultiplayerManager.CurrentTournament : null);
		}
	}

	public void LoadFromData(TournamentEvent te, int division, IDictionary<string, object> data)
	{
		Division = division;

		if (data != null)
		{
			long longValue;
			int intValue;
			string name;

			Helpers.TryGetNumericValue<long>(data, "user_id", -1L, out longValue);
			UserID = longValue;
			Helpers.TryGetNumericValue<long>(data, "score", 0L, out longValue);
			Score = longValue;
			Helpers.TryGetNumericValue<int>(data, "rank", -1, out intValue);
			m_rank = intValue;
			Helpers.TryGetNumericValue<int>(data, "prestige", 0, out intValue);
			PrestigeLevel = intValue;
			Helpers.TryGetNumericValue<int>(data, "team_design", 0, out intValue);
			TeamDesign = intValue;
			Helpers.TryGetNumericValue<int>(data, "team_colour", 0, out intValue);
			TeamColor = intValue;
			Helpers.TryGetNumericValue<int>(data, "team_logo", 0, out intValue);
			TeamLogo = intValue;
			Helpers.TryGetNumericValue<int>(data, "alliance_logo", -1, out intValue);
			AllianceLogo = intValue;
			Helpers.TryGetNumericValue<int>(data, "alliance_colour", -1, out intValue);
			AllianceColor = intValue;

			if (Helpers.TryGetTypedValue(data, "name", out name) && !string.IsNullOrEmpty(name))
			{
				Name = name.Contains("%") ? WWW.UnEscapeURL(name) : name;
			}

			if (Helpers.TryGetTypedValue(data, "alliance_name", out name) && !string.IsNullOrEmpty(name))
			{
				AllianceName = name.Contains("%") ? WWW.UnEscapeURL(name) : name;
			}
		}

		IsUser = AppManager.User != null && UserID == AppManager.User.ID;
		UpdateTier(te);
	}

	/// <summary>
	/// Makes this the user's line: the user's team and alliance.
	/// </summary>
	public void SetUser()
	{
		IsUser = true;

		CFUser user = AppManager.User;
		if (user != null)
		{
			UserID = user.ID;
			Name = user.Name;
			PrestigeLevel = user.PrestigeLevel;
			TeamDesign = user.TeamDesign;
			TeamColor = user.TeamColor;
			TeamLogo = user.TeamLogo;
		}

		RefreshAlliance();
	}

	/// <summary>
	/// Takes the user's alliance as it is now (the user may have joined or left one).
	/// </summary>
	public void RefreshAlliance()
	{
		if (!IsUser || AppManager.AllianceManager == null)
		{
			return;
		}

		if (AppManager.AllianceManager.UserInAlliance)
		{
			AllianceData alliance = AppManager.AllianceManager.Alliance;
			AllianceName = alliance.Name;
			AllianceLogo = alliance.Icon;
			AllianceColor = alliance.Color;
		}
		else
		{
			AllianceName = string.Empty;
			AllianceLogo = -1;
			AllianceColor = -1;
		}
	}

	private void UpdateTier(TournamentEvent te)
	{
		if (te == null || m_rank < 1)
		{
			return;
		}

		TournamentTier tier = te.GetTierForRank(Division, m_rank);
		if (tier != null)
		{
			Tier = tier.ID;
		}
	}

	public int CompareTo(CFLeaderboardScore other)
	{
		int compareScores = other.Score.CompareTo(Score);

		if (compareScores == 0)
		{
			return Rank.CompareTo(other.Rank);
		}

		return compareScores;
	}
}
