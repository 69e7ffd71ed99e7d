using System.Collections;

namespace CF.Online
{
    /// <summary>
    /// Accepts or refuses the selected applicant to the user's alliance. Parameter: accept (bool).
    /// </summary>
    public class RespondToAllianceApplicantRequest : ServiceRequest
    {
        public RespondToAllianceApplicantRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            bool accept = parameters.Length > 0 && (bool)parameters[0];

            AllianceService allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
            m_request = allianceService.RespondToApplicant(accept);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
