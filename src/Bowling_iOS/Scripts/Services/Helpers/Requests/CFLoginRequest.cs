/*
 * Logs the user in to the CF user service as a coroutine and exposes the resulting user. An
 * existing session is reused unless the caller forces a fresh login. A non-null coroutine passed
 * to the constructor is awaited after the login reply arrives and before that reply is handed to
 * the server's response handler, so a caller can hold back that processing until other work ends.
 */
using MelriLor.Core;
using System.Collections;
using UnityEngine;

namespace CF.Online
{
    public class CFLoginRequest : ServiceRequest
    {
        private CFUser m_cachedUser;

        private Coroutine m_waitOnMe = null;

        public CFLoginRequest(Coroutine waitOnMe = null)
        {
            m_waitOnMe = waitOnMe;
        }

        /// <summary>
        /// A handy way to avoid future GetService<CFUserService> with respect to the logged in user.
        /// </summary>
        public CFUser User
        {
            get { return m_cachedUser; }
            private set { m_cachedUser = value; }
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            CFUserService userService = AppManager.OnlineServiceManager.GetCFService<CFUserService>();
            bool force = false;
            // An optional first argument must be a boxed bool. True skips the already-logged-in
            // shortcut below.
            if(parameters.Length > 0)
            {
                force = (bool)parameters[0];
            }
            // This shortcut makes no server call. It copies the service's user and reports
            // success.
            if(force == false && userService.IsloggedIn)
            {
                User = userService.User;
                IsSuccessful = true;
                yield break;
            }
            AsyncOperation<CFUser> loginRequest = userService.Login();
            yield return loginRequest.Wait();
            if(m_waitOnMe != null)
            {
                yield return m_waitOnMe;
            }
            // The reply reaches the server's response handler only here, after any m_waitOnMe. On
            // a failed login, User stays null and IsSuccessful is not set by this code.
            AppManager.OnlineServiceManager.CFServer.OnResponseReceived(loginRequest.Request, loginRequest, userService);
            if (loginRequest.IsSuccessful)
            {
                User = loginRequest.Data;
                IsSuccessful = true;
            }
        }
    }
}
