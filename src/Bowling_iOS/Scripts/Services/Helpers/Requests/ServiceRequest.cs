using System.Collections;
using MelriLor.FenbeLio;

namespace CF.Online
{
    /// <summary>
    /// One thing the game asks of its servers, as a coroutine: Run(parameters) runs ProcessRequest, which
    /// calls the services (keeping the last CF operation in m_request) and sets IsSuccessful.
    /// </summary>
    public abstract class ServiceRequest
    {
        protected AsyncOperation<CFUser> m_request;

        protected ServiceRequest()
        {
        }

        public bool IsSuccessful { get; protected set; }

        /// <summary>
        /// The error the server answered the last CF operation with (Error.None when there was none).
        /// </summary>
        public Error ServerError
        {
            get
            {
                Request request = m_request != null ? m_request.Request : null;
                return (request != null && request.Status != null) ? request.Status.CFServerError : Error.None;
            }
        }

        /// <summary>
        /// True when the request failed because no server answered.
        /// </summary>
        public bool FailedForNetwork
        {
            get
            {
                if (IsSuccessful)
                {
                    return false;
                }

                Request request = m_request != null ? m_request.Request : null;
                if (request != null && request.IsComplete)
                {
                    return RequestErrorHandler.IsNetworkFailure(request);
                }

                return MelriLor.Core.NetworkState.CurrentState == MelriLor.Core.NetworkState.Status.Offline;
            }
        }

        /// <summary>
        /// Runs the request once; yield on it (or start it as a coroutine) and read IsSuccessful after.
        /// </summary>
        public IEnumerator Run(params object[] parameters)
        {
            IsSuccessful = false;
            m_request = null;

            yield return ProcessRequest(parameters ?? new object[0]);
        }

        protected abstract IEnumerator ProcessRequest(params object[] parameters);
    }
}
