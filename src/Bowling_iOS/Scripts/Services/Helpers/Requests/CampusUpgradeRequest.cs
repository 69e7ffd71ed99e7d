/*
 * Asks the campus upgrade service to upgrade one campus type, waits for the server reply and
 * copies its success flag.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class CampusUpgradeRequest : ServiceRequest
    {
        public CampusUpgradeRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            CampusUpgradeService campusUpgradeService = AppManager.OnlineServiceManager.GetCFService<CampusUpgradeService>();
            // The first argument must be a boxed int that holds the upgrade type's value. Calling
            // Run with no arguments throws here.
            CampusUpgradeType type = (CampusUpgradeType)(int)parameters[0];
            m_request = campusUpgradeService.UpgradeCampus(type);
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
        }
    }
}
