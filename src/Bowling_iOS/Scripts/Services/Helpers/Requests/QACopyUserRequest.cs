/*
 * A QA tool that asks the QA debug service to copy one user onto another. It fails before any
 * server call if there are fewer than two arguments, if no QA debug service is available, or if
 * the IDs are invalid.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class QACopyUserRequest : ServiceRequest
    {
        public QACopyUserRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 2)
            {
                Log.Debug("Not enough data passed to QACopyUserRequest.Run");
                IsSuccessful = false;
                yield break;
            }

            QADebugService service = AppManager.OnlineServiceManager.GetCFService<QADebugService>();
            if (service == null)
            {
                IsSuccessful = false;
                yield break;
            }
            // Both IDs must be boxed longs. Passing the int 42 instead of 42L throws on unboxing.
            long destUserId = (long)parameters[0];
            long sourceUserId = (long)parameters[1]; // the fenbelio id of the identity we want to copy

            // Non-positive IDs are rejected, and so is copying a user onto itself, for example 5
            // onto 5, before any server call.
            if((destUserId <= 0) || (sourceUserId <= 0) || (destUserId == sourceUserId))
            {
                Log.Debug("Source and Destination User Ids are not Valid");
                IsSuccessful = false;
                yield break;
            }
            
            m_request = service.CopyUser(destUserId, sourceUserId);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
            yield break;
        }
    }
}
