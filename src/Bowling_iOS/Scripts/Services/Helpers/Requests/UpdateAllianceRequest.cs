using System.Collections;

namespace CF.Online
{
    /// <summary>
    /// Saves the settings of the user's alliance, as the leader changed them.
    /// </summary>
    public class UpdateAllianceRequest : ServiceRequest
    {
        public UpdateAllianceRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            AllianceService allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
            m_request = allianceService.UpdateAlliance();
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
