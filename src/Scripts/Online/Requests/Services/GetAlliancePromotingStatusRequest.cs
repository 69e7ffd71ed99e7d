using System.Collections;
using CF.Online;
using MelriLor.FenbeLio.Services;

namespace CF.Online {
	public class GetAlliancePromotingStatusRequest : ServiceRequest {
		protected override IEnumerator ProcessRequest(params object[] parameters) {
			var allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
			m_request = allianceService.GetAlliancePromotingStatus();
			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
