using System;
using System.Collections.Generic;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

/// <summary>
/// What the division and the alliance tournament managers share: the tournament running now (and the time it
/// has left on the server's clock), and the results of ended tournaments whose rewards wait to be claimed.
/// Each manager keeps its own leaderboard and reads its own kind of result (TResult).
/// </summary>
public abstract class TournamentManager<TResult> where TResult : TournamentResult
{
	protected TournamentEvent m_currentTournament;

	protected List<TResult> m_pendingResults = new List<TResult>();

	#region Current tournament

	public bool TournamentAvailable
	{
		get { return m_currentTournament != null && m_currentTournament.ID >= 0 && GetTimeRemaining() > 0; }
	}

	public string LeaderboardName
	{
		get { return m_currentTournament != null ? m_currentTournament.LeaderboardName : string.Empty; }
	}

	/// <summary>
	/// Seconds until the current tournament ends, -1 when there is none.
	/// </summary>
	public int GetTimeRemaining()
	{
		if (m_currentTournament == null)
		{
			return -1;
		}

		TimeService timeService = AppManager.OnlineServiceManager != null ? AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>() : null;
		long now = timeService != null ? timeService.ComputedCurrentServerTimeRaw : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		return (int)Math.Max(-1L, m_currentTournament.EndTimestamp - now);
	}

	#endregion

	#region Results

	public bool HasResult
	{
		get { return m_pendingResults.Count > 0; }
	}

	// The first pending result has its leaderboard and reward
	public bool ResultReady
	{
		get { return HasResult && m_pendingResults[0].IsReady; }
	}

	public void OnRewardClaimed(int tournamentId)
	{
		m_pendingResults.RemoveAll(r => r.Tournament == null || r.Tournament.ID == tournamentId);

		OnResultsChanged();
	}

	#endregion

	#region Loading

	/// <summary>
	/// The "tournament" of a tournament state: a missing key keeps the current one, a null one means no
	/// tournament runs. Another tournament than before drops the leaderboard loaded for the old one.
	/// </summary>
	protected void LoadTournamentData(IDictionary<string, object> data)
	{
		if (!data.ContainsKey("tournament"))
		{
			return;
		}

		IDictionary<string, object> tournament = data["tournament"] as IDictionary<string, object>;
		int previousId = m_currentTournament != null ? m_currentTournament.ID : -1;
		m_currentTournament = tournament != null ? new TournamentEvent(tournament) : null;

		if (m_currentTournament == null || m_currentTournament.ID != previousId)
		{
			ClearLeaderboard();
		}
	}

	/// <summary>
	/// Ended tournaments with a reward to claim: [ { "tournament": {event}, "message_id": 12, ... } ], where the
	/// rest of an entry is what LoadResult reads. An entry with no tournament is passed over.
	/// </summary>
	public void LoadResultsData(IList<object> results)
	{
		if (results == null)
		{
			return;
		}

		List<TResult> loaded = new List<TResult>();
		for (int i = 0; i < results.Count; i++)
		{
			IDictionary<string, object> resultData = results[i] as IDictionary<string, object>;
			IDictionary<string, object> tournament;
			if (resultData == null || !Helpers.TryGetTypedValue(resultData, "tournament", out tournament))
			{
				continue;
			}

			int messageId;
			Helpers.TryGetNumericValue<int>(resultData, "message_id", -1, out messageId);

			loaded.Add(LoadResult(resultData, new TournamentEvent(tournament), messageId));
		}

		m_pendingResults = loaded;

		OnResultsChanged();
	}

	/// <summary>
	/// One ended tournament's result, from its entry in the results (its tournament and message id already read).
	/// </summary>
	protected abstract TResult LoadResult(IDictionary<string, object> resultData, TournamentEvent tournament, int messageId);

	/// <summary>
	/// Drops the leaderboard loaded for the current tournament.
	/// </summary>
	protected abstract void ClearLeaderboard();

	/// <summary>
	/// The pending results have changed: loaded again, or one claimed.
	/// </summary>
	protected virtual void OnResultsChanged()
	{
	}

	#endregion
}
