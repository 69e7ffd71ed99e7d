using System.Collections;
using System.Collections.Generic;
using CF.Online;

namespace CF.Online {
	public class QADebugGetAllianceTreasuryDetailsRequest : ServiceRequest {
		protected override IEnumerator ProcessRequest(params object[] parameters) {
			var service = AppManager.OnlineServiceManager.GetCFService<QADebugService>();

			if(service == null) {
				IsSuccessful = false;
				yield break;
			}

			m_request = service.GetAllianceTreasurySettings();
			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
