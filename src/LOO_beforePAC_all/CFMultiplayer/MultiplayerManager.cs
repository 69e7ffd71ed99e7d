using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.FenbeLio;
using UnityEngine;

/// <summary>
/// The user's division tournaments: the division the user plays in (1 is the top, 4 the one new teams join),
/// the current tournament and its leaderboard for the user's division, and the results of ended tournaments
/// whose rewards wait to be claimed. The division tournament service fills it from the server's answers.
/// </summary>
public class MultiplayerManager : TournamentManager<TeamTournamentResult>
{
	private const int c_topDivision = 1;
	private const int c_lowestDivision = 4;

	// Tier of a team that has no rank: worse than any prize tier
	private const int c_noTier = int.MaxValue;

	private const string c_previousDivisionKey = "mp_previous_division";
	private const int c_topScoreCount = 3;

	private int m_currentDivision = c_lowestDivision;
	private bool m_divisionKnown;
	private bool m_joinedTournament;

	private List<CFLeaderboardScore> m_leaderboardScores = new List<CFLeaderboardScore>();
	private List<CFLeaderboardScore> m_topScores = new List<CFLeaderboardScore>(c_topScoreCount);
	private CFLeaderboardScore m_userScore;
	private bool m_hasLeaderboards;
	private bool m_refreshingLeaderboard;

	private int m_gamesPlayed;
	private int m_gamesLimit = -1;

	private List<MultiplayerOpponent> m_matchups = new List<MultiplayerOpponent>();

	#region Division

	public int CurrentDivision
	{
		get { return m_currentDivision; }
	}

	// The division the user last saw the division popup for, 0 before the first
	private int PreviousDivision
	{
		get { return PlayerPrefs.GetInt(c_previousDivisionKey, 0); }
	}

	public bool HasNewDivision
	{
		get { return m_divisionKnown && PreviousDivision != m_currentDivision; }
	}

	public void UpdatePreviousDivision()
	{
		PlayerPrefs.SetInt(c_previousDivisionKey, m_currentDivision);
	}

	#endregion

	#region Current tournament

	public TournamentEvent CurrentTournament
	{
		get { return m_currentTournament; }
	}

	// Whether the user has played in the current tournament
	public bool IsInTournament
	{
		get { return TournamentAvailable && (m_joinedTournament || (m_userScore != null && m_userScore.Rank > 0)); }
	}

	#endregion

	#region Games limit

	// Tournament games played since the limit was last reset
	public int GamesPlayed
	{
		get { return m_gamesPlayed; }
	}

	// Tournament games allowed until the next reset, -1 when there is no limit
	public int GamesLimit
	{
		get { return m_gamesLimit; }
	}

	public bool HasGamesLeft
	{
		get { return m_gamesLimit < 0 || m_gamesPlayed < m_gamesLimit; }
	}

	#endregion

	#region Matchups

	// The rivals that the last find matchups answer offered for a tournament match
	public List<MultiplayerOpponent> Matchups
	{
		get { return m_matchups; }
	}

	#endregion

	#region Leaderboard

	// The user's division leaderboard, best first
	public List<CFLeaderboardScore> LeaderboardScores
	{
		get { return m_leaderboardScores; }
	}

	// Ranks 1 to 3 of the user's division
	public List<CFLeaderboardScore> TopScores
	{
		get { return m_topScores; }
	}

	public CFLeaderboardScore UserScore
	{
		get { return m_userScore; }
	}

	public int CurrentRank
	{
		get { return m_userScore != null && m_userScore.Rank > 0 ? m_userScore.Rank : 0; }
	}

	public int CurrentTier
	{
		get { return m_userScore != null && m_userScore.Rank > 0 && m_userScore.Tier > 0 ? m_userScore.Tier : c_noTier; }
	}

	/// <summary>
	/// Loads the leaderboard of the user's division in the current tournament again.
	/// </summary>
	private IEnumerator RefreshLeaderboard()
	{
		if (m_refreshingLeaderboard || !TournamentAvailable)
		{
			yield break;
		}

		m_refreshingLeaderboard = true;

		// The answer that brought the tournament may still be being taken in: the service is free next frame
		yield return null;

		if (m_currentTournament != null)
		{
			RefreshLeaderboardsRequest request = new RefreshLeaderboardsRequest();
			yield return request.Run(m_currentTournament.ID);
		}

		m_refreshingLeaderboard = false;
	}

	/// <summary>
	/// The user's team or alliance changed: the user's leaderboard lines show it.
	/// </summary>
	public void RefreshUserDetails()
	{
		if (m_userScore != null)
		{
			m_userScore.SetUser();
		}

		for (int i = 0; i < m_leaderboardScores.Count; i++)
		{
			if (m_leaderboardScores[i].IsUser)
			{
				m_leaderboardScores[i].SetUser();
			}
		}
	}

	#endregion

	#region Results

	public List<TeamTournamentResult> PendingResults
	{
		get { return m_pendingResults; }
	}

	#endregion

	#region Loading

