/*
 * Restores a saved user from key-value storage, logs it in to the FenbeLio server, and saves the
 * credentials the server returns. Start loads the last seen FenbeLioID. Login needs a ready server
 * connection, which WaitForFenbeLioConnection polls for as a coroutine. LoginToFenbeLio builds the
 * user through GetStoredUser and drives an auto-login task machine. It reports the outcome once
 * through OnFenbeLioLoggedInEvent, and on success WriteUserCredentials saves the current user's
 * primary auth data and updates FenbeLioID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelriLor.FenbeLio;
using MelriLor.Core.Storage;
using System;

public class CFPCubedManager : MonoBehaviour
{
    private const string c_profileKeyFenbeLioUserType = "PCUB_user_auth_type";
    private const string c_profileKeyFenbeLioUserAuthID = "PCUB_user_auth_id";
    private const string c_profileKeyFenbeLioUserToken = "PCUB_user_auth_token";
    private const string c_profileKeyFenbeLioUserID = "PCUB_user_id";
    //stores if the device is registered for push notifications
    private const string c_profileKeyDeviceRegisteredForPush = "DEV_push_registered";
    
    [SerializeField] private ConnectionConfig m_connectionConfigProduction;
    [SerializeField] private ConnectionConfig m_connectionConfigTest;
    /// <summary>
    /// Upper bound in seconds for each online wait in WaitForFenbeLioConnection; with 3 here and 5
    /// attempts, an online wait gives up after about 15 seconds.
    /// </summary>
    [SerializeField] private int m_secondsBetweenOnlineCheck;
    [SerializeField] private int m_numOnlineCheckAttempts; 

    public System.Action<bool> OnFenbeLioLoggedIn; //Param is success

    public FenbeLioManager FenbeLioManager
    {
        // Looks the component up on each access instead of caching it, and returns null after
        // logging an error when it is missing.
        get
        {
            FenbeLioManager fenbelioManager = GetComponent<FenbeLioManager>();

            if (fenbelioManager == null)
            {
                MelriLor.Core.Log.Error("Please attach the FenbeLio Manager to this game object");
                return null;
            }

            return fenbelioManager;
        }
    }
    public long FenbeLioID { get; private set; }

	public void Connect()
	{
		FenbeLioManager.Connect(m_connectionConfigProduction);
    }

	// Use this for initialization
	public void Start()
	{
        // Initialise
        FenbeLioID = 0;
        //try get last seen FenbeLioID
        long id = 0;
        // If nothing was stored, FenbeLioID stays 0.
        if (KeyValueStorage.TryGetValue(c_profileKeyFenbeLioUserID, out id))
        {
            FenbeLioID = id;
        }
    }

    public IEnumerator WaitForFenbeLioConnection()
    {
        // When offline, waits one second before polling starts, giving the network state a chance
        // to change.
        if (MelriLor.Core.NetworkState.CurrentState == MelriLor.Core.NetworkState.State.Offline)
        {
            yield return new WaitForSeconds(1.0f);
        }
      
         int attempts = 0;
        
        // Ends once the connection is ready or the attempts run out, with no result either way, so
        // callers must check IsReady themselves, as LoginToFenbeLio does.
        while (attempts < m_numOnlineCheckAttempts)
        {
            if (CoreObjectManager.ServerConnection != null && CoreObjectManager.ServerConnection.IsReady)
            {
                break;
            }

            float timeForNextCheck = Time.realtimeSinceStartup + m_secondsBetweenOnlineCheck;

            // While offline an attempt lasts one frame, so offline attempts are used up quickly;
            // online, each attempt waits until the connection is ready or the deadline passes.
            if (MelriLor.Core.NetworkState.CurrentState == MelriLor.Core.NetworkState.State.Offline)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitUntil(() =>
                {
                    return (CoreObjectManager.ServerConnection != null && CoreObjectManager.ServerConnection.IsReady) || Time.realtimeSinceStartup >= timeForNextCheck;
                });
            }

			attempts++;
        }
    }

    public IEnumerator LoginToFenbeLio(System.Action<bool> connectionSuccessfulCallback)
    {
        // With no ready connection, failure is reported at once and no login is tried.
        if (CoreObjectManager.ServerConnection == null || !CoreObjectManager.ServerConnection.IsReady)
        {
            OnFenbeLioLoggedInEvent(false, connectionSuccessfulCallback);
        }
        else
        {
            // Immediately set the language as user.user_lang is not updated in FenbeLioCore when we login
            CoreObjectManager.ServerConnection.SetLanguageAcceptHeader(
                MelriLor.Core.SystemLanguageHeaderMappings.GetHeaderStringFromSystemLanguage(Application.systemLanguage)
                );

            //user
            User user = GetStoredUser();

            //login task
            MelriLor.FenbeLio.Tasks.ServerTaskMachine loginMachine = MelriLor.FenbeLio.Tasks.UserLoginTaskMachineFactory.CreateAutoLogin();
            loginMachine.Begin(null, new Dictionary<string, object>() { { "user", user } }, true);
            // Yields once per frame while the task machine is Undetermined; any result other than
            // Success counts as failure.
            while (loginMachine.TaskResult == MelriLor.FenbeLio.Tasks.ServerTaskMachine.Result.Undetermined)
            {
                yield return false;
            }

            if (loginMachine.TaskResult == MelriLor.FenbeLio.Tasks.ServerTaskMachine.Result.Success)
            {
                OnFenbeLioLoggedInEvent(true, connectionSuccessfulCallback);
                // Credentials are written after the callbacks run, so listeners still see the
                // previous FenbeLioID.
                WriteUserCredentials(CoreObjectManager.ServiceManager.GetService<MelriLor.FenbeLio.Services.UserService>().CurrentUser);
            }
            else
            {
                OnFenbeLioLoggedInEvent(false, connectionSuccessfulCallback);
            }
        }
    }

    void OnFenbeLioLoggedInEvent(bool success, System.Action<bool> connectionSuccessfulCallback)
    {
        if (connectionSuccessfulCallback != null)
            connectionSuccessfulCallback(success);
      
        if (OnFenbeLioLoggedIn != null)
            OnFenbeLioLoggedIn(success);
    }

    User GetStoredUser()
    {
        User user = null;

        string userType, userToken, userAuthID;

        // All three keys must exist, or the login task gets a null user.
        if (KeyValueStorage.Contains(c_profileKeyFenbeLioUserType) &&
            KeyValueStorage.Contains(c_profileKeyFenbeLioUserToken) &&
            KeyValueStorage.Contains(c_profileKeyFenbeLioUserAuthID))
        {
            userType = (string)KeyValueStorage.GetValue(c_profileKeyFenbeLioUserType, string.Empty);
            userToken = (string)KeyValueStorage.GetValue(c_profileKeyFenbeLioUserToken, string.Empty);
            userAuthID = (string)KeyValueStorage.GetValue(c_profileKeyFenbeLioUserAuthID, string.Empty);

            // Built only from auth type, auth ID and token; the stored FenbeLioID is not read
            // here.
            user = new User(userType, userAuthID, userToken, 0);
        }

        return user;
    }

    void WriteUserCredentials(User user)
    {
        // Store User Credentials
        var userAuthService = user.PrimaryAuthService;

        // Without a primary auth service nothing is stored and FenbeLioID keeps its old value,
        // though Flush still runs.
        if (userAuthService != null)
        {
            KeyValueStorage.SetValue(c_profileKeyFenbeLioUserType, userAuthService.Type);
            KeyValueStorage.SetValue(c_profileKeyFenbeLioUserAuthID, userAuthService.ID);
            KeyValueStorage.SetValue(c_profileKeyFenbeLioUserToken, userAuthService.Token);
            KeyValueStorage.SetValue(c_profileKeyFenbeLioUserID, user.FenbeLioID);

            FenbeLioID = user.FenbeLioID;
        }

        KeyValueStorage.Flush();
    }
}
