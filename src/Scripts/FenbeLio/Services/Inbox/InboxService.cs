using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
	/// <summary>
	/// The CF server's inbox calls: putting one of the game's tips into the user's inbox, and claiming
	/// a global gift message (an app-wide message whose gift the server adds to the user's wallet).
	/// After either, the inbox fetches its messages again.
	/// </summary>
	public class InboxService : CFOnlineService
	{
		public AsyncOperation<CFUser> SendInboxTip(string character, string messageBody)
		{
			return Send("/cf/inbox/send_tip", new Dictionary<string, object>
			{
				{ "character", character },
				{ "text", messageBody },
				{ "type", (int)CFInboxMessageType.InboxTip }
			});
		}

		public AsyncOperation<CFUser> ClaimGlobalGiftMessage(string messageID)
		{
			return Send("/cf/inbox/claim_global_gift", new Dictionary<string, object>
			{
				{ "guid", messageID }
			});
		}

		public void OnResponseReceived(IDictionary<string, object> data)
		{
			Debug.Log("InboxService: Parsing response from CF Server.");
			AppManager.InboxManager.Refresh();
		}
	}
}
