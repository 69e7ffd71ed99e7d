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
			return Send("/cf/achievement/complete", Request.Type.POST, request =>
			{
				request.SetArgument("id", achievementId);

				UserAchievement achievement = AppManager.AchievementManager.GetAchievement(achievementId);
				if (achievement != null)
				{
					request.SetArgument("tier", achievement.CurrentTierIndex);
					request.SetArgument("progress", achievement.CurrentProgress);
					request.SetArgument("reward", achievement.CurrentReward);
				}
			});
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
