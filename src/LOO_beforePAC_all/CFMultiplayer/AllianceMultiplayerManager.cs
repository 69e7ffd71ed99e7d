using System;
using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.FenbeLio;
using UnityEngine;

/// <summary>
/// The alliance tournaments: the current one, the alliance leaderboard (with the user's alliance line and the
/// top three), and the results of ended alliance tournaments whose rewards wait to be claimed.
/// The alliance tournament service fills it from the server's answers; the screens listen to its events.
/// </summary>
public class AllianceMultiplayerManager : TournamentManager<AllianceTournamentResult>
{
	private const int c_topAllianceCount = 3;

	private List<CFAllianceLeaderboardScore> m_leaderboardScores = new List<CFAllianceLeaderboardScore>();
	private List<CFAllianceLeaderboardScore> m_topAllianceScores;
	private CFAllianceLeaderboardScore m_userAllianceScore;
	private bool m_refreshingLeaderboard;

	// Raised when the leaderboard has been loaded again
	public event Action OnLeaderboardRefreshed;

	// Raised when the pending results have changed
	public event Action OnResultsRefreshed;

	#region Current tournament

	public TournamentEvent CurrentAllianceTournament
	{
		get { return m_currentTournament; }
	}

	#endregion

	#region Leaderboard

	public bool HasLeaderboards
	{
		get { return m_topAllianceScores != null; }
	}

	// The alliances around the user's alliance, best first
	public List<CFAllianceLeaderboardScore> AllianceLeaderboardScores
	{
		get { return m_leaderboardScores; }
	}

	// Ranks 1 to 3, a null entry where there is no alliance at that rank; null before the leaderboard is loaded
	public List<CFAllianceLeaderboardScore> TopAllianceScores
	{
		get { return m_topAllianceScores; }
	}

	public CFAllianceLeaderboardScore UserAllianceScore
	{
		get { return m_userAllianceScore; }
	}

	// 0 when the user's alliance has no rank in the tournament
	public int CurrentRank
	{
		get { return m_userAllianceScore != null && m_userAllianceScore.Rank > 0 ? m_userAllianceScore.Rank : 0; }
	}

	public int CurrentTier
	{
		get { return m_userAllianceScore != null && m_userAllianceScore.Rank > 0 ? m_userAllianceScore.Tier : 0; }
	}

	/// <summary>
	/// Loads the leaderboard of the current alliance tournament again.
	/// </summary>
	public IEnumerator RefreshLeaderboard()
	{
		if (m_refreshingLeaderboard || !TournamentAvailable || !AppManager.AllianceManager.UserInAlliance)
		{
			yield break;
		}

		m_refreshingLeaderboard = true;

		// The answer that brought the tournament may still be being taken in: the service is free next frame
		yield return null;

		if (m_currentTournament == null)
		{
			m_refreshingLeaderboard = false;
			yield break;
		}

		RefreshAllianceLeaderboardRequest request = new RefreshAllianceLeaderboardRequest();
		yield return request.Run(m_currentTournament.ID);
		m_refreshingLeaderboard = false;

		// A failed refresh leaves the screens showing that the leaderboard is loading
		if (!request.IsSuccessful)
		{
			yield break;
		}

		if (!HasLeaderboards)
		{
			// The server had no leaderboard for the tournament: no alliance is ranked yet
			m_topAllianceScores = new List<CFAllianceLeaderboardScore>(new CFAllianceLeaderboardScore[c_topAllianceCount]);
		}

		if (OnLeaderboardRefreshed != null)
		{
			OnLeaderboardRefreshed();
		}
	}

	public Coroutine StartCoroutine(IEnumerator routine)
	{
		return AppManager.Instance.StartCoroutine(routine);
	}

	/// <summary>
	/// The user joined or left an alliance: what was loaded for the old one no longer holds.
	/// </summary>
	public void RefreshAlliance()
	{
		ClearLeaderboard();

		if (OnLeaderboardRefreshed != null)
		{
			OnLeaderboardRefreshed();
		}

		if (AppManager.Instance != null && AppManager.AllianceManager.UserInAlliance && TournamentAvailable)
		{
			StartCoroutine(RefreshLeaderboard());
		}
	}

	protected override void ClearLeaderboard()
	{
		m_leaderboardScores.Clear();
		m_topAllianceScores = null;
		m_userAllianceScore = null;
	}

	#endregion

	#region Results

	public List<AllianceTournamentResult> PendingAllianceResults
	{
		get { return m_pendingResults; }
	}

