/*
 * A QA tool that fetches reward records from the QA debug service, filtered by a request
 * dictionary passed as the first argument. It fails early without that argument or when no QA
 * debug service is returned.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class QADebugRewardsRequest : ServiceRequest
    {
        public QADebugRewardsRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 1)
            {
                Log.Debug("QADebugRewardsRequest.Run requires requestData parameter");
                IsSuccessful = false;
                yield break;
            }

            QADebugService service = AppManager.OnlineServiceManager.GetCFService<QADebugService>();
            if (service == null)
            {
                IsSuccessful = false;
                yield break;
            }

            // An argument that is not an IDictionary becomes null through as and is still sent.
            m_request = service.GetRewardRecords(parameters[0] as IDictionary<string, object>);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
            yield break;
        }
    }
}
