/*
 * Claims the daily bracket consolation reward through the daily bracket service, waits for the
 * server reply and mirrors its success flag. It reads no arguments.
 */
using System.Collections;
using UnityEngine;

namespace CF.Online
{
    public class ClaimDailyBracketConsolationRequest : ServiceRequest
    {
        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            DailyBracketService dailyBracketService = AppManager.OnlineServiceManager.GetCFService<DailyBracketService>();
            m_request = dailyBracketService.ClaimConsolationReward();
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
