/*
 * Claims the daily gift through the daily gift service and reports whether the server call
 * succeeded. Any arguments passed to Run are ignored.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class ClaimDailyGiftRequest : ServiceRequest
    {
        public ClaimDailyGiftRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            DailyGiftService dailyGiftService = AppManager.OnlineServiceManager.GetCFService<DailyGiftService>();
            m_request = dailyGiftService.ClaimGift();
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
