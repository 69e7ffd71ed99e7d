using System;
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// The remote config: resources (named sets of values, maybe with a payload file) that the server can
    /// change without a new build. RequestLatestConfig sends the versions held and takes in every resource
    /// the server has newer.
    /// </summary>
    public class RemoteConfigService : OnlineService
    {
        private const string VersionsKey = "versions";
        private const string ForceKey = "force";
        private const string ResourcesKey = "resources";

        private readonly Dictionary<string, RemoteConfigResource> m_resources = new Dictionary<string, RemoteConfigResource>();
        private UserService m_userService;

        #region Properties

        /// <summary>
        /// True once an answer from the server has been taken in.
        /// </summary>
        public bool ConfigLoadedFromServer { get; private set; }

        public IDictionary<string, RemoteConfigResource> Resources
        {
            get { return m_resources; }
        }

        #endregion

        #region Public functions

        public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
        {
            base.Start(requestManager, serviceManager);

            m_userService = serviceManager.GetService<UserService>();
        }

        public RemoteConfigResource GetResource(string name)
        {
            RemoteConfigResource resource;
            return (name != null && m_resources.TryGetValue(name, out resource)) ? resource : null;
        }

        /// <summary>
        /// Asks for the resources newer than the ones held (all of them when forced). The operation's data
        /// is true when the server answered.
        /// </summary>
        public AsyncFenbeLioOperation<bool> RequestLatestConfig(bool forceUpdate, Action<bool> onCompleted = null)
        {
            Dictionary<string, object> versions = new Dictionary<string, object>();
            if (!forceUpdate)
            {
                foreach (KeyValuePair<string, RemoteConfigResource> r in m_resources)
                {
                    versions[r.Key] = r.Value.Version;
                }
            }

            Request request = new Request(GetServiceURL("get"), m_userService != null ? m_userService.CurrentUser : null);
            request.RequiresSession = false;
            request.SetArgument(VersionsKey, versions);
            request.SetArgument(ForceKey, forceUpdate);

            AsyncFenbeLioOperation<bool> operation = new AsyncFenbeLioOperation<bool>(request);
            request.SetCompleteCallback((Request r) => OnConfigReceived(r, operation, onCompleted));
            m_requestManager.SendRequest(request);
            return operation;
        }

        #endregion

        #region Private functions

        private void OnConfigReceived(Request request, AsyncFenbeLioOperation<bool> operation, Action<bool> onCompleted)
        {
            List<string> updated = new List<string>();
            if (request.IsSuccessful && request.ResponseData != null)
            {
                ConfigLoadedFromServer = true;

                IDictionary<string, object> resources;
                if (Helpers.TryGetTypedValue(request.ResponseData, ResourcesKey, out resources))
                {
                    foreach (KeyValuePair<string, object> entry in resources)
                    {
                        RemoteConfigResource resource = RemoteConfigResource.CreateFromDataTree(entry.Key, entry.Value as IDictionary<string, object>);
                        if (resource == null)
                        {
                            continue;
                        }

                        RemoteConfigResource held = GetResource(entry.Key);
                        if (held == null || held.Version <= resource.Version)
                        {
                            m_resources[entry.Key] = resource;
                            updated.Add(entry.Key);
                        }
                    }
                }

                Log.Debug("FENBELIO: remote config loaded, {0} resource(s) updated", updated.Count);
            }

            operation.Complete(request.IsSuccessful);
            if (onCompleted != null)
            {
                onCompleted(request.IsSuccessful);
            }
        }

        #endregion
    }
}
