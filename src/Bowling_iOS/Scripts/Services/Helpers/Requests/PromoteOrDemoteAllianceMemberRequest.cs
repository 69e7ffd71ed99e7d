/*
 * Asks the alliance service to promote or demote a member and reports whether the server call
 * succeeded.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class PromoteOrDemoteAllianceMemberRequest : ServiceRequest
    {
        public PromoteOrDemoteAllianceMemberRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            AllianceService allianceService = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
            // True promotes and false demotes. The argument must be a boxed bool.
            bool promote = (bool)parameters[0];
            m_request = allianceService.PromoteOrDemoteMember(promote);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
