/*
 * Logs the app into the FenbeLio user service and exposes the resulting user. It waits until the
 * service is online and until no other instance is mid-login. It then picks a user from one of
 * three sources: a support auth ID, the service's already-authenticated current user, or a user
 * loaded from disk or newly created as anonymous. A disk or anonymous user is logged in with its
 * stored credentials. If a "facebook" or Google token is rejected, it asks the auth handler for a
 * fresh token and falls back to the "guid" credential. A non-support login is saved to disk and
 * cloud save is notified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.FenbeLio.Services;
using UnityEngine;

namespace CF.Online
{
    public class FenbeLioLoginRequest : ServiceRequest
    {

        /// <summary>
        /// Static, so it is shared by every instance. It is set while a login runs and cleared
        /// before either exit of the coroutine.
        /// </summary>
        private static bool s_busy = false;

        /// <summary>
        /// Holds the user picked or returned by the login. It can be non-null even when
        /// IsSuccessful is false.
        /// </summary>
        public MelriLor.FenbeLio.User User { get; private set; }

        public FenbeLioLoginRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            // Blocks every login until the online service manager reports FenbeLio online.
            yield return new WaitUntil(() => AppManager.OnlineServiceManager.IsFenbeLioOnline);
            if(s_busy)
            {
                yield return new WaitWhile(()=> s_busy);
            }
            s_busy = true;
            MelriLor.FenbeLio.Services.UserService userService = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>();
            // A non-empty support auth ID overrides every other source. It also stops the save and
            // cloud-save step at the end.
            if (!string.IsNullOrEmpty(QACustomerSupportLogin.AuthId))
            {
                // QA's customer support login: the user with the ID that support sees, instead of this device's user
                var supportLogin = userService.Login(null, MelriLor.FenbeLio.Services.UserService.CustomerSupportAuthType, QACustomerSupportLogin.AuthId);
                yield return supportLogin.Wait();
                User = supportLogin.Data.User;
            }
            else if(userService.CurrentUser != null
                && userService.IsCurrentUserAuthenticated)
            {
                // Reuses the session already held by the service with no network call.
                User = userService.CurrentUser;                
            }
            else
            {
                // A disk user is tried before an anonymous one is created. If both fail, the
                // request ends unsuccessful with the busy flag cleared.
                User = CFOnlineServiceManager.LoadFenbeLioUserFromDisk();
                if (User == null)
                {
                    var anonRequest = userService.CreateAnonymousUser();
                    yield return anonRequest.Wait();
                    if (anonRequest.Data.User != null)
                    {
                        User = anonRequest.Data.User;
                    }
                    if (User == null)
                    {
                        IsSuccessful = false;
                        s_busy = false;
                        yield break;
                    }
                }

                MelriLor.FenbeLio.AsyncFenbeLioOperation<MelriLor.FenbeLio.Services.UserService.UserOpCompleted> loginRequest = null;
                // Only when ForceGUIDLogin is on and the primary auth is "facebook" is the "guid"
                // credential used instead. Otherwise loginRequest stays null and the primary
                // credential is used.
                if(User.PrimaryAuthService != null 
                    && User.PrimaryAuthService.Type == "facebook" 
                    && AppManager.OnlineServiceManager.ForceGUIDLogin)
                {
                    // if we're forcing GUID login (because fb isn't available) ignore the saved fb login
                    MelriLor.FenbeLio.UserAuthService guidAuth = User.AllAuthServices.Find(auth => auth.Type == "guid");
                    if(guidAuth != null)
                    {
                        Log.Debug("FENBELIO AUTH: Ignoring Facebook Auth and logging in with GUID");
                        loginRequest = userService.Login(null, guidAuth.Type, guidAuth.Token);
                    }
                }
                if (loginRequest == null)
                {
                    loginRequest = userService.Login(null, User.PrimaryAuthService.Type, User.PrimaryAuthService.Token);
                }
                yield return loginRequest.Wait();
                if (loginRequest.IsSuccessful && loginRequest.Data.User != null)
                {
                    User = loginRequest.Data.User;
                }
                else if(loginRequest.Data.RequestStatus.FenbeLioError == MelriLor.FenbeLio.Error.InvalidFacebookToken
                    || loginRequest.Data.RequestStatus.FenbeLioError == MelriLor.FenbeLio.Error.InvalidGoogleToken)
                {
                    // facebook revoked the token, try to reauthenticate
                    //auth service handlers are monobehaviors, and need a valid coroutine to put the request on
                    
                    Log.Debug("FENBELIO AUTH: Facebook token invalid; Ask user for facebook login");
                    MelriLor.FenbeLio.AppIntegration.AuthServiceHandler handler = MelriLor.FenbeLio.AppIntegration.AuthServiceManager.Instance.GetAuthService(User.PrimaryAuthService.Type);
                    // The handler is tested through its bool conversion, so a missing handler
                    // skips reauthentication entirely.
                    if(handler)
                    {
                        bool handlerSuccess = false;
                        bool handlerAuthenticated = false;
                        string handlerToken = User.PrimaryAuthService.Token;
                        handler.AuthenticateUser(true, (bool success, string token) => {
                            // A new token counts only if it is non-empty and differs from the
                            // stored one. For example, if the handler returns the same rejected
                            // token, handlerSuccess is false and the "guid" fallback runs. The
                            // callback always sets handlerAuthenticated, so the wait below ends on
                            // failure too.
                            handlerSuccess = success && !string.IsNullOrEmpty(token) && token != handlerToken;
                            handlerToken = token;
                            handlerAuthenticated = true;
                        });
                        yield return new WaitUntil(()=> handlerAuthenticated);
                        if(handlerSuccess)
                        {
                            Log.Debug("FENBELIO AUTH: Facebook login success; Using new facebook token to auth");
                            loginRequest = userService.Login(null, handler.AuthServiceName, handlerToken);
                            yield return loginRequest.Wait();
                            if (loginRequest.Data.User != null)
                            {
                                User = loginRequest.Data.User;
                            }
                        }
                        else
                        {
                            // try to log in with GUID
                            MelriLor.FenbeLio.UserAuthService guidAuth = User.AllAuthServices.Find(auth => auth.Type == "guid");
                            if(guidAuth != null)
                            {
                                Log.Debug("FENBELIO AUTH: Facebook login failed; Using GUID to auth");
                                loginRequest = userService.Login(null, guidAuth.Type, guidAuth.Token);
                                yield return loginRequest.Wait();
                                if(loginRequest.Data.User != null)
                                {
                                    User = loginRequest.Data.User;
                                    // Setting this makes later logins take the forced "guid"
                                    // branch above instead of retrying "facebook".
                                    AppManager.OnlineServiceManager.ForceGUIDLogin = true;
                                }
                            }
                            else
                            {
                                Log.Debug("FENBELIO AUTH: Facebook login failed and no GUID available");
                            }
                        }
                    }
                }
                else if(loginRequest.Data.RequestStatus.FenbeLioError == MelriLor.FenbeLio.Error.LoginFailed)
                {
                    // Can this happen? It wouldn't be an anon login and we weren't specifying any auth service.
                }
            }

            // The device keeps its own user's credentials and cloud save through a customer support login
            if(User != null && string.IsNullOrEmpty(QACustomerSupportLogin.AuthId))
            {
                // Stores the chosen user locally and tells cloud save about the login, but never
                // for a support login.
                CFOnlineServiceManager.SaveFenbeLioUserToDisk(User, false, true);
                AppManager.CloudSaveManager.OnFenbeLioLogin();
            }
            // Success also requires the service to report its current user as authenticated. A
            // User kept from disk after a failed login therefore still yields false.
            IsSuccessful = User != null && userService.IsCurrentUserAuthenticated;
            s_busy = false;
        }
    }
}
