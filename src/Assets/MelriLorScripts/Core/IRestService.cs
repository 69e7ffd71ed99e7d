namespace MelriLor.Core
{
    /// <summary>
    /// A service reached over REST. RequestErrorType names the ways its requests fail in the terms of
    /// the network state, so that a caller can test NetworkState.CurrentState against one of them.
    /// </summary>
    public interface IRestService
    {
        public static class RequestErrorType
        {
            /// <summary>
            /// The request could not reach the server: the network state is offline.
            /// </summary>
            public const NetworkState.Status NetworkUnavailable = NetworkState.Status.Offline;
        }
    }
}
