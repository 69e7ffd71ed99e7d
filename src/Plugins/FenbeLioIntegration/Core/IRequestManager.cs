namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Sends the platform's requests to the server and completes them when the answer is in.
    /// </summary>
    public interface IRequestManager
    {
        bool IsReady { get; }

        void SendRequest(Request request);

        /// <summary>
        /// Sets the Accept-Language header that every request carries; empty removes it.
        /// </summary>
        void SetLanguageAcceptHeader(string content);
    }
}
