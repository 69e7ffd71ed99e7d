using System.Collections;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;

namespace CF.Online
{
    /// <summary>
    /// Runs a ServiceRequest until it succeeds or the player gives up. When it fails, the failure is sorted
    /// into no network (no answer), a client error (the server refused the request) or a server error (the
    /// server failed), and the error popup (GenericErrorPopup, with an ErrorContext) offers Retry, and Cancel
    /// where allowed. With popups off, a retriable failure is retried after a short wait, a few times.
    /// Configure sets what is retried and shown; Run takes the request's parameters.
    /// </summary>
    public class AutoRetryRequestHandler
    {
        private enum FailureKind
        {
            Network,
            ClientError,
            ServerError,
            UpgradeRequired
        }

        private const string ErrorPopupName = "GenericErrorPopup";
        private const string ServerErrorKey = "ErrorPopup_ServerError";
        private const string ServerErrorEnglish = "Something went wrong talking to the server.";
        private const float AutoRetryDelay = 2.0f;
        private const int MaxAutoRetries = 3;

        #region Configuration

        private bool m_retryOnNetworkError = true;
        private bool m_retryOnClientError = false;
        private bool m_retryOnServerError = true;
        private bool m_cancelOnClientError = true;
        private bool m_cancelOnServerError = true;
        private bool m_retryOnNoNetworkOnly = false;
        private bool m_isRetriable = true;
        private bool m_showPopups = true;
        private bool m_showRetryMessage = true;
        private bool m_darkenBackground = false;
        private bool m_preventUserInput = false;
        private ErrorContext m_errorContext;

        #endregion

        public AutoRetryRequestHandler(ServiceRequest request)
        {
            Request = request;
        }

        #region Properties

        public ServiceRequest Request { get; private set; }

        public bool IsSuccessful
        {
            get { return Request != null && Request.IsSuccessful; }
        }

        /// <summary>
        /// True when the player gave up on the request.
        /// </summary>
        public bool WasCancelled { get; private set; }

        /// <summary>
        /// How many times the request has been run.
        /// </summary>
        public int Attempts { get; private set; }

        #endregion

        #region Configure

        /// <summary>
        /// Retry only when no server answered; show the popups; ask before each retry.
        /// </summary>
        public void Configure(bool shouldRetryOnNoNetworkOnly = false, bool shouldShowPopups = true, bool shouldShowRetryMessage = true)
        {
            m_retryOnNoNetworkOnly = shouldRetryOnNoNetworkOnly;
            m_showPopups = shouldShowPopups;
            m_showRetryMessage = shouldShowRetryMessage;
        }

        /// <summary>
        /// Darken the screen and block input while the request runs; show the error popups; retry at all.
        /// </summary>
        public void Configure(bool darkenBackground = false, bool preventUserInput = false, bool showErrorMessage = true, bool isRetriable = true)
        {
            m_darkenBackground = darkenBackground;
            m_preventUserInput = preventUserInput;
            m_showPopups = showErrorMessage;
            m_isRetriable = isRetriable;
        }

        /// <summary>
        /// Which errors may be retried and which may be given up on, and the popup to show for them.
        /// </summary>
        public void Configure(bool retryOnClientError = false, bool retryOnServerError = true, bool cancelOnClientError = true, bool cancelOnServerError = true, ErrorContext errorContext = null)
        {
            m_retryOnClientError = retryOnClientError;
            m_retryOnServerError = retryOnServerError;
            m_cancelOnClientError = cancelOnClientError;
            m_cancelOnServerError = cancelOnServerError;
            m_errorContext = errorContext;
        }

        #endregion

        #region Run

