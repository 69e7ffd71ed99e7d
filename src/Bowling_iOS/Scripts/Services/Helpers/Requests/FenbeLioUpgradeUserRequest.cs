/*
 * Upgrades the current FenbeLio user by attaching an auth service and token, sent through
 * UpgradeUser. It first waits for FenbeLio to be online and for this class's own static busy flag
 * to clear. With no current user, it fails without any server call.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class FenbeLioUpgradeUserRequest : ServiceRequest
    {
        public FenbeLioUpgradeUserRequest()
        {
        }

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
            // Arguments 0 and 1 are the auth service name and the token, read with as. Fewer than
            // two arguments throws on the index.
            string authService = parameters[0] as string;
            string token = parameters[1] as string;
            if (userService.CurrentUser != null)
            {
                MelriLor.FenbeLio.AsyncFenbeLioOperation<MelriLor.FenbeLio.Services.UserService.UserOpCompleted> upgradeRequest = userService.UpgradeUser(null, authService, token);
                yield return upgradeRequest.Wait();
                // Only success and the invalid social token error assign IsSuccessful here. Other
                // errors leave it as it was.
                if (upgradeRequest.IsSuccessful)
                {
                    IsSuccessful = upgradeRequest.IsSuccessful;                                        
                }
                else if (upgradeRequest.Data.RequestStatus.FenbeLioError == MelriLor.FenbeLio.Error.InvalidFacebookToken)
                {                                       
                    IsSuccessful = false;
                }
            }
            else
            {
                IsSuccessful = false;
            }
            // No branch above exits early, so this line is reached on every path that got past the
            // gate.
            s_busy = false;
        }
    }
}
