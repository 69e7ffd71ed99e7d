using System.Collections.Generic;
using MelriLor.FenbeLio;
using UnityEngine;

namespace CF.Online
{
	/// <summary>
	/// The CF server's achievement calls: collecting the reward of an achievement's reached tier.
	/// The request carries the tier and the progress the client has recorded; the answer carries the
	/// wallet with the reward added.
	/// </summary>
	public class AchievementService : CFOnlineService
	{
		public AsyncOperation<CFUser> CompleteAchievement(int achievementId)
		{
			if (m_operation == null)
			{
				var request = new Request("/cf/achievement/complete", m_userService.CurrentUser, Request.Type.POST);
				request.RequestType = Request.Type.POST;

				var op = new AsyncOperation<CFUser>(request);

				request.SetArgument("id", achievementId);

				UserAchievement achievement = AppManager.AchievementManager.GetAchievement(achievementId);
				if (achievement != null)
				{
					request.SetArgument("tier", achievement.CurrentTierIndex);
					request.SetArgument("progress", achievement.CurrentProgress);
					request.SetArgument("reward", achievement.CurrentReward);
				}

				request.SetCompleteCallback(r => AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this));

				m_requestManager.SendRequest(request);

				m_operation = op;
			}

			return m_operation;
		}

		public void OnResponseReceived(IDictionary<string, object> data)
		{
			Debug.Log("AchievementService: Parsing response from CF Server.");

			IDictionary<string, object> walletResult;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "wallet", out walletResult))
			{
				CFWallet rewardWallet = AppManager.User.Wallet.LoadFromDataWithDelta(walletResult, true);
				AppManager.TrackingManager.LogCurrenciesGained("Achievement", rewardWallet);
			}
		}
	}
}
