using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class LoginRequest : ServiceRequest
    {
        public LoginRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            FenbeLioLoginRequest fenbelioLoginRequest = new FenbeLioLoginRequest();
            yield return fenbelioLoginRequest.Run();
            if (!fenbelioLoginRequest.IsSuccessful)
            {

            }
            CFLoginRequest cfLoginRequest = new CFLoginRequest();
            // After a customer support login the game server's user is another one: log in to it again
            yield return cfLoginRequest.Run(!string.IsNullOrEmpty(QACustomerSupportLogin.AuthId));
            if (!cfLoginRequest.IsSuccessful)
            {

            }

            // The server refused this version of the game: the upgrade prompt is up, and the boot goes no further
            while (AppManager.OnlineServiceManager.ForceUpgradeHandler.IsUpgradeRequired)
            {
                yield return null;
            }
            IsSuccessful = fenbelioLoginRequest.IsSuccessful && cfLoginRequest.IsSuccessful;
        }
    }
}
