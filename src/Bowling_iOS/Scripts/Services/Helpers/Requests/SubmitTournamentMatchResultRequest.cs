using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
    /// <summary>
    /// Sends the result of the division tournament match just played (AppManager.CurrentMatchMeta, with the
    /// tournament points gained and the opponent's rank); the answer carries the user's tournament state.
    /// </summary>
    public class SubmitTournamentMatchResultRequest : ServiceRequest
    {
        public SubmitTournamentMatchResultRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            MatchMeta match = AppManager.CurrentMatchMeta;

            Dictionary<string, object> result = MatchResultData.Create(match);
            result["points"] = match.TournamentPointsGained;
            result["opponent_rank"] = match.OpponentRank;

            DivisionTournamentService tournamentService = AppManager.OnlineServiceManager.GetCFService<DivisionTournamentService>();
            m_request = tournamentService.SubmitMatchResult(result);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;

            // The user's score and rank among the entrants moved, and a game was used: both are fetched again
            if (IsSuccessful)
            {
                yield return new RefreshLeaderboardsRequest().Run(AppManager.MultiplayerManager.CurrentTournament.ID);
                yield return new RefreshGamesLimitRequest().Run(AppManager.MultiplayerManager.CurrentTournament.ID);
            }
        }
    }
}
