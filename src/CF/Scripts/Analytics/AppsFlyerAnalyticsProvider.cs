using System;
using System.Collections.Generic;
using System.Globalization;

namespace MelriLor.Analytics
{
    /// <summary>
    /// Sends analytics events to AppsFlyer. Each event goes through the game's
    /// <see cref="AppsFlyerAppEventHandler"/> first, which picks the few events that AppsFlyer
    /// tracks and renames them; purchases are sent as AppsFlyer's purchase event.
    /// </summary>
    public class AppsFlyerAnalyticsProvider : AnalyticsProvider
    {
        private const string c_purchaseEventName = "af_purchase";

        private readonly AppsFlyerAppEventHandler m_eventHandler;

        public AppsFlyerAnalyticsProvider(string devKey, string appId, AppsFlyerAppEventHandler eventHandler)
        {
            m_eventHandler = eventHandler;

            AppsFlyer.setAppsFlyerKey(devKey);
            AppsFlyer.setAppID(appId);
            AppsFlyer.trackAppLaunch();
        }

        public override void ResumeSession()
        {
            AppsFlyer.trackAppLaunch();
        }

        public override void PauseSession()
        {
            // AppsFlyer tracks sessions by launches only
        }

        public override void Send(AnalyticEvent analyticEvent)
        {
            AnalyticEvent eventToSend = analyticEvent;
            bool shouldSend = true;

            if (m_eventHandler != null)
            {
                eventToSend = m_eventHandler.ProcessAppEvent(analyticEvent, out shouldSend);
            }

            if (!shouldSend || eventToSend == null)
            {
                return;
            }

            var eventValues = new Dictionary<string, string>();
            foreach (var attribute in eventToSend.Attributes)
            {
                eventValues[attribute.Key] = attribute.Value.ToString(CultureInfo.InvariantCulture);
            }

            AppsFlyer.trackRichEvent(eventToSend.Name, eventValues);
        }

        public override void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<String, object> transactionData)
        {
            var eventValues = new Dictionary<string, string>
            {
                { "af_content_id", type },
                { "af_revenue", price.ToString(CultureInfo.InvariantCulture) },
                { "af_currency", currency_code },
                { "af_quantity", quantity.ToString(CultureInfo.InvariantCulture) }
            };

            AppsFlyer.trackRichEvent(c_purchaseEventName, eventValues);
        }

        public override void SetUserID(string userId)
        {
            AppsFlyer.setCustomerUserID(userId);
        }

        public override void BeginExperiment(string experimentName)
        {
            // Not tracked by AppsFlyer
        }

        public override void EndExperiment()
        {
            // Not tracked by AppsFlyer
        }

        public override void StartTimer(string timerName)
        {
            // Not tracked by AppsFlyer
        }

        public override void StopAllTimers()
        {
            // Not tracked by AppsFlyer
        }
    }
}
