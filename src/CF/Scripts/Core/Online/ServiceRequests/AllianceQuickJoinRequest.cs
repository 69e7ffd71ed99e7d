/*
 * Starts a quick alliance join through AllianceService, waits for that service request and reports
 * its success as this request's success.
 */
using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
	public class AllianceQuickJoinRequest : ServiceRequest
	{
		public AllianceQuickJoinRequest() : base()
		{
		}

		protected override IEnumerator ProcessRequest(params object[] parameters)
		{
			AllianceService allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
			m_request = allianceService.QuickJoinAlliance();

			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
