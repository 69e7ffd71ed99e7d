/*
 * Asks the division tournament service to find tournament matchups and reports whether the server
 * call succeeded. No arguments are read, and the reply stays in the inherited m_request.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class FindMatchupsRequest : ServiceRequest
    {
        public FindMatchupsRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            DivisionTournamentService divisionTournamentService = AppManager.OnlineServiceManager.GetCFService<DivisionTournamentService>();
            m_request = divisionTournamentService.FindMatchups();
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
