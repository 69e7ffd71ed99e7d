/*
 * Fills four statistic groups (overall, offense, defense, special teams) with rows that each pair
 * a monthly value with an all-time value taken from the user's cached stats records. Start
 * refreshes both caches once and then builds each group's list of UserRecord rows and hands it to
 * that group's populator with a title key. Values are per-game averages, percentages or a
 * wins/games pair, and any value whose divisor is zero or less shows as "-". Rows flagged true are
 * the subcategory rows, and each one follows the total row it breaks down.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiUserRecordsPopulator : MonoBehaviour
{
	/// <summary>
	/// Each group is filled once from Start; none of the four can be null when that runs.
	/// </summary>
	public UiStatisticGroupPopulator OverallStats;
	public UiStatisticGroupPopulator OffenseStats;
	public UiStatisticGroupPopulator DefenseStats;
	public UiStatisticGroupPopulator SpecialTeamsStats;


	/// <summary>
	/// Runs only once, so the display shows the stats as they were when this component started.
	/// </summary>
	private void Start()
	{
		PopulateStats();
	}


	private void PopulateStats()
	{
		// Make sure stats caches are up to date before generating display
		AppManager.User.AllTimeStats.UpdateCachedRecords();
		AppManager.User.MonthlyStats.UpdateCachedRecords();

		PopulateOverallRecords();
		PopulateOffenseRecords();
		PopulateDefenseRecords();
		PopulateSpecialTeamRecords();
	}


	/// <summary>
	/// Returns theValue per game with one decimal, e.g. 10 over 4 games gives "2.5"; zero or
	/// negative games give "-".
	/// </summary>
	private string GetAverageString (int theValue, int numGames)
	{
		if (numGames <= 0)
		{
			return "-";
		}

		// The cast makes the division floating point; without it 10 / 4 would yield 2.
		return ((float) theValue / numGames).ToString("0.0");
	}

	/// <summary>
	/// Returns numerator as a percentage of denominator with one decimal, e.g. 7 of 9 gives
	/// "77.8%"; a denominator of zero or less gives "-".
	/// </summary>
	private string GetPctString (int numerator, int denominator)
	{
		if (denominator <= 0)
		{
			return "-";
		}

		// Multiplying by 100.0f first moves the arithmetic to float so integer division cannot
		// truncate the ratio to 0.
		return (100.0f * numerator / denominator).ToString("0.0") + "%";
	}

	/// <summary>
	/// Overall group: win record as wins/games (e.g. "3/5"), win percentage and points per game.
	/// </summary>
	private void PopulateOverallRecords()
	{
		List<UserRecord> userRecords = new List<UserRecord>();

		userRecords.Add(new UserRecord("StatsRecord_WinRecord",
			AppManager.User.MonthlyStats.CachedRecord.TotalWins + "/" + AppManager.User.MonthlyStats.CachedRecord.TotalGames,
			AppManager.User.AllTimeStats.CachedRecord.TotalWins + "/" + AppManager.User.AllTimeStats.CachedRecord.TotalGames,
			false));

		userRecords.Add(new UserRecord("StatsRecord_WinPercentage",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.TotalWins, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.TotalWins, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));

		userRecords.Add(new UserRecord("StatsRecord_PointsScored", 
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.TotalPointsScored, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.TotalPointsScored, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));

		// Only the overall group passes true as the last argument; the other three groups pass
		// false.
		OverallStats.PopulateRecords("StatsRecord_Overall", userRecords, true);
	}


	/// <summary>
	/// Offense group: scoring, yardage and success rate, each as a total row followed by passing
	/// and running subcategory rows.
	/// </summary>
	private void PopulateOffenseRecords()
	{
		List<UserRecord> userRecords = new List<UserRecord>();

		// The total is the sum of passing and running points, added as integers before averaging.
		userRecords.Add(new UserRecord("StatsRecord_OffensivePointsScored",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.PointsScoredPass + AppManager.User.MonthlyStats.CachedRecord.PointsScoredRun, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.PointsScoredPass + AppManager.User.AllTimeStats.CachedRecord.PointsScoredRun, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));


		userRecords.Add(new UserRecord("StatsRecord_PassingSubcategory", 
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.PointsScoredPass, AppManager.User.MonthlyStats.CachedRecord.TotalGames), 
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.PointsScoredPass, AppManager.User.AllTimeStats.CachedRecord.TotalGames), 
			true));

		userRecords.Add(new UserRecord("StatsRecord_RunningSubcategory",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.PointsScoredRun, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.PointsScoredRun, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			true));



		userRecords.Add(new UserRecord("StatsRecord_TotalYardsGained",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.TotalYards, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.TotalYards, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));

		userRecords.Add(new UserRecord("StatsRecord_PassingSubcategory",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.PassingYards, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.PassingYards, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			true));

		userRecords.Add(new UserRecord("StatsRecord_RunningSubcategory",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.RunningYards, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.RunningYards, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			true));



		// Success rate divides successes by attempts rather than by games, so it shows "-" when
		// there are no attempts even if games were played.
		userRecords.Add(new UserRecord("StatsRecord_OverallSuccessRate",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.TotalSuccessesAll, AppManager.User.MonthlyStats.CachedRecord.TotalAttemptsAll),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.TotalSuccessesAll, AppManager.User.AllTimeStats.CachedRecord.TotalAttemptsAll),
			false));

		userRecords.Add(new UserRecord("StatsRecord_PassingSubcategory",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.TotalSuccessesPass, AppManager.User.MonthlyStats.CachedRecord.TotalAttemptsPass),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.TotalSuccessesPass, AppManager.User.AllTimeStats.CachedRecord.TotalAttemptsPass),
			true));

		userRecords.Add(new UserRecord("StatsRecord_RunningSubcategory",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.TotalSuccessesRun, AppManager.User.MonthlyStats.CachedRecord.TotalAttemptsRun),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.TotalSuccessesRun, AppManager.User.AllTimeStats.CachedRecord.TotalAttemptsRun),
			true));

		OffenseStats.PopulateRecords("StatsRecord_Offense", userRecords, false);
	}



	/// <summary>
	/// Defense group: turnovers forced and yards conceded per game, then defensive success rates as
	/// a total with passing and running subcategories.
	/// </summary>
	private void PopulateDefenseRecords()
	{
		List<UserRecord> userRecords = new List<UserRecord>();

		userRecords.Add(new UserRecord("StatsRecord_Interceptions",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.Interceptions, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.Interceptions, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));

		userRecords.Add(new UserRecord("StatsRecord_FumbleTurnovers",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.FumbleTurnovers, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.FumbleTurnovers, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));

		userRecords.Add(new UserRecord("StatsRecord_TotalYardsLost",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.ConcededTotalYards, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.ConcededTotalYards, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));

		userRecords.Add(new UserRecord("StatsRecord_PassingSubcategory",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.ConcededPassingYards, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.ConcededPassingYards, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			true));

		userRecords.Add(new UserRecord("StatsRecord_RunningSubcategory",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.ConcededRunningYards, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.ConcededRunningYards, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			true));

		

		// Percentages use defensive successes over defensive attempts, split the same way as the
		// offense success rows.
		userRecords.Add(new UserRecord("StatsRecord_OverallDefenseSuccess",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.DefenseSuccessesAll, AppManager.User.MonthlyStats.CachedRecord.DefenseAttemptsAll),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.DefenseSuccessesAll, AppManager.User.AllTimeStats.CachedRecord.DefenseAttemptsAll),
			false));

		userRecords.Add(new UserRecord("StatsRecord_PassingSubcategory",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.DefenseSuccessesPass, AppManager.User.MonthlyStats.CachedRecord.DefenseAttemptsPass),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.DefenseSuccessesPass, AppManager.User.AllTimeStats.CachedRecord.DefenseAttemptsPass),
			true));

		userRecords.Add(new UserRecord("StatsRecord_RunningSubcategory",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.DefenseSuccessesRun, AppManager.User.MonthlyStats.CachedRecord.DefenseAttemptsRun),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.DefenseSuccessesRun, AppManager.User.AllTimeStats.CachedRecord.DefenseAttemptsRun),
			true));

		DefenseStats.PopulateRecords("StatsRecord_Defense", userRecords, false);
	}




	/// <summary>
	/// Special teams group: field goal and PAT points per game, each followed by its success rate
	/// over attempts.
	/// </summary>
	private void PopulateSpecialTeamRecords()
	{
		List<UserRecord> userRecords = new List<UserRecord>();

		userRecords.Add(new UserRecord("StatsRecord_FieldGoalPoints",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.FieldGoalPointsScored, AppManager.User.MonthlyStats.CachedRecord.TotalGames), 
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.FieldGoalPointsScored, AppManager.User.AllTimeStats.CachedRecord.TotalGames), 
			false));

		// Divides by field goal attempts, not games, so a user who played but never attempted one
		// sees "-".
		userRecords.Add(new UserRecord("StatsRecord_FieldGoalSuccessRate",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.FieldGoalSuccesses, AppManager.User.MonthlyStats.CachedRecord.FieldGoalAttempts),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.FieldGoalSuccesses, AppManager.User.AllTimeStats.CachedRecord.FieldGoalAttempts),
			false));

		userRecords.Add(new UserRecord("StatsRecord_PatPoints",
			GetAverageString(AppManager.User.MonthlyStats.CachedRecord.PatPointsScored, AppManager.User.MonthlyStats.CachedRecord.TotalGames),
			GetAverageString(AppManager.User.AllTimeStats.CachedRecord.PatPointsScored, AppManager.User.AllTimeStats.CachedRecord.TotalGames),
			false));

		userRecords.Add(new UserRecord("StatsRecord_PatSuccessRate",
			GetPctString(AppManager.User.MonthlyStats.CachedRecord.PatSuccesses, AppManager.User.MonthlyStats.CachedRecord.PatAttempts),
			GetPctString(AppManager.User.AllTimeStats.CachedRecord.PatSuccesses, AppManager.User.AllTimeStats.CachedRecord.PatAttempts),
			false));

		SpecialTeamsStats.PopulateRecords("StatsRecord_SpecialTeams", userRecords, false);
	}

}
