using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// The server's clock. Synchronise asks the server for its time, and from then on the current server
    /// time is that answer plus the real time gone by since (half the round trip included). Until the first
    /// answer the device's clock stands in.
    /// </summary>
    public class TimeService : OnlineService
    {
        private const string TimeKey = "time";

        private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private double m_serverTimeAtSync;
        private float m_realtimeAtSync;

        #region Properties

        protected override string ServiceURLName { get { return "time"; } }

        /// <summary>
        /// True once the server has answered with its time.
        /// </summary>
        public bool IsSynchronised { get; private set; }

        /// <summary>
        /// The server's current time, in seconds since 1 January 1970 (UTC).
        /// </summary>
        public long ComputedCurrentServerTimeRaw
        {
            get { return (long)Math.Floor(CurrentServerSeconds); }
        }

        /// <summary>
        /// The server's current time (UTC).
        /// </summary>
        public DateTime ComputedCurrentServerTime
        {
            get { return s_epoch.AddSeconds(CurrentServerSeconds); }
        }

        private double CurrentServerSeconds
        {
            get
            {
                if (!IsSynchronised)
                {
                    return (DateTime.UtcNow - s_epoch).TotalSeconds;
                }
                return m_serverTimeAtSync + (Time.realtimeSinceStartup - m_realtimeAtSync);
            }
        }

        #endregion

        #region Public functions

        public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
        {
            base.Start(requestManager, serviceManager);
            Synchronise();
        }

        /// <summary>
        /// Asks the server for its time; the operation's data is true when the clock was set.
        /// </summary>
        public AsyncFenbeLioOperation<bool> Synchronise(Action<bool> onCompleted = null)
        {
            Request request = new Request(GetServiceURL("now"), null, Request.Type.GET);
            request.RequiresSession = false;

            AsyncFenbeLioOperation<bool> operation = new AsyncFenbeLioOperation<bool>(request);
            request.SetCompleteCallback((Request r) => OnTimeReceived(r, operation, onCompleted));
            m_requestManager.SendRequest(request);
            return operation;
        }

        #endregion

        #region Private functions

        private void OnTimeReceived(Request request, AsyncFenbeLioOperation<bool> operation, Action<bool> onCompleted)
        {
            double serverTime = 0.0;
            bool set = request.IsSuccessful && request.ResponseData != null
                && Helpers.TryGetNumericValue(request.ResponseData, TimeKey, 0.0, out serverTime) && serverTime > 0.0;

            if (set)
            {
                // The answer left the server about half the round trip ago
                m_serverTimeAtSync = serverTime + request.RunTime * 0.5;
                m_realtimeAtSync = Time.realtimeSinceStartup;
                IsSynchronised = true;
            }

            operation.Complete(set);
            if (onCompleted != null)
            {
                onCompleted(set);
            }
        }

        #endregion
    }
}
