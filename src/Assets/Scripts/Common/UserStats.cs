/*
 * Holds a player's statistics as a string-keyed dictionary of counters. Each key is built from
 * short prefix codes for side, play style and result, or for a special field. Values are boxed as
 * long and read back through an unboxing cast to long, so every entry must be a boxed long.
 * UpdateCachedRecords reads those counters into a CachedStatsRecord of derived totals, and it must
 * run after any store, add, merge or deserialize before CachedRecord shows the change.
 */
using System.Collections.Generic;
using MelriLor.Core;

public class UserStatsRecord {

    // ==================================================================
    #region "Setup"

    private Dictionary<string, object>  m_myDictionary;
    /// <summary>
    /// Derived totals; all zero until UpdateCachedRecords first runs, and stale after any later
    /// change to the dictionary.
    /// </summary>
    private CachedStatsRecord           m_cachedRecord;

    public UserStatsRecord() {
        m_myDictionary = new Dictionary<string, object>();
    }

    public Dictionary<string, object> MyDictionary {
        get { return m_myDictionary; }
    }

    /// <summary>
    /// CachedStatsRecord is a struct, so this returns a copy; edits made to it do not reach the
    /// stored record.
    /// </summary>
    public CachedStatsRecord CachedRecord {
        get { return m_cachedRecord; }
    }

    #endregion

    #region "Serialization & Deserialization"

    /// <summary>
    /// Writes only the raw counter dictionary; the cached totals are not part of the output.
    /// </summary>
    public string Serialize() {
        return JSON.Serialise(m_myDictionary, false, false);
    }

    /// <summary>
    /// The as cast leaves the dictionary null if the parsed data is not a Dictionary&lt;string,
    /// object&gt;, and the cached totals keep their old values until UpdateCachedRecords runs
    /// again.
    /// </summary>
    public void Deserialize(string theData) {
        m_myDictionary = JSON.Deserialise(theData) as Dictionary<string, object>;
    }

    #endregion



    // ==================================================================
    // StatsRecord Storing & Retreval
    #region "StatsRecord Storing & Retreval"

    private void OutputDebugValue(StatsRecordPlayStyle theStyle, StatsFieldForPlay theResult) {
        // Reads the offensive (true) counter for the pair, whichever side it is logged for.
        Log.Debug("* " + theStyle + "-" + theResult +
                  "\n  = " + GetValue(true, theStyle, theResult));
    }

    private void OutputDebugValue(StatsSpecialField specialField) {
        Log.Debug("* " + specialField +
                  "\n  = " + GetValue(specialField));
    }

    /// <summary>
    /// The key joins side, style and result prefixes: offense, ShortPass, Touchdowns gives "of" +
    /// "ss" + "rt" = "ofssrt". Any existing count is overwritten.
    /// </summary>
    public void StoreValue(bool isOffense, StatsRecordPlayStyle theStyle, StatsFieldForPlay theResult, int theValue) {
        var        myString  = IsOffenseToPrefix(isOffense) + PlayStyleToPrefix(theStyle) + PlayResultToPrefix(theResult);
        // Boxed as long to match the unboxing cast in GetValue(string); an int box would throw
        // InvalidCastException there.
        m_myDictionary[myString] = (long)theValue;
    }

    public void StoreValue(StatsSpecialField specialField, int theValue) {
        var    myString  = SpecialFieldToPrefix(specialField);
        m_myDictionary[myString] = (long)theValue;
    }

    public void AddValue(bool isOffense, StatsRecordPlayStyle theStyle, StatsFieldForPlay theResult, int theValue) {
        Log.Debug("AddValue " + isOffense + " " + theStyle + " " + theResult + " " + theValue);
        var        myString  = IsOffenseToPrefix(isOffense) + PlayStyleToPrefix(theStyle) + PlayResultToPrefix(theResult);
        // A missing key reads as 0, so the first add simply stores theValue.
        m_myDictionary[myString] = (long)(GetValue(myString) + theValue);
    }

    public void AddValue(StatsSpecialField specialField, int theValue) {
        Log.Debug("AddValue " + specialField + " " + theValue);
        var    myString  = SpecialFieldToPrefix(specialField);
        m_myDictionary[myString] = (long)(GetValue(myString) + theValue);
    }

