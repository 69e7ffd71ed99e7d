/*
 * A QA tool that asks the QA debug service to sync one alliance by its ID. It fails early without
 * an argument or when no QA debug service is returned.
 */
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;

namespace CF.Online
{
    public class QASyncAllianceRequest : ServiceRequest
    {
        public QASyncAllianceRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 1)
            {
                Log.Debug("QASyncAllianceRequest.Run requires allianceId parameter");
                IsSuccessful = false;
                yield break;
            }

            QADebugService service = AppManager.OnlineServiceManager.GetCFService<QADebugService>();
            if (service == null)
            {
                IsSuccessful = false;
                yield break;
            }

            // The ID must be a boxed int. A boxed long throws on unboxing.
            int allianceID = (int)parameters[0];
            m_request = service.SyncAlliance(allianceID);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
            yield break;
        }
    }
}
