using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
	/// <summary>
	/// The CF server's new user flow calls: saving the user's tutorial step and contextual tutorial
	/// flags, and the same save that also resets the user's tournament slots (at the end of the
	/// tournament tutorial).
	/// </summary>
	public class NUFService : CFOnlineService
	{
		public AsyncOperation<CFUser> UpdateNUF()
		{
			return SendNufState("/cf/nuf/update");
		}

		public AsyncOperation<CFUser> UpdateNUFAndResetTournamentSlots()
		{
			return SendNufState("/cf/nuf/update_reset_slots");
		}

		private AsyncOperation<CFUser> SendNufState(string url)
		{
			return Send(url, Request.Type.POST, request =>
			{
				CFUser user = AppManager.User;
				request.SetArgument("nuf_step", user.NufStep);
				request.SetArgument("context_nuf", (long)user.ContextNUF);

				Debug.Log("NUFService: sending nuf step " + user.NufStep);
			});
		}
	}
}
