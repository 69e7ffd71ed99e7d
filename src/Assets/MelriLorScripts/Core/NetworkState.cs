using System;
using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Whether the game can reach its servers. The device's reachability says offline when it has no
    /// network at all; each request says online when any answer came back and offline when none did.
    /// NetworkStateChanged is raised on each change.
    /// </summary>
    public static class NetworkState
    {
        public enum Status
        {
            Online,
            Offline
        }

        /// <summary>
        /// The statuses under the name that older callers use.
        /// </summary>
        public static class State
        {
            public const Status Online = Status.Online;
            public const Status Offline = Status.Offline;
        }

        private static Status s_currentState = Status.Online;
        private static bool s_lastRequestReachedServer = true;

        public static event Action<Status> NetworkStateChanged;

        public static Status CurrentState
        {
            get
            {
                Refresh();
                return s_currentState;
            }
        }

        public static bool IsOnline
        {
            get { return CurrentState == Status.Online; }
        }

        /// <summary>
        /// Takes in the result of a request: true when the server answered (even with an error), false
        /// when the request got no answer.
        /// </summary>
        public static void ReportRequestResult(bool reachedServer)
        {
            s_lastRequestReachedServer = reachedServer;
            Refresh();
        }

        /// <summary>
        /// Works the status out again from the device's reachability and the last request.
        /// </summary>
        public static void Refresh()
        {
            bool deviceOnline = Application.internetReachability != NetworkReachability.NotReachable;
            Status state = (deviceOnline && s_lastRequestReachedServer) ? Status.Online : Status.Offline;
            if (state == s_currentState)
            {
                return;
            }

            s_currentState = state;
            Log.Info("[Online] Network state is now {0}", state);
            if (NetworkStateChanged != null)
            {
                NetworkStateChanged(state);
            }
        }
    }
}
