using System.Collections;

namespace CF.Online
{
    /// <summary>
    /// Saves the look of the user's team: its name, uniform design, colour and logo.
    /// </summary>
    public class UpdateTeamDesignRequest : ServiceRequest
    {
        public UpdateTeamDesignRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            CFUser user = AppManager.User;

            CFUserService userService = AppManager.OnlineServiceManager.GetCFService<CFUserService>();
            m_request = userService.UpdateTeamDesign(user.Name, user.TeamDesign, user.TeamColor, user.TeamLogo);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
