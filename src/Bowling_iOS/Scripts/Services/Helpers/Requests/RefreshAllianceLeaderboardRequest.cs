/*
 * Refreshes the alliance tournament leaderboard for one event ID, read as a boxed int first
 * argument, and reports whether that fetch succeeded.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class RefreshAllianceLeaderboardRequest : ServiceRequest
    {
        public RefreshAllianceLeaderboardRequest()
        {

        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            // Without an event ID, it logs an error and ends without assigning IsSuccessful.
            if (parameters.Length < 1)
            {
                Log.Error("Must pass LTE id param to RefreshAllianceLeaderboardRequest.Run");
                yield break;
            }

            AllianceTournamentService ats = AppManager.OnlineServiceManager.GetCFService<AllianceTournamentService>();
            int eventId = (int)parameters[0];
            // The value -1 ends the run before any server call, again without assigning
            // IsSuccessful.
            if (eventId == -1)
                yield break; // don't refresh intro event

            AsyncOperation<CFUser> lbRequest = ats.GetLeaderboard(eventId);
            yield return lbRequest.Wait();
            IsSuccessful = lbRequest.IsSuccessful;
        }
    }
}