    /// <summary>
    /// Used by AddTempStats with raw keys copied from another record.
    /// </summary>
    public void AddValue(string dictKey, int theValue) {
        m_myDictionary[dictKey] = (long)(GetValue(dictKey) + theValue);
    }

    public int GetValue(bool isOffense, StatsRecordPlayStyle theStyle, StatsFieldForPlay theResult) {
        var        myString  = IsOffenseToPrefix(isOffense) + PlayStyleToPrefix(theStyle) + PlayResultToPrefix(theResult);
        return GetValue(myString);
    }

    public int GetValue(StatsSpecialField specialField) {
        var    myString  = SpecialFieldToPrefix(specialField);
        return GetValue(myString);
    }

    /// <summary>
    /// Missing keys count as 0. The stored object must be a boxed long, and the final int cast
    /// truncates values outside the int range.
    /// </summary>
    public int GetValue(string dictKey) {
        object  result;
        if (m_myDictionary.TryGetValue (dictKey, out result)) {
            return (int)(long)result;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Adds each of the other record's counters into this one; keys found only here stay unchanged,
    /// and the other record is only read.
    /// </summary>
    public void AddTempStats(UserStatsRecord theTempStats) {
        foreach (var dictKey in theTempStats.MyDictionary.Keys) {
            AddValue(dictKey, theTempStats.GetValue(dictKey));
        }
    }

    /// <summary>
    /// Values without a case fall back to "xx", so all such values share one key.
    /// </summary>
    private string SpecialFieldToPrefix(StatsSpecialField specialField) {
        switch (specialField) {
            case StatsSpecialField.MatchesWon:          return "fw";
            case StatsSpecialField.MatchesLost:         return "fl";
            case StatsSpecialField.PointsScored:        return "fs";
            case StatsSpecialField.PointsLost:          return "fc";
            case StatsSpecialField.CurrentMonth:        return "fm";
            default:                        return "xx";
        }
    }

    private string PlayResultToPrefix(StatsFieldForPlay theResult) {
        switch (theResult) {
            case StatsFieldForPlay.Successes:           return "rs";
            case StatsFieldForPlay.CriticalSuccesses:   return "rb";
            case StatsFieldForPlay.Failures:            return "rf";
            case StatsFieldForPlay.CriticalFailures:    return "rh";
            case StatsFieldForPlay.Yardage:             return "ry";
            case StatsFieldForPlay.Touchdowns:          return "rt";
            case StatsFieldForPlay.ConversionSuccess:   return "rcs";
            case StatsFieldForPlay.ConversionFailure:   return "rcf";
            case StatsFieldForPlay.TimesUsed:           return "ru";
            default:                        return "xx";
        }
    }

    private string PlayStyleToPrefix(StatsRecordPlayStyle theStyle) {
        switch (theStyle) {
            case StatsRecordPlayStyle.InsideRun:        return "si";
            case StatsRecordPlayStyle.OutsideRun:       return "so";
            case StatsRecordPlayStyle.ShortPass:        return "ss";
            case StatsRecordPlayStyle.LongPass:         return "sl";
            case StatsRecordPlayStyle.Kneel:            return "sk";
            case StatsRecordPlayStyle.Punt:             return "sp";
            case StatsRecordPlayStyle.FieldGoal:        return "sf";
            case StatsRecordPlayStyle.OnePointKick:     return "s1";
            default:                        return "xx";
        }
    }

    /// <summary>
    /// This prefix comes first in every play key and separates offensive counters ("of") from
    /// defensive ones ("de").
    /// </summary>
    private string IsOffenseToPrefix(bool isOffense) {
        return (isOffense) ? "of" : "de";
    }

    #endregion



    // ==================================================================
    // Cached Records Handling
    #region "Cached Records Handling"

    // NOTE :
    // Bits in the presentation code will use these cached results to draw the screens.  If adding new player stats,
    // these cached records will need to be updated.

    public struct CachedStatsRecord {
        public int TotalWins;
        public int TotalGames;
        public int TotalPointsScored;
        public int PointsScoredPass;
        public int PointsScoredRun;
        public int PassingYards;
        public int RunningYards;
        public int TotalYards;
        public int TotalSuccessesPass;
        public int TotalAttemptsPass;
        public int TotalSuccessesRun;
        public int TotalAttemptsRun;
        public int TotalSuccessesAll;
        public int TotalAttemptsAll;
        public int Interceptions;
        public int FumbleTurnovers;
        public int ConcededPassingYards;
        public int ConcededRunningYards;
        public int ConcededTotalYards;
        public int DefenseSuccessesPass;
        public int DefenseAttemptsPass;
        public int DefenseSuccessesRun;
        public int DefenseAttemptsRun;
        public int DefenseSuccessesAll;
        public int DefenseAttemptsAll;
        public int FieldGoalPointsScored;
        public int FieldGoalSuccesses;
        public int FieldGoalAttempts;
        public int PatPointsScored;
        public int PatSuccesses;
        public int PatAttempts;
    }

    #endregion

    /// <summary>
    /// Recomputes every cached total from the counter dictionary. Scoring and yardage come from
    /// offensive keys, and conceded figures from defensive keys. Totals built from other totals are
    /// assigned after their parts.
    /// </summary>
    public void UpdateCachedRecords() {
        m_cachedRecord.TotalWins     = GetValue(StatsSpecialField.MatchesWon);
        // Example: 3 wins and 2 losses give 5 games.
        m_cachedRecord.TotalGames    = m_cachedRecord.TotalWins + GetValue(StatsSpecialField.MatchesLost);
        m_cachedRecord.TotalPointsScored = GetValue(StatsSpecialField.PointsScored);
        // Each passing touchdown counts 6 points; 2 short-pass touchdowns and 1 long-pass
        // touchdown give 18.
        m_cachedRecord.PointsScoredPass = 6 * GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.Touchdowns) +
                                          6 * GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.Touchdowns);
        m_cachedRecord.PointsScoredRun = 6 * GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.Touchdowns) +
                                         6 * GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.Touchdowns);

        m_cachedRecord.PassingYards        = GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.Yardage) +
                                             GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.Yardage);

        m_cachedRecord.RunningYards        = GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.Yardage) +
                                             GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.Yardage);
        m_cachedRecord.TotalYards = m_cachedRecord.PassingYards + m_cachedRecord.RunningYards;

        // Offense successes
        m_cachedRecord.TotalSuccessesPass = GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.CriticalSuccesses) +
                                            GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.Successes) +
                                            GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.CriticalSuccesses) +
                                            GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.Successes);
        // Pass successes above add normal and critical successes, while attempts come only from
        // TimesUsed.
        m_cachedRecord.TotalAttemptsPass = GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.TimesUsed) +
                                           GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.TimesUsed);

        m_cachedRecord.TotalSuccessesRun = GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.CriticalSuccesses) +
                                           GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.Successes) +
                                           GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.CriticalSuccesses) +
                                           GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.Successes);

        m_cachedRecord.TotalAttemptsRun = GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.TimesUsed) +
                                          GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.TimesUsed);

        // These combined totals depend on the pass and run figures assigned just above, so they
        // must stay after them.
        m_cachedRecord.TotalSuccessesAll = m_cachedRecord.TotalSuccessesPass + m_cachedRecord.TotalSuccessesRun;
        m_cachedRecord.TotalAttemptsAll = m_cachedRecord.TotalAttemptsPass + m_cachedRecord.TotalAttemptsRun;

        // Defense Conceded Stats
        m_cachedRecord.Interceptions = GetValue(false, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.CriticalFailures) +
                                       GetValue(false, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.CriticalFailures);
        // Fumble turnovers count defensive critical failures on inside and outside runs, as
        // interceptions above count them on passes.
        m_cachedRecord.FumbleTurnovers = GetValue(false, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.CriticalFailures) +
                                         GetValue(false, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.CriticalFailures);

        m_cachedRecord.ConcededPassingYards = GetValue(false, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.Yardage) +
                                              GetValue(false, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.Yardage);
        m_cachedRecord.ConcededRunningYards = GetValue(false, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.Yardage) +
                                              GetValue(false, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.Yardage);
        m_cachedRecord.ConcededTotalYards = m_cachedRecord.ConcededPassingYards + m_cachedRecord.ConcededRunningYards;

        // Defensive successes are the opponent's failures and critical failures, read from the
        // defensive counters.
        m_cachedRecord.DefenseSuccessesPass = GetValue(false, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.CriticalFailures) +
                                              GetValue(false, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.Failures) +
                                              GetValue(false, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.CriticalFailures) +
                                              GetValue(false, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.Failures);
        // Attempts add TimesUsed to the successes just computed, so DefenseSuccessesPass must be
        // assigned first.
        m_cachedRecord.DefenseAttemptsPass = m_cachedRecord.DefenseSuccessesPass +
                                             GetValue(false, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.TimesUsed) +
                                             GetValue(false, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.TimesUsed);

        m_cachedRecord.DefenseSuccessesRun = GetValue(false, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.CriticalFailures) +
                                             GetValue(false, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.Failures) +
                                             GetValue(false, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.CriticalFailures) +
                                             GetValue(false, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.Failures);
        // Same rule for runs: DefenseSuccessesRun must already be set.
        m_cachedRecord.DefenseAttemptsRun = m_cachedRecord.DefenseSuccessesRun +
                                            GetValue(false, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.TimesUsed) +
                                            GetValue(false, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.TimesUsed);

        m_cachedRecord.DefenseSuccessesAll = m_cachedRecord.DefenseSuccessesPass + m_cachedRecord.DefenseSuccessesRun;
        m_cachedRecord.DefenseAttemptsAll = m_cachedRecord.DefenseAttemptsPass + m_cachedRecord.DefenseAttemptsRun;

        // Each successful field goal counts 3 points; 4 successes give 12.
        m_cachedRecord.FieldGoalPointsScored = 3 * GetValue(true, StatsRecordPlayStyle.FieldGoal, StatsFieldForPlay.Successes);
        m_cachedRecord.FieldGoalSuccesses = GetValue(true, StatsRecordPlayStyle.FieldGoal, StatsFieldForPlay.Successes);
        m_cachedRecord.FieldGoalAttempts = GetValue(true, StatsRecordPlayStyle.FieldGoal, StatsFieldForPlay.TimesUsed);

        // A successful one-point kick counts 1 point and each conversion success counts 2; 1 kick
        // and 2 conversions give 1 + 4 = 5.
        m_cachedRecord.PatPointsScored = GetValue(true, StatsRecordPlayStyle.OnePointKick, StatsFieldForPlay.Successes) +
                                         2 * GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.ConversionSuccess) +
                                         2 * GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.ConversionSuccess) +
                                         2 * GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.ConversionSuccess) +
                                         2 * GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.ConversionSuccess);

        // A PAT success is any conversion success or a successful one-point kick, each counted
        // once.
        m_cachedRecord.PatSuccesses = GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.ConversionSuccess) +
                                      GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.ConversionSuccess) +
                                      GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.ConversionSuccess) +
                                      GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.ConversionSuccess) +
                                      GetValue(true, StatsRecordPlayStyle.OnePointKick, StatsFieldForPlay.Successes);

        // Attempts are the successes plus every conversion failure and failed one-point kick, so
        // PatSuccesses must be set first.
        m_cachedRecord.PatAttempts = m_cachedRecord.PatSuccesses +
                                     GetValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.ConversionFailure) +
                                     GetValue(true, StatsRecordPlayStyle.LongPass, StatsFieldForPlay.ConversionFailure) +
                                     GetValue(true, StatsRecordPlayStyle.InsideRun, StatsFieldForPlay.ConversionFailure) +
                                     GetValue(true, StatsRecordPlayStyle.OutsideRun, StatsFieldForPlay.ConversionFailure) +
                                     GetValue(true, StatsRecordPlayStyle.OnePointKick, StatsFieldForPlay.Failures);
    }

    // "DEBUG"
    private void TempOutput(StatsRecordPlayStyle thePlayStyle) {
        // Logs offensive success, failure and conversion counts for one play style.
        Log.Debug(thePlayStyle + " : success = " + GetValue(true, thePlayStyle, StatsFieldForPlay.Successes) +
                  ", : failure = " + GetValue(true, thePlayStyle, StatsFieldForPlay.Failures) +
                  ", : conv_succ = " + GetValue(true, thePlayStyle, StatsFieldForPlay.ConversionSuccess) +
                  ", : conv_fail = " + GetValue(true, thePlayStyle, StatsFieldForPlay.ConversionFailure));
    }
}
