/*
 * Buys the direct offer in a given slot. The purchase is tagged with a gacha ID that is generated
 * once per request object and also handed to the recruitment manager.
 */
using MelriLor.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class PurchaseDirectOffersRequest : ServiceRequest
    {
        /// <summary>
        /// This stays null until the first run. Later runs of the same instance reuse the ID
        /// instead of generating a new one.
        /// </summary>
        string m_gachaId;
        public PurchaseDirectOffersRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if(m_gachaId == null)
            {
                m_gachaId = Guid.NewGuid().ToString();
                AppManager.RecruitmentManager.GachaID = m_gachaId;
            }
            DirectOfferService directOfferService = AppManager.OnlineServiceManager.GetCFService<DirectOfferService>();
            // The first argument must be a boxed int slot index.
            int offerSlot = (int)parameters[0];
            m_request = directOfferService.PurchaseDirectOffer(offerSlot, m_gachaId);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
