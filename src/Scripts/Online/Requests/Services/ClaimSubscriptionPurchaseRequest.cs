using MelriLor.Store;
using System.Collections;
using System.Collections.Generic;
using CF.Online;

namespace CF.Online {
	public class ClaimSubscriptionPurchaseRequest : ServiceRequest {
		protected override IEnumerator ProcessRequest(params object[] parameters) {
			var subsService = AppManager.OnlineServiceManager.GetCFService<SubscriptionService>();
			var transaction = parameters[0] as Transaction;
			
			m_request = subsService.ClaimPurchase(transaction);
			
			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
