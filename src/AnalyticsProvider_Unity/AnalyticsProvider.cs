using System;
using System.Collections.Generic;

namespace MelriLor.Analytics
{
    /// <summary>
    /// A back end that analytics events go to (Unity Analytics, AppsFlyer...). <see cref="Analytics"/>
    /// forwards every event, purchase and session change to each provider registered with it.
    /// </summary>
    public abstract class AnalyticsProvider
    {
        public abstract void ResumeSession();

        public abstract void PauseSession();

        public abstract void Send(AnalyticEvent analyticEvent);

        public abstract void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<String, object> transactionData);

        public abstract void SetUserID(string userId);

        public abstract void BeginExperiment(string experimentName);

        public abstract void EndExperiment();

        public abstract void StartTimer(string timerName);

        public abstract void StopAllTimers();
    }
}
