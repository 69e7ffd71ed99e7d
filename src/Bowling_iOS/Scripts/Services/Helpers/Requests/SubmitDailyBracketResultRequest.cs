using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
    /// <summary>
    /// Sends the result of the daily bracket match just played (AppManager.CurrentMatchMeta); the answer
    /// carries the bracket moved on and the rewards.
    /// </summary>
    public class SubmitDailyBracketResultRequest : ServiceRequest
    {
        public SubmitDailyBracketResultRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            MatchMeta match = AppManager.CurrentMatchMeta;

            Dictionary<string, object> result = MatchResultData.Create(match);
            result["bracket"] = AppManager.DailyBracketManager.CurrentBracketTournament;
            result["round"] = AppManager.DailyBracketManager.CurrentRound;

            DailyBracketService dailyBracketService = AppManager.OnlineServiceManager.GetCFService<DailyBracketService>();
            m_request = dailyBracketService.SubmitMatchResult(result);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
