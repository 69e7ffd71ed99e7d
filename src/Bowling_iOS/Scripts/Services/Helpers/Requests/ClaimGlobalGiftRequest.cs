/*
 * Claims one global gift inbox message by its ID through the inbox service and reports whether the
 * server accepted it.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
    public class ClaimGlobalGiftRequest : ServiceRequest
    {
        public ClaimGlobalGiftRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            InboxService service = AppManager.OnlineServiceManager.GetCFService<InboxService>();
            // The first argument must be the message ID as a string. A value of another type
            // throws on the cast, and no arguments at all throws on the index.
            string messageID = (string)parameters[0];
            m_request = service.ClaimGlobalGiftMessage(messageID);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
