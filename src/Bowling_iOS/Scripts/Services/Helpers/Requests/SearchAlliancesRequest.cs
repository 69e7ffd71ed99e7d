using System.Collections;
using MelriLor.Core;

namespace CF.Online
{
    /// <summary>
    /// Searches the alliances. Parameters: the name to look for (string), the alliance type (int), the
    /// prestige required (int), the region's short code (string) and the language (string); the alliances
    /// found are kept by the alliance service.
    /// </summary>
    public class SearchAlliancesRequest : ServiceRequest
    {
        public SearchAlliancesRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 5)
            {
                Log.Debug("SearchAlliancesRequest.Run requires name, type, prestige, region and language parameters");
                IsSuccessful = false;
                yield break;
            }

            string name = parameters[0] as string;
            int allianceType = (int)parameters[1];
            int requiredPrestige = (int)parameters[2];
            string region = parameters[3] as string;
            string language = parameters[4] as string;

            AllianceService allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
            m_request = allianceService.SearchAlliances(name ?? string.Empty, allianceType, requiredPrestige, region ?? string.Empty, language ?? string.Empty);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
