/*
 * Pushes the app user's current name to the FenbeLio user service as the account alias. It reports
 * success at once, without waiting for any reply.
 */
using MelriLor.Core;
using MelriLor.Playtomic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class ChangeNameRequest : ServiceRequest
    {
        public ChangeNameRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            ChangedFenbelioAlias(AppManager.User.Name);

            IsSuccessful = true;

            yield break;
        }

        /// <summary>
        /// The alias change is fired without awaiting or checking its result. Because this method
        /// is public and not a coroutine, it can also be called directly.
        /// </summary>
        public void ChangedFenbelioAlias(string alias)
        {
            MelriLor.FenbeLio.Services.UserService service = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>();
            service.ChangeCurrentUserAlias(alias);
        }
    }

}
