using System;
using System.Collections.Generic;
using System.Reflection;
using MelriLor.Core;
using MelriLor.FenbeLio;

namespace CF.Online
{
    /// <summary>
    /// The game's own server: its request manager and the CF services that talk to it, one of each type,
    /// made the first time they are asked for. Every CF answer passes through OnResponseReceived, which
    /// gives the answering service its part (the service's public OnResponseReceived(data)), then takes in
    /// the user record and wallet the answer carries, and completes the operation.
    /// </summary>
    public class CFServer
    {
        private const string UserKey = "user";
        private const string WalletKey = "wallet";

        private readonly CFOnlineServiceManager m_serviceManager;
        private readonly List<CFOnlineService> m_services = new List<CFOnlineService>();
        private readonly Dictionary<Type, MethodInfo> m_responseHandlers = new Dictionary<Type, MethodInfo>();
        private CFRequestManager m_requestManager;

        public CFServer(CFOnlineServiceManager serviceManager)
        {
            m_serviceManager = serviceManager;
        }

        #region Properties

        public CFRequestManager RequestManager
        {
            get { return m_requestManager; }
        }

        public bool IsConnected
        {
            get { return m_requestManager != null; }
        }

        /// <summary>
        /// Raised for every successful answer, after the services have taken their parts, for the managers
        /// that keep other parts of the user's state.
        /// </summary>
        public event Action<Request, IDictionary<string, object>> ResponseReceived;

        #endregion

        #region Public functions

        /// <summary>
        /// Starts using the request manager, and starts the services made so far.
        /// </summary>
        public void Connect(CFRequestManager requestManager)
        {
            m_requestManager = requestManager;
            for (int i = 0; i < m_services.Count; ++i)
            {
                m_services[i].Start(m_requestManager, m_serviceManager);
            }
        }

        /// <summary>
        /// Completes the requests whose answers are in; called once a frame.
        /// </summary>
        public void Update()
        {
            if (m_requestManager != null)
            {
                m_requestManager.UpdateRequests();
            }
        }

        /// <summary>
        /// The service of type T (or of a type derived from it), made now if there is none yet; it is started
        /// once the server is connected.
        /// </summary>
        public T GetService<T>() where T : CFOnlineService
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                T found = m_services[i] as T;
                if (found != null)
                {
                    return found;
                }
            }

            if (typeof(T).IsAbstract || typeof(T).GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }

            T service = Activator.CreateInstance<T>();
            m_services.Add(service);
            if (m_requestManager != null)
            {
                service.Start(m_requestManager, m_serviceManager);
            }
            return service;
        }

        /// <summary>
        /// Takes in a CF answer: the service's own part first (so that it can compare with the state before),
        /// then the user record and the wallet; then completes the operation with the user and frees the service
        /// for its next call. A failed request completes the operation without taking anything in.
        /// </summary>
        public void OnResponseReceived(Request request, AsyncOperation<CFUser> operation, CFOnlineService service)
        {
            CFUserService userService = GetService<CFUserService>();

            if (request != null && request.IsSuccessful && request.ResponseData != null)
            {
                IDictionary<string, object> data = request.ResponseData;

                if (service != null)
                {
                    InvokeServiceHandler(service, data);
                }

                IDictionary<string, object> userData;
                if (Helpers.TryGetTypedValue(data, UserKey, out userData))
                {
                    userService.LoadUser(userData, request);
                }

                IDictionary<string, object> walletData;
                if (userService.User != null && Helpers.TryGetTypedValue(data, WalletKey, out walletData))
                {
                    userService.User.Wallet.LoadFromData(walletData, true);
                }

                if (ResponseReceived != null)
                {
                    ResponseReceived(request, data);
                }
            }

            if (operation != null)
            {
                operation.Complete(userService.User);
            }

            if (service != null)
            {
                service.OnComplete(operation);
            }
        }

        #endregion

        #region Private functions

        // Calls the service's "public void OnResponseReceived(IDictionary<string, object> data)", if it has one
        private void InvokeServiceHandler(CFOnlineService service, IDictionary<string, object> data)
        {
            Type type = service.GetType();
            MethodInfo handler;
            if (!m_responseHandlers.TryGetValue(type, out handler))
            {
                handler = type.GetMethod("OnResponseReceived", BindingFlags.Instance | BindingFlags.Public, null,
                    new Type[] { typeof(IDictionary<string, object>) }, null);
                m_responseHandlers[type] = handler;
            }

            if (handler == null)
            {
                return;
            }

            try
            {
                handler.Invoke(service, new object[] { data });
            }
            catch (TargetInvocationException e)
            {
                Log.Error("[CFServer] {0} failed to take in its answer: {1}", type.Name, e.InnerException);
            }
        }

        #endregion
    }
}
