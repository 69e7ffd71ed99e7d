using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

namespace CF.Online
{
    /// <summary>
    /// The cloud save of this game: the profile is kept on the server under the device owner's cloud account
    /// (the stand-in for the platform's cloud key-value store, named by the device's unique identifier).
    /// ReadFromCloud brings the cloud profile back; when it belongs to another FenbeLio user than the one
    /// logged in, it is reported as a conflict (ConflictedProfile, OnConflict).
    /// </summary>
    public class CFCloudSaveService : CloudSaveService
    {
        private const string CloudIdKey = "cloud_id";
        private const string KeyKey = "key";
        private const string DataKey = "data";
        private const string ProfileOwnerKey = "fenbelio_id";

        private UserService m_currentUserService;

        protected override string ServiceURLName { get { return "cloud"; } }

        /// <summary>
        /// The profile the cloud held at the last read, as JSON; empty when it held none.
        /// </summary>
        public string CloudData { get; private set; }

        public static string CloudAccountId
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
        {
            base.Start(requestManager, serviceManager);

            m_currentUserService = serviceManager.GetService<UserService>();
        }

        /// <summary>
        /// Brings back the cloud's profile. The operation's data is true when the cloud answered.
        /// </summary>
        public AsyncFenbeLioOperation<bool> ReadFromCloud()
        {
            MelriLor.FenbeLio.Request request = new MelriLor.FenbeLio.Request(GetServiceURL("get"));
            request.RequiresSession = false;
            request.SetArgument(CloudIdKey, CloudAccountId);
            request.SetArgument(KeyKey, ProfileKey);

            AsyncFenbeLioOperation<bool> operation = new AsyncFenbeLioOperation<bool>(request);
            request.SetCompleteCallback((MelriLor.FenbeLio.Request r) =>
            {
                if (r.IsSuccessful)
                {
                    string data;
                    Helpers.TryGetTypedValue(r.ResponseData, DataKey, string.Empty, out data);
                    CloudData = data;

                    if (!string.IsNullOrEmpty(data) && BelongsToAnotherUser(data))
                    {
                        OnCloudDataConflicted(ProfileKey, data);
                    }
                }
                operation.Complete(r.IsSuccessful);
            });
            m_requestManager.SendRequest(request);
            return operation;
        }

        protected override void WriteToCloud(string jsonData)
        {
            MelriLor.FenbeLio.Request request = new MelriLor.FenbeLio.Request(GetServiceURL("set"));
            request.RequiresSession = false;
            request.SetArgument(CloudIdKey, CloudAccountId);
            request.SetArgument(KeyKey, ProfileKey);
            request.SetArgument(DataKey, jsonData ?? string.Empty);
            request.SetCompleteCallback((MelriLor.FenbeLio.Request r) =>
            {
                if (r.IsSuccessful)
                {
                    CloudData = jsonData;
                }
                else
                {
                    CloudSaveManager.Log("Writing the profile to the cloud failed: " + r.Status);
                }
            });
            m_requestManager.SendRequest(request);
        }

        // True when the profile's data names a FenbeLio user other than the one logged in
        private bool BelongsToAnotherUser(string profileJson)
        {
            IDictionary<string, object> profile = Json.Deserialize(profileJson) as IDictionary<string, object>;
            IDictionary<string, object> data;
            long owner;
            if (profile == null || !Helpers.TryGetTypedValue(profile, DataKey, out data)
                || !Helpers.TryGetNumericValue(data, ProfileOwnerKey, 0L, out owner) || owner <= 0L)
            {
                return false;
            }

            User current = m_currentUserService != null ? m_currentUserService.CurrentUser : null;
            return current == null || current.FenbeLioID != owner;
        }
    }
}