	/// <summary>
	/// The user's tournament state: { "division": 3, "joined": true, "tournament": {event}, "results": [result...] }.
	/// A missing "tournament" key keeps the current one; a null one means no tournament runs.
	/// </summary>
	public void LoadFromData(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}

		int division;
		if (Helpers.TryGetNumericValue<int>(data, "division", m_currentDivision, out division))
		{
			m_currentDivision = Mathf.Clamp(division, c_topDivision, c_lowestDivision);
			m_divisionKnown = true;
		}

		LoadTournamentData(data);

		Helpers.TryGetTypedValue(data, "joined", m_joinedTournament, out m_joinedTournament);

		// A new tournament (or the first) needs its leaderboard
		if (!m_hasLeaderboards && TournamentAvailable && AppManager.Instance != null)
		{
			AppManager.Instance.StartCoroutine(RefreshLeaderboard());
		}

		IList<object> results;
		if (Helpers.TryGetTypedValue(data, "results", out results))
		{
			LoadResultsData(results);
		}
	}

	/// <summary>
	/// The leaderboard of the user's division in tournament eventId: { "user": {score}, "leaderboard": [score...] }.
	/// </summary>
	public void LoadLeaderboardData(int eventId, IDictionary<string, object> data)
	{
		if (data == null || m_currentTournament == null || m_currentTournament.ID != eventId)
		{
			return;
		}

		int division;
		if (Helpers.TryGetNumericValue<int>(data, "division", m_currentDivision, out division))
		{
			m_currentDivision = Mathf.Clamp(division, c_topDivision, c_lowestDivision);
			m_divisionKnown = true;
		}

		m_leaderboardScores.Clear();
		m_topScores.Clear();
		m_userScore = null;

		IList<object> leaderboard;
		if (Helpers.TryGetTypedValue(data, "leaderboard", out leaderboard))
		{
			for (int i = 0; i < leaderboard.Count; i++)
			{
				IDictionary<string, object> entry = leaderboard[i] as IDictionary<string, object>;
				if (entry != null)
				{
					m_leaderboardScores.Add(new CFLeaderboardScore(m_currentTournament, m_currentDivision, entry));
				}
			}
		}
		m_leaderboardScores.Sort();

		IDictionary<string, object> user;
		if (Helpers.TryGetTypedValue(data, "user", out user))
		{
			m_userScore = new CFLeaderboardScore(m_currentTournament, m_currentDivision, user);
			m_userScore.SetUser();
		}
		else
		{
			m_userScore = m_leaderboardScores.Find(s => s.IsUser);
		}

		for (int i = 0; i < m_leaderboardScores.Count && m_topScores.Count < c_topScoreCount; i++)
		{
			if (m_leaderboardScores[i].Rank >= 1 && m_leaderboardScores[i].Rank <= c_topScoreCount)
			{
				m_topScores.Add(m_leaderboardScores[i]);
			}
		}

		if (m_userScore != null && m_userScore.Rank > 0)
		{
			m_joinedTournament = true;
		}

		m_hasLeaderboards = true;
	}

	/// <summary>
	/// An ended tournament's result: { "tournament": {event}, "message_id": 12, "division": 3, "user": {score}, "leaderboard": [score...] }.
	/// </summary>
	protected override TeamTournamentResult LoadResult(IDictionary<string, object> resultData, TournamentEvent tournament, int messageId)
	{
		int division;
		Helpers.TryGetNumericValue<int>(resultData, "division", m_currentDivision, out division);

		TeamTournamentResult result = new TeamTournamentResult(tournament, messageId, division);

		IDictionary<string, object> user;
		IList<object> leaderboard;
		if (Helpers.TryGetTypedValue(resultData, "user", out user))
		{
			Helpers.TryGetTypedValue(resultData, "leaderboard", out leaderboard);
			result.LoadLeaderboardData(user, leaderboard);
		}

		return result;
	}

	/// <summary>
	/// The current tournament's games limit: { "played": 4, "limit": 10 }.
	/// </summary>
	public void LoadGamesLimitData(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}

		Helpers.TryGetNumericValue<int>(data, "played", m_gamesPlayed, out m_gamesPlayed);
		Helpers.TryGetNumericValue<int>(data, "limit", m_gamesLimit, out m_gamesLimit);
	}

	/// <summary>
	/// The rivals found for tournament matches: each rival's record, as CFOpponent reads it, with its "rank" beside it.
	/// </summary>
	public void LoadMatchupsData(IList<object> data)
	{
		m_matchups.Clear();
		for (int i = 0; i < data.Count; i++)
		{
			IDictionary<string, object> entry = data[i] as IDictionary<string, object>;
			if (entry != null)
			{
				CFOpponent opponent = new CFOpponent();
				opponent.LoadFromDictionary(entry, false);
				int rank;
				Helpers.TryGetNumericValue<int>(entry, "rank", -1, out rank);
				m_matchups.Add(new MultiplayerOpponent(opponent, rank));
			}
		}
	}

	protected override void ClearLeaderboard()
	{
		m_leaderboardScores.Clear();
		m_topScores.Clear();
		m_userScore = null;
		m_hasLeaderboards = false;
		m_joinedTournament = false;
	}

	#endregion
}
