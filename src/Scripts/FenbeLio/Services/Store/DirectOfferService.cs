using System.Collections.Generic;
using MelriLor.FenbeLio;
using UnityEngine;

namespace CF.Online
{
	/// <summary>
	/// The CF server's direct offer calls: buying the athlete or play of an offer slot with currency. The
	/// answer carries the wallet after the cost, the drafted talent (shown as a recruit's) and the offer
	/// slots as they are now.
	/// </summary>
	public class DirectOfferService : CFOnlineService
	{
		private int m_purchasingSlot = -1;

		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			ListenToAllResponses(serviceManager);
		}

		public AsyncOperation<CFUser> PurchaseDirectOffer(int offerSlot, string gachaId)
		{
			return Send("/cf/direct_offers/purchase", Request.Type.POST, request =>
			{
				request.SetArgument("slot", offerSlot);
				request.SetArgument("gacha_guid", gachaId);
				m_purchasingSlot = offerSlot;
			});
		}

		public void OnResponseReceived(IDictionary<string, object> data)
		{
			Debug.Log("DirectOfferService: Parsing response from CF Server.");

			IDictionary<string, object> recruitResult;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "recruit", out recruitResult))
			{
				AppManager.OnlineServiceManager.GetCFService<RecruitService>().ProcessDraftData(recruitResult);
			}

			List<object> offers;
			if (Helpers.TryGetTypedValue<List<object>>(data, "direct_offers", out offers))
			{
				AppManager.DirectOfferManager.LoadFromData(offers);
			}
			else if (recruitResult != null)
			{
				AppManager.DirectOfferManager.OnOfferPurchased(m_purchasingSlot);
			}

			m_purchasingSlot = -1;
		}

		// Any CF answer (the login's too): the offer slots
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			List<object> offers;
			if (Helpers.TryGetTypedValue<List<object>>(data, "direct_offers", out offers))
			{
				AppManager.DirectOfferManager.LoadFromData(offers);
			}
		}
	}
}
