using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
    /// <summary>
    /// Saves the user's team: the definition IDs of the athletes in the team's positions, in order
    /// (0 for an empty position), and of the plays in the playbook.
    /// </summary>
    public class UpdateTeamRequest : ServiceRequest
    {
        public UpdateTeamRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            AthleteInstance[] athletes = AppManager.User.Team.Athletes;
            List<int> athleteIds = new List<int>(athletes.Length);
            for (int i = 0; i < athletes.Length; ++i)
            {
                athleteIds.Add(athletes[i] != null ? athletes[i].Definition.Id : 0);
            }

            CFUserService userService = AppManager.OnlineServiceManager.GetCFService<CFUserService>();
            m_request = userService.UpdateTeam(athleteIds, AppManager.User.PlayBook.GetPlayIds());
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
