using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's campaign calls: the user's campaign progress, and a campaign match's result.
	/// Any CF answer (the login's too) may carry the user's progress, which goes to
	/// AppManager.CampaignModeManager; a result's answer may also carry what the season paid out,
	/// kept here until the screens have shown it.
	///
	/// What the answers carry, each part optional:
	///   "campaign": { "trophies": [3, 2, 1, ...] }   (trophies earned per level, in level order)
	///   "season_complete_reward": { "pc": 50, "rp": 0, ... }   (wallet amounts given for the season)
	///   "campaign_reward": { "athletes": [ { "id": 12, "level": 1, "is_dupe": false, ... } ] }
	/// </summary>
	public class CampaignService : CFOnlineService
	{
		public CampaignService()
		{
			DraftedAthletes = new List<AthleteRecruitData>();
		}

		#region Properties

		/// <summary>
		/// What the last completed season paid, or null when there is nothing to show.
		/// </summary>
		public CFWallet SeasonCompleteReward { get; private set; }

		/// <summary>
		/// The athletes that the last campaign result gave.
		/// </summary>
		public List<AthleteRecruitData> DraftedAthletes { get; private set; }

		#endregion

		#region Requests

		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			ListenToAllResponses(serviceManager);
		}

		/// <summary>
		/// Asks for the user's campaign progress.
		/// </summary>
		public AsyncOperation<CFUser> GetCampaign()
		{
			return Send("/cf/campaign/details", Request.Type.GET, null);
		}

		/// <summary>
		/// Sends the result of a campaign match: its scores and the like (see MatchResultData) with the
		/// season and level played. The server works out the trophies and any season reward.
		/// </summary>
		public AsyncOperation<CFUser> SubmitMatchResult(Dictionary<string, object> result)
		{
			if (m_operation == null)
			{
				SeasonCompleteReward = null;
				DraftedAthletes = new List<AthleteRecruitData>();
			}

			return Send("/cf/campaign/result", Request.Type.POST, request => SetArguments(request, result));
		}

		/// <summary>
		/// The season's reward has been shown and collected.
		/// </summary>
		public void ClearReward()
		{
			SeasonCompleteReward = null;
		}

		#endregion

		#region Responses

		/// <summary>
		/// This service's own answers: what a result paid out.
		/// </summary>
		public void OnResponseReceived(IDictionary<string, object> data)
		{
			IDictionary<string, object> reward;
			if (Helpers.TryGetTypedValue(data, "season_complete_reward", out reward) && reward != null)
			{
				CFWallet wallet = new CFWallet();
				wallet.LoadFromData(reward, false);
				SeasonCompleteReward = wallet;
			}

			IDictionary<string, object> campaignReward;
			if (Helpers.TryGetTypedValue(data, "campaign_reward", out campaignReward) && campaignReward != null)
			{
				DraftedAthletes = ReadAthletes(campaignReward);
			}
		}

		// Any CF answer: the user's campaign progress
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			IDictionary<string, object> campaign;
			if (Helpers.TryGetTypedValue(data, "campaign", out campaign) && campaign != null && AppManager.CampaignModeManager != null)
			{
				AppManager.CampaignModeManager.LoadFromData(campaign);
			}
		}

		// The drafted athletes: each entry's state goes to the user's collection, as a recruit's does
		private static List<AthleteRecruitData> ReadAthletes(IDictionary<string, object> reward)
		{
			List<AthleteRecruitData> athletes = new List<AthleteRecruitData>();

			List<object> entries;
			if (!Helpers.TryGetTypedValue(reward, "athletes", out entries) || entries == null)
			{
				return athletes;
			}

			for (int i = 0; i < entries.Count; ++i)
			{
				IDictionary<string, object> entry = entries[i] as IDictionary<string, object>;
				if (entry == null)
				{
					continue;
				}

				bool isDupe;
				Helpers.TryGetTypedValue(entry, "is_dupe", false, out isDupe);

				AthleteInstance athlete = RecruitService.SyncAthlete(entry);
				if (athlete != null)
				{
					athletes.Add(new AthleteRecruitData(athlete, isDupe));
				}
			}

			return athletes;
		}

		#endregion
	}
}
