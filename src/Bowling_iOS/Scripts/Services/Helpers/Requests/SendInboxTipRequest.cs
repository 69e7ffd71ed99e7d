using System.Collections;
using MelriLor.Core;

namespace CF.Online
{
    /// <summary>
    /// Asks the server to put a tip into the user's inbox. Parameters: the character who gives it (string)
    /// and the text of the tip (string).
    /// </summary>
    public class SendInboxTipRequest : ServiceRequest
    {
        public SendInboxTipRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 2)
            {
                Log.Debug("SendInboxTipRequest.Run requires the character and message parameters");
                IsSuccessful = false;
                yield break;
            }

            string character = parameters[0] as string;
            string messageBody = parameters[1] as string;

            InboxService inboxService = AppManager.OnlineServiceManager.GetCFService<InboxService>();
            m_request = inboxService.SendInboxTip(character, messageBody);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
