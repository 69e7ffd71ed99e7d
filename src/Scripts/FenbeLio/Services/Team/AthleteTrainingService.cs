using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's athlete calls: training an athlete (a level up, paid with training points, which can
	/// also star the athlete up or make a legend of it) and reporting an athlete's dream progress. The
	/// answer carries the athlete's state after the call, and the user and wallet after it; before they are
	/// taken in, the service notes the athlete's and the user's state before, so that the screens can show
	/// what changed (level up, star up, legend, prestige gained and its rewards).
	/// </summary>
	public class AthleteTrainingService : CFOnlineService
	{
		#region Properties
		public int OldLevel { get; private set; }
		public int NewLevel { get; private set; }
		public int OldEvoLevel { get; private set; }
		public int NewEvoLevel { get; private set; }
		public bool OldIsLegend { get; private set; }
		public bool NewIsLegend { get; private set; }

		/// <summary>The user's prestige level and points before the last training.</summary>
		public int OldPrestigeLevel { get; private set; }
		public int OldPrestigePoints { get; private set; }

		/// <summary>The user's recruit points before the last call (a legend earns some).</summary>
		public int OldRecruitPoints { get; private set; }

		/// <summary>The premium and soft currency that the last training's prestige level up gave (0 if none).</summary>
		public int PrestigeLevelUpPCReward { get; private set; }
		public int PrestigeLevelUpSCReward { get; private set; }

		/// <summary>Set when a training levelled an athlete up; the screen that shows it clears it.</summary>
		public bool HasNewLevelUp { get; set; }
		#endregion

		#region Requests
		/// <summary>Trains the athlete of that id one level.</summary>
		public AsyncOperation<CFUser> TrainAthlete(int athleteId)
		{
			return Send("/cf/athlete/train", Request.Type.POST, request =>
			{
				request.SetArgument("athlete_id", athleteId);

				NoteStateBefore(athleteId);
				PrestigeLevelUpPCReward = 0;
				PrestigeLevelUpSCReward = 0;
			});
		}

		/// <summary>Reports the dream progress (0 to 1) of the athlete of that id.</summary>
		public AsyncOperation<CFUser> UpdateDream(int athleteId, float dreamProgress)
		{
			return Send("/cf/athlete/update_dream", Request.Type.POST, request =>
			{
				request.SetArgument("athlete_id", athleteId);
				request.SetArgument("dream_progress", dreamProgress);

				NoteStateBefore(athleteId);
			});
		}
		#endregion

		#region Responses
		/// <summary>
		/// Takes in the athlete's state after the call ("athlete": id, level, evo_level, dream_progress,
		/// is_legend, num_dupes) and the rewards of a prestige level up ("prestige_reward": pc, sc).
		/// </summary>
		public void OnResponseReceived(IDictionary<string, object> data)
		{
			IDictionary<string, object> athleteEntry;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "athlete", out athleteEntry))
			{
				AthleteInstance athlete = RecruitService.SyncAthlete(athleteEntry);
				if (athlete != null)
				{
					NewLevel = athlete.Level;
					NewEvoLevel = athlete.EvoLevel;
					NewIsLegend = athlete.IsLegend;
					if (NewLevel > OldLevel)
					{
						HasNewLevelUp = true;
					}
					if (NewIsLegend && !OldIsLegend)
					{
						AppManager.InboxTipsManager.OnMadeLegend();
					}
				}
			}

			IDictionary<string, object> prestigeReward;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "prestige_reward", out prestigeReward))
			{
				int premium;
				int soft;
				Helpers.TryGetNumericValue(prestigeReward, CFWallet.PremiumCurrencyKey, 0, out premium);
				Helpers.TryGetNumericValue(prestigeReward, CFWallet.SoftCurrencyKey, 0, out soft);
				PrestigeLevelUpPCReward = premium;
				PrestigeLevelUpSCReward = soft;
			}
		}
		#endregion

		// The athlete's and the user's state before the call; "new" starts equal to it
		private void NoteStateBefore(int athleteId)
		{
			CFUser user = AppManager.User;
			AthleteInstance athlete = user != null ? user.AthleteCollection.GetAthleteById(athleteId) : null;

			OldLevel = athlete != null ? athlete.Level : 0;
			OldEvoLevel = athlete != null ? athlete.EvoLevel : 0;
			OldIsLegend = athlete != null && athlete.IsLegend;
			NewLevel = OldLevel;
			NewEvoLevel = OldEvoLevel;
			NewIsLegend = OldIsLegend;

			OldPrestigeLevel = user != null ? user.PrestigeLevel : 0;
			OldPrestigePoints = user != null ? user.PrestigePoints : 0;
			OldRecruitPoints = user != null ? user.Wallet.RecruitPoints : 0;
		}
	}
}
