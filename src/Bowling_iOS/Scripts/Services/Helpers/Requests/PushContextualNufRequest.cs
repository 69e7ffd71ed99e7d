/*
 * Sends a NUF update through the NUF service. It waits for the reply but reports success whatever
 * the server returns.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class PushContextualNufRequest : ServiceRequest
    {
        public PushContextualNufRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            NUFService service = AppManager.OnlineServiceManager.GetCFService<NUFService>();
            m_request = service.UpdateNUF();
            yield return m_request.Wait();
            IsSuccessful = true;
            yield break;
        }
    }
}