	protected override void OnResultsChanged()
	{
		if (OnResultsRefreshed != null)
		{
			OnResultsRefreshed();
		}
	}

	#endregion

	#region Loading

	/// <summary>
	/// The alliance tournament state: { "tournament": {event}, "results": [result...] }.
	/// A missing "tournament" key keeps the current one; a null one means no alliance tournament runs.
	/// </summary>
	public void LoadFromData(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}

		LoadTournamentData(data);

		IList<object> results;
		if (Helpers.TryGetTypedValue(data, "results", out results))
		{
			LoadResultsData(results);
		}

		// A new tournament (or the first) needs its leaderboard
		if (!HasLeaderboards && TournamentAvailable && AppManager.Instance != null && AppManager.AllianceManager.UserInAlliance)
		{
			StartCoroutine(RefreshLeaderboard());
		}
	}

	/// <summary>
	/// The leaderboard of alliance tournament eventId: { "alliance": {score}, "leaderboard": [score...] },
	/// where a score is { "alliance_id", "alliance_name", "alliance_logo", "alliance_colour", "score", "rank" }.
	/// </summary>
	public void LoadLeaderboardData(int eventId, IDictionary<string, object> data)
	{
		if (data == null || m_currentTournament == null || m_currentTournament.ID != eventId)
		{
			return;
		}

		m_leaderboardScores.Clear();

		IList<object> leaderboard;
		if (Helpers.TryGetTypedValue(data, "leaderboard", out leaderboard))
		{
			for (int i = 0; i < leaderboard.Count; i++)
			{
				IDictionary<string, object> entry = leaderboard[i] as IDictionary<string, object>;
				if (entry != null)
				{
					m_leaderboardScores.Add(new CFAllianceLeaderboardScore(m_currentTournament, entry));
				}
			}
		}

		m_userAllianceScore = null;
		IDictionary<string, object> alliance;
		if (Helpers.TryGetTypedValue(data, "alliance", out alliance))
		{
			m_userAllianceScore = new CFAllianceLeaderboardScore(m_currentTournament, alliance);
		}
		else
		{
			int allianceId = AppManager.AllianceManager.Alliance.AllianceId;
			CFAllianceLeaderboardScore found = m_leaderboardScores.Find(s => s.AllianceID == allianceId);
			if (found != null)
			{
				m_userAllianceScore = new CFAllianceLeaderboardScore(found.AllianceID, found.AllianceName, found.Score, found.Rank, found.AllianceColor, found.AllianceLogo);
				m_userAllianceScore.UpdateRankAndScore(found);
			}
		}

		if (m_userAllianceScore != null && AppManager.AllianceManager.UserInAlliance)
		{
			m_userAllianceScore.SetUserAlliance();

			// The user's alliance stands out in the leaderboard too
			for (int i = 0; i < m_leaderboardScores.Count; i++)
			{
				if (m_leaderboardScores[i].AllianceID == m_userAllianceScore.AllianceID)
				{
					m_leaderboardScores[i].SetUserAlliance();
				}
			}
		}

		m_leaderboardScores.Sort();

		m_topAllianceScores = new List<CFAllianceLeaderboardScore>(c_topAllianceCount);
		for (int rank = 1; rank <= c_topAllianceCount; rank++)
		{
			m_topAllianceScores.Add(m_leaderboardScores.Find(s => s.Rank == rank));
		}
	}

	/// <summary>
	/// The contributions of the user's alliance members to tournament eventId: [ { "user_id", "score", "rank" } ].
	/// </summary>
	public void LoadMemberContributions(int eventId, IList<object> contributions)
	{
		if (contributions == null || m_currentTournament == null || m_currentTournament.ID != eventId)
		{
			return;
		}

		AppManager.AllianceManager.Alliance.ParseMemberContributions(contributions);
	}

	/// <summary>
	/// An ended alliance tournament's result: { "tournament": {event}, "message_id": 12, "alliance": {score}, "leaderboard": [score...] }.
	/// </summary>
	protected override AllianceTournamentResult LoadResult(IDictionary<string, object> resultData, TournamentEvent tournament, int messageId)
	{
		AllianceTournamentResult result = new AllianceTournamentResult(tournament, messageId);

		IDictionary<string, object> alliance;
		IList<object> leaderboard;
		if (Helpers.TryGetTypedValue(resultData, "alliance", out alliance))
		{
			if (!Helpers.TryGetTypedValue(resultData, "leaderboard", out leaderboard))
			{
				leaderboard = new List<object>();
			}
			result.LoadLeaderboardData(alliance, leaderboard);
		}

		return result;
	}

	#endregion
}
