using System.Collections.Generic;

namespace CF.Online
{
    /// <summary>
    /// The part of a match result request that every kind of match sends: the scores, who won, the
    /// opponent, how long the match took and how many plays and attempts it had, and the user's records.
    /// </summary>
    public static class MatchResultData
    {
        public static Dictionary<string, object> Create(MatchMeta match)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["user_score"] = match.UserScore;
            result["opponent_score"] = match.OpponentScore;
            result["won"] = match.UserWon;
            result["opponent_id"] = match.Opponent != null ? match.Opponent.ID : 0L;
            result["match_length"] = match.MatchLength;
            result["num_moves"] = match.NumMoves;
            result["num_attempts"] = match.NumAttempts;
            result["is_retry"] = match.IsRetry;
            // The user's records, with this match in them, kept by the server for the next start
            result["stats"] = AppManager.User.AllTimeStats.Serialize();
            result["monthly_stats"] = AppManager.User.MonthlyStats.Serialize();
            return result;
        }
    }
}
