/*
 * Sends subscription requests for the current user and applies the server's reply to the local
 * wallet and subscription state. Each request method sends only when m_operation is empty and then
 * caches its operation there. So while one is stored, all three methods return it, whichever
 * method started it. Completion goes through the shared CFServer handler, which is passed this
 * service, and OnResponseReceived reads the optional wallet and details sections of the reply.
 */
using System.Collections.Generic;
using MelriLor.Store;
using CF;
using CF.Online;
using UnityEngine;

namespace CF.Online {
	public class SubscriptionService : CFOnlineService {

		public AsyncOperation<CFUser> ClaimPurchase(Transaction transaction) {
			if(m_operation == null) {
				var request = new Request("/cf/subs/claim_purchase", m_userService.CurrentUser, Request.Type.POST);

				request.RequestType = Request.Type.POST;

				var op = new AsyncOperation<CFUser>(request);

				string platform = string.Empty;
				string token = string.Empty;

				platform = "android";
				// The cast requires an Android transaction; any other Transaction type throws
				// InvalidCastException here.
				token = ((AndroidTransaction)transaction).PurchaseData;

				request.SetArgument("os", platform);
				request.SetArgument("receipt", token);

				//Used when a user claims a subscription
				Debug.Log("SubscriptionService purchase sent to CF Server.");
				Debug.Log("platform: " + platform);
				Debug.Log("receipt: " + transaction.Receipt);

				// The callback ignores its argument and hands the captured request and operation,
				// along with this service, to the shared handler.
				request.SetCompleteCallback(r => AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this));

				m_requestManager.SendRequest(request);

				m_operation = op;
			}

			return m_operation;
		}

		public AsyncOperation<CFUser> GetSubscriptionDetails() {
			if(m_operation == null)
			{
				var request = new Request("/cf/subs/get_details", m_userService.CurrentUser, Request.Type.POST);
				request.RequestType = Request.Type.GET;
				var op = new AsyncOperation<CFUser>(request);
				request.SetCompleteCallback(r => AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this));
				m_requestManager.SendRequest(request);
				m_operation = op;
			}
			return m_operation;
		}

		public AsyncOperation<CFUser> ClaimPendingRewards() {

			if(m_operation == null)
			{
				var request = new Request("/cf/subs/claim_reward", m_userService.CurrentUser, Request.Type.POST);
				request.RequestType = Request.Type.POST;
				var op = new AsyncOperation<CFUser>(request);
				request.SetCompleteCallback(r => AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this));
				m_requestManager.SendRequest(request);
				m_operation = op;
			}
			return m_operation;

		}

		public void OnResponseReceived(IDictionary<string,object> data) {
			Debug.Log("SubscriptionService: Parsing response from CF Server.");

			IDictionary<string, object> walletResult;
			CFWallet subsWallet;
			// The wallet is merged as a delta, and the premium currency of the returned wallet
			// becomes LastCurrencyReward; a reply without a wallet section leaves both untouched.
			if(MelriLor.FenbeLio.Helpers.TryGetTypedValue<IDictionary<string,object>>(data, "wallet", out walletResult) == true) {
				subsWallet = AppManager.User.Wallet.LoadFromDataWithDelta(walletResult, true);

				AppManager.SubscriptionManager.LastCurrencyReward = subsWallet.PremiumCurrency;
				AppManager.TrackingManager.LogCurrenciesGained("Subscription", subsWallet);
			}

			IDictionary<string, object> detailsResult;
			// Details are applied independently of the wallet, so a reply can carry either
			// section, both or neither.
			if(MelriLor.FenbeLio.Helpers.TryGetTypedValue<IDictionary<string,object>>(data, "details", out detailsResult) == true) {
				AppManager.SubscriptionManager.LoadFromData(detailsResult);
			}
		}
	}
}
