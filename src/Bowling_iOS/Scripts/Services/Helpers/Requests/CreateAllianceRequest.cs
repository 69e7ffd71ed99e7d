/*
 * Asks the alliance service to create an alliance and reports whether the server call succeeded.
 * No arguments are read or forwarded, and the reply stays in the inherited m_request.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class CreateAllianceRequest : ServiceRequest
    {
        public CreateAllianceRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            AllianceService allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
            m_request = allianceService.CreateAlliance();
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
