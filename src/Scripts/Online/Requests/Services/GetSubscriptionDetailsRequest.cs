using System.Collections;
using CF.Online;

namespace CF.Online {
	public class GetSubscriptionDetailsRequest : ServiceRequest {
		protected override IEnumerator ProcessRequest(params object[] parameters) {
			var subsService = AppManager.OnlineServiceManager.GetCFService<SubscriptionService>();
			m_request = subsService.GetSubscriptionDetails();
			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
