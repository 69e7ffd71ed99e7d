/*
 * Refreshes the division tournament leaderboard for one event ID, read as a boxed int first
 * argument, and reports whether that fetch succeeded.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class RefreshLeaderboardsRequest : ServiceRequest
    {
        public RefreshLeaderboardsRequest()
        {

        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            // Without an event ID, it logs an error and ends without assigning IsSuccessful.
            if (parameters.Length < 1)
            {
                Log.Error("Must pass LTE id param to RefreshLeaderboardsRequest.Run");
                yield break;
            }

            DivisionTournamentService dts = AppManager.OnlineServiceManager.GetCFService<DivisionTournamentService>();
            int eventId = (int)parameters[0];
            // The value -1 ends the run before any server call, and IsSuccessful is left
            // unassigned.
            if (eventId == -1)
                yield break; // don't refresh intro event

            AsyncOperation<CFUser> lbRequest = dts.GetLeaderboard(eventId);
            yield return lbRequest.Wait();
            IsSuccessful = lbRequest.IsSuccessful;
        }
    }
}
