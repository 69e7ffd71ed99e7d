using System.Collections;

namespace CF.Online
{
    /// <summary>
    /// Asks for the user's daily gifts: the answer carries today's gifts and when they change.
    /// </summary>
    public class UpdateDailyGiftsRequest : ServiceRequest
    {
        public UpdateDailyGiftsRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            DailyGiftService dailyGiftService = AppManager.OnlineServiceManager.GetCFService<DailyGiftService>();
            m_request = dailyGiftService.UpdateGifts();
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
