using System.Collections;

namespace CF.Online
{
    /// <summary>
    /// Starts the next daily bracket: the server draws its opponents and the answer carries the new bracket.
    /// </summary>
    public class StartDailyBracketRequest : ServiceRequest
    {
        public StartDailyBracketRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            DailyBracketService dailyBracketService = AppManager.OnlineServiceManager.GetCFService<DailyBracketService>();
            m_request = dailyBracketService.StartBracket();
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
