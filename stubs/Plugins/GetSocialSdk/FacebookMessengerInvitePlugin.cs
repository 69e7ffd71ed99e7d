// Stand-in for GetSocial's Facebook Messenger invite plugin. Messenger needs its app, which no
// device here has, so the plugin is never available and GetSocial does not offer it.
using System;
using System.Collections.Generic;

namespace GetSocialSdk.Core
{
    public class FacebookMessengerInvitePlugin : IInvitePlugin
    {
        public bool IsAvailableForDevice(GetSocial getSocial)
        {
            return false;
        }

        public void InviteFriends(GetSocial getSocial, string subject, string text, byte[] image,
            Action<string, List<string>> onComplete, Action onCancel, Action<Exception> onFailure)
        {
            if (onFailure != null)
            {
                onFailure(new InvalidOperationException("Facebook Messenger is not installed"));
            }
        }
    }
}
