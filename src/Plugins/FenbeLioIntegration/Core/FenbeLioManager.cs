using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio.Services;

namespace MelriLor.FenbeLio
{
    /// <summary>
    /// The FenbeLio platform in the scene. Connect opens the connection that a ConnectionConfig describes and
    /// starts the platform's services (users, time, remote config, private user state); other services start
    /// the first time they are asked for. Each frame it completes the requests whose answers are in.
    /// </summary>
    public class FenbeLioManager : MonoBehaviour, IOnlineServiceManager
    {
        #region Inspector fields

        [SerializeField]
        private CF.Online.NetworkLogLevel m_logLevel = CF.Online.NetworkLogLevel.Minimal;

        #endregion

        #region Private fields

        private readonly List<OnlineService> m_services = new List<OnlineService>();
        private RequestManager m_requestManager;
        private bool m_isReady;

        #endregion

        #region Properties

        /// <summary>
        /// Raised when the platform becomes ready (connected, services started) or stops being ready.
        /// </summary>
        public event Action<FenbeLioManager, bool> ReadyStateChanged;

        public bool IsReady
        {
            get { return m_isReady; }
        }

        /// <summary>
        /// Sees every platform request that completes; set before Connect.
        /// </summary>
        public CF.Online.RequestErrorHandler ErrorHandler { get; set; }

        public IRequestManager ServerConnection
        {
            get { return m_requestManager; }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Opens the connection to the server that the config names and starts the platform's services.
        /// </summary>
        public void Connect(ConnectionConfig config)
        {
            if (config == null)
            {
                Log.Error("FENBELIO: cannot connect without a ConnectionConfig");
                return;
            }

            SetReady(false);

            m_requestManager = new RequestManager(config, ErrorHandler, m_logLevel);
            m_services.Clear();

            CoreObjectManager.ServerConnection = m_requestManager;
            CoreObjectManager.ServiceManager = this;

            // The user service first: the others look it up when they start
            AddService(new UserService());
            AddService(new TimeService());
            AddService(new RemoteConfigService());
            AddService(new PrivateUserStateService());

            Log.Info("FENBELIO: connected to {0}", config.ServerAddress);
            SetReady(true);
        }

        /// <summary>
        /// Adds a service (replacing any of the same type) and starts it when connected.
        /// </summary>
        public void AddService(OnlineService service)
        {
            if (service == null)
            {
                return;
            }

            m_services.RemoveAll(s => s.GetType() == service.GetType());
            m_services.Add(service);

            if (m_requestManager != null)
            {
                service.Start(m_requestManager, this);
            }
        }

        /// <summary>
        /// The service of type T (or of a type derived from it). A service not added yet is made and started
        /// now, once connected; null before.
        /// </summary>
        public T GetService<T>() where T : OnlineService
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                T service = m_services[i] as T;
                if (service != null)
                {
                    return service;
                }
            }

            if (m_requestManager == null || typeof(T).IsAbstract || typeof(T).GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }

            T created = Activator.CreateInstance<T>();
            AddService(created);
            return created;
        }

        #endregion

        #region MonoBehaviour

        private void Update()
        {
            if (m_requestManager != null)
            {
                m_requestManager.Update();
            }

            NetworkState.Refresh();
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(CoreObjectManager.ServiceManager, this))
            {
                CoreObjectManager.ServiceManager = null;
                CoreObjectManager.ServerConnection = null;
            }
        }

        #endregion

        #region Private functions

        private void SetReady(bool ready)
        {
            if (m_isReady == ready)
            {
                return;
            }

            m_isReady = ready;
            if (ReadyStateChanged != null)
            {
                ReadyStateChanged(this, ready);
            }
        }

        #endregion
    }
}
