/*
 * Recruits through the recruit service, either by recruitment type or by rarity. The recruitment
 * carries a gacha ID that is created once per instance and shared with the recruitment manager.
 */
using MelriLor.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class RecruitRequest : ServiceRequest
    {
        /// <summary>
        /// This stays null until the first run. Later runs of the same instance reuse the ID.
        /// </summary>
        string m_gachaId;
        public RecruitRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if(m_gachaId == null)
            {
                m_gachaId = Guid.NewGuid().ToString();
                AppManager.RecruitmentManager.GachaID = m_gachaId;
            }
            RecruitService recruitService = AppManager.OnlineServiceManager.GetCFService<RecruitService>();
            // With no arguments, the recruitment is Free. A first argument must be a boxed int
            // type value.
            RecruitmentType type = RecruitmentType.Free;
            if(parameters.Length > 0)
            {
                type = (RecruitmentType)(int)parameters[0];
            }
            // ByRarity also needs a second argument, a boxed int rarity. Without it, the request
            // falls back to Recruit with type ByRarity.
            if(type == RecruitmentType.ByRarity && parameters.Length > 1)
            {
                AthleteRarity rarity = (AthleteRarity)(int)parameters[1];
                m_request = recruitService.RecruitByRarity(rarity, m_gachaId);
            }
            else
            {
                m_request = recruitService.Recruit(type, m_gachaId);
            }
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
