using System;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.AppIntegration;

namespace CF.Online
{
    /// <summary>
    /// Sees every request that the request managers complete. It keeps the network state (a request that
    /// reached no server means offline, any answer means online), drops a session that the server no
    /// longer knows, and opens the forced upgrade when the server refuses this version of the game.
    /// </summary>
    public class RequestErrorHandler
    {
        /// <summary>
        /// Raised for each request that failed, after the handler has dealt with it.
        /// </summary>
        public event Action<Request> RequestFailed;

        /// <summary>
        /// What to show when the server asks for a newer version of the game.
        /// </summary>
        public ForceUpgradeHandler ForceUpgradeHandler { get; set; }

        public void HandleErrors(Request request)
        {
            if (request == null || !request.IsComplete)
            {
                return;
            }

            if (IsNetworkFailure(request))
            {
                NetworkState.ReportRequestResult(false);
            }
            else
            {
                NetworkState.ReportRequestResult(true);
            }

            if (request.IsSuccessful)
            {
                return;
            }

            Error error = request.Status != null ? request.Status.CFServerError : Error.UnknownError;
            switch (error)
            {
                case Error.ForceUpgrade:
                    if (ForceUpgradeHandler != null)
                    {
                        ForceUpgradeHandler.OnUpgradeRequired();
                    }
                    break;

                case Error.InvalidSession:
                    if (request.User != null)
                    {
                        request.User.SessionID = string.Empty;
                    }
                    break;
            }

            Log.Warning("[Online] Request {0} failed: {1}", request.URL, request.Status);

            if (RequestFailed != null)
            {
                RequestFailed(request);
            }
        }

        /// <summary>
        /// True when the request failed without an answer from the server: no connection, or no answer
        /// before the time-out. An HTTP error, or an error that the server sent, is an answer.
        /// </summary>
        public static bool IsNetworkFailure(Request request)
        {
            if (request == null || !request.IsComplete || request.Status == null || request.IsSuccessful)
            {
                return false;
            }

            RequestStatus status = request.Status;
            if (status.CFServerError == Error.TimeOut)
            {
                return true;
            }

            if (status.CFServerError != Error.UnknownError || status.HttpStatusCode != 0 || request.ResponseData != null)
            {
                return false;
            }

            // The description of an HTTP error starts with its code ("404 Not Found") or with "HTTP"
            string description = status.Description ?? string.Empty;
            bool httpAnswer = description.StartsWith("HTTP", StringComparison.Ordinal)
                || (description.Length >= 3 && char.IsDigit(description[0]) && char.IsDigit(description[1]) && char.IsDigit(description[2]));
            return !httpAnswer;
        }
    }
}
