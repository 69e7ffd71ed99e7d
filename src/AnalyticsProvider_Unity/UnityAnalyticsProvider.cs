/*
 * Forwards the game's analytics events and purchase transactions to Unity Analytics. Send drops
 * skipped attributes, applies key renames and passes the result to SendEventInternal, while
 * MonetisationEvent takes the receipt and signature strings from the transaction data and calls
 * Unity's Transaction. When Unity answers TooManyRequests, each path starts a coroutine on
 * Analytics.Instance that waits one second and tries again, carrying the retry count forward.
 * ProcessResult logs every attempt's outcome, and the session, experiment and timer calls do
 * nothing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using MelriLor.Core;

namespace MelriLor.Analytics
{
    public class UnityAnalyticsProvider : AnalyticsProvider
    {
        /// <summary>
        /// Counts retries after the first call, so one event or transaction gets at most six
        /// attempts: the call at retries 5 no longer schedules another.
        /// </summary>
        const int NUM_RETRIES_ON_FAILURE = 5;
        // We replace this set of keys with the mapped value
        private readonly Dictionary<String,String> s_keyReplacements = new Dictionary<string, string>();
        // Keys in this set are not sent to Unity
        private readonly HashSet<String> s_keysToSkip = new HashSet<string>() { "Receipt" };

        public UnityAnalyticsProvider()
        {
        }

        public override void ResumeSession()
        {
            // Do nothing
        }

        public override void PauseSession()
        {
            // Do nothing
        }

        public override void Send(AnalyticEvent analyticEvent)
        {
            Dictionary<String, object> unityEvent = new Dictionary<string, object>();

            foreach (var item in analyticEvent.Attributes)
            {
                string key = item.Key;

                if (s_keysToSkip.Contains(key))
                {
                    continue;
                }

                // On a miss TryGetValue sets key to null, so it is reset to the original name; the
                // replacement map starts empty, so keys pass unchanged unless entries are added.
                if (!s_keyReplacements.TryGetValue(item.Key, out key))
                {
                    key = item.Key;
                }

                // The indexer overwrites instead of throwing, so when two attributes end up with
                // the same key the later one wins.
                unityEvent[key] = item.Value;
            }

            SendEventInternal(analyticEvent.Name, unityEvent, 0);
        }

        public override void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<String, object> transactionData)
        {
            SendMonetisationEventInternal(type, price, currency_code, formatted_price, quantity, transactionData, 0);
        }

        public override void SetUserID(string userId)
        {
            UnityEngine.Analytics.Analytics.SetUserId(userId);
        }

        public override void BeginExperiment(string experimentName)
        {
            // Do nothing
        }

        public override void EndExperiment()
        {
            // Do nothing
        }

        public override void StartTimer(string timerName)
        {
            // Do nothing
        }

        public override void StopAllTimers()
        {
            // Do nothing
        }

        void SendMonetisationEventInternal(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<String, object> transactionData, int retries)
        {
            string receipt = null;
            string signature = null;

            object val;
            // Only string values are taken; a missing or non-string Signature or Receipt leaves
            // null for Unity.
            if (transactionData != null && transactionData.TryGetValue("Signature", out val) && val is string)
            {
                signature = val.ToString();
            }
            if (transactionData != null && transactionData.TryGetValue("Receipt", out val) && val is string)
            {
                receipt = val.ToString();
            }

            AnalyticsResult result = UnityEngine.Analytics.Analytics.Transaction(type, Convert.ToDecimal(price), currency_code, receipt, signature);
            // The retry is scheduled in addition to the log below, so a throttled attempt still
            // logs a warning before the next try.
            if (result == AnalyticsResult.TooManyRequests && retries < UnityAnalyticsProvider.NUM_RETRIES_ON_FAILURE)
            {
                // Try again in a moment
                Analytics.Instance.StartCoroutine(ResendTransaction(type, price, currency_code, formatted_price, quantity, transactionData, retries + 1));
            }
            ProcessResult("Unity.Transaction", result);
        }

        /// <summary>
        /// Runs as a coroutine on Analytics.Instance, so the one-second wait depends on that object
        /// staying active.
        /// </summary>
        public IEnumerator ResendTransaction(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<String, object> transactionData, int retries)
        {
            yield return new WaitForSeconds(1f);
            SendMonetisationEventInternal(type, price, currency_code, formatted_price, quantity, transactionData, retries);
        }
    
        public IEnumerator ResendEvent(string name, Dictionary<String, object> parameters, int retries)
        {
            yield return new WaitForSeconds(1f);
            // Reuses the already mapped dictionary, so retries send exactly what the first attempt
            // sent.
            SendEventInternal(name, parameters, retries);
        }

        void SendEventInternal(string name, Dictionary<String, object> parameters, int retries)
        {
            AnalyticsResult result = UnityEngine.Analytics.Analytics.CustomEvent(name, parameters);
            if (result == AnalyticsResult.TooManyRequests && retries < UnityAnalyticsProvider.NUM_RETRIES_ON_FAILURE)
            {
                // Try again in a moment
                Analytics.Instance.StartCoroutine(ResendEvent(name, parameters, retries + 1));
            }
            ProcessResult(name, result, parameters.Count);
        }

        /// <summary>
        /// numParameters keeps its default of -1 for transactions, which shows as "-1 parameters"
        /// in the warning.
        /// </summary>
        void ProcessResult(string name, AnalyticsResult result, int numParameters = -1)
        {
            if (result != AnalyticsResult.Ok)
            {
                Log.Warning(String.Format("[Unity Analytics] Failed to send event {0}, Error {1} (Had {2} parameters)", name, result, numParameters));
            }
            else
            {
                Log.Debug(String.Format("[Unity Analytics] Sent Event {0}", name));
            }
        }
    }
}
