/*
 * Holds one match's record: opponent, match type, rank and points, scores, attempt and move
 * counts, start and end timestamps, currency rewards, and a deduplicated list of dream athletes
 * awaiting notification. Each Set...Opponent method runs Reset first, so choosing an opponent
 * starts a fresh record. It then fixes the match type that the Is...Opponent properties test.
 * StartMatch and EndMatch stamp epoch times whose difference gives MatchLength, and the debug
 * helpers build opponents from the daily bracket team database.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchMeta
{
	private CFOpponent m_opponent;
	private MatchType m_matchType;
	private int m_opponentRank;
	private int m_tournamentPoints;
	private bool m_isRetry;
	private int m_numAttempts;
	private int m_numMoves;
	private long m_matchStartTime;
	private long m_matchEndTime;
	private long m_userScore;
	private long m_opponentScore;
	private CFWallet m_currencyRewards;

	List<AthleteInstance> m_dreamAthletesThatHasNotBeenNotified = new List<AthleteInstance>();

	public CFOpponent Opponent { get { return m_opponent; } }

	public MatchType MatchType { get { return m_matchType; } }
	public bool IsDailyBracketOpponent { get { return m_matchType == MatchType.Knockout; } }
	public bool IsCampaignOpponent { get { return m_matchType == MatchType.Campaign; } }
	public bool IsTournamentOpponent { get { return m_matchType == MatchType.Tournament; } }
	public bool IsFriendlyOpponent { get { return m_matchType == MatchType.AllianceFriendly; } }

	public int OpponentRank { get { return m_opponentRank; } }
	public int TournamentPointsGained { get { return m_tournamentPoints; } }
	public bool IsRetry { get { return m_isRetry; } }
	public int NumAttempts { get { return m_numAttempts; } }
	public int NumMoves { get { return m_numMoves; } }
	/// <summary>
	/// Difference of the two epoch stamps, cast to int; it reads 0 until EndMatch runs, since
	/// StartMatch sets both stamps to the same value.
	/// </summary>
	public int MatchLength { get { return (int)(m_matchEndTime - m_matchStartTime); } }
	public long UserScore { get { return m_userScore; } }
	public long OpponentScore { get { return m_opponentScore; } }
	public CFWallet Rewards { get { return m_currencyRewards; } set { m_currencyRewards = value; } }
	/// <summary>
	/// Each reward property reads 0 while no wallet is assigned, which is the state after Reset.
	/// </summary>
	public int PremiumCurrencyReward { get { return m_currencyRewards != null ? m_currencyRewards.PremiumCurrency : 0; } }
	public int SoftCurrencyReward { get { return m_currencyRewards != null ? m_currencyRewards.SoftCurrency : 0; } }
	public int TrainingPointsReward { get { return m_currencyRewards != null ? m_currencyRewards.TrainingPoints : 0; } }
	public int RecruitPointsReward { get { return m_currencyRewards != null ? m_currencyRewards.RecruitPoints : 0; } }
	public int ScoutTicketsReward { get { return m_currencyRewards != null ? m_currencyRewards.PremiumScoutTickets : 0; } }
	public int NewTalentTokensReward { get { return m_currencyRewards != null ? m_currencyRewards.NewTalentTokens : 0; } }
	public List<AthleteInstance> DreamAthletesThatHasNotBeenNotified { get { return m_dreamAthletesThatHasNotBeenNotified; } }

	public void Reset()
	{
		// The opponent is not cleared here; each Set...Opponent method assigns it right after
		// calling Reset.
		m_matchType = MatchType.NONE;
		m_userScore = 0; 
		m_opponentRank = 0;
		m_opponentScore = 0;
		m_tournamentPoints = 0;
		m_isRetry = false;
		m_matchStartTime = 0;
		m_matchEndTime = 0;
		m_numMoves = 0;
		m_currencyRewards = null;
		// Attempts restart at 1, counting the current try; IncrementAttempts adds one and sets the
		// retry flag for each further try.
		m_numAttempts = 1;
		m_dreamAthletesThatHasNotBeenNotified.Clear();
	}

	public void GenerateDebugOpponent()
	{
		DailyBracketTeamDatabase db = AppManager.DatabaseManager.DailyBracketTeamDatabase;
		// Random.Range with int arguments excludes the upper bound, so the index is from 0 to
		// Count-1.
		m_opponent = db.GenerateOpponent(UnityEngine.Random.Range(0, db.Count), -1);
	}

	public void GenerateDebugOpponent(string teamName)
	{
		DailyBracketTeamDatabase db = AppManager.DatabaseManager.DailyBracketTeamDatabase;
		// Both names are lowercased, so matching ignores case. The loop builds each opponent in
		// turn until one matches and picks at random if none does.
		string findMe = teamName.ToLower();
		MelriLor.Core.Log.Debug("*********************\nSearching for team " + findMe);
		for(int i = 0; i < db.Count; ++i )
		{
			CFOpponent testTeam = db.GenerateOpponent(i, -1);
			string tn = testTeam.Name.ToLower();
			if(tn == findMe)
			{
				MelriLor.Core.Log.Debug("\n(" + i + ") - " + tn);
				m_opponent = testTeam;
				return;
			}
		}
		MelriLor.Core.Log.Debug("*********************\nNOT FOUND - PICK RANDOM");
		GenerateDebugOpponent();
	}

	public void GenerateDebugOpponent(int bracketIndex)
	{
		DailyBracketTeamDatabase db = AppManager.DatabaseManager.DailyBracketTeamDatabase;
		MelriLor.Core.Log.Debug("*********************\nSearching for team " + bracketIndex);
		m_opponent = db.GenerateOpponent(bracketIndex, -1);
	}

	public void DumpTeamAthletes()
	{
		DailyBracketTeamDatabase db = AppManager.DatabaseManager.DailyBracketTeamDatabase;
		for(int i = 0; i < db.Count; i ++)
		{
			CFOpponent testTeam = db.GenerateOpponent(i, -1);
			// Reads the team's first ten athletes and logs every current skill of each.
			for(int j = 0; j < 10; j++)
			{
				AthleteInstance athleteInstance = testTeam.Team.Athletes[j];
				AthleteSkill[] skSet = athleteInstance.GetCurrentSkills();
				for(int k = 0; k < skSet.Length; k++)
				{
					MelriLor.Core.Log.Debug(testTeam.Name + " " + i  + "\n  " + athleteInstance.Definition.FullName + skSet[k].Name);
				}
			}
		}
	}

	public void SetDailyBracketOpponent(CFOpponent opponent)
	{
		Reset();
		m_opponent = opponent;
		m_matchType = MatchType.Knockout;
	}

	public void SetOpponent (MultiplayerOpponent opponent)
	{
		Reset();
		m_opponent = opponent.opponent;
		m_opponentRank = opponent.rank;
		m_matchType = MatchType.Tournament;
	}

	public void SetFriendlyOpponent (CFOpponent opponent)
	{
		Reset();
		m_opponent = opponent;
		m_matchType = MatchType.AllianceFriendly;
	}

	public void SetCampaignOpponent(CFOpponent opponent)
	{
		Reset();
		m_opponent = opponent;
		m_matchType = MatchType.Campaign;
	}

	public void SetPointsGained(int points)
	{
		m_tournamentPoints = points;
	}

	public void DebugLoad()
	{
		m_opponent = new CFOpponent();
		m_opponent.DebugLoad();
	}

	public void SetScores(int userScore, int opponentScore)
	{
		m_userScore = userScore;
		m_opponentScore = opponentScore;
	}

	/// <summary>
	/// The comparison is strict, so a tie counts as a loss for the user.
	/// </summary>
	public bool UserWon { get { return UserScore > OpponentScore; } }

	public void StartMatch()
	{
		m_matchStartTime = CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow);
		m_matchEndTime = m_matchStartTime;
	}

	public void EndMatch()
	{
		m_matchEndTime = CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow);
	}

	public void IncrementPlayCounter()
	{
		m_numMoves++;
	}

	public void IncrementAttempts()
	{
		m_isRetry = true;
		m_numAttempts++;
	}

	public void SaveDreamAthletes(List<AthleteInstance> athletes)
	{
		for (int i = 0; i < athletes.Count; i++)
		{
			// Dedupes by definition Id against the stored list, which includes athletes added
			// earlier in this call, so a repeat in the same call is skipped too. The list lasts
			// until Reset clears it.
			int find = m_dreamAthletesThatHasNotBeenNotified.FindIndex(elem => elem.Definition.Id == athletes[i].Definition.Id);
			if (find >= 0)
			{
				continue;
			}

			m_dreamAthletesThatHasNotBeenNotified.Add(athletes[i]);
		}
	}
}
