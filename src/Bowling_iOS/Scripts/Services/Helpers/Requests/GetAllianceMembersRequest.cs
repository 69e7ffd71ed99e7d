/*
 * Loads the members of the currently selected alliance. When that selection is the user's own
 * alliance and an alliance tournament is available, it also loads member contributions for the
 * current tournament.
 */
using MelriLor.Core;
using System.Collections;

namespace CF.Online
{
    public class GetAllianceMembersRequest : ServiceRequest
    {
        public GetAllianceMembersRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            AllianceService allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
            m_request = allianceService.GetAllianceMembersForSelectedAlliance();
            yield return m_request.Wait();
            // IsSuccessful reflects only the member fetch. The contribution request is awaited,
            // but its result is not checked.
            IsSuccessful = m_request.IsSuccessful;

            // Get the member contributions for the members *only* if the alliance we've selected matches the user's
            // and there's an alliance championship
            if (IsSuccessful && AppManager.AllianceManager.SelectedAllianceId == AppManager.AllianceManager.Alliance.AllianceId
                && AppManager.AllianceMultiplayerManager.TournamentAvailable)
            {
                AllianceTournamentService tournamentService = AppManager.OnlineServiceManager.GetCFService<AllianceTournamentService>();
                AsyncOperation<CFUser> contribRequest = tournamentService.GetMemberContributions(AppManager.AllianceMultiplayerManager.CurrentAllianceTournament.ID);
                yield return contribRequest.Wait();
            }
        }
    }
}
