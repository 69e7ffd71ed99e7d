using System;

namespace MelriLor.FenbeLio
{
    /// <summary>
    /// A request to a FenbeLio platform service. It is the game's request (CF.Online.Request, with its
    /// arguments, session, status and timing), sent through the same signed pipeline; this class adds
    /// the callback typed for the platform's services and the platform's view of the status.
    /// </summary>
    public class Request : CF.Online.Request
    {
        public Request(string url)
            : base(url)
        {
        }

        public Request(string url, User user, Type type = Type.POST)
            : base(url, user, type)
        {
        }

        /// <summary>
        /// The status as the platform reports it, with its FenbeLio error; null until the request completes.
        /// </summary>
        public RequestStatus FenbeLioStatus
        {
            get { return IsComplete ? new RequestStatus(Status) : null; }
        }

        public void SetCompleteCallback(Action<Request> onCompleteCallback)
        {
            if (onCompleteCallback == null)
            {
                base.SetCompleteCallback(null);
                return;
            }

            base.SetCompleteCallback(r => onCompleteCallback(this));
        }
    }
}
