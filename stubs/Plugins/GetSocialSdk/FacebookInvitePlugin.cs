// Stand-in for GetSocial's Facebook invite plugin: invites friends with a Facebook app request. It
// is usable once the Facebook SDK (its stand-in) is initialised; the request is recorded, not sent.
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace GetSocialSdk.Core
{
    public class FacebookInvitePlugin : IInvitePlugin
    {
        private readonly List<string> m_requests = new List<string>();

        /// <summary>The app request messages sent so far (not an SDK member).</summary>
        public IList<string> SentRequests { get { return m_requests.AsReadOnly(); } }

        public bool IsAvailableForDevice(GetSocial getSocial)
        {
            return FB.IsInitialized;
        }

        public void InviteFriends(GetSocial getSocial, string subject, string text, byte[] image,
            Action<string, List<string>> onComplete, Action onCancel, Action<Exception> onFailure)
        {
            m_requests.Add(text);
            if (onComplete != null)
            {
                onComplete("facebook-request", new List<string>());
            }
        }
    }
}
