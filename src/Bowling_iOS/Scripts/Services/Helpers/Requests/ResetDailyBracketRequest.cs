using System.Collections;
using MelriLor.Core;

namespace CF.Online
{
    /// <summary>
    /// QA: resets a daily bracket on the server. Parameters: the bracket (int), and whether a new bracket
    /// starts at once (bool, false when left out).
    /// </summary>
    public class ResetDailyBracketRequest : ServiceRequest
    {
        public ResetDailyBracketRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 1)
            {
                Log.Debug("ResetDailyBracketRequest.Run requires the bracket parameter");
                IsSuccessful = false;
                yield break;
            }

            int bracket = (int)parameters[0];
            bool startNewBracket = parameters.Length > 1 && (bool)parameters[1];

            DailyBracketService dailyBracketService = AppManager.OnlineServiceManager.GetCFService<DailyBracketService>();
            m_request = dailyBracketService.ResetBracket(bracket, startNewBracket);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
