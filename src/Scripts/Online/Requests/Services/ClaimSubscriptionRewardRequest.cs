using MelriLor.Store;
using System.Collections;
using System.Collections.Generic;
using CF.Online;

namespace CF.Online {
	public class ClaimSubscriptionRewardRequest : ServiceRequest {
		protected override IEnumerator ProcessRequest(params object[] parameters) {
			var subsService = AppManager.OnlineServiceManager.GetCFService<SubscriptionService>();
			
			m_request = subsService.ClaimPendingRewards();
			
			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
