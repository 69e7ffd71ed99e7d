using System.Collections.Generic;
using MelriLor.FenbeLio;
using MelriLor.Store;
using UnityEngine;

namespace CF.Online
{
	/// <summary>
	/// The CF server's store calls: claiming a paid purchase. The server checks the platform store's
	/// receipt and credits what the product holds (and the athlete of a one-chance offer); the answer
	/// carries the wallet with the purchase added and the athletes granted.
	/// </summary>
	public class StoreService : CFOnlineService
	{
		public AsyncOperation<CFUser> ClaimPurchase(Transaction transaction, int athleteId)
		{
			return Send("/cf/store/claim_purchase", Request.Type.POST, request =>
			{
				string platform = "android";
				string receipt = transaction.Receipt;
				string signature = string.Empty;

				AndroidTransaction androidTransaction = transaction as AndroidTransaction;
				if (androidTransaction != null)
				{
					receipt = androidTransaction.PurchaseData;
					signature = androidTransaction.Signature;
				}

				request.SetArgument("os", platform);
				request.SetArgument("product", transaction.Product != null ? transaction.Product.Identifier : string.Empty);
				request.SetArgument("bundle", transaction.BundleName ?? string.Empty);
				request.SetArgument("store_product_id", transaction.ProductIdentifier ?? string.Empty);
				request.SetArgument("transaction_id", transaction.TransactionId ?? string.Empty);
				request.SetArgument("receipt", receipt ?? string.Empty);
				request.SetArgument("signature", signature ?? string.Empty);
				request.SetArgument("athlete_id", athleteId);
			});
		}

		public void OnResponseReceived(IDictionary<string, object> data)
		{
			Debug.Log("StoreService: Parsing response from CF Server.");

			IDictionary<string, object> walletResult;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "wallet", out walletResult))
			{
				CFWallet purchasedWallet = AppManager.User.Wallet.LoadFromDataWithDelta(walletResult, true);
				AppManager.TrackingManager.LogCurrenciesGained("Purchase", purchasedWallet);
			}

			List<object> athletes;
			if (Helpers.TryGetTypedValue<List<object>>(data, "athletes", out athletes))
			{
				for (int i = 0; i < athletes.Count; ++i)
				{
					RecruitService.SyncAthlete(athletes[i] as IDictionary<string, object>);
				}
			}
		}
	}
}
