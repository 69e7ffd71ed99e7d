/*
 * Sends a completed store transaction to the store service to be claimed, optionally tied to one
 * athlete, and reports the server result.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class ClaimPurchaseRequest : ServiceRequest
    {
        public ClaimPurchaseRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            StoreService storeService = AppManager.OnlineServiceManager.GetCFService<StoreService>();
            // The as operator yields null for an argument that is not a Transaction, and that null
            // is passed on to ClaimPurchase.
            MelriLor.Store.Transaction transaction = parameters[0] as MelriLor.Store.Transaction;
            // The value -1 is sent when no second argument is given. A second argument must be a
            // boxed int.
            int athleteId = -1;
            if(parameters.Length > 1)
            {
                athleteId = (int)parameters[1];
            }
            m_request = storeService.ClaimPurchase(transaction, athleteId);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
