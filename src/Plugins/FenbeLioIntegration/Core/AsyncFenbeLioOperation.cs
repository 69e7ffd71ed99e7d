namespace MelriLor.FenbeLio
{
    /// <summary>
    /// A platform service's operation: the game's AsyncOperation (a coroutine yields on it until it
    /// completes) over a platform request.
    /// </summary>
    public class AsyncFenbeLioOperation<T> : CF.Online.AsyncOperation<T>
    {
        public AsyncFenbeLioOperation(Request request)
            : base(request)
        {
        }

        /// <summary>
        /// The platform request that this operation waits on.
        /// </summary>
        public Request FenbeLioRequest
        {
            get { return Request as Request; }
        }
    }
}
