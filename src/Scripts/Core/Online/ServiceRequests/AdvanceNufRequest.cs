/*
 * Advances the local new-user funnel step and resets it to -1 once it reaches 13. When
 * parameters[0] is true it also sends the step through NUFService, and it unlocks the funnel
 * achievement whenever the step ends at -1.
 */
using System.Collections;
using System.Collections.Generic;
using MelriLor.FenbeLio.Services;

namespace CF.Online
{
	public class AdvanceNufRequest : ServiceRequest
	{
		public AdvanceNufRequest() : base()
		{
		}

		protected override IEnumerator ProcessRequest(params object[] parameters)
		{
			int currentNufStep = AppManager.User.NufStep;
			// Example: step 12 becomes 13, which resets it to -1 and notifies the inbox tips
			// manager. A step already at -1 stays -1 without that notification.
			if (AppManager.User.NufStep != -1)
			{
				currentNufStep++;
			}

			if (currentNufStep >= 13)
			{
				currentNufStep = -1;

				// Send the inbox tips manager a message that the Nuf has been completed
				AppManager.InboxTipsManager.OnNufCompleted();
			}

			AppManager.User.NufStep = currentNufStep;

			if (parameters.Length > 0 && (bool)parameters[0])
			{
				NUFService service = AppManager.OnlineServiceManager.GetCFService<NUFService>();
				m_request = service.UpdateNUF();
				yield return m_request.Wait();
			}
			
			IsSuccessful = true;

			// Unlock Achievement
			if (AppManager.User.NufStep == -1)
			{
				AppManager.AchievementManager.UnlockCompleteFunnelNUF();
			}
		}
	}
}
