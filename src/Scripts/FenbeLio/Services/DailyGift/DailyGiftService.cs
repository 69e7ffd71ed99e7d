using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's daily gift calls: getting the day's gifts (new ones once the old have expired),
	/// and claiming one. The server picks which gift a claim opens; the second one of a day needs the
	/// video watched first. Any CF answer (the login's too) may carry the gifts, which go to
	/// AppManager.DailyGiftManager; a claimed gift comes in the answer's wallet.
	///
	/// What the answers carry, each part optional:
	///   "daily_gifts": { "timestamp": 1700000000, "gifts": [ { "type": "pc", "amount": 5, "string_id": 2 } ],
	///                    "claimed_ids": [1] }
	/// </summary>
	public class DailyGiftService : CFOnlineService
	{
		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			ListenToAllResponses(serviceManager);
		}

		#region Requests

		/// <summary>
		/// Asks for the day's gifts; the server gives new ones when the current ones have expired.
		/// </summary>
		public AsyncOperation<CFUser> UpdateGifts()
		{
			return Send("/cf/gifts/update", Request.Type.POST, null);
		}

		/// <summary>
		/// Claims the next gift of the day.
		/// </summary>
		public AsyncOperation<CFUser> ClaimGift()
		{
			return Send("/cf/gifts/claim", Request.Type.POST, request =>
			{
				request.SetArgument("ivi_watched", AppManager.DailyGiftManager.IviWatched);
			});
		}

		#endregion

		// Any CF answer: the day's gifts
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			IDictionary<string, object> gifts;
			if (Helpers.TryGetTypedValue(data, "daily_gifts", out gifts) && gifts != null && AppManager.DailyGiftManager != null)
			{
				AppManager.DailyGiftManager.LoadFromData(gifts);
			}
		}
	}
}
