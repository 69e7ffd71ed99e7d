/*
 * A QA tool that forwards a dictionary of alliance treasury changes to the QA debug service and
 * reports the result. It fails early without an argument or when no QA debug service is returned.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class QADebugAllianceTreasuryRequest : ServiceRequest
    {
        public QADebugAllianceTreasuryRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 1)
            {
                Log.Debug("Not enough data passed to QADebugAllianceTreasuryRequest.Run");
                IsSuccessful = false;
                yield break;
            }

            QADebugService service = AppManager.OnlineServiceManager.GetCFService<QADebugService>();
            if (service == null)
            {
                IsSuccessful = false;
                yield break;
            }

            // The as operator yields null for an argument that is not a dictionary, and that null
            // is passed on to DebugAllianceTreasury.
            Dictionary<string, object> data = parameters[0] as Dictionary<string, object>;

            m_request = service.DebugAllianceTreasury(data);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
            yield break;
        }
    }
}
