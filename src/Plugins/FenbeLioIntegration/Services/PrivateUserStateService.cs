using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// The user's private state on the platform: a versioned dictionary under a key, that only the user
    /// reads. LocalData is this device's copy; Store sends it, Fetch brings back the platform's copy.
    /// </summary>
    public class PrivateUserStateService : OnlineService
    {
        public const string DefaultDataKey = "user_state";

        private const string KeyKey = "key";
        private const string VersionKey = "version";
        private const string DataKey = "data";

        private UserService m_userService;
        private Dictionary<string, object> m_localData = new Dictionary<string, object>();

        #region Properties

        /// <summary>
        /// The key the state is kept under.
        /// </summary>
        public string LocalDataKey { get; set; }

        /// <summary>
        /// This device's copy of the state.
        /// </summary>
        public Dictionary<string, object> LocalData
        {
            get { return m_localData; }
            set { m_localData = value ?? new Dictionary<string, object>(); }
        }

        /// <summary>
        /// The version of the copy the platform holds, as last stored or fetched.
        /// </summary>
        public int Version { get; private set; }

        /// <summary>
        /// The platform's copy as last fetched; null before.
        /// </summary>
        public Dictionary<string, object> ServerData { get; private set; }

        #endregion

        #region Public functions

        public PrivateUserStateService()
        {
            LocalDataKey = DefaultDataKey;
        }

        public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
        {
            base.Start(requestManager, serviceManager);

            m_userService = serviceManager.GetService<UserService>();
        }

        /// <summary>
        /// Sends LocalData to the platform, which keeps it as the next version.
        /// </summary>
        public AsyncFenbeLioOperation<bool> Store(Action<bool> onCompleted = null)
        {
            Request request = new Request(GetServiceURL("set"), m_userService.CurrentUser);
            request.SetArgument(KeyKey, LocalDataKey);
            request.SetArgument(VersionKey, Version);
            request.SetArgument(DataKey, new Dictionary<string, object>(m_localData));

            AsyncFenbeLioOperation<bool> operation = new AsyncFenbeLioOperation<bool>(request);
            request.SetCompleteCallback((Request r) =>
            {
                if (r.IsSuccessful)
                {
                    ReadVersion(r.ResponseData);
                }
                Complete(operation, r.IsSuccessful, onCompleted);
            });
            m_requestManager.SendRequest(request);
            return operation;
        }

        /// <summary>
        /// Brings back the platform's copy into ServerData (LocalData is left as it is).
        /// </summary>
        public AsyncFenbeLioOperation<bool> Fetch(Action<bool> onCompleted = null)
        {
            Request request = new Request(GetServiceURL("get"), m_userService.CurrentUser);
            request.SetArgument(KeyKey, LocalDataKey);

            AsyncFenbeLioOperation<bool> operation = new AsyncFenbeLioOperation<bool>(request);
            request.SetCompleteCallback((Request r) =>
            {
                if (r.IsSuccessful && r.ResponseData != null)
                {
                    ReadVersion(r.ResponseData);

                    Dictionary<string, object> data;
                    ServerData = Helpers.TryGetTypedValue(r.ResponseData, DataKey, out data) ? data : new Dictionary<string, object>();
                }
                Complete(operation, r.IsSuccessful, onCompleted);
            });
            m_requestManager.SendRequest(request);
            return operation;
        }

        #endregion

        #region Private functions

        private void ReadVersion(IDictionary<string, object> response)
        {
            int version;
            if (response != null && Helpers.TryGetNumericValue(response, VersionKey, 0, out version))
            {
                Version = version;
            }
        }

        private static void Complete(AsyncFenbeLioOperation<bool> operation, bool success, Action<bool> onCompleted)
        {
            operation.Complete(success);
            if (onCompleted != null)
            {
                onCompleted(success);
            }
        }

        #endregion
    }
}
