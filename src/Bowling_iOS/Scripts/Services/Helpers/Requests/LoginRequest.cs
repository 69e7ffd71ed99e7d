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
            yield return cfLoginRequest.Run();
            if (!cfLoginRequest.IsSuccessful)
            {

            }
            IsSuccessful = fenbelioLoginRequest.IsSuccessful && cfLoginRequest.IsSuccessful;
        }
    }
}
