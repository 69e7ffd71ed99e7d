using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
    /// <summary>
    /// Sends the result of the campaign match just played (AppManager.CurrentMatchMeta, and the season and
    /// level it was for); the answer carries the campaign's progress and the rewards.
    /// </summary>
    public class SubmitCampaignMatchResultRequest : ServiceRequest
    {
        public SubmitCampaignMatchResultRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            MatchMeta match = AppManager.CurrentMatchMeta;
            CampaignModeManager campaign = AppManager.CampaignModeManager;

            Dictionary<string, object> result = MatchResultData.Create(match);
            result["season"] = campaign.CurrentMatchSeason;
            result["level"] = campaign.CurrentMatchLevel;
            result["level_index"] = campaign.CurrentMatchLevelIndex;
            result["playoff"] = campaign.IsPlayoffMatch;

            CampaignService campaignService = AppManager.OnlineServiceManager.GetCFService<CampaignService>();
            m_request = campaignService.SubmitMatchResult(result);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