        public IEnumerator Run(params object[] parameters)
        {
            WasCancelled = false;
            Attempts = 0;
            int autoRetries = 0;

            while (true)
            {
                Attempts++;

                UiServerRequestDarkenator darkenator = ShowBusy();
                yield return Request.Run(parameters);
                HideBusy(darkenator);

                if (Request.IsSuccessful)
                {
                    yield break;
                }

                FailureKind failure = Classify();
                Log.Warning("[Online] {0} failed ({1}, attempt {2})", Request.GetType().Name, failure, Attempts);

                if (failure == FailureKind.UpgradeRequired)
                {
                    // The forced upgrade popup has been shown; nothing can be retried
                    yield break;
                }

                bool retriable = IsRetriable(failure);
                bool canShowPopups = m_showPopups && AppManager.Exists && AppManager.TransitionManager != null;

                if (retriable && (!canShowPopups || !m_showRetryMessage))
                {
                    if (autoRetries < MaxAutoRetries)
                    {
                        autoRetries++;
                        yield return new WaitForSecondsRealtime(AutoRetryDelay);
                        continue;
                    }

                    if (!canShowPopups)
                    {
                        yield break;
                    }
                }

                if (!canShowPopups)
                {
                    yield break;
                }

                bool? retry = null;
                ErrorContext context = CreateErrorContext(failure, retriable, () => retry = true, () => retry = false);
                AppManager.AppState.CurrentErrorContext = context;

                // A popup asked for while another closes would not show: wait for the close
                while (AppManager.TransitionManager.LoadInProgress)
                {
                    yield return null;
                }
                AppManager.TransitionManager.ShowPopup(ErrorPopupName);

                while (retry == null)
                {
                    yield return null;
                }

                // The caller may show its own popup next: the error popup closes first
                while (AppManager.TransitionManager.PopupStackContains(ErrorPopupName) || AppManager.TransitionManager.LoadInProgress)
                {
                    yield return null;
                }

                if (retry == true && retriable)
                {
                    autoRetries = 0;
                    continue;
                }

                WasCancelled = retriable;
                yield break;
            }
        }

        #endregion

        #region Private functions

        private FailureKind Classify()
        {
            if (Request.ServerError == Error.ForceUpgrade
                || (AppManager.Exists && AppManager.OnlineServiceManager != null && AppManager.OnlineServiceManager.ForceUpgradeHandler.IsUpgradeRequired))
            {
                return FailureKind.UpgradeRequired;
            }

            if (Request.FailedForNetwork)
            {
                return FailureKind.Network;
            }

            Error error = Request.ServerError;
            if (error == Error.None || error == Error.UnknownError || error == Error.ServerMaintenance)
            {
                return FailureKind.ServerError;
            }

            return FailureKind.ClientError;
        }

        private bool IsRetriable(FailureKind failure)
        {
            if (!m_isRetriable)
            {
                return false;
            }

            switch (failure)
            {
                case FailureKind.Network:
                    return m_retryOnNetworkError;
                case FailureKind.ClientError:
                    return !m_retryOnNoNetworkOnly && m_retryOnClientError;
                case FailureKind.ServerError:
                    return !m_retryOnNoNetworkOnly && m_retryOnServerError;
                default:
                    return false;
            }
        }

        private bool IsCancellable(FailureKind failure)
        {
            switch (failure)
            {
                case FailureKind.ClientError:
                    return m_cancelOnClientError;
                case FailureKind.ServerError:
                    return m_cancelOnServerError;
                default:
                    return true;
            }
        }

        // The popup for this failure: Retry (and Cancel when allowed) for a retriable one, else OK
        private ErrorContext CreateErrorContext(FailureKind failure, bool retriable, ErrorContext.ButtonAction retry, ErrorContext.ButtonAction cancel)
        {
            ErrorContext context;
            if (!retriable)
            {
                context = ErrorContext.CreateMessageError(ServerErrorKey, cancel, ServerErrorEnglish, true, failure == FailureKind.Network);
            }
            else if (failure == FailureKind.Network)
            {
                context = ErrorContext.CreateOfflineContext(retry, IsCancellable(failure));
                context.SetButtonActions(retry, cancel);
            }
            else if (m_errorContext != null)
            {
                context = m_errorContext;
                context.SetButtonActions(retry, cancel);
            }
            else if (IsCancellable(failure))
            {
                context = ErrorContext.CreateRetryError(ServerErrorKey, cancel, retry, ServerErrorEnglish);
            }
            else
            {
                context = ErrorContext.CreateRetryNoCancelError(ServerErrorKey, retry, ServerErrorEnglish);
            }

            Error error = Request.ServerError;
            if (failure != FailureKind.Network && error != Error.None)
            {
                context.SetErrorCode((int)error);
            }

            return context;
        }

        private UiServerRequestDarkenator ShowBusy()
        {
            if (!m_darkenBackground && !m_preventUserInput)
            {
                return null;
            }

            UiServerRequestDarkenator darkenator = CFUtilities.GetServerRequestDarkenator();
            if (darkenator != null)
            {
                darkenator.Initialise(m_darkenBackground, true, m_preventUserInput);
                darkenator.Show();
            }
            return darkenator;
        }

        private static void HideBusy(UiServerRequestDarkenator darkenator)
        {
            if (darkenator != null)
            {
                darkenator.Hide();
            }
        }

        #endregion
    }
}
