/*
 * Logs in to FenbeLio with an auth service name and token supplied by the caller. It uses the same
 * wait-for-online and static busy-flag gate as the main login. On success it saves the returned
 * user to disk, runs a forced CF login so CF data follows the restored account, and refreshes the
 * HUD's top frame.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class FenbeLioRestoreUserRequest : ServiceRequest
    {
        public FenbeLioRestoreUserRequest()
        {
        }

        /// <summary>
        /// This flag belongs to this class alone, so a restore does not wait on a running
        /// FenbeLioLoginRequest.
        /// </summary>
        private static bool s_busy = false;
        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            yield return new WaitUntil(() => AppManager.OnlineServiceManager.IsFenbeLioOnline);
            if (s_busy)
            {
                yield return new WaitWhile(() => s_busy);
            }
            s_busy = true;
            MelriLor.FenbeLio.Services.UserService userService = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>();
            // Arguments 0 and 1 are the auth service name and the token. Values that are not
            // strings become null through as, but fewer than two arguments throws on the index.
            string authService = parameters[0] as string;
            string token = parameters[1] as string;
            var loginRequest = userService.Login(null, authService, token);
            yield return loginRequest.Wait();
            if(loginRequest.IsSuccessful)
            {
                CFOnlineServiceManager.SaveFenbeLioUserToDisk(loginRequest.Data.User, false, true);

                CFLoginRequest cfLoginRequest = new CFLoginRequest();
                // Passing true sets CFLoginRequest's force flag, so the CF user is reloaded for
                // the restored account instead of reusing the session.
                yield return cfLoginRequest.Run(true);

                AppManager.HUD.TopFramePopulator.ImmediateRefresh();

                IsSuccessful = true;
                s_busy = false;
            }
            else if(loginRequest.Data.RequestStatus.FenbeLioError == MelriLor.FenbeLio.Error.InvalidFacebookToken
                    || loginRequest.Data.RequestStatus.FenbeLioError == MelriLor.FenbeLio.Error.InvalidGoogleToken)
            {
                // A rejected social token only clears the busy flag. IsSuccessful is not assigned
                // in this branch.
                s_busy = false;
            }
            else
            {
                IsSuccessful = false;
                s_busy = false;
            }
        }
    }
}
