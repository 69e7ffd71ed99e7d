using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// The platform's users: makes an anonymous user for this device, logs a user in with one of its auth
    /// services (which opens the session that every later request carries), links another auth service to
    /// the current user, and changes the user's alias. CurrentUser is the user logged in last.
    /// </summary>
    public class UserService : OnlineService
    {
        public const string GuidAuthType = "guid";

        // QA's customer support login: its token is the ID of the user to log in as
        public const string CustomerSupportAuthType = "customer_support";

        private const string UserKey = "user";
        private const string AuthKey = "auth";
        private const string AuthTypeKey = "auth_type";
        private const string TokenKey = "token";
        private const string AliasKey = "alias";
        private const string ClientVersionKey = "client_version";

        /// <summary>
        /// What a user call ends with: the user it gave (may be null) and the request's status.
        /// </summary>
        public class UserOpCompleted
        {
            public User User { get; private set; }
            public RequestStatus RequestStatus { get; private set; }

            public bool Successful
            {
                get { return RequestStatus != null && RequestStatus.FenbeLioError == Error.None; }
            }

            public UserOpCompleted(User user, RequestStatus requestStatus)
            {
                User = user;
                RequestStatus = requestStatus ?? new RequestStatus(Error.UnknownError, "No status");
            }
        }

        #region Properties

        protected override string ServiceURLName { get { return "user"; } }

        public User CurrentUser { get; private set; }

        /// <summary>
        /// True when CurrentUser has logged in and holds a session.
        /// </summary>
        public bool IsCurrentUserAuthenticated
        {
            get { return CurrentUser != null && !string.IsNullOrEmpty(CurrentUser.SessionID); }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Makes a new anonymous user: this device's GUID credentials, registered with the platform.
        /// The operation's User carries the credentials even when the platform could not be reached, so that
        /// logging in with them can be tried; its FenbeLioID is 0 until the platform has registered it.
        /// </summary>
        public AsyncFenbeLioOperation<UserOpCompleted> CreateAnonymousUser(Action<UserOpCompleted> onCompleted = null)
        {
            UserAuthService guidAuth = new UserAuthService(GuidAuthType, SystemInfo.deviceUniqueIdentifier, Guid.NewGuid().ToString("N"));

            Request request = new Request(GetServiceURL("create_anonymous"));
            request.RequiresSession = false;
            request.SetArgument(AuthKey, guidAuth.ToDataTree());
            request.SetArgument(ClientVersionKey, Application.version);

            AsyncFenbeLioOperation<UserOpCompleted> operation = new AsyncFenbeLioOperation<UserOpCompleted>(request);
            request.SetCompleteCallback((Request r) =>
            {
                User user = null;
                if (r.IsSuccessful)
                {
                    user = ReadUser(r, null);
                }
                if (user == null)
                {
                    user = new User();
                }
                if (user.GetAuthService(GuidAuthType) == null || string.IsNullOrEmpty(user.GetAuthService(GuidAuthType).Token))
                {
                    user.SetAuthService(guidAuth);
                }
                Complete(operation, new UserOpCompleted(user, r.FenbeLioStatus), onCompleted);
            });
            m_requestManager.SendRequest(request);
            return operation;
        }

        /// <summary>
        /// Logs in with an auth service and its token. On success the user becomes CurrentUser with a new session.
        /// </summary>
        public AsyncFenbeLioOperation<UserOpCompleted> Login(Action<UserOpCompleted> onCompleted, string authService, string token)
        {
            Request request = new Request(GetServiceURL("login"));
            request.RequiresSession = false;
            request.SetArgument(AuthTypeKey, authService ?? string.Empty);
            request.SetArgument(TokenKey, token ?? string.Empty);
            request.SetArgument(ClientVersionKey, Application.version);

            AsyncFenbeLioOperation<UserOpCompleted> operation = new AsyncFenbeLioOperation<UserOpCompleted>(request);
            request.SetCompleteCallback((Request r) =>
            {
                User user = null;
                if (r.IsSuccessful)
                {
                    // Logging in again as the current user keeps the same object; another user is read anew
                    UserAuthService currentAuth = (CurrentUser != null) ? CurrentUser.GetAuthService(authService) : null;
                    User known = (currentAuth != null && currentAuth.Token == token) ? CurrentUser : null;
                    user = ReadUser(r, known);
                    if (user != null)
                    {
                        UserAuthService used = user.GetAuthService(authService);
                        if (used != null && string.IsNullOrEmpty(used.Token))
                        {
                            used.Token = token;
                        }
                        SetCurrentUser(user);
                    }
                }
                Complete(operation, new UserOpCompleted(user, r.FenbeLioStatus), onCompleted);
            });
            m_requestManager.SendRequest(request);
            return operation;
        }

        /// <summary>
        /// Links another auth service (e.g. facebook) to the current user, who then is no longer anonymous.
        /// </summary>
        public AsyncFenbeLioOperation<UserOpCompleted> UpgradeUser(Action<UserOpCompleted> onCompleted, string authService, string token)
        {
            Request request = new Request(GetServiceURL("upgrade"), CurrentUser);
            request.SetArgument(AuthTypeKey, authService ?? string.Empty);
            request.SetArgument(TokenKey, token ?? string.Empty);

            AsyncFenbeLioOperation<UserOpCompleted> operation = new AsyncFenbeLioOperation<UserOpCompleted>(request);
            request.SetCompleteCallback((Request r) =>
            {
                User user = null;
                if (r.IsSuccessful && CurrentUser != null)
                {
                    user = ReadUser(r, CurrentUser);
                    if (user != null)
                    {
                        UserAuthService linked = user.GetAuthService(authService);
                        if (linked == null)
                        {
                            user.SetAuthService(new UserAuthService(authService, string.Empty, token));
                        }
                        else if (string.IsNullOrEmpty(linked.Token))
                        {
                            linked.Token = token;
                        }
                    }
                }
                Complete(operation, new UserOpCompleted(user, r.FenbeLioStatus), onCompleted);
            });
            m_requestManager.SendRequest(request);
            return operation;
        }

        /// <summary>
        /// Sets the current user's alias, the name others see.
        /// </summary>
        public AsyncFenbeLioOperation<UserOpCompleted> ChangeCurrentUserAlias(string alias, Action<UserOpCompleted> onCompleted = null)
        {
            Request request = new Request(GetServiceURL("set_alias"), CurrentUser);
            request.SetArgument(AliasKey, alias ?? string.Empty);

            AsyncFenbeLioOperation<UserOpCompleted> operation = new AsyncFenbeLioOperation<UserOpCompleted>(request);
            request.SetCompleteCallback((Request r) =>
            {
                if (r.IsSuccessful && CurrentUser != null)
                {
                    CurrentUser.Alias = alias;
                    ReadUser(r, CurrentUser);
                }
                Complete(operation, new UserOpCompleted(CurrentUser, r.FenbeLioStatus), onCompleted);
            });
            m_requestManager.SendRequest(request);
            return operation;
        }

        #endregion

        #region Private functions

        // The user in the answer's "user" object, read into the given user when there is one
        private User ReadUser(Request request, User into)
        {
            IDictionary<string, object> userData;
            if (request.ResponseData == null || !Helpers.TryGetTypedValue(request.ResponseData, UserKey, out userData))
            {
                return into;
            }

            if (into == null)
            {
                return User.CreateFromDataTree(userData);
            }

            into.LoadFromDataTree(userData);
            return into;
        }

        private void SetCurrentUser(User user)
        {
            if (CurrentUser == user)
            {
                return;
            }

            CurrentUser = user;
            Log.Debug("FENBELIO: current user is now {0}", user != null ? user.ToString() : "nobody");
        }

        private static void Complete(AsyncFenbeLioOperation<UserOpCompleted> operation, UserOpCompleted result, Action<UserOpCompleted> onCompleted)
        {
            operation.Complete(result);
            if (onCompleted != null)
            {
                onCompleted(result);
            }
        }

        #endregion
    }
}
