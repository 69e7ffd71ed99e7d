using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.Analytics
{
    /// <summary>
    /// The analytics hub: one object kept across scenes that holds the registered providers and
    /// hands each event, purchase, user id and session pause/resume to all of them. Providers use
    /// it to run their retry coroutines.
    /// </summary>
    public class Analytics : MonoBehaviour
    {
        private static Analytics s_instance;

        private readonly List<AnalyticsProvider> m_providers = new List<AnalyticsProvider>();
        private string m_userId;

        public static Analytics Instance
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject analyticsObject = new GameObject("Analytics");
                    DontDestroyOnLoad(analyticsObject);
                    s_instance = analyticsObject.AddComponent<Analytics>();
                }

                return s_instance;
            }
        }

        public string UserID { get { return m_userId; } }

        public int ProviderCount { get { return m_providers.Count; } }

        private void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        private void OnApplicationPause(bool paused)
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                if (paused)
                {
                    m_providers[i].PauseSession();
                }
                else
                {
                    m_providers[i].ResumeSession();
                }
            }
        }

        public void AddProvider(AnalyticsProvider provider)
        {
            if (provider == null || m_providers.Contains(provider))
            {
                return;
            }

            m_providers.Add(provider);
            if (!string.IsNullOrEmpty(m_userId))
            {
                provider.SetUserID(m_userId);
            }
        }

        public T GetProvider<T>() where T : AnalyticsProvider
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                T provider = m_providers[i] as T;
                if (provider != null)
                {
                    return provider;
                }
            }

            return null;
        }

        public void SetUserID(string userId)
        {
            m_userId = userId;
            for (int i = 0; i < m_providers.Count; i++)
            {
                m_providers[i].SetUserID(userId);
            }
        }

        public void Send(AnalyticEvent analyticEvent)
        {
            if (analyticEvent == null)
            {
                return;
            }

            Log.Debug("[Analytics] {0}", analyticEvent);
            for (int i = 0; i < m_providers.Count; i++)
            {
                try
                {
                    m_providers[i].Send(analyticEvent);
                }
                catch (Exception e)
                {
                    Log.Error("[Analytics] {0} failed to send {1}: {2}", m_providers[i].GetType().Name, analyticEvent.Name, e.Message);
                }
            }
        }

        public void MonetisationEvent(string type, float price, string currencyCode, string formattedPrice, int quantity, Dictionary<string, object> transactionData)
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                m_providers[i].MonetisationEvent(type, price, currencyCode, formattedPrice, quantity, transactionData);
            }
        }

        public void StartTimer(string timerName)
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                m_providers[i].StartTimer(timerName);
            }
        }

        public void StopAllTimers()
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                m_providers[i].StopAllTimers();
            }
        }
    }
}
