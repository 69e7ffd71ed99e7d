using System;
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
		private CFServer m_server;

		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);

			if (m_server != null)
			{
				m_server.ResponseReceived -= OnAnyResponseReceived;
			}
			m_server = serviceManager.CFServer;
			m_server.ResponseReceived += OnAnyResponseReceived;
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
		private void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			IDictionary<string, object> gifts;
			if (Helpers.TryGetTypedValue(data, "daily_gifts", out gifts) && gifts != null && AppManager.DailyGiftManager != null)
			{
				AppManager.DailyGiftManager.LoadFromData(gifts);
			}
		}

		// Sends one call (one at a time, as every CF service does); CFServer reads its answer
		private AsyncOperation<CFUser> Send(string url, Request.Type type, Action<Request> setArguments)
		{
			if (m_operation == null)
			{
				var request = new Request(url, m_userService.CurrentUser, Request.Type.POST);
				request.RequestType = type;

				var op = new AsyncOperation<CFUser>(request);

				if (setArguments != null)
				{
					setArguments(request);
				}

				request.SetCompleteCallback(r => AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this));

				m_requestManager.SendRequest(request);

				m_operation = op;
			}

			return m_operation;
		}
	}
}
