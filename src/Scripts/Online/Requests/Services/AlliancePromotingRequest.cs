using System.Collections;
using CF.Online;
using MelriLor.FenbeLio.Services;

namespace CF.Online {
	public class AlliancePromotingRequest : ServiceRequest {
		protected override IEnumerator ProcessRequest(params object[] parameters) {
			var allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
			m_request = allianceService.DoAlliancePromoting();
			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
